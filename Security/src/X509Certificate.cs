/*
 * Converts X509 certificates to and from Base64 strings, adds, removes and finds them in Windows
 * certificate stores, and creates self-signed certificates by running makecert.exe. CertToString
 * and StringToCert go through a binary-serialized T_CertStruct, so the friendly name travels with
 * the raw DER bytes. Both CreateCertificate overloads build a makecert command line, then run it
 * and load its output file under one shared static lock. The overload with an out key also
 * overwrites the certificate's 128-byte public modulus with the modulus of a newly generated key
 * pair and returns that pair's private key.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using General;
using System.IO;

namespace Security
{
    /// <summary>
    /// Serialized form used by CertToString and StringToCert. Changing its fields changes the
    /// binary layout that stored strings rely on.
    /// </summary>
    [Serializable]
    public class T_CertStruct
    {
        public byte[]   RawData;
        public string   FriendlyName;
    }

    /// <summary>
    /// Input to CreateCertificate: Subject is required, SerialNumber is used only when above zero,
    /// both dates go to makecert as month/day/year, and a null FriendlyName leaves the name unset.
    /// </summary>
    public class T_CertInfo
    {
        public string FriendlyName;
        public string Subject;
        public DateTime BeginDate;
        public DateTime EndDate;
        public int SerialNumber;
    }

    /// <summary>
    /// Inside namespace Security this name resolves to this class, not the framework
    /// X509Certificate. Every member is static.
    /// </summary>
    public class X509Certificate
    {
        /// <summary>
        /// 证书创建同步锁对象
        /// </summary>
        private static Object semObj = new Object();
        /// <summary>
        /// 将证书转换为一个字符串
        /// </summary>
        /// <param name="cert">证书</param>
        /// <returns>证书字符串</returns>
        public static string CertToString(X509Certificate2 cert)
        {
            T_CertStruct certInfo = new T_CertStruct();
            certInfo.RawData = cert.RawData;
            certInfo.FriendlyName = cert.FriendlyName;
            Stream s = CSerialization.SerializeBinary(certInfo);
            byte[] buf = new byte[s.Length];
            s.Position = 0;
            s.Read(buf, 0, (int)s.Length);
            return PubFunction.BytesToBase64String(buf);
        }

        /// <summary>
        /// 将证书字符串转换为证书
        /// </summary>
        /// <param name="certString">证书字符串</param>
        /// <returns>证书</returns>
        public static X509Certificate2 StringToCert(string certString)
        {
            byte[] buf = PubFunction.Base64StringToBytes(certString);
            MemoryStream s = new MemoryStream();
            s.Write(buf, 0, buf.Length);
            s.Position = 0;
            object o;
            CSerialization.DeserializeBinary(s, out o);
            T_CertStruct certInfo = (T_CertStruct)o;
            // The certificate is rebuilt from the raw bytes alone, so a private key attached to
            // the original certificate is not restored.
            X509Certificate2 cert = Create(certInfo.RawData);
            // The friendly name is set after construction and is quietly dropped where the
            // platform refuses it.
            SetFriendlyName(cert, certInfo.FriendlyName);
            return cert;
        }


        /// <summary>
        /// 将证书的原始二进制数据转换成字符串
        /// </summary>
        /// <param name="rawData">接收证书原始数据</param>
        /// <returns>证书原始数据的字符串</returns>
        public static string RawDataToString(byte[] rawData)
        {
            // Unlike CertToString, this keeps only the raw bytes, without the friendly name.
            return PubFunction.BytesToBase64String(rawData);
        }

        /// <summary>
        /// 将字符串转换为证书的原始数据
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns>证书原始数据</returns>
        public static byte[] StringToRawData(string str)
        {
            return PubFunction.Base64StringToBytes(str);
        }

        /// <summary>
        /// 用二进制数据生成证书
        /// </summary>
        /// <param name="rawData">证书的原始二进制数据</param>
        /// <returns>X509Certificate2对象即证书</returns>
        public static X509Certificate2 Create(byte[] rawData)
        {
            return new X509Certificate2(rawData);
        }

        /// <summary>
        /// 将证书添加到指定的证书存储区域中
        /// </summary>
        /// <param name="cert">准备要添加的证书</param>
        /// <param name="storeName">存储区域名</param>
        /// <param name="location">存储区域类型</param>
        public static void Add(X509Certificate2 cert, string storeName, StoreLocation location)
        {
            X509Store store = new X509Store(storeName, location);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                try
                {                
                   // Removing first replaces any existing copy. A failed Remove is ignored, so the
                   // Add still runs.
                   store.Remove(cert);
                }
                catch
                {
                }
                store.Add(cert);
            }
            catch
            {
                // The rethrow keeps the original stack, and the finally block closes the store
                // either way.
                throw;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// 从证书存储区域中移除证书
        /// </summary>
        /// <param name="cert">要移除的证书</param>
        /// <param name="storeName">证书存储区域名称</param>
        /// <param name="location">证书存储区域类型</param>
        public static void Remove(X509Certificate2 cert, string storeName, StoreLocation location)
        {
            X509Store store = new X509Store(storeName, location);
            try
            {
                store.Open(OpenFlags.ReadWrite);

                store.Remove(cert);
            }
            catch
            {
                throw;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// 从证书存储区域中取一个证书
        /// </summary>
        /// <param name="subject">证书名</param>
        /// <param name="storeName">存储区域名</param>
        /// <param name="location">存储区域类型</param>
        /// <returns></returns>
        public static X509Certificate2 GetCert(string subject, string storeName, StoreLocation location)
        {
            X509Store store = new X509Store(storeName, location);
            X509Certificate2 cert = null;
            try
            {
                store.Open(OpenFlags.ReadOnly);
                 // Linear scan that compares the full Subject distinguished-name string exactly
                 // and case-sensitively. The first match wins, and null is returned if none
                 // matches.
                 foreach (X509Certificate2 o in store.Certificates)
                {
                    if (o.Subject == subject)
                    {
                        cert = o;
                        break;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                store.Close();
            }
            return cert;
        }

        /// <summary>
        /// 使用Windows下的工具makecert.exe生成一个证书
        /// </summary>
        /// <param name="makecrtPath">makecert.exe所在的目录</param>
        /// <param name="crtPath">临时存放证书的目录</param>
        /// <param name="certInfo">证书属性信息</param>
        /// <param name="privateKey">返回证书对应的私钥信息，如果有公钥，那么这里存储的是对应公钥的私钥</param>
        /// <returns></returns>
        public static X509Certificate2 CreateCertificate(string makecrtPath, string crtPath, T_CertInfo certInfo, out RSAParameters privateKey)
        {
            // The asserts fire only in debug builds. In release, a null certInfo throws
            // NullReferenceException when Subject is first read.
            System.Diagnostics.Debug.Assert(certInfo != null);
            System.Diagnostics.Debug.Assert(certInfo.Subject != null);
            // Both paths are plain prefixes: makecrtPath needs a trailing separator, and the
            // output file is crtPath followed by the text cer, so C:\tmp\ gives C:\tmp\cer.
            string appName = makecrtPath + "makecert.exe";
            string tmpCrtName = crtPath + "cer";
            StringBuilder str = new StringBuilder();            
            // -r makes the certificate self-signed, -ss my -sr currentuser also installs it in the
            // current user's personal store, and -sky exchange marks it as an exchange key. The
            // subject is quoted, with its quotes escaped.
            str.AppendFormat("-r -n \"{0}\" -ss my -sr currentuser -sky exchange ", EscapeArgument(certInfo.Subject));
            if (certInfo.SerialNumber > 0)
            {
                str.AppendFormat("-# {0} ", certInfo.SerialNumber);
            }
            // The escaped slashes force literal '/' separators whatever the current culture uses,
            // giving a two-digit month, a two-digit day and a four-digit year.
            str.AppendFormat("-b {0} ", certInfo.BeginDate.ToString("MM\\/dd\\/yyyy"));
            str.AppendFormat("-e {0} ", certInfo.EndDate.ToString("MM\\/dd\\/yyyy"));
            str.AppendFormat("\"{0}\"", tmpCrtName);
            lock (semObj)
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(appName, str.ToString());
                // Blocks until makecert exits, so its output file is complete before it is read.
                p.WaitForExit();
                byte[] certBuf = ReadFile(tmpCrtName);
                X509Certificate2 cert = new X509Certificate2(certBuf);

                // The cast throws InvalidCastException if the platform exposes the public key as a
                // different RSA type.
                RSACryptoServiceProvider rsaTmp = (RSACryptoServiceProvider)cert.PublicKey.Key;
                RSAParameters pub = rsaTmp.ExportParameters(false);
                // Only a 128-byte (1024-bit) modulus with exponent bytes 01 00 01 is accepted,
                // because the patch below replaces exactly 128 modulus bytes and leaves the
                // certificate's exponent as it is.
                if (pub.Modulus.Length != 128 || pub.Exponent.Length != 3)
                {
                    throw new Exception("public key module lenght != 128!");
                }
                if (pub.Exponent[0] != 1 || pub.Exponent[1] != 0 || pub.Exponent[2] != 1)
                {
                    throw new Exception("public key Exponent != 101!");
                }
                byte[] modulus = pub.Modulus;
                int i, count = 0, begin = 0;
                // Searches the certificate bytes for the modulus as one contiguous run. count is
                // how many modulus bytes have matched so far and drops to 0 on a mismatch; once it
                // reaches 128, begin is the start of the run. If no run is found, begin stays 0.
                for (i = 0, count = 0; i < certBuf.Length; )
                {
                    if (certBuf[i] == modulus[count])
                    {
                        i++;
                        count++;
                        if (count == 128)
                        {
                            begin = i - 128;
                            break;
                        }
                    }
                    else
                    {
                        if (count == 128)
                        {
                            begin = i - 128;
                            break;
                        }
                        count = 0;
                        i++;
                    }
                }
                RSAParameters key;
                // pub is overwritten with the public half of a new pair, and the private half goes
                // to the caller. Its modulus is the one written into the certificate below.
                RSAEncryption.CreatePairedKeys(out pub, out key);
                privateKey = key;
                // Copies the new modulus in place over the 128 bytes found above.
                for (i = begin, count = 0; i < begin + 128; i++, count++)
                {
                    certBuf[i] = pub.Modulus[count];
                }

                // The certificate is reloaded from the patched bytes.
                cert = new X509Certificate2(certBuf);
                if (certInfo.FriendlyName != null)
                {
                    SetFriendlyName(cert, certInfo.FriendlyName);
                }
                
                return cert;
            }
        }

        /// <summary>
        /// 使用Windows下的工具makecert.exe生成一个证书
        /// </summary>
        /// <param name="makecrtPath">makecert.exe所在的目录</param>
        /// <param name="crtPath">临时存放证书的目录</param>
        /// <param name="certInfo">证书属性信息</param>
        /// <returns></returns>
        public static X509Certificate2 CreateCertificate(string makecrtPath, string crtPath, T_CertInfo certInfo)
        {
            // Same command line and locking as the overload above, but the certificate is returned
            // exactly as makecert wrote it, with no key check or modulus patch.
            System.Diagnostics.Debug.Assert(certInfo != null);
            System.Diagnostics.Debug.Assert(certInfo.Subject != null);
            string appName = makecrtPath + "makecert.exe";
            string tmpCrtName = crtPath + "cer";
            StringBuilder str = new StringBuilder();
            str.AppendFormat("-r -n \"{0}\" -ss my -sr currentuser -sky exchange ", EscapeArgument(certInfo.Subject));
            if (certInfo.SerialNumber > 0)
            {
                str.AppendFormat("-# {0} ", certInfo.SerialNumber);
            }
            str.AppendFormat("-b {0} ", certInfo.BeginDate.ToString("MM\\/dd\\/yyyy"));
            str.AppendFormat("-e {0} ", certInfo.EndDate.ToString("MM\\/dd\\/yyyy"));
            str.AppendFormat("\"{0}\"", tmpCrtName);
            lock (semObj)
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(appName, str.ToString());
                p.WaitForExit();
                byte[] certBuf = ReadFile(tmpCrtName);
                X509Certificate2 cert = new X509Certificate2(certBuf);
                if (certInfo.FriendlyName != null)
                {
                    SetFriendlyName(cert, certInfo.FriendlyName);
                }
              
                return cert;
            }
        }

        /// <summary>
        /// 设置证书的友好名称；Mono在Unix上不能设置友好名称，此时不设置
        /// </summary>
        private static void SetFriendlyName(X509Certificate2 cert, string friendlyName)
        {
            try
            {
                // Only PlatformNotSupportedException is swallowed; any other exception from the
                // setter reaches the caller.
                cert.FriendlyName = friendlyName;
            }
            catch (PlatformNotSupportedException)
            {
            }
        }

        /// <summary>
        /// 转义命令行参数中的引号
        /// </summary>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private static string EscapeArgument(string value)
        {
            if (value == null)
            {
                // A null value passes through, and AppendFormat then puts nothing between the
                // quotes.
                return null;
            }
            StringBuilder result = new StringBuilder();
            // Follows the Windows command-line rule that backslashes are literal unless they come
            // before a quote. For example, a, backslash, quote, b becomes a\\\"b: the backslash is
            // doubled and one more escapes the quote. Trailing backslashes are doubled so the
            // caller's closing quote stays a quote.
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    result.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    result.Append('\\', backslashes);
                }
                backslashes = 0;
                result.Append(ch);
            }
            result.Append('\\', backslashes * 2);
            return result.ToString();
        }

        /// <summary>
        /// 读取内容到内存
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        internal static byte[] ReadFile(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // Allocates the whole file length and reads it with a single Read call.
                int count = (int)stream.Length;
                byte[] buffer = new byte[count];
                count = stream.Read(buffer, 0, count);
                return buffer;
            }
        }

        /// <summary>
        /// 从容器中取密钥
        /// </summary>
        /// <param name="ContainerName"></param>
        /// <returns></returns>
        public static RSACryptoServiceProvider GetKeyFromContainer(string ContainerName)
        {
            // Opens the named key container in the default CSP, creating a new key there if none
            // exists.
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = ContainerName;
            return new RSACryptoServiceProvider(cspParameters);
        }
    }
}
