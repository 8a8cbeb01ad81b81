namespace ISecUser {
    /// <summary>
    /// Global defaults that the per-user settings on IUserCertManage override for a single user.
    /// </summary>
    public interface IGlobalCfg {
        /// <summary>
        /// 新增用户以后用户能申请的证书默认数量
        /// </summary>
        int DefaultCertCount { get; set; }

        /// <summary>
        /// 用户申请证书以后是否需要管理员进行人工审核
        /// </summary>
        bool ArtificialAudit { get; set; }

        /// <summary>
        /// 用户申请证书时是否强制用户必须填入安全识别码
        /// </summary>
        bool MustNeedIdentifer { get; set; }

        /// <summary>
        /// 用户是否可以进行证书的备份与导出操作
        /// </summary>
        bool CanBackRestoreCert { get; set; }

        /// <summary>
        /// 申请证书时证书的颁发对象
        /// </summary>
        string CertSubject { get; set; }

        /// <summary>
        /// 签发证书默认的有效日期
        /// </summary>
        int CertPeriodDays { get; set; }

        /// <summary>
        /// 管理员登录后跳转的主页面
        /// </summary>
        string AdminHomePage { get; set; }

        /// <summary>
        /// 普通用户登录后跳转的主页面
        /// </summary>
        string HomePage { get; set; }

        /// <summary>
        /// 会话过期时间
        /// </summary>
        int VisitExpired { get; set; }
    }
}
