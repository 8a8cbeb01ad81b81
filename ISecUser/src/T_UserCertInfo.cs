/*
 * Holds one certificate record, as IUserCertManage.GetCertInfo returns it: the certificate ID, the
 * owning user ID, a T_CertState, the X509Certificate2 itself and an identifier string.
 */
using System.Security.Cryptography.X509Certificates;

namespace ISecUser {
    public class T_UserCertInfo {
        private int m_CertId;
        public int CertId {
            get { return m_CertId; }
            set { m_CertId = value; }
        }

        private int m_UserId;
        public int UserId {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        /// <summary>
        /// Unless it is set, this is Idle, because Idle is the enum's zero value.
        /// </summary>
        private T_CertState m_CertState;
        public T_CertState CertState {
            get { return m_CertState; }
            set { m_CertState = value; }
        }

        /// <summary>
        /// This is null until assigned.
        /// </summary>
        private X509Certificate2 m_Cert;
        public X509Certificate2 Cert {
            get { return m_Cert; }
            set { m_Cert = value; }
        }

        private string m_Identifier;
        public string Identifier {
            get { return m_Identifier; }
            set { m_Identifier = value; }
        }
    }
}
