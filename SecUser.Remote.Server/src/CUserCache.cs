/*
 * Keeps per-certificate logon records in application-wide state and reports each certificate's
 * logon status. CUserCache stores each T_CacheUnit in HttpContext.Current.Application under a key
 * built by GetCacheKey. One static lock guards every read, write and removal. The logon handler
 * adds a record, the base page reads and updates it on each request, and Logout or expiry removes
 * it. GetUserCurStateList turns these records into read-only T_UserCurState snapshots, one per
 * certificate the user holds.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SecUser.Remote.Entities;


namespace SecUser.Remote.Server
{
    /// <summary>
    /// 用户当前状态
    /// </summary>
    public class T_UserCurState
    {
        /// <summary>
        /// Captures one certificate's logon status at the time of the call; the values are set only
        /// here and exposed through getters only.
        /// </summary>
        public T_UserCurState(bool logon, int certId, DateTime logonTime,
            DateTime lastVisitTime, ISecUser.T_UserType userType, int token)
        {
            m_Logon = logon;
            m_CertId = certId;
            m_LogonTime = logonTime;
            m_LastVisitTime = lastVisitTime;
            m_UserType = userType;
            m_Token = token;
        }

        private bool m_Logon;
        public bool Logon
        {
            get
            {
                return m_Logon;
            }
        }


        private int m_CertId;
        public int CertId
        {
            get
            {
                return m_CertId;
            }
        }


        private DateTime m_LogonTime;
        public DateTime LogonTime
        {
            get
            {
                return m_LogonTime;
            }
        }


        private DateTime m_LastVisitTime;
        public DateTime LastVisitTime
        {
            get
            {
                return m_LastVisitTime;
            }
        }


        private ISecUser.T_UserType m_UserType;
        public ISecUser.T_UserType UserType
        {
            get
            {
                return m_UserType;
            }
        }

        int m_Token;
        public int Token
        {
            get
            {
                return m_Token;
            }
        }
    }

    /// <summary>
    /// 用于同步操作缓存的类
    /// </summary>
    public class CUserCache
    {
        /// <summary>
        /// 用于同步对USER CACHE的操作
        /// </summary>  
        private static object m_UserCacheLock = new object();

        /// <summary>
        /// 退出登录
        /// </summary>
        internal static void Logout(int certId, string token)
        {
            // An unknown or already removed certificate id makes logout a silent no-op that
            // returns no error.
            T_CacheUnit unit = GetCacheUnit(certId);
            if (unit == null)
            {
                return;
            }

            try
            {
                // The token arrives DES-encrypted with the record's private key, as the base page
                // also expects. A wrong key, bad Base64 or non-numeric text throws and is rethrown
                // below as an Unknow CertException.
                string strToken = CSecurity.DesDecryptString(token, unit.PrivateKey);
                int iToken = int.Parse(strToken);
                // Only a token above the stored one removes the record: with 41 stored, a client
                // value of 42 logs out, while 41 or lower leaves the session in place.
                if (unit.Token < iToken)
                {
                    Remove(certId);//退出，删除缓存中的证书标识
                }
            }
            catch (Exception e)
            {
                throw new CertException(T_CertErrorCode.Unknow, e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// 加入某个证书ID的登记信息
        /// </summary>
        internal static void Add(string certId, T_CacheUnit unit)
        {
            string strCacheKey = GetCacheKey(certId);
            lock (m_UserCacheLock)
            {
                // Writing under an existing key replaces that certificate's previous record.
                HttpContext.Current.Application[strCacheKey] = unit;
            }
        }

        /// <summary>
        /// 加入某个证书ID的登记信息 
        /// </summary>
        internal static void Add(int certId, T_CacheUnit unit)
        {
            // Both overloads reach the same key, so Add(17, u) and Add("17", u) store the same
            // entry.
            Add(certId.ToString(), unit);
        }

        /// <summary>
        /// 清除某个证书ID的证登记信息 
        /// </summary>
        internal static void Remove(string certId)
        {
            string strCacheKey = GetCacheKey(certId);            
            lock (m_UserCacheLock)
            {
                HttpContext.Current.Application.Remove(strCacheKey);
            }
        }

        /// <summary>
        /// 清除某个证书ID的证登记信息
        /// </summary>
        internal static void Remove(int certId)
        {
            Remove(certId.ToString());
        }

        internal static string GetCacheKey(string certId)
        {
            // Trimming makes padded ids share one key: " 17 " and "17" both map to SecUser__17.
            return string.Format("SecUser__{0}", certId.Trim());
        }

        /// <summary>
        /// 获取某个证书ID的缓存信息
        /// </summary>
        internal  static T_CacheUnit GetCacheUnit(string certId)
        {
            string strCacheKey = GetCacheKey(certId);

            lock (m_UserCacheLock)
            {
                // A missing key yields null through the cast. The returned record is the shared
                // instance held in application state, so later changes callers make to it, such as
                // the base page updating LastVisitTime and Token, are seen by later requests.
                return (T_CacheUnit)HttpContext.Current.Application[strCacheKey];
            }
        }

        /// <summary>
        /// 获取某个证书ID的缓存信息
        /// </summary>
        internal static T_CacheUnit GetCacheUnit(int certId)
        {
            return GetCacheUnit(certId.ToString());
        }

        /// <summary>
        /// 取证书状态列表
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>证书状态列表</returns>
        public static List<T_UserCurState> GetUserCurStateList(int userId, ISecUser.IUserCertManage userCertManage)
        {
            List<ISecUser.T_UserCertListInfo> certList = userCertManage.GetUserCertList(userId);
            List<T_UserCurState> curStateList = new List<T_UserCurState>();


            int iCertId;
            T_UserCurState  userCurState;
            T_CacheUnit t_CacheUnit;

            // Each certificate in the list yields exactly one state entry, in list order.
            foreach (ISecUser.T_UserCertListInfo c in certList)
            {
                iCertId = c.CertId;
                t_CacheUnit = CUserCache.GetCacheUnit(iCertId);

                if (t_CacheUnit == null)
                {
                    // A certificate with no record is reported as logged off, with both times set
                    // to now, Normal type and token 0.
                    userCurState = new T_UserCurState(false, iCertId, DateTime.Now,
                        DateTime.Now, ISecUser.T_UserType.Normal, 0);
                }
                else
                {
                    TimeSpan ts = DateTime.Now - t_CacheUnit.LastVisitTime;
                    // This uses the same expiry rule as the base page. With VisitExpired 1200 and
                    // a last visit 1300 seconds ago, the record is removed here as a side effect
                    // and reported as logged off.
                    if (ts.TotalSeconds > t_CacheUnit.VisitExpired)
                    {
                        Remove(iCertId);
                        userCurState = new T_UserCurState(false, iCertId, DateTime.Now,
                            DateTime.Now, ISecUser.T_UserType.Normal, 0);
                    }
                    else
                    {
                        ISecUser.T_UserType userType = ISecUser.T_UserType.Normal;
                        if (t_CacheUnit.IsAdmin)
                        {
                            userType = ISecUser.T_UserType.Admin;
                        }

                        // A live record reports its own logon time, last visit and current token,
                        // with Admin type when the record is flagged as admin.
                        userCurState = new T_UserCurState(true, iCertId, t_CacheUnit.LogonTime,
                            t_CacheUnit.LastVisitTime, userType, t_CacheUnit.Token);
                    }
                }

                curStateList.Add(userCurState);
            }

            return curStateList;
        }
    }
}
