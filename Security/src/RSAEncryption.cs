/*
 * Generates RSA key pairs, turns RSAParameters into Base64 text and back, stores that text in
 * UTF-8 files, and encrypts or decrypts bytes and strings. Keys are copied field by field into and
 * out of a binary-serialized InnerRSAParameters, so only MakeKeyFromString can read a string made
 * by MakeKeyToString. Each encrypt or decrypt call builds a new provider and imports the given
 * key. The two-argument overloads use PKCS#1 v1.5 padding rather than OAEP.
 */
using System.IO;
using System.Security.Cryptography;
using General;

namespace Security
{
	public class RSAEncryption
	{
		public static void CreatePairedKeys(out RSAParameters pubKey, out RSAParameters privateKey)
		{

			// A default provider makes a new random key pair. The public export leaves out D, P,
			// Q, DP, DQ and InverseQ, while the private export includes them.
			RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
			pubKey = RSA.ExportParameters(false);
			privateKey = RSA.ExportParameters(true);  
		}

        /// <summary>
        /// 将密钥转化成字符串
        /// </summary>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string MakeKeyToString(RSAParameters key)
        {
            InnerRSAParameters parameter;

            parameter.D = key.D;
            parameter.DP = key.DP;
            parameter.DQ = key.DQ;
            parameter.Exponent = key.Exponent;
            parameter.InverseQ = key.InverseQ;
            parameter.Modulus = key.Modulus;
            parameter.P = key.P;
            parameter.Q = key.Q;

            // Null members, as in a key holding only the public part, are serialized as nulls and
            // come back as nulls.
            Stream s = CSerialization.SerializeBinary(parameter);
            byte[] buf = new byte[s.Length];
            s.Position = 0;
            // The position is reset to 0 so the whole serialized key is copied out.
            s.Read(buf, 0, (int)s.Length);

            return PubFunction.BytesToBase64String(buf);
        }

        /// <summary>
        /// 将字符串转化成密钥
        /// </summary>
        /// <param name="str">密钥字符串</param>
        /// <returns></returns>
        public static RSAParameters MakeKeyFromString(string str)
        {
            byte[] buf = PubFunction.Base64StringToBytes(str);
            MemoryStream s = new MemoryStream();
            s.Write(buf, 0, buf.Length);
            s.Position = 0;
            object o;
            CSerialization.DeserializeBinary(s, out o);
            // The cast throws InvalidCastException if the string holds a different serialized
            // type.
            InnerRSAParameters parameter = (InnerRSAParameters)o;
            RSAParameters key = new RSAParameters();

            key.D = parameter.D;
            key.DP = parameter.DP;
            key.DQ = parameter.DQ;
            key.Exponent = parameter.Exponent;
            key.InverseQ = parameter.InverseQ;
            key.Modulus = parameter.Modulus;
            key.P = parameter.P;
            key.Q = parameter.Q;

            return key;
        }

        /// <summary>
        /// 保存密钥到文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="key">密钥</param>
        public static void SaveKeyToFile(string fileName, RSAParameters key)
        {
            string str = RSAEncryption.MakeKeyToString(key);
            CFile.WriteString(fileName, str, "utf-8");
        }

        /// <summary>
        /// 从文件中加载密钥信息
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>返回加载的密钥信息</returns>
        public static RSAParameters LoadKeyFromFile(string fileName)
        {
            // The file must hold UTF-8 text written by SaveKeyToFile, or text produced by
            // MakeKeyToString.
            string str = CFile.ReadFileToString(fileName, "utf-8");
            return RSAEncryption.MakeKeyFromString(str);
        }

		/// <summary>
		/// 加密字符串
		/// </summary>
		/// <param name="str">待加密字符串</param>
		/// <param name="RSAKeyInfo">密钥</param>
		/// <returns></returns>
        public static string RSAEncryptString(string str, RSAParameters RSAKeyInfo)
        {
            // RSA encrypts a single block. With a 128-byte modulus and PKCS#1 v1.5 padding, the
            // UTF-8 bytes may be at most 128 - 11 = 117, and Encrypt throws a
            // CryptographicException for longer input.
            Stream s = CStream.WriteStringToStream(str, "utf-8");
            
            byte[] buf = new byte[s.Length];
            s.Position = 0;
            s.Read(buf, 0, buf.Length);

            // The ciphertext is as long as the key modulus, so every string encrypted with the
            // same key gives Base64 output of the same length.
            buf = RSAEncrypt(buf, RSAKeyInfo);

            return PubFunction.BytesToBase64String(buf);
        }

		/// <summary>
		/// 解密字符串
		/// </summary>
		/// <param name="str">待解密的字符串</param>
		/// <param name="RSAKeyInfo">密钥</param>
		/// <returns></returns>
        public static string RSADecryptString(string str, RSAParameters RSAKeyInfo)
        {
            byte[] buf = PubFunction.Base64StringToBytes(str);
            
            // Decryption needs the private parameters, and the padding must match the one used to
            // encrypt, which here is PKCS#1 v1.5.
            buf = RSADecrypt(buf, RSAKeyInfo);

            MemoryStream s = new MemoryStream();
            s.Write(buf, 0, buf.Length);
            s.Position = 0;
            string decryptResult;
            CStream.ReadStreamToString(s, out decryptResult, "utf-8");
            return decryptResult;
        }

		/// <summary>
		/// 使用非对称加密算法加密数据
		/// </summary>
		/// <param name="dataToEncrypt">待加密的数据</param>
		/// <param name="RSAKeyInfo">密钥</param>
		/// <returns></returns>
		public static byte[] RSAEncrypt(byte[] dataToEncrypt, RSAParameters RSAKeyInfo)
		{
			return RSAEncrypt(dataToEncrypt, RSAKeyInfo, false);
		}

		/// <summary>
		/// 使用非对称加密算法加密数据(指定是否进行OAEP填充的版本)
		/// </summary>
		/// <param name="dataToEncrypt">待加密的数据</param>
		/// <param name="RSAKeyInfo">密钥</param>
		/// <param name="doOAEPPadding">是否进行OAEP填充, true则采用OAEP填充</param>
		/// <returns></returns>
		public static byte[] RSAEncrypt(byte[] dataToEncrypt, RSAParameters RSAKeyInfo, bool doOAEPPadding)
		{
			RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

			// Modulus and Exponent alone are enough to encrypt.
			RSA.ImportParameters(RSAKeyInfo);

			return RSA.Encrypt(dataToEncrypt,doOAEPPadding);
		}

		/// <summary>
		/// 使用非对称加密算法解密数据
		/// </summary>
		/// <param name="dataToDecrypt">待解密的数据</param>
		/// <param name="RSAKeyInfo">密钥</param>
		/// <returns></returns>
		public static byte[] RSADecrypt(byte[] dataToDecrypt, RSAParameters RSAKeyInfo)
		{
			return RSADecrypt(dataToDecrypt, RSAKeyInfo, false);
		}

		/// <summary>
		/// 使用非对称加密算法解密数据(指定是否进行OAEP填充的版本)
		/// </summary>
		/// <param name="dataToDecrypt">待解密的数据</param>
		/// <param name="RSAKeyInfo">密钥</param>
		/// <param name="doOAEPPadding">是否进行OAEP填充, true则采用OAEP填充</param>
		/// <returns></returns>
		public static byte[] RSADecrypt(byte[] dataToDecrypt, RSAParameters RSAKeyInfo, bool doOAEPPadding)
		{
			RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

			// If RSAKeyInfo lacks the private fields, Decrypt throws a CryptographicException.
			RSA.ImportParameters(RSAKeyInfo);

			return RSA.Decrypt(dataToDecrypt, doOAEPPadding);
		}
	}
}
