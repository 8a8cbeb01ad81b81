namespace ISecUser {
    /// <summary>
    /// 用户证书信息
    /// </summary>
    public class T_UserCert {
        /// <summary>
        /// 用户唯一标识
        /// </summary>
        public string UserName;

        /// <summary>
        /// 用户颁发的证书ID
        /// </summary>
        public int CertId;
    }
}
