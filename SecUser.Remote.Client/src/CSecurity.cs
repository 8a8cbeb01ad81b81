/*
 * Provides DES encryption of strings and bytes, with a fixed IV and a key taken from the first 8
 * characters of a string, plus a generator for random 8-character keys. The string pair
 * Base64-encodes the ciphertext. The byte encryptor also returns Base64, while the byte decryptor
 * takes raw ciphertext bytes. Encryption and decryption must use the same key string. GetRandPKey
 * produces keys in the form the DES methods expect.
 */
namespace SecUser.Remote.Client {
    using System;
    using System.Security.Cryptography;
    using System.IO;
    using System.Text;
    using RSAKeyPair=System.Security.Cryptography.RSAParameters;

    //
    // 加解密算法
    //
    public class CSecurity {

        /// <summary>
        /// The key is the UTF-8 bytes of the first 8 characters of encryptKey; DES needs exactly 8
        /// bytes, so those characters must be ASCII, and a key shorter than 8 characters makes
        /// Substring throw. The default DES mode is CBC with PKCS7 padding, so a 5-byte input
        /// becomes one 8-byte block, which is 12 Base64 characters.
        /// </summary>
        public static String DesEncryptString(String inputString, string encryptKey) {
            byte[] key = null;
            // Must match the IV in the decryptors byte for byte; otherwise the first block
            // decrypts wrongly.
            byte[] iv = new byte[]{0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA};

            try {
                //初始化加密key
                key = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0,8));

                //对称加密器
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                //把字符串放入byte数组
                byte[] inputByteArray=System.Text.Encoding.UTF8.GetBytes(inputString);
                //声明内存流
                MemoryStream mStream = new MemoryStream();

                //声明加密流
                CryptoStream cStream = new CryptoStream(mStream,
                    des.CreateEncryptor(key, iv), CryptoStreamMode.Write);

                //写入加密流，由加密流写入内存流
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                
                //把缓冲区中的最后状态写入内存流，然后把内存流转化为Byte串，并把Byte串转成base64编码
                cStream.FlushFinalBlock();
                // FlushFinalBlock pads and writes the last block; reading the stream before it
                // would miss that block.
                return Convert.ToBase64String(mStream.ToArray());
            } catch {
                //加密失败时抛出异常，不把原串当作密文返回
                throw;
            }
        }

        
        /// <summary>
        /// Reverses the string DesEncryptString by Base64 decoding, then DES decryption, then UTF-8
        /// decoding. Any failure, such as bad Base64, a short key or bad padding from a wrong key,
        /// returns inputString unchanged, so a failure shows only as output equal to the input.
        /// </summary>
        public static String DesDecryptString(String inputString, string decryptKey) {
            byte[] key = null;
            //初始化向量，需和加密时的向量一致
            byte[] iv = new byte[]{0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA};
            // This is only a placeholder; the Base64-decoded bytes replace it.
            byte[] inputByteArray = new byte[inputString.Length];
            try {
                //初始化解密key
                key = System.Text.Encoding.UTF8.GetBytes(decryptKey.Substring(0,8));

                //对称解密器
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                //把字符串Base64解码，然后放入流中
                inputByteArray = Convert.FromBase64String(inputString);
                MemoryStream mStream = new MemoryStream();

                //声明解密流
                CryptoStream cStream = new CryptoStream(mStream,
                    des.CreateDecryptor(key, iv), CryptoStreamMode.Write);

                //写入解密流，由解密流写入内存流
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                
                //把缓冲区中的最后状态写入内存流，然后把内存流转化为解密字符串
                cStream.FlushFinalBlock();
                //声明字符编码器，用于转换byte串为字符串
                UTF8Encoding encoding = new UTF8Encoding();
                return encoding.GetString(mStream.ToArray());
            } catch {
                //如果解密失败，返回原串
                return inputString;
            }
        }

        /// <summary>
        /// Encrypts the given bytes directly; exceptions are not caught and reach the caller, and
        /// the result is still Base64 text.
        /// </summary>
        public static String DesEncryptString(byte[] input, string encryptKey) {
            byte[] key = null;
            byte[] iv = new byte[]{0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA};

            //初始化加密key
            key = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0,8));

            //对称加密器
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            //声明内存流
            MemoryStream mStream = new MemoryStream();

            //声明加密流
            CryptoStream cStream = new CryptoStream(mStream,
                des.CreateEncryptor(key, iv), CryptoStreamMode.Write);

            //写入加密流，由加密流写入内存流
            cStream.Write(input, 0, input.Length);
                
            //把缓冲区中的最后状态写入内存流，然后把内存流转化为Byte串，并把Byte串转成base64编码
            cStream.FlushFinalBlock();
            return Convert.ToBase64String(mStream.ToArray());
        }

        
        /// <summary>
        /// Takes raw ciphertext, not Base64, so output of the byte DesEncryptString must be
        /// Base64-decoded first; it returns the plaintext bytes and lets exceptions propagate.
        /// </summary>
        public static byte[] DesDecryptString(byte[] input, string decryptKey) {
            byte[] key = null;
            //初始化向量，需和加密时的向量一致
            byte[] iv = new byte[]{0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA};
            //初始化解密key
            key = System.Text.Encoding.UTF8.GetBytes(decryptKey.Substring(0,8));

            //对称解密器
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();

            //声明解密流
            CryptoStream cStream = new CryptoStream(mStream,
                des.CreateDecryptor(key, iv), CryptoStreamMode.Write);

            //写入解密流，由解密流写入内存流
            cStream.Write(input, 0, input.Length);
                
            //把缓冲区中的最后状态写入内存流，然后返回内存流中的解密数据
            cStream.FlushFinalBlock();
            return mStream.ToArray();
        }

        //生成随机对称密钥
        public static string GetRandPKey() {
            // 8 characters match the 8-character prefix that the DES methods take as key.
            int keyLength = 8;
            byte[] randomBytes = new byte[keyLength];
            char[] keys = new char[keyLength];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                rng.GetBytes(randomBytes);
            }
            for(int i = 0; i < keyLength; i++) {
                //生成可显示的字符
                keys[i] = (char)(32 + randomBytes[i] % 80);
            }
            return new string(keys);
        }
    }
}
