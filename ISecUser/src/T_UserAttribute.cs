namespace ISecUser {
    /// <summary>
    /// Per-user flags; IsAdmin decides whether this user may issue certificates.
    /// </summary>
    public class T_UserAttribute {
        /// <summary>
        /// 用户是否可以颁发证书
        /// </summary>
        public bool IsAdmin;

        /// <summary>
        /// 用户颁发证书后是否需要管理员审几个（例如启用U盾时产生的公钥不能直接颁发证书，需要人工审核后方可颁发）
        /// </summary>
        public bool ArtificialAudit;

        /// <summary>
        /// 用户是否可以进行证书备份恢复
        /// </summary>
        public bool CanBackRestoreCert;

        /// <summary>
        /// 用户最大可以申请的证书个数
        /// </summary>
        public int CertCount;
    }
}
