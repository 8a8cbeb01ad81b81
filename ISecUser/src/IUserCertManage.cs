/*
 * Declares the contract for managing users and their certificates. Apply, GetCert and UpdateCert
 * take request types from SecUser.Remote.Entities, and the other methods read or change users,
 * per-user settings and certificate states by integer ID. An implementation is given its
 * ICertManage and IGlobalCfg through the two settable properties.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using SecUser.Remote.Entities;

namespace ISecUser {
    public interface IUserCertManage {
        /// <summary>
        /// 证书管理接口实现
        /// </summary>
        ICertManage CertManage { get; set; }

        /// <summary>
        /// 全局配置值实现
        /// </summary>
        IGlobalCfg GlobalCfg { get; set; }

        int Apply(T_Apply applyInfo);
        T_GetCertAck GetCert(T_GetCert getCert);
        int UpdateCert(T_Update update);

        /// <summary>
        /// The lookup key is a user name plus a T_UserType, and the result is the integer user ID
        /// that the per-user methods below take.
        /// </summary>
        int GetCertUserId(string userName, T_UserType userType);
        /// <summary>
        /// Returns several results through out parameters: the RSA private key in the same
        /// RSAParameters form that ICertManage.CreateX509Cert gives out, the identifier, the
        /// T_CertState, and an admin flag.
        /// </summary>
        void GetUserCertInfo(string userName, int certId, out System.Security.Cryptography.RSAParameters privateKey,out string identifier, out T_CertState certState, out bool isAdmin);

        void SetUserCertCount(int userId, int count);
        int GetUserCertCount(int userId);

        void SetArtificialAudit(int userId, bool needAudit);
        bool GetArtificialAudit(int userId);

        void SetMustNeedIdentifer(int userId, bool needIdentifer);
        bool GetMustNeedIdentifer(int userId);

        void SetCanBackRestoreCert(int userId, bool can);
        bool GetCanBackRestoreCert(int userId);

        void SetCertPeriodDays(int userId, int periodDays);
        int GetCertPeriodDays(int userId);

        T_UserInfo GetUserInfo(int userId);

        /// <summary>
        /// The condition string comes with its own list of SqlParameter objects, pageNo and
        /// pageLength pick one page, and count is an extra out value.
        /// </summary>
        List<T_UserListInfo> SearchUserInfos(string condition, List<System.Data.SqlClient.SqlParameter> parameters, string orderBy, int pageNo, int pageLength, out int count);

        List<T_UserCertListInfo> GetUserCertList(int userId);

        T_UserCertInfo GetCertInfo(int certId);

        void RemoveUser(int userId);
        void RemoveCert(int certId);

        /// <summary>
        /// States are T_CertState values, where Refused is 255 rather than following on from
        /// Released.
        /// </summary>
        void SetCertState(int certId, T_CertState state);
    }
}
