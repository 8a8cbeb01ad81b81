#if DEBUG 
#define DEBUG_DEBUG
#endif

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Security.Cryptography;
using SecUser.Remote.Entities;


namespace SecUser.Remote.Server
{
    /// <summary>
    /// 业务服务处理器
    /// </summary>
    public class CCertServer
    {
        /// <summary>
        /// RSA解密函数，用以解密申请时的DES密钥
        /// </summary>
        public HandlerRSADecrypt RSADecrypt
        {
            set
            {
                m_RSADecrypt = value;
            }
            get
            {
                return m_RSADecrypt;
            }
        }

        /// <summary>
        /// 证书服务器管理用户证书信息的服务接口
        /// </summary>
        public ISecUser.IUserCertManage UserCertManage
        {
            set
            {
                m_UserCertManage = value;
            }
            get
            {
                return m_UserCertManage;
            }
        }

        /// <summary>
        /// 证书服务器验证用户登录密码的服务接口
        /// </summary>
        public ISecUser.IUserPassword UserPassword
        {
            set
            {
                m_UserPassword = value;
            }
            get
            {
                return m_UserPassword;
            }
        }

        /// <summary>
        /// 证书服务器管理数字证书的服务接口
        /// </summary>
        public ISecUser.ICertManage CertManage
        {
            set
            {
                m_CertManage = value;
            }
            get
            {
                return m_CertManage;
            }
        }

        /// <summary>
        /// 证书服务器的全局配置信息服务接口
        /// </summary> 
        public ISecUser.IGlobalCfg GlobalCfg
        {
            set
            {
                m_GlobalCfg = value;
            }
            get
            {
                return m_GlobalCfg;
            }
        }

        /// <summary>
        /// 处理请求并返回处理结果
        /// </summary>
        public void ProcessMessage(int evt, Object msg, out Object response)
        {
            response = null;
            try
            {
                switch (evt)
                {
                    case T_CertEventNo.EV_TEST:
                        break;
                    case T_CertEventNo.EV_APPLY:
                        ApplyCert((T_Apply)msg, out response);
                        break;
                    case T_CertEventNo.EV_GET_CERT:
                        GetCert((T_GetCert)msg, out response);
                        break;
                    case T_CertEventNo.EV_LOGON:
                        Logon((T_Logon)msg, out response);
                        break;
                    case T_CertEventNo.EV_UPDATE:
                        Update((T_Update)msg, out response);
                        break;
                    case T_CertEventNo.EV_CHECK:
                        Check((T_Check)msg, out response);
                        break;
                    case T_CertEventNo.EV_REVOKE:
                        Revoke((T_Revoke)msg, out response);
                        break;
                    case T_CertEventNo.EV_LOGOUT:
                        Logout((T_Logout)msg, out response);
                        break;
                }
            }
            catch (CertException c)
            {
                //服务器的调用栈不回传给客户端
                response = new T_CertError(c.CertError.Error, c.CertError.ErrMsg);
            }
            catch (Exception)
            {
                //意外异常只回传错误码，不泄露服务器内部信息
                response = new T_CertError(T_CertErrorCode.Unknow);
            }
        }

        /// <summary>
        /// 检查登录信息
        /// </summary>
        private Object CheckLogonInfo(T_LogonInfo logonInfo, out ISecUser.T_UserType userType)
        {
            Debug.Assert(UserCertManage != null);
            Debug.Assert(UserPassword != null);
            Debug.Assert(CertManage != null);
            Debug.Assert(GlobalCfg != null);

            UserCertManage.CertManage = CertManage;
            UserCertManage.GlobalCfg = GlobalCfg;
            RSAParameters rsaParameters;
            string strKey;
            ISecUser.T_CertState certState;
            bool bIsAdmin;
            UserCertManage.GetUserCertInfo(logonInfo.UserName, logonInfo.CertId, 
                out rsaParameters, out strKey, out certState, out bIsAdmin);
            switch (certState)
            {
                case  ISecUser.T_CertState.Applying:
                    throw new CertException(T_CertErrorCode.CertNeedAudit);
                case  ISecUser.T_CertState.Refused:
                    throw new CertException(T_CertErrorCode.CertRefused);
                case ISecUser.T_CertState.Idle:
                    throw new CertException(T_CertErrorCode.CertNotExists);
                case ISecUser.T_CertState.Audited:
                    throw new CertException(T_CertErrorCode.CertNotRelease);
                case ISecUser.T_CertState.Released:
                    break;
                default:
                    throw new CertException(T_CertErrorCode.UnKnowCertState, string.Format("State={0}", certState));
            }
            if (bIsAdmin)
            {
                userType = ISecUser.T_UserType.Admin;
            }
            else
            {
                userType = ISecUser.T_UserType.Normal; 
            }

            if (logonInfo.Identifier != null)
            {
                Debug.Assert(RSADecrypt != null);

                string strDesKey = null;
                if (logonInfo.IdPrivateKey == null)
                {
                    throw new CertException(T_CertErrorCode.NullApplyPKey);
                }

                try
                {
                    strDesKey = Security.RSAEncryption.RSADecryptString(logonInfo.IdPrivateKey, rsaParameters);
                }
                catch
                {
                    throw new CertException(T_CertErrorCode.InvalidApplyPKey);
                }

                try
                {
                    logonInfo.Identifier = CSecurity.DesDecryptString(logonInfo.Identifier, strDesKey);//解密用户身份标识				
                }
                catch
                {
                    throw new CertException(T_CertErrorCode.InvalidApplyRSAKey);
                }


                if (logonInfo.Identifier != strKey)
                {
                    throw new CertException(T_CertErrorCode.InvalidClient);
                }
            }
            String strPassword = Security.RSAEncryption.RSADecryptString(
                logonInfo.Password, rsaParameters);
            Object userId = UserPassword.CheckUserPassword(
                logonInfo.UserName, strPassword);
            if (userId == null)
            {
                throw new CertException(T_CertErrorCode.InvalidUserPwd);
            }
            return userId;
        }

        /// <summary>
        /// 设置登记缓存
        /// </summary>
        private void SetCache(Object userId, int certUserId, T_Logon logon,
            int token, bool isAdmin)
        {
            CUserCache.Remove(logon.LogonInfo.CertId);

            T_CacheUnit cacheUnit = new T_CacheUnit();
            cacheUnit.LogonTime = DateTime.Now;
            cacheUnit.LastVisitTime = DateTime.Now;
            cacheUnit.UserId = userId;
            cacheUnit.CertUserId = certUserId;
            cacheUnit.UserName = logon.LogonInfo.UserName;
            cacheUnit.PrivateKey = logon.PrivateKey;//这里存储的是用户口令解密后的私钥
            cacheUnit.VisitExpired = GlobalCfg.VisitExpired;
            cacheUnit.Token = token;
            cacheUnit.IsAdmin = isAdmin;

            CUserCache.Add(logon.LogonInfo.CertId, cacheUnit);
        }

        /// <summary>
        /// 响应登录请求
        /// </summary>
        private void Logon(T_Logon logon, out Object response)
        {
            T_LogonInfo logonInfo = logon.LogonInfo;
            ISecUser.T_UserType userType;
            Object userId = CheckLogonInfo(logonInfo, out userType);

            int certUserId = UserCertManage.GetCertUserId(
                logonInfo.UserName, userType);

            RSAParameters rsaParameters;
            string strKey;
            ISecUser.T_CertState certState;
            bool bIsAdmin;
            UserCertManage.GetUserCertInfo(logonInfo.UserName, logonInfo.CertId, 
                out rsaParameters, out strKey, out certState, out bIsAdmin);
            switch (certState)
            {
                case ISecUser.T_CertState.Applying:
                    throw new CertException(T_CertErrorCode.CertNeedAudit);
                case ISecUser.T_CertState.Refused:
                    throw new CertException(T_CertErrorCode.CertRefused);
                case ISecUser.T_CertState.Idle:
                    throw new CertException(T_CertErrorCode.CertNotExists);
                case ISecUser.T_CertState.Audited:
                    throw new CertException(T_CertErrorCode.CertNotRelease);
                case ISecUser.T_CertState.Released:
                    break;
                default:
                    throw new CertException(T_CertErrorCode.UnKnowCertState, string.Format("State={0}", certState));
            }
            try
            {
                logon.PrivateKey = Security.RSAEncryption.RSADecryptString(
                    logon.PrivateKey, rsaParameters);
            }
            catch
            {
                throw new CertException(T_CertErrorCode.InvalidApplyPKey);
            }

            //各种检查均完成，现在可以清除旧缓存，生成用户缓存信息
            T_LogonAck logonAck = new T_LogonAck();
            if (bIsAdmin)
            {
                logonAck.NextUrl = GlobalCfg.AdminHomePage;
            }
            else
            {
                logonAck.NextUrl = GlobalCfg.HomePage;
            }
            logonAck.Token = NextToken(1, 65535);
            logonAck.IsAdmin = bIsAdmin;

            SetCache(userId, certUserId, logon, logonAck.Token - 1, bIsAdmin);

            response = logonAck;
        }

        /// <summary>
        /// 生成 [minValue, maxValue) 范围内的随机令牌
        /// </summary>
        private static int NextToken(int minValue, int maxValue)
        {
            uint range = (uint)(maxValue - minValue);
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] data = new byte[4];
            uint value;
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                do
                {
                    rng.GetBytes(data);
                    value = BitConverter.ToUInt32(data, 0);
                } while (value >= limit);
            }
            return minValue + (int)(value % range);
        }

        /// <summary>
        /// 响应退出登录请求
        /// </summary> 
        private void Logout(T_Logout logout, out Object response)
        {
            response = null;
            CUserCache.Logout(logout.CertId, logout.Token);
        }

        /// <summary>
        /// 响应校验证书请求
        /// </summary> 
        private void Check(T_Check check, out Object response)
        {
            response = null;

            T_LogonInfo logonInfo = check.LogonInfo;
            ISecUser.T_UserType userType;
            Object userId = CheckLogonInfo(logonInfo, out userType);

            if (check.Opr == T_Opr.Backup || check.Opr == T_Opr.Restore)
            {
                userId = UserCertManage.GetCertUserId(logonInfo.UserName, userType);
                if (!UserCertManage.GetCanBackRestoreCert((int)userId))
                {
                    throw new CertException(T_CertErrorCode.CannotBackupRestore);
                }
            }
        }

        /// <summary>
        /// 响应更新证书请求
        /// </summary> 
        private void Update(T_Update update, out Object response)
        {
            T_LogonInfo logonInfo = update.LogonInfo;
            ISecUser.T_UserType userType;
            Object userId = CheckLogonInfo(logonInfo, out userType);

            int certId = UserCertManage.UpdateCert(update);
            T_UpdateAck ack = new T_UpdateAck();
            ack.CertId = certId;
            response = ack;
        }

        /// <summary>
        /// 响应撤销证书请求
        /// </summary>
        private void Revoke(T_Revoke revoke, out Object response)
        {
            response = null;//没有返回数据，仅表示撤消成功
            T_LogonInfo logonInfo = revoke.LogonInfo;
            ISecUser.T_UserType userType;
            Object userId = CheckLogonInfo(logonInfo, out userType);

            UserCertManage.RemoveCert(logonInfo.CertId);
        }

        /// <summary>
        /// 响应申请请求
        /// </summary>
        private void ApplyCert(T_Apply applyInfo, out Object response)
        {
            Debug.Assert(UserCertManage != null);
            Debug.Assert(UserPassword != null);
            Debug.Assert(CertManage != null);
            Debug.Assert(GlobalCfg != null);

            if (applyInfo.Identifier != null)
            {
                Debug.Assert(RSADecrypt != null);

                string strDesKey = null;
                if (applyInfo.IdPrivateKey == null)
                {
                    throw new CertException(T_CertErrorCode.NullApplyPKey);
                }

                try
                {
                    strDesKey = RSADecrypt(applyInfo.IdPrivateKey);
                }
                catch
                {
                    throw new CertException(T_CertErrorCode.InvalidApplyPKey);
                }

                try
                {
                    applyInfo.Identifier = CSecurity.DesDecryptString(applyInfo.Identifier, strDesKey);//解密用户身份标识				
                }
                catch
                {
                    throw new CertException(T_CertErrorCode.InvalidApplyRSAKey);
                }
            }

            Object userId = UserPassword.CheckUserPassword(
                applyInfo.UserName, applyInfo.Password);
            if (userId == null)
            {
                response = new T_CertError(T_CertErrorCode.InvalidUserPwd);
                return;
            }

            UserCertManage.CertManage = CertManage;
            UserCertManage.GlobalCfg = GlobalCfg;

            T_ApplyAck ack = new T_ApplyAck();
            ack.CertId = UserCertManage.Apply(applyInfo);
            response = ack;
        }

        /// <summary>
        /// 响应下载证书请求
        /// </summary>
        private void GetCert(T_GetCert getCert, out Object response)
        {
            Debug.Assert(UserCertManage != null);
            Debug.Assert(UserPassword != null);
            Debug.Assert(CertManage != null);
            Debug.Assert(GlobalCfg != null);


            if (getCert.Identifier != null)
            {
                Debug.Assert(RSADecrypt != null);

                string strDesKey = null;
                if (getCert.IdPrivateKey == null)
                {
                    throw new CertException(T_CertErrorCode.NullApplyPKey);
                }

                try
                {
                    strDesKey = RSADecrypt(getCert.IdPrivateKey);
                }
                catch
                {
                    throw new CertException(T_CertErrorCode.InvalidApplyPKey);
                }

                try
                {
                    getCert.Identifier = CSecurity.DesDecryptString(getCert.Identifier, strDesKey);//解密用户身份标识				
                }
                catch
                {
                    throw new CertException(T_CertErrorCode.InvalidApplyRSAKey);
                }
            }

            Object userId = UserPassword.CheckUserPassword(getCert.UserName, getCert.Password);
            if (userId == null)
            {
                response = new T_CertError(T_CertErrorCode.InvalidUserPwd);
                return;
            }

            UserCertManage.CertManage = CertManage;
            UserCertManage.GlobalCfg = GlobalCfg;

            response = UserCertManage.GetCert(getCert);
        }

        /// <summary>
        /// RSA解密函数
        /// </summary>
        private HandlerRSADecrypt m_RSADecrypt;

        /// <summary>
        /// 管理证书信息的服务接口
        /// </summary>
        private ISecUser.IUserCertManage m_UserCertManage;

        /// <summary>
        /// 管理用户密码信息的服务接口
        /// </summary>
        private ISecUser.IUserPassword m_UserPassword;

        /// <summary>
        /// 证书服务器管理数字证书的服务接口
        /// </summary>
        private ISecUser.ICertManage m_CertManage;

        /// <summary>
        /// 证书服务器的全局配置信息服务接口
        /// </summary>
        private ISecUser.IGlobalCfg m_GlobalCfg;
    }
}
