/*
 * A row type for SearchUserInfos results. It has the same fields as T_UserInfo, except that the
 * present count is called CurCertCount, and the two classes share no base type.
 */
namespace ISecUser {
    public class T_UserListInfo {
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

        /// <summary>
        /// Like the other numeric fields this defaults to 0, so an unfilled row reads as having no
        /// certificates.
        /// </summary>
        private int m_CurCertCount = 0;
        public int CurCertCount {
            get { return m_CurCertCount; }
            set { m_CurCertCount = value; }
        }
    }
}
