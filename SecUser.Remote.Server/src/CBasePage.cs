#if DEBUG 
#define DEBUG
#endif
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;



namespace SecUser.Remote.Server
{
    public abstract class CBasePage : System.Web.UI.Page
    {
        private string m_UserName;
        protected string UserName
        {
            get
            {
                return m_UserName;
            }
        }

        private object m_UserId;
        protected object UserId
        {
            get
            {
                return m_UserId;
            }
        }

        private int m_CertUserId;
        protected int CertUserId
        {
            get
            {
                return m_CertUserId;
            }
        }

        private int m_CertId;
        protected int CertId
        {
            get
            {
                return m_CertId;
            }
        }

        private DateTime m_LogonTime;
        protected DateTime LogonTime
        {
            get
            {
                return m_LogonTime;
            }
        }

        private DateTime m_LastVisitTime;
        protected DateTime LastVisitTime
        {
            get
            {
                return m_LastVisitTime;
            }
        }

        int m_VisitExpired;
        protected int VisitExpired
        {
            get
            {
                return m_VisitExpired;
            }
        }

        private bool m_IsAdmin;
        protected bool IsAdmin
        {
            get
            {
                return m_IsAdmin;
            }
        }

        private int m_Token;
        protected int Token
        {
            get
            {
                return m_Token;
            }
        }

        protected object UserInfo
        {
            get
            {
                if (m_Unit == null)
                {
                    return null;
                }
                else
                {
                    return m_Unit.UserInfo;
                }
            }
            set
            {
                if (m_Unit != null)
                {
                    m_Unit.UserInfo = value;
                }
            }
        }

        protected abstract void SecUserPageError(Entities.T_CertErrorCode code,
            string msg);

        protected virtual bool MaskSecUserPageError(Entities.T_CertErrorCode code)
        {
            return false;
        }

        /// <summary>
        /// 报用户登录错误
        /// </summary>
        /// <param name="code">错误编码</param>
        /// <param name="msg">错误信息</param>
        private void PageError(Entities.T_CertErrorCode code, string msg)
        {
            if (!MaskSecUserPageError(code))
            {
                SecUserPageError(code, msg);
            }
        }

        public CBasePage()
        {
            HttpCookie cookieCertId = HttpContext.Current.Request.Cookies["CertId"];
            if (cookieCertId == null)
            {
                HttpContext.Current.Response.Write("<!--InvalidVisitor_NeedCertId!-->");
                PageError(Entities.T_CertErrorCode.BasePageNoCertId, "");
                HttpContext.Current.Response.End();
                return;
            }

            if (cookieCertId.Value == "-1")
            {
                HttpContext.Current.Response.Write("<!--InvalidVisitor_NeedCertId!-->");
                PageError(Entities.T_CertErrorCode.BasePageNoCertId, "");
                HttpContext.Current.Response.End();
                return;
            }

            HttpCookie cookieToken = HttpContext.Current.Request.Cookies["Token"];
            if (cookieToken == null)
            {
                PageError(Entities.T_CertErrorCode.BasePageNoToken, "");
                HttpContext.Current.Response.End();
                return;
            }
            
            m_Unit = CUserCache.GetCacheUnit(cookieCertId.Value);
            if (m_Unit == null)
            {
                PageError(Entities.T_CertErrorCode.BasePageIvalidCertId, cookieCertId.Value);
                HttpContext.Current.Response.End();
                return;
            }

            m_CertId = int.Parse(cookieCertId.Value);

            string strToken = "";//首先认为token是无效的
            int  iClientToken = 0;
            TimeSpan tsLastToken = DateTime.Now - m_Unit.LastVisitTime;
            try
            {
                strToken = CSecurity.DesDecryptString(cookieToken.Value, m_Unit.PrivateKey);
                iClientToken = int.Parse(strToken);
                if (m_Unit.Token >= iClientToken)
                {//首先检查客户的TOKEN值是否合法
                    bool bInvalid = true;
                    if (m_Unit.Token == iClientToken && tsLastToken.TotalMilliseconds >= 0
                        && tsLastToken.TotalMilliseconds <= 1000)
                    {
                        bInvalid = false;
                    }

                    if (bInvalid)
                    {
                        PageError(Entities.T_CertErrorCode.BasePageIvalidToken, m_Unit.Token.ToString() + "," + iClientToken.ToString());
                        HttpContext.Current.Response.End();
                        return;
                    }
                }
            }
            catch(Exception e)//解密TOKEN的过程出错，可能是KEY错误或TOKEN被篡改
            {
                PageError(Entities.T_CertErrorCode.BasePageIvalidToken,
                    string.Format("Token={0};StrToken={1};Msg={2}", 
                    cookieToken.Value, strToken, e.Message));
                HttpContext.Current.Response.End();
                return;
            }

            //检查用户是否超时
            if (tsLastToken.TotalSeconds > m_Unit.VisitExpired)
            {
                HttpContext.Current.Cache.Remove(cookieCertId.Value);
                PageError(Entities.T_CertErrorCode.BasePageExpired, tsLastToken.TotalSeconds.ToString());
                HttpContext.Current.Response.End();
                return;
            }

            m_Unit.LastVisitTime = DateTime.Now;

            //设置缓存值
            m_UserId = m_Unit.UserId;
            m_CertUserId = m_Unit.CertUserId;
            m_UserName = m_Unit.UserName;
            m_IsAdmin = m_Unit.IsAdmin;
            m_LastVisitTime = m_Unit.LastVisitTime;
            m_LogonTime = m_Unit.LogonTime;
            m_VisitExpired = m_Unit.VisitExpired;
            m_Token = m_Unit.Token;

            m_Unit.Token = iClientToken;//保存当前客户的TOKEN参数
        }

        private T_CacheUnit m_Unit = null;
    }
        
    class T_CacheUnit
    {
        public Object UserId = null;
        public int CertUserId;

        public string UserName = null;
        public DateTime LogonTime;
        public DateTime LastVisitTime;
        public int VisitExpired;
        public string PrivateKey;

        public bool IsAdmin;
        private int m_Token;

        public int Token
        {
            set
            {
                m_Token = value;
            }
            get
            {
                return m_Token;
            }
        }

        public object UserInfo = null;
    }
        
    class CSecurity
    {
        /// <summary>
        /// 用DES算法加密string型明文
        /// </summary>
        /// <param name="inputString">被加密字符串</param>
        /// <returns>加密后的string型字符串</returns>
        public static string DesEncryptString(string inputString, string encryptKey)
        {
            byte[] key = null;
            byte[] iv = { 0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA };
            try
            {
                key = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(inputString);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, iv),
                    CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                return inputString;
            }
        }

        /// <summary>
        /// 用DES算法解密密文
        /// </summary>
        /// <param name="inputString">被解密字符串</param>
        /// <returns>解密后的string型字符串</returns>
        public static string DesDecryptString(string inputString, string decryptKey)
        {
            byte[] key = null;
            byte[] iv = { 0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA };
            byte[] inputByteArray = new Byte[inputString.Length];
            key = System.Text.Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            inputByteArray = Convert.FromBase64String(inputString) ;
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, iv),
                CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return new System.Text.UTF8Encoding().GetString(ms.ToArray());
        }

        /// <summary>
        /// 用DES算法加密string型明文
        /// </summary>
        /// <param name="input">被加密字符串</param>
        /// <returns>加密后的string型字符串</returns>
        public static string DesEncryptString(byte[] input, string encryptKey)
        {
            byte[] key = null;
            byte[] iv = { 0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA };
            key = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, iv),
                CryptoStreamMode.Write);
            cs.Write(input, 0, input.Length);
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 用DES算法解密密文
        /// </summary>
        /// <param name="input">被解密字符串</param>
        /// <returns>解密后的string型字符串</returns>
        public static byte[] DesDecryptString(byte[] input, string decryptKey)
        {
            byte[] key = null;
            byte[] iv = { 0x17, 0x32, 0x56, 0x79, 0x82, 0xAC, 0xFD, 0xEA };
            key = System.Text.Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, iv),
                CryptoStreamMode.Write);
            cs.Write(input, 0, input.Length);
            cs.FlushFinalBlock();
            return ms.ToArray();
        }
    }
}
