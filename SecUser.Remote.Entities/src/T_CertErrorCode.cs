/*
 * Error codes carried by T_CertError and CertException, numbered in blocks starting at 100, 200,
 * 10000 and 20000.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public enum T_CertErrorCode
    {
        /// <summary>
        /// Zero, so a new T_CertError or any default-initialized field of this type reads as
        /// Success.
        /// </summary>
        Success = 0,
        InvalidUserPwd = 100,
        NoApplicableCert = 101,
        NullApplyPKey = 102,
        InvalidApplyPKey = 103,
        InvalidApplyRSAKey = 104,
        CertNotExists = 105,
        CertNeedAudit = 106,
        CertRefused = 107,
        UnKnowCertState = 108,
        InvalidRSAPKey = 109,
        InvalidClient = 110,
        UserNotExists = 111,
        MustNeedIdentifer = 112,
        CannotBackupRestore = 113,
        CertNotRelease = 114,
        UpdateCertStateFail = 115,

        /// <summary>
        /// Each value is set explicitly, so inserting or reordering members leaves the existing
        /// numbers unchanged.
        /// </summary>
        SetGloCfgFail = 200,
        SetUserCfgFail = 201,
        
        LoadCfgFail = 10000,
        SaveCfgFail = 10001,
        InvalidCertId = 10002,
        GetLocalCertFail = 10003,
        SaveLocalCertFail = 10004,
        LocalCertNotExists = 10005,

        BasePageNoCertId = 20000,
        BasePageNoToken = 20001,
        BasePageIvalidCertId = 20002,
        BasePageIvalidToken = 20003,
        BasePageExpired = 20004,
        InvalidCert = 20005,

        /// <summary>
        /// Sits outside every numbered block above.
        /// </summary>
        Unknow = 65535
    }
}
