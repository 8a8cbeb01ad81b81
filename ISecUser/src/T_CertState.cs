namespace ISecUser {
    /// <summary>
    /// Refused sits at 255, apart from the ordered steps Idle, Applying, Audited and Released.
    /// </summary>
    public enum T_CertState {
        Idle = 0,       // 空闲

        Applying = 1,	// 申请中
        Audited = 2,	// 已审核
        Released = 3,	// 已颁发
    
        Refused = 255,	// 审核拒绝
    }
}
