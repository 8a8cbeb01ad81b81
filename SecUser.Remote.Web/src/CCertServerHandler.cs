/*
 * Serves each POST to the certificate server by passing the request and response streams to one
 * shared CSrvWebComm, which is built on the first request.
 */
using System.Configuration;
using System.Web;
using SecUser.Cert.BLL;
using SecUser.Remote.Server;
using SecUser.User.BLL;
using WebComm;

namespace SecUser.Remote.Web
{
    /// <summary>
    /// 证书服务器的入口：每个POST由WebComm解密后交给CCertServer处理，应答加密后返回
    /// </summary>
    public class CCertServerHandler : IHttpHandler
    {
        private static object m_Lock = new object();

        /// <summary>
        /// 服务端通讯，第一次请求时创建（加载或生成服务器密钥）
        /// </summary>
        private static CSrvWebComm m_WebComm;

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            lock (m_Lock)
            {
                // Building under the lock ensures that only one CSrvWebComm and CCertServer pair
                // is created, even when the first requests arrive together.
                if (m_WebComm == null)
                {
                    CSrvWebComm webComm = new CSrvWebComm(
                        context.Server.MapPath(ConfigurationManager.AppSettings["ServerKeyFile"]));
                    CCertServer server = new CCertServer();
                    server.UserCertManage = new CUserCertManage();
                    server.UserPassword = new CUserPassword();
                    server.CertManage = new CCertManage();
                    server.GlobalCfg = new CGlobalCfg();
                    // The two objects are wired both ways: the server decrypts with the comm
                    // object's RSA key, and the comm object passes decrypted messages to the
                    // server. Both links are set before the instance is published.
                    server.RSADecrypt = webComm.RSADecrypt;
                    webComm.ProcessMessage = server.ProcessMessage;
                    m_WebComm = webComm;
                }
            }
            // Runs outside the lock, so concurrent requests use the shared instance at the same
            // time.
            m_WebComm.ProcessRequest(context.Request.InputStream, context.Response.OutputStream);
        }
    }
}
