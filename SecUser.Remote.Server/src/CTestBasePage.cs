#if DEBUG 
#define DEBUG_DEBUG
#endif
using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Net.Sockets;
using System.Security.Cryptography;
using SecUser.Remote.Entities;


namespace SecUser.Remote.Server
{
    public abstract class CTestBasePage
    {
        private string m_UserName;
        protected string UserName
        {
            set
            {
                m_UserName = value;
            }

            get
            {
                return m_UserName;
            }
        }

        private Object m_UserId;
        protected Object UserId
        {
            set
            {
                m_UserId = value;
            }

            get
            {
                return m_UserId;
            }
        }

        private int m_CertUserId;
        protected int CertUserId
        {
            set
           {
                m_CertUserId = value;
            }
            get
            {
                return m_CertUserId;
            }
        }

        private int m_CertId;
        protected int CertId
        {
            set
           {
                m_CertId = value;
            }
            get
            {
                return m_CertId;
            }
        }

        private DateTime m_LogonTime;
        protected DateTime LogonTime
        {
            set
           {
                m_LogonTime = value;
            }
            get
            {
                return m_LogonTime;
            }
        }

        private DateTime m_LastVisitTime;
        protected DateTime LastVisitTime
        {
            set
           {
                m_LastVisitTime = value;
            }
            get
            {
                return m_LastVisitTime;
            }
        }

        int m_VisitExpired;
        protected int VisitExpired
        {
            set
           {
                m_VisitExpired = value;
            }
            get
            {
                return m_VisitExpired;
            }
        }

        private bool m_IsAdmin;
        protected bool IsAdmin
        {
            set
            {
                m_IsAdmin = value;
            }
            get
            {
                return m_IsAdmin;
            }
        }

        private int m_Token;
        protected int Token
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

        protected Object UserInfo
        {
            get
            {
                return HttpContext.Current.Application["SECUSER_TEST_DEBUG"];
            }
            set
            {
                HttpContext.Current.Application["SECUSER_TEST_DEBUG"] = value;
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
    }
}
