/*
 * A lighter certificate row for the lists that GetUserCertList returns: it has the two IDs and the
 * state, but no certificate or identifier.
 */
namespace ISecUser {
    public class T_UserCertListInfo {
        private int m_UserId = 0;
        public int UserId {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        private int m_CertId = 0;
        public int CertId {
            get { return m_CertId; }
            set { m_CertId = value; }
        }

        private T_CertState m_CertState = T_CertState.Idle;
        public T_CertState CertState {
            get { return m_CertState; }
            set { m_CertState = value; }
        }
    }
}
