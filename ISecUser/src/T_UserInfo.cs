/*
 * A user summary returned by IUserCertManage.GetUserInfo, holding both the certificate limit
 * MaxCertCount and the present CertCount.
 */
namespace ISecUser {
    public class T_UserInfo {
        private int m_UserId = 0;
        public int UserId {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        private string m_UserName = null;
        public string UserName {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        /// <summary>
        /// A new instance starts as a Normal user with a null name and all numbers zero.
        /// </summary>
        private T_UserType m_UserType = T_UserType.Normal;
        public T_UserType UserType {
            get { return m_UserType; }
            set { m_UserType = value; }
        }

        private int m_MaxCertCount = 0;
        public int MaxCertCount {
            get { return m_MaxCertCount; }
            set { m_MaxCertCount = value; }
        }

        private int m_CertCount = 0;
        public int CertCount {
            get { return m_CertCount; }
            set { m_CertCount = value; }
        }
    }
}
