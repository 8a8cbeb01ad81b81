/*
 * Runs one full certificate round trip against a server using CCertClient: apply, fetch the
 * certificate, log on, open the returned home page, check, update, revoke and log out. It then
 * applies once more with an altered password. The server URL, user name and password come from the
 * first three arguments, with built-in defaults. The client reads and writes its certificate
 * through delegates backed by one temp file, and prints failures through two error events. The
 * exit code is 1 when Apply, Logon or Update fails, and 0 otherwise.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SecUser.Remote.Client;
using SecUser.Remote.Entities;

namespace SecUser.Remote.Client.Example
{
    /// <summary>
    /// 证书客户端示例：申请、取证书、登录、打开主页、校验、更新、撤销、退出，最后用错误的密码申请
    /// 参数：[服务器地址] [用户名] [密码]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8088/CertServer.ashx";
            string userName = args.Length > 1 ? args[1] : "alice";
            string password = args.Length > 2 ? args[2] : "secret";
            //本地证书文件
            string certFile = Path.Combine(Path.GetTempPath(), "SecUser.Remote.Client.Example.cert");
            // Starts with no local certificate. File.Delete does nothing if the file is absent.
            File.Delete(certFile);

            CCertClient client = new CCertClient();
            client.Url = url;
            client.OnCertErrorEvent = delegate(T_CertErrorCode code, string msg, string stackTrace)
            {
                Console.WriteLine("  certificate error: {0} {1}", code, msg);
            };
            client.OnWebCommErrorEvent = delegate(WebComm.T_CommError code, string msg, string stackTrace)
            {
                Console.WriteLine("  communication error: {0} {1}", code, msg);
            };
            client.GetLocalCertEvent = delegate()
            {
                // Returns null when the file is missing. Otherwise the file holds the string form
                // written by the SaveLocalCert delegate below.
                return File.Exists(certFile) ? Security.X509Certificate.StringToCert(File.ReadAllText(certFile)) : null;
            };
            client.SaveLocalCert = delegate(X509Certificate2 cert)
            {
                File.WriteAllText(certFile, Security.X509Certificate.CertToString(cert));
            };

            int certId = client.Apply(userName, password, "example", false);
            Console.WriteLine("Apply: CertId={0}", certId);
            if (certId == CCertClient.INVALID_CERT_ID)
                return 1;

            X509Certificate2 cert = client.GetRemoteCert(userName, password, certId);
            Console.WriteLine("GetRemoteCert: {0}", cert == null ? "failed" : cert.Subject + " serial " + cert.SerialNumber);

            T_LogonAck logonAck;
            string privateKey;
            if (!client.Logon(userName, password, certId, out logonAck, out privateKey))
                return 1;
            Console.WriteLine("Logon: NextUrl={0} Token={1}", logonAck.NextUrl, logonAck.Token);

            //主页：Cookie带CertId和用登录随机密钥加密的Token
            Uri homePage = new Uri(new Uri(url), logonAck.NextUrl);
            // The next URL from Logon is resolved against the server URL. The cookies carry CertId
            // in plain text and the logon Token DES-encrypted with the privateKey that Logon
            // returned.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(homePage);
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(homePage, new Cookie("CertId", certId.ToString()));
            request.CookieContainer.Add(homePage, new Cookie("Token", CSecurity.DesEncryptString(logonAck.Token.ToString(), privateKey)));
            using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                Console.WriteLine("Home page: {0}", reader.ReadToEnd().Trim());
            }

            Console.WriteLine("Check: {0}", client.Check(T_Opr.Logon, userName, password, certId));

            T_UpdateAck updateAck;
            if (!client.Update(userName, password, certId, out updateAck))
                return 1;
            Console.WriteLine("Update: new CertId={0}", updateAck.CertId);
            //更新后取回新证书
            File.Delete(certFile);
            // The old certificate file is removed before fetching the certificate for the id that
            // Update returned.
            client.GetRemoteCert(userName, password, updateAck.CertId);

            Console.WriteLine("Revoke: {0}", client.Revoke(userName, password, updateAck.CertId));
            // Logout is sent with the original certId and the logon Token plus one, encrypted with
            // the same private key.
            Console.WriteLine("Logout: {0}", client.Logout(certId, CSecurity.DesEncryptString((logonAck.Token + 1).ToString(), privateKey)));

            Console.WriteLine("Apply with a wrong password:");
            client.Apply(userName, password + "-wrong", "example", false);
            return 0;
        }
    }
}
