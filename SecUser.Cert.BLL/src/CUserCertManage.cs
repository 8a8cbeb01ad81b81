/*
 * Manages users' digital certificates kept in the R_User, R_UserCert and R_UserCfg tables:
 * applying for, fetching, renewing, changing the state of and deleting certificates, plus per-user
 * settings and user listings. A new certificate row starts as Applying (awaiting manual audit) or
 * Audited, and moves to Released the first time its holder fetches it through GetCert. Apply and
 * UpdateCert both end in CreateUserCert, which chooses the start state, inserts the row to get its
 * CertId, then builds the X509 certificate through CertManage and stores it with its private key.
 * Per-user settings are named integer rows in R_UserCfg that fall back to GlobalCfg when absent.
 * Writes run inside a TransactionManager that is committed on success and rolled back on any
 * exception, and CertManage and GlobalCfg must be assigned before use.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using Security;
using ISecUser;
using SecUser.Cert.DAL.Data;
using SecUser.Cert.DAL.Entities;
using SecUser.Remote.Entities;
using System.Collections;
using System.Data.SqlClient;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace SecUser.Cert.BLL
{
    /// <summary>
    /// 证书管理与验证服务类.负责数字证书的签发、审核、下发、状态变迁、验证及用户基本信息管理，用户的增加、删除和证书印章审计功能。
    /// </summary>
    public class CUserCertManage:ISecUser.IUserCertManage
    {
        #region Fields

        private const string USER_CERT_COUNT = "UserCertCount";
        /// <summary>
        /// These strings are FieldName keys for per-user rows in R_UserCfg; each Set method upserts
        /// one row per UserId and key, and the matching Get falls back to GlobalCfg when the row or
        /// its IntValue is missing.
        /// </summary>
        private const string MUST_NEED_IDENTIFER = "MustNeedIdentifer";
        private const string ARTIFICIAL_AUDIT = "ArtificialAudit";
        private const string CAN_BACK_RESTORE_CERT = "CanBackRestoreCert";
        private const string CERT_PERIOD_DAYS = "CertPeriodDays";
        /// <summary>
        /// Builds the X509 certificate and key pair in CreateUserCert; it must be set through
        /// CertManage before Apply or UpdateCert run.
        /// </summary>
        private ICertManage m_CertManage;
        /// <summary>
        /// Supplies every default used when a user or setting row is missing: quota, audit,
        /// identifier, backup, validity days, and also the certificate subject.
        /// </summary>
        private IGlobalCfg m_GlobalCfg;
        #endregion
        #region Property Accessors


        /// <summary>
        /// ICertManage接口的实现
        /// </summary>
        public ICertManage CertManage
        {
            get{return m_CertManage;}
            set{m_CertManage = value;}
        }

        /// <summary>
        /// IGlobalCfg接口的实现
        /// </summary>
        public IGlobalCfg GlobalCfg
        {
            get { return m_GlobalCfg; }
            set { m_GlobalCfg = value; }
        }

        #endregion

        #region  Contructors

        /// <summary>
        /// Does no setup; callers must assign CertManage and GlobalCfg afterwards, since most
        /// methods read them and the asserts that check them only run in Debug builds.
        /// </summary>
        public CUserCertManage():base()
        {
        }

        #endregion

        /// <summary>
        /// 用户申请数字证书
        /// </summary>
        /// <param name="applyInfo">用户申请信息</param>
        /// <returns>数字证书的ID</returns>
        public int Apply(T_Apply applyInfo)
        {
            Debug.Assert(CertManage != null);
            Debug.Assert(GlobalCfg != null);

            string userName = applyInfo.UserName;
            bool isAdmin = applyInfo.IsAdmin;

            // 用户类型
            T_UserType userType;
            // The user row is looked up by name and type together, so an admin application never
            // matches a Normal user of the same name.
            if (isAdmin)
            {
                userType = T_UserType.Admin;
            }
            else
            {
                userType = T_UserType.Normal;
            }

            // 检查用户是否存在
            R_User user = null;
            // Lookup, possible user creation, quota check and certificate creation share one
            // transaction, so a failed step leaves neither a new user nor a half-built certificate
            // row.
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            
            try
            {
                user = DataRepository.R_UserProvider.GetByUserNameUserType(tm, userName, (int)userType);
                // A missing user is created with the global default quota, so a first application
                // only fails the quota check below if that default is zero or less.
                if (null == user)
                {
                    // 可能新增用户
                    user = CreateUser(tm, userName, userType);
                }

                // 增加此用户的数字证书
                DataSet ds = DataRepository.Provider.ExecuteDataSet(tm, CommandType.Text, string.Format(
                    "select count(*) as cnt from R_UserCert where UserId = {0}", user.UserId));
                // The count covers certificates in every state. Example: CertCount 3 with 3
                // existing rows gives 3 >= 3 and throws NoApplicableCert; with 2 rows a new
                // certificate is created.
                if ((int)ds.Tables[0].Rows[0]["cnt"] >= user.CertCount)
                {
                    // 用户证书额度已满
                    throw new CertException(T_CertErrorCode.NoApplicableCert);
                }

                // Returns the CertId of the new row; its state may be Applying, in which case
                // GetCert cannot hand it out yet.
                int result = CreateUserCert(tm, user.UserId, applyInfo);
                tm.Commit();
                return result;
            }
            catch (CertException err)
            {
                tm.Rollback();
                // Copies the exception's stack trace into its CertError payload so the trace
                // travels with the error object after the rollback.
                err.CertError.StackTrace = err.StackTrace;
                throw err;
            }
            catch
            {
                // Any other failure also rolls back and then propagates unchanged.
                tm.Rollback();
                throw;
            }
        }

        /// <summary>
        /// 申请者取得数字证书
        /// </summary>
        ///<param name="getCert">取证书所需要的数据</param>
        /// <returns>数字证书</returns>
        public T_GetCertAck GetCert(T_GetCert getCert)
        {
            Debug.Assert(CertManage != null);
            Debug.Assert(GlobalCfg != null);
            
            string userName;
            int certId = getCert.CertId;
            userName = getCert.UserName;

            int count = 0;
            // Single quotes in the name are doubled so the name stays inside the SQL string
            // literal; CertId is an int and is inlined as is.
            string condition =
                string.Format(
                    "UserName='{0}' and CertId = {1}",
                    userName.Replace("'", "''"),
                    certId);
            // Fetches at most one row (page 0, size 1); a CertId belonging to another user finds
            // no row and gives the same CertNotExists error as a missing one.
            VList<V_UserCert> items =
                DataRepository.Provider.V_UserCertProvider.GetPaged(condition, "", 0, 1, out count);
            if (items.Count == 0)
            {
                // 找不到用户的数字证书
                throw new CertException(T_CertErrorCode.CertNotExists);
            }

            V_UserCert vCert = items[0];

            // The identifier is only compared when the caller supplies one; a null Identifier
            // skips the check even for certificates that store one.
            if (getCert.Identifier != null && getCert.Identifier != vCert.Identifier)
            {
                throw new CertException(T_CertErrorCode.MustNeedIdentifer);
            }

            int state = vCert.CertState;
            T_GetCertAck result = new T_GetCertAck();
            // Only Audited and Released certificates hand out their data; Applying and Idle both
            // report CertNotExists so the caller cannot tell them apart, while Refused has its own
            // code.
            switch (state)
            {
                case (int)T_CertState.Applying:
                    // 数字证书还没有审核
                    throw new CertException(T_CertErrorCode.CertNotExists);
                case (int)T_CertState.Refused:
                    // 数字证书未通过审核
                    throw new CertException(T_CertErrorCode.CertRefused);
                case (int)T_CertState.Idle:
                    // 数字证书已经注销
                    throw new CertException(T_CertErrorCode.CertNotExists);
                case (int)T_CertState.Audited:
                case (int)T_CertState.Released:
                    // 获取下发证书
                    result.CertData = vCert.CertData;
                    break;
                // A stored state outside the known values is reported as UnKnowCertState with the
                // number in the message.
                default:
                    throw new CertException(T_CertErrorCode.UnKnowCertState, string.Format("State={0}", state));
            }

            // The first successful fetch of an Audited certificate marks it Released; later
            // fetches find Released and return the same data without writing.
            if (state == (int)T_CertState.Audited)
            {
                // 更改用户的证书状态,的无异常状态
                TransactionManager tm = DataRepository.Provider.CreateTransaction();
                tm.BeginTransaction();
                try
                {
                    R_UserCert entity =
                        DataRepository.Provider.R_UserCertProvider.GetByCertId(tm, certId);
                    // If the row vanished between the read and this lookup, nothing is updated and
                    // the data is still returned.
                    if (entity != null)
                    {
                        entity.CertState = (int)T_CertState.Released;
                        DataRepository.Provider.R_UserCertProvider.Update(tm, entity);
                    }
                    tm.Commit();
                }
                catch (Exception err)
                {
                    tm.Rollback();
                    throw new CertException(T_CertErrorCode.UpdateCertStateFail, err.Message, err.StackTrace);
                }
            }

            return result;
        }

        /// <summary>
        /// 取用户的数字证书信息
        /// </summary>
        ///<param name="userName">用户名</param>
        ///<param name="certId">证书Id</param>
        public void GetUserCertInfo(string userName, int certId, out RSAParameters privateKey, out string identifier, out T_CertState certState, out bool isAdmin)
        {
            Debug.Assert(CertManage != null);
            Debug.Assert(GlobalCfg != null);
            int count = 0;

            // 用户是否存在
            string condition =
                string.Format(
                    "UserName='{0}'",
                    userName.Replace("'", "''"));
            // The first query on the name alone separates an unknown user (UserNotExists) from a
            // known user with a wrong CertId (CertNotExists).
            VList<V_UserCert> items =
                DataRepository.Provider.V_UserCertProvider.GetPaged(condition, "", 0, 1, out count);
            if (items.Count == 0)
            {
                // 用户未知
                throw new CertException(T_CertErrorCode.UserNotExists);
            }

            // The second query adds the CertId; a miss here means the user was found but not this
            // certificate.
            condition =
                string.Format(
                    "UserName='{0}' and CertId = {1}",
                    userName.Replace("'", "''"),
                    certId);
            items =
                DataRepository.Provider.V_UserCertProvider.GetPaged(condition, "", 0, 1, out count);
            if (items.Count == 0)
            {
                // 找不到用户的数字证书
                throw new CertException(T_CertErrorCode.CertNotExists);
            }

            V_UserCert vCert = items[0];
            // Unlike GetCert, no state rule is applied here: the state is returned and the caller
            // judges it.
            isAdmin = vCert.UserType == (int)T_UserType.Admin;
            try
            {
                certState = (T_CertState)vCert.CertState;
            }
            catch
            {
                throw new CertException(T_CertErrorCode.UnKnowCertState, string.Format("State={0}", vCert.CertState));
            }
            identifier = vCert.Identifier;
            try
            {
                // The stored key string is parsed back into RSAParameters; a string that cannot be
                // parsed is reported as InvalidRSAPKey instead of the parser's own exception.
                privateKey = RSAEncryption.MakeKeyFromString(vCert.PrivateKey);
            }
            catch
            {
                throw new CertException(T_CertErrorCode.InvalidRSAPKey);
            }
        }

        /// <summary>
        /// 更新数字证书
        /// </summary>
        /// <param name="update">更新证书时所需要的数据</param>
        /// <returns>新证书ID</returns>
        public int UpdateCert(T_Update update)
        {
            Debug.Assert(CertManage != null);
            Debug.Assert(GlobalCfg != null);

            string userName = update.LogonInfo.UserName;

            bool isAdmin;

            // Reuses GetCert to validate the old certificate: it must exist for this user, match a
            // supplied identifier and be Audited or Released; GetCert may already commit Audited
            // to Released in its own transaction before the renewal transaction starts.
            T_GetCert getCert = new T_GetCert();
            getCert.CertId = update.LogonInfo.CertId;
            getCert.Identifier = update.LogonInfo.Identifier;
            getCert.IdPrivateKey = update.LogonInfo.IdPrivateKey;
            getCert.Password = update.LogonInfo.Password;
            getCert.UserName = update.LogonInfo.UserName;
            T_GetCertAck getCertAck = GetCert(getCert);
            // The old certificate is parsed only to carry its FriendlyName over to the new one.
            X509Certificate2 cert = X509Certificate.StringToCert(getCertAck.CertData);

            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            int count = 0;
            try
            {
                // 取用户信息
                ParaWhereString pws = new ParaWhereString();
                List<SqlParameter> para = new List<SqlParameter>();
                para.Add(new SqlParameter("UserName", userName));
                para.Add(new SqlParameter("CertId", update.LogonInfo.CertId));
                string condition =pws.GetWhereString(
                          "UserName = @UserName and CertId = @CertId",para);

                VList<V_UserCert> items =
                    DataRepository.V_UserCertProvider.GetPaged(tm , condition, "", 0, 1, out count);
                // Reached only if the row disappeared after GetCert succeeded, since GetCert
                // already threw for a missing certificate.
                if (items.Count <= 0)
                {
                    throw new CertException(T_CertErrorCode.UserNotExists);
                }

                // The old certificate row is deleted before the new one is created, so the user's
                // number of certificates stays the same and Apply's quota check is not repeated.
                V_UserCert vCert = items[0];

                // 删除原证书
                DataRepository.Provider.ExecuteNonQuery(tm, CommandType.Text, string.Format(
                    "delete R_UserCert where UserId = {0} and CertId = {1}",
                    vCert.UserId,
                    update.LogonInfo.CertId));

                // The admin flag comes from the stored user, not the caller, and decides how
                // CreateUserCert picks the new certificate's state.
                isAdmin = (vCert.UserType == (int)T_UserType.Admin);

                // 申请新证书
                T_Apply apply = new T_Apply();
                // Identifier, key and password come from the logon info; an admin renewal while
                // more than one admin user exists goes back to Applying and must be audited again.
                apply.FriendName = cert.FriendlyName;
                apply.Identifier = update.LogonInfo.Identifier;
                apply.IdPrivateKey = update.LogonInfo.IdPrivateKey;
                apply.IsAdmin = isAdmin;
                apply.Password = update.LogonInfo.Password;
                apply.UserName = update.LogonInfo.UserName;
                // Returns the new CertId; the old CertId no longer exists once this commits.
                int result= CreateUserCert(tm, vCert.UserId, apply);
                tm.Commit();
                return result;
            }
            catch (CertException err)
            {
                tm.Rollback();
                err.CertError.StackTrace = err.StackTrace;
                throw err;
            }
            catch
            {
                tm.Rollback();
                throw;
            }
        }


        /// <summary>
        /// 取用户Id
        /// </summary>
        ///<param name="userName">用户名</param>
        ///<param name="userType">用户类型</param>
        /// <returns>用户Id</returns>
        public int GetCertUserId(string userName, T_UserType userType)
        {
            // Looks up by name and type outside any transaction; the error detail carries both
            // values so the caller can see which pair was missing.
            R_User user = DataRepository.R_UserProvider.GetByUserNameUserType(userName, (int)userType);
            if(null == user)
            {
                //没有该证书用户
                throw new CertException(T_CertErrorCode.UserNotExists, string.Format("UserName={0} type={1}", userName, userType));
            }

            return user.UserId;
        }



        /// <summary>
        /// 设置用户证书的额度
        /// </summary>
        ///<param name="userId">用户Id</param>
        ///<param name="count">证书数量</param>
        public void SetUserCertCount(int userId, int count)
        {
            // Checked only in Debug builds; in Release a zero or negative quota is stored, and
            // Apply's test count >= CertCount then rejects every new certificate, since 0 >= 0
            // holds.
            Debug.Assert(count > 0);

            R_User user = DataRepository.R_UserProvider.GetByUserId(userId);
            if (user == null)
            {
                // 找不到用户
                throw new CertException(T_CertErrorCode.UserNotExists);
            }
            user.CertCount = count;
            DataRepository.R_UserProvider.Update(user);
        }

        /// <summary>
        /// 取用户证书的额度
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>证书数量</returns>
        public int GetUserCertCount(int userId)
        {
            Debug.Assert(GlobalCfg != null);

            R_User user = DataRepository.R_UserProvider.GetByUserId(userId);
            if (user == null)
            {
                // An unknown user gets the global default, the same quota CreateUser assigns when
                // Apply first creates that user.
                return GlobalCfg.DefaultCertCount;
            }
            return user.CertCount;
        }



        /// <summary>
        /// 设置证书是否需要人工审计
        /// </summary>
        ///<param name="userId">用户Id</param>
        ///<param name="needAudit">是否需要</param>
        public void SetArtificialAudit(int userId, bool needAudit)
        {

            // Upserts one R_UserCfg row keyed by the user and the ARTIFICIAL_AUDIT name, storing 1
            // or 0.
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            try
            {
                R_User user = DataRepository.R_UserProvider.GetByUserId(tm, userId);
                // Admins are skipped because the audit getters always report true for them; the
                // open transaction is rolled back before returning. An unknown userId leaves user
                // null, and the resulting exception is rewrapped below as SetUserCfgFail.
                if (user.UserType == (int)T_UserType.Admin)
                {
                    // 管理员用户不设置此项
                    tm.Rollback();
                    return;
                }

                R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(tm, userId, ARTIFICIAL_AUDIT);
                if (cfg == null)
                {
                    cfg = new R_UserCfg();
                    cfg.UserId = userId;
                    cfg.FieldName = ARTIFICIAL_AUDIT;
                    cfg.IntValue = needAudit ? 1 : 0;
                    DataRepository.R_UserCfgProvider.Insert(tm, cfg);
                }
                else
                {
                    cfg.IntValue = needAudit ? 1 : 0;
                    DataRepository.R_UserCfgProvider.Update(tm, cfg);
                }
                tm.Commit();
            }
            catch (Exception err)
            {
                // Every failure, a CertException included, is rewrapped as SetUserCfgFail with the
                // original message and trace.
                tm.Rollback();
                throw new CertException(T_CertErrorCode.SetUserCfgFail, err.Message, err.StackTrace);
            }
        }

        /// <summary>
        /// 取证书是否需要人工审计
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>返回证书是否需要人工审计</returns>
        private bool GetArtificialAudit(TransactionManager tm, int userId)
        {
            // Same rule as the public overload but every read goes through tm, so CreateUserCert
            // can call it inside its open transaction.
            Debug.Assert(GlobalCfg != null);
            R_User user = DataRepository.R_UserProvider.GetByUserId(tm, userId);
            // Admins always need audit, whatever is stored for them.
            if (user.UserType == (int)T_UserType.Admin)
            {
                // 管理员用户始终返回需要审计
                return true;
            }

            // A stored value wins: zero means false and any other number true, so a row holding 2
            // counts as true; a missing row or a null IntValue falls back to
            // GlobalCfg.ArtificialAudit.
            R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(tm, userId, ARTIFICIAL_AUDIT);
            if (cfg == null)
            {
                return GlobalCfg.ArtificialAudit;
            }
            else
            {
                if (!cfg.IntValue.HasValue)
                {
                    return GlobalCfg.ArtificialAudit;
                }
                return cfg.IntValue.Value != 0;
            }
        }

        /// <summary>
        /// 取证书是否需要人工审计
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>返回证书是否需要人工审计</returns>
        public bool GetArtificialAudit(int userId)
        {
            // Reads outside any transaction; admins always get true, others follow their stored
            // row or the global default as in the private overload.
            Debug.Assert(GlobalCfg != null);
            R_User user = DataRepository.R_UserProvider.GetByUserId(userId);
            if (user.UserType == (int)T_UserType.Admin)
            {
                // 管理员用户始终返回需要审计
                return true;
            }

            R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(userId, ARTIFICIAL_AUDIT);
            if (cfg == null)
            {
                return GlobalCfg.ArtificialAudit;
            }
            else
            {
                if (!cfg.IntValue.HasValue)
                {
                    return GlobalCfg.ArtificialAudit;
                }
                return cfg.IntValue.Value != 0;
            }
        }

        /// <summary>
        /// 设置证书是否必须携带身份证
        /// </summary>
        ///<param name="userId">用户Id</param>
        ///<param name="needIdentifer">是否必须携带身份证</param>
        public void SetMustNeedIdentifer(int userId, bool needIdentifer)
        {
            // Unlike SetArtificialAudit there is no admin exception: the value applies to any
            // user, and CreateUserCert consults it for admin applications too.
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            try
            {
                R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(tm, userId, MUST_NEED_IDENTIFER);
                if (cfg == null)
                {
                    cfg = new R_UserCfg();
                    cfg.UserId = userId;
                    cfg.FieldName = MUST_NEED_IDENTIFER;
                    cfg.IntValue = needIdentifer ? 1 : 0;
                    DataRepository.R_UserCfgProvider.Insert(tm, cfg);
                }
                else
                {
                    cfg.IntValue = needIdentifer ? 1 : 0;
                    DataRepository.R_UserCfgProvider.Update(tm, cfg);
                }
                tm.Commit();
            }
            catch (Exception err)
            {
                tm.Rollback();
                throw new CertException(T_CertErrorCode.SetUserCfgFail, err.Message, err.StackTrace);
            }
        }

        /// <summary>
        /// 取证书是否必须携带身份证
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>返回证书是否必须携带身份证</returns>
        private bool GetMustNeedIdentifer(TransactionManager tm, int userId)
        {
            // Used by CreateUserCert only when the application carries no identifier; a true
            // result then blocks the application with MustNeedIdentifer.
            Debug.Assert(GlobalCfg != null);

            // A missing row or null IntValue falls back to GlobalCfg.MustNeedIdentifer; otherwise
            // any nonzero value means an identifier is required.
            R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(tm, userId, MUST_NEED_IDENTIFER);
            if (cfg == null)
            {
                return GlobalCfg.MustNeedIdentifer;
            }
            else
            {
                if (!cfg.IntValue.HasValue)
                {
                    return GlobalCfg.MustNeedIdentifer;
                }
                return cfg.IntValue.Value != 0;
            }
        }

        /// <summary>
        /// 取证书是否必须携带身份证
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>返回证书是否必须携带身份证</returns>
        public bool GetMustNeedIdentifer(int userId)
        {
            // Transaction-free twin of the overload above with the same fallback rules.
            Debug.Assert(GlobalCfg != null);

            R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(userId, MUST_NEED_IDENTIFER);
            if (cfg == null)
            {
                return GlobalCfg.MustNeedIdentifer;
            }
            else
            {
                if (!cfg.IntValue.HasValue)
                {
                    return GlobalCfg.MustNeedIdentifer;
                }
                return cfg.IntValue.Value != 0;
            }
        }

        /// <summary>
        /// 设置证书是否可以回备和恢复
        /// </summary>
        ///<param name="userId">用户Id</param>
        ///<param name="can">是否可以回备和恢复</param>
        public void SetCanBackRestoreCert(int userId, bool can)
        {
            // Stores the flag as 1 or 0 under CAN_BACK_RESTORE_CERT; within this class it is read
            // back only by GetCanBackRestoreCert.
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            try
            {
                R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(tm, userId, CAN_BACK_RESTORE_CERT);
                if (cfg == null)
                {
                    cfg = new R_UserCfg();
                    cfg.UserId = userId;
                    cfg.FieldName = CAN_BACK_RESTORE_CERT;
                    cfg.IntValue = can ? 1 : 0;
                    DataRepository.R_UserCfgProvider.Insert(tm, cfg);
                }
                else
                {
                    cfg.IntValue = can ? 1 : 0;
                    DataRepository.R_UserCfgProvider.Update(tm, cfg);
                }
                tm.Commit();
            }
            catch (Exception err)
            {
                tm.Rollback();
                throw new CertException(T_CertErrorCode.SetUserCfgFail, err.Message, err.StackTrace);
            }
        }

        /// <summary>
        /// 取证书是否可以回备和恢复
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>返回证书是否可以回备和恢复</returns>
        public bool GetCanBackRestoreCert(int userId)
        {
            Debug.Assert(GlobalCfg != null);

            // A missing row or null IntValue falls back to GlobalCfg.CanBackRestoreCert; any
            // nonzero stored value means allowed.
            R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(userId, CAN_BACK_RESTORE_CERT);
            if (cfg == null)
            {
                return GlobalCfg.CanBackRestoreCert;
            }
            else
            {
                if (!cfg.IntValue.HasValue)
                {
                    return GlobalCfg.CanBackRestoreCert;
                }
                return cfg.IntValue.Value != 0;
            }
        }



        /// <summary>
        /// 设置用户证书的有效期
        /// </summary>
        ///<param name="userId">用户Id</param>
        ///<param name="periodDays">有效期天数</param>
        public void SetCertPeriodDays(int userId, int periodDays)
        {
            // Checked only in Debug builds; in Release a zero or negative value is stored, and
            // CreateUserCert then builds a certificate whose end date is not after its start date.
            Debug.Assert(periodDays > 0);
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            try
            {
                // Stores the number of days itself, not a 0/1 flag.
                R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(tm, userId, CERT_PERIOD_DAYS);
                if (cfg == null)
                {
                    cfg = new R_UserCfg();
                    cfg.UserId = userId;
                    cfg.FieldName = CERT_PERIOD_DAYS;
                    cfg.IntValue = periodDays;
                    DataRepository.R_UserCfgProvider.Insert(tm, cfg);
                }
                else
                {
                    cfg.IntValue = periodDays;
                    DataRepository.R_UserCfgProvider.Update(tm, cfg);
                }
                tm.Commit();
            }
            catch (Exception err)
            {
                tm.Rollback();
                throw new CertException(T_CertErrorCode.SetUserCfgFail, err.Message, err.StackTrace);
            }
        }

        /// <summary>
        /// 取用户证书的有效期
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>用户证书的有效期天数</returns>
        private int GetCertPeriodDays(TransactionManager tm, int userId)
        {
            // Read by CreateUserCert inside its transaction to set the new certificate's validity;
            // a stored value is returned unchanged.
            Debug.Assert(GlobalCfg != null);

            R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(tm, userId, CERT_PERIOD_DAYS);
            if (cfg == null)
            {
                return GlobalCfg.CertPeriodDays;
            }
            else
            {
                if (!cfg.IntValue.HasValue)
                {
                    return GlobalCfg.CertPeriodDays;
                }
                // Example: a stored 365 makes a certificate valid from now until now plus 365
                // days; a missing row uses GlobalCfg.CertPeriodDays instead.
                return cfg.IntValue.Value;
            }
        }

        /// <summary>
        /// 取用户证书的有效期
        /// </summary>
        ///<param name="userId">用户Id</param>
        /// <returns>用户证书的有效期天数</returns>
        public int GetCertPeriodDays(int userId)
        {
            // Transaction-free version with the same fallback to GlobalCfg.CertPeriodDays.
            Debug.Assert(GlobalCfg != null);

            R_UserCfg cfg = DataRepository.R_UserCfgProvider.GetByUserIdFieldName(userId, CERT_PERIOD_DAYS);
            if (cfg == null)
            {
                return GlobalCfg.CertPeriodDays;
            }
            else
            {
                if (!cfg.IntValue.HasValue)
                {
                    return GlobalCfg.CertPeriodDays;
                }
                return cfg.IntValue.Value;
            }
        }



        /// <summary>
        /// 取某个用户的基本信息
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns>用户信息</returns>
        public T_UserInfo GetUserInfo(int userId)
        {
            // Counts the user's rows in V_UserCert as the current certificate count; this runs
            // before the existence check, so an unknown user still costs this query before
            // UserNotExists is thrown.
            string sql = string.Format(
                @"select count(userId) Cnt  from V_UserCert where userid = {0} ",
                userId);
            DataSet ds = DataRepository.Provider.ExecuteDataSet(CommandType.Text, sql);

            R_User user = DataRepository.R_UserProvider.GetByUserId(userId);
            if (user == null)
            {
                // 找不到用户
                throw new CertException(T_CertErrorCode.UserNotExists);
            }

            T_UserInfo result = new T_UserInfo();
            // CertCount is the number in use, MaxCertCount the quota that Apply checks against.
            result.CertCount=(int)ds.Tables[0].Rows[0]["Cnt"];
            result.MaxCertCount = user.CertCount;
            result.UserId = user.UserId;
            result.UserName = user.UserName;
            result.UserType =(ISecUser.T_UserType)user.UserType;
            return result;
        }

        /// <summary>
        /// 搜索符合条件的用户IDs
        /// </summary>
        ///<param name="condition">条件表达式</param>
        ///<param name="parameters">Sql参数列表</param>
        ///<param name="orderBy">排序表达式</param>
        ///<param name="pageNo">第几页</param>
        ///<param name="pageLength">页大小</param>
        ///<param name="count">结果总数量</param>
        /// <returns>符合条件的用户Ids</returns>
        public List<T_UserListInfo> SearchUserInfos(string condition, List<SqlParameter> parameters, string orderBy, int pageNo, int pageLength, out int count)
        {
            // Only user columns are selected, so each page row stands for one user whichever
            // source is used.
            string strColumn = "UserId, UserName, UserType, CertCount";
            string strTable;
            bool bFind = false;
            // A parameter named CertState, with or without a leading @ and in any letter case,
            // switches the source to V_UserCert so the condition can filter on certificate state.
            foreach (SqlParameter parameter in parameters)
            {
                if (parameter.ParameterName.TrimStart('@').Equals("CertState", StringComparison.CurrentCultureIgnoreCase))
                {
                    bFind = true;
                    break;
                }
            }
            string strOrderBy = orderBy;
            if (bFind)
            {
                // The group by is placed in front of the order expression so a user with several
                // matching certificates appears once; it reaches SelectPaged in the order-by slot.
                strOrderBy = "group by UserId, UserName, UserType, CertCount " + orderBy;
                strTable = "V_UserCert";
            }
            else
            {
                strTable = "R_User";
            }
            // count receives the total number of matching users from SelectPaged; the rest of the
            // method only adds certificate counts to the current page.
            DataTable dt =
                DataRepositoryEx.SelectPaged(
                strColumn, strTable, condition, parameters, strOrderBy, pageNo, pageLength,out count);
            List<T_UserListInfo> result = new List<T_UserListInfo>();
            // An empty page returns at once, which also avoids building an empty IN list.
            if (dt.Rows.Count <= 0)
            {
                return result;
            }

            // Builds an IN list of this page's ids. Example: rows for users 5, 9 and 12 give "
            // UserId in(5,9,12)".
            int index = 0;
            string strUserIds = " UserId in(";
            foreach (DataRow row in dt.Rows)
            {
                if (index == 0)
                {
                    strUserIds += row["UserId"].ToString();
                }
                else
                {
                    strUserIds = strUserIds + "," + row["UserId"].ToString();
                }
                ++index;
            }
            strUserIds += ")";

            // The caller's condition and its parameters are turned into a plain where string so
            // they can be reused in raw SQL text, then joined to the IN list with and.
            ParaWhereString pws = new ParaWhereString();
            string where = pws.GetWhereString(condition, parameters);
            if (!string.IsNullOrEmpty(where))
            {
                where = where + " and " + strUserIds;
            }
            else
            {
                where = strUserIds;
            }

            // Counts certificates per user in V_UserCert under the same condition, so with a
            // CertState filter CurCertCount counts only matching certificates. Example: CertState
            // = @CertState with the Released value gives each user's number of Released
            // certificates.
            strColumn = "Select count(UserId) Cnt, UserId from V_UserCert where " + where + " group by UserId";
            DataSet ds = DataRepository.Provider.ExecuteDataSet(CommandType.Text, strColumn);

            // Maps UserId to that count; looking up a key that is absent from a Hashtable returns
            // null.
            Hashtable hashUserCertCount = new Hashtable();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                hashUserCertCount[(int)row["UserId"]] = (int)row["Cnt"];
            }

            foreach (DataRow row in dt.Rows)
            {
                T_UserListInfo info = new T_UserListInfo();
                info.MaxCertCount = (int)row["CertCount"];
                info.UserId = (int)row["UserId"];
                object objCertCount = hashUserCertCount[info.UserId];
                // Users with no row in the count query get 0.
                if (objCertCount != null)
                {
                    info.CurCertCount = (int)objCertCount;
                }
                else
                {
                    info.CurCertCount = 0;
                }
                info.UserName = (string)row["UserName"];
                info.UserType = (T_UserType)row["UserType"];
                result.Add(info);
            }
            return result;
        }

        /// <summary>
        /// 取某个用户的数字证书清单
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns>数字证书清单</returns>
        public List<T_UserCertListInfo> GetUserCertList(int userId)
        {
            // No existence check on the user; the result is whatever certificate rows carry this
            // UserId, in any state.
            TList<R_UserCert> certs = DataRepository.Provider.R_UserCertProvider.GetByUserId(userId);
            List<T_UserCertListInfo> result = new List<T_UserCertListInfo>();
            foreach (R_UserCert item in certs)
            {
                T_UserCertListInfo info = new T_UserCertListInfo();
                info.CertId = item.CertId;
                info.CertState = (T_CertState)item.CertState;
                info.UserId = item.UserId;
                result.Add(info);
            }
            return result;
        }

        /// <summary>
        /// 取证书的信息
        /// </summary>
        /// <param name="certId">证书Id</param>
        /// <returns>证书的信息</returns>
        public T_UserCertInfo GetCertInfo(int certId)
        {
            // A missing certificate is InvalidCertId here, while GetCert reports CertNotExists.
            R_UserCert item = DataRepository.Provider.R_UserCertProvider.GetByCertId(certId);
            if(item == null)
            {
                throw new CertException(T_CertErrorCode.InvalidCertId, 
                    string.Format("InvalidCertId={0}", certId.ToString()));
            }

            T_UserCertInfo info = new T_UserCertInfo();
            info.CertId = item.CertId;
            info.CertState = (T_CertState)item.CertState;
            info.Identifier = item.Identifier;
            info.UserId = item.UserId;
            string certData = item.CertData;
            // CertData is written only in CreateUserCert's second step, so a row without it leaves
            // Cert null instead of failing to parse.
            if (certData != null)
            {
                info.Cert = X509Certificate.StringToCert(certData);
            }
            return info;
        }

        /// <summary>
        /// 删除用户及其所有数字证书
        /// </summary>
        /// <param name="userId">用户Id</param>
        public void RemoveUser(int userId)
        {
            // Deletes settings, then certificates, then the user row, all in one transaction so a
            // failure leaves all three tables as they were.
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            try
            {
                DataRepository.Provider.ExecuteNonQuery(tm, CommandType.Text, string.Format(
                    "delete R_UserCfg where UserId = {0}", userId));
                DataRepository.Provider.ExecuteNonQuery(tm, CommandType.Text, string.Format(
                    "delete R_UserCert where UserId = {0}", userId));
                DataRepository.Provider.ExecuteNonQuery(tm, CommandType.Text, string.Format(
                    "delete R_User where UserId = {0}", userId));
                tm.Commit();
            }
            catch (Exception err)
            {
                tm.Rollback();
                throw new CertException(T_CertErrorCode.Unknow, err.Message, err.StackTrace);
            }
        }

        /// <summary>
        /// 删除数字证书
        /// </summary>
        /// <param name="certId">数字证书Id</param>
        public void RemoveCert(int certId)
        {
            // A CertId with no row deletes nothing and still commits without error.
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            try
            {
                DataRepository.Provider.ExecuteNonQuery(tm, CommandType.Text, string.Format(
            "delete R_UserCert where CertId = {0}", certId));
                tm.Commit();
            }
            catch (Exception err)
            {
                tm.Rollback();
                throw new CertException(T_CertErrorCode.Unknow, err.Message, err.StackTrace);
            }
        }


        /// <summary>
        /// 证书数字证书的状态
        /// </summary>
        ///<param name="certId">证书Id</param>
        ///<param name="state">证书状态</param>
        public void SetCertState(int certId, T_CertState state)
        {
            // Any state is accepted with no check of the current one; within this class it is the
            // only path that sets Refused or Idle.
            TransactionManager tm = DataRepository.Provider.CreateTransaction();
            tm.BeginTransaction();
            try
            {
                R_UserCert entity =
                    DataRepository.Provider.R_UserCertProvider.GetByCertId(tm, certId);
                if (entity == null)
                {
                    // 找不到用户的数字证书
                    throw new CertException(T_CertErrorCode.InvalidCertId,
                        string.Format("InvalidCertId={0}", certId));
                }
                entity.CertState = (int)state;
                DataRepository.Provider.R_UserCertProvider.Update(tm, entity);
                tm.Commit();
            }
            catch (CertException err)
            {
                tm.Rollback();
                // A CertException such as InvalidCertId is rebuilt with the same code, message and
                // trace; any other exception becomes Unknow below.
                throw new CertException(err.CertError.Error, err.CertError.ErrMsg, err.CertError.StackTrace);
            }
            catch (Exception err)
            {
                tm.Rollback();
                throw new CertException(T_CertErrorCode.Unknow, err.Message, err.StackTrace);
            }
        }

        /// <summary>
        /// Called by Apply inside its transaction; the new user gets GlobalCfg.DefaultCertCount as
        /// quota, and Apply reads user.UserId right after this insert.
        /// </summary>
        private R_User CreateUser(TransactionManager tm, string userName, T_UserType userType)
        {
            R_User user = new R_User();
            user.UserName = userName;
            user.UserType = (int)userType;
            user.CertCount = GlobalCfg.DefaultCertCount;
            DataRepository.R_UserProvider.Insert(tm, user);
            return user;
        }

        /// <summary>
        /// Builds one certificate inside the caller's transaction: applies the identifier rule,
        /// chooses the start state, inserts the row, then generates the X509 certificate and key
        /// and writes them back.
        /// </summary>
        private int CreateUserCert(TransactionManager tm, int userId, T_Apply apply)
        {
            R_UserCert cert = new R_UserCert();
            cert.UserId = userId;
            // A supplied identifier is stored; without one the application is refused only if the
            // user's MustNeedIdentifer setting, or its global default, requires it.
            if (apply.Identifier != null)
            {
                cert.Identifier = apply.Identifier;
            }
            else
            {
                // 用户是否必须携带身份证
                if (GetMustNeedIdentifer(tm, userId))
                {
                    throw new CertException(T_CertErrorCode.MustNeedIdentifer);
                }
            }

            // 初始状态
            if (apply.IsAdmin)
            {
                // Counts admin users, not certificates, including one Apply may have just created
                // in this transaction. Example: a count of 1 means this is the only admin and the
                // certificate starts Audited; a count of 2 starts it Applying for manual audit.
                DataSet ds = DataRepository.Provider.ExecuteDataSet(tm, CommandType.Text, string.Format(
                    "select count(*) as cnt from R_User where UserType = {0}", (int)T_UserType.Admin));
                if ((int)ds.Tables[0].Rows[0]["cnt"] > 1)
                {
                    // 不是第一个管理员用户, 要审计
                    cert.CertState = (int)T_CertState.Applying;
                }
                else
                {
                    // 第一个管理员用户
                    cert.CertState = (int)T_CertState.Audited;
                }
            }
            else
            {
                // Non-admins follow their own audit setting, or the global one when none is
                // stored.
                if (GetArtificialAudit(tm, userId))
                {
                    cert.CertState = (int)T_CertState.Applying;
                }
                else
                {
                    cert.CertState = (int)T_CertState.Audited;
                }
            }
            // The row is inserted before the certificate exists because its CertId is passed to
            // CreateX509Cert; until the update below the row has no CertData.
            DataRepository.R_UserCertProvider.Insert(tm, cert);

            RSAParameters privateKey;
            // Validity runs from now until now plus the user's period days; FriendName and
            // GlobalCfg.CertSubject are passed through, and privateKey receives the new key.
            X509Certificate2 newCert = CertManage.CreateX509Cert(
                apply.FriendName,
                GlobalCfg.CertSubject,
                DateTime.Now,
                DateTime.Now.AddDays(GetCertPeriodDays(tm, userId)),
                cert.CertId,
                out privateKey);
            // Certificate and key are stored as strings; GetCert returns CertData as is, and
            // GetUserCertInfo parses PrivateKey back with RSAEncryption.MakeKeyFromString.
            cert.CertData = X509Certificate.CertToString(newCert);
            cert.PrivateKey = RSAEncryption.MakeKeyToString(privateKey);
            DataRepository.R_UserCertProvider.Update(tm, cert);
            return cert.CertId;
        }
    }
}
