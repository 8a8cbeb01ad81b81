/*
 * The message the client posts, plus helpers both sides share. Serialize and Deserialize wrap the
 * value in a one-element object array through CSerialization. Des runs DES with a 16-byte
 * key-plus-IV buffer. The server deserializes a T_SecMsg, RSA-decrypts Key to get that buffer,
 * then applies Des and Deserialize to Data.
 */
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
        /// 对象序列化成字节串；对象放在单元素数组中，因此可以为null（如无返回数据的应答）
        /// </summary>
        public static byte[] Serialize(object obj)
        {
            return ((MemoryStream)CSerialization.SerializeBinary(new object[] { obj })).ToArray();
        }

        /// <summary>
        /// 从流中反序列化出Serialize写入的对象
        /// </summary>
        public static object Deserialize(Stream s)
        {
            object obj;
            CSerialization.DeserializeBinary(s, out obj);
            // Expects the one-element array written by Serialize; any other payload fails the cast
            // or the indexing.
            return ((object[])obj)[0];
        }

        /// <summary>
        /// 用DES加密或解密，keyIv为8字节密钥加8字节初始向量
        /// </summary>
        public static byte[] Des(byte[] data, byte[] keyIv, bool encrypt)
        {
            byte[] key = new byte[8];
            byte[] iv = new byte[8];
            // keyIv must hold at least 16 bytes: bytes 0–7 become the key and bytes 8–15 the IV.
            Array.Copy(keyIv, 0, key, 0, 8);
            Array.Copy(keyIv, 8, iv, 0, 8);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            ICryptoTransform transform = encrypt ? des.CreateEncryptor(key, iv) : des.CreateDecryptor(key, iv);
            return transform.TransformFinalBlock(data, 0, data.Length);
        }
    }
}
