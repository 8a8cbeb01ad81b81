using System;
using System.IO;
using System.Security.Cryptography;
using General;

namespace WebComm
{
    /// <summary>
    /// 客户端发往服务器的消息（HTTP POST的内容）
    /// </summary>
    [Serializable]
    internal class T_SecMsg
    {
        public int Event;

        /// <summary>
        /// 本次消息的DES密钥与初始向量，用服务器公钥RSA加密
        /// </summary>
        public byte[] Key;

        /// <summary>
        /// 序列化后用DES加密的消息
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// 对象序列化成字节串
        /// </summary>
        public static byte[] Serialize(object obj)
        {
            return ((MemoryStream)CSerialization.SerializeBinary(obj)).ToArray();
        }

        /// <summary>
        /// 从字节串反序列化出对象
        /// </summary>
        public static object Deserialize(byte[] buf)
        {
            object obj;
            CSerialization.DeserializeBinary(new MemoryStream(buf), out obj);
            return obj;
        }

        /// <summary>
        /// 用DES加密或解密，keyIv为8字节密钥加8字节初始向量
        /// </summary>
        public static byte[] Des(byte[] data, byte[] keyIv, bool encrypt)
        {
            byte[] key = new byte[8];
            byte[] iv = new byte[8];
            Array.Copy(keyIv, 0, key, 0, 8);
            Array.Copy(keyIv, 8, iv, 0, 8);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            ICryptoTransform transform = encrypt ? des.CreateEncryptor(key, iv) : des.CreateDecryptor(key, iv);
            return transform.TransformFinalBlock(data, 0, data.Length);
        }
    }
}
