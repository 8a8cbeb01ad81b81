/*
 * Exposes global settings as typed properties backed by database rows keyed by field name, each
 * row holding an integer or a string value column. Getters read their row without a transaction
 * and return a fixed default when the row or its value column is null. Booleans are written as 1
 * or 0 and read as true for any non-zero number. Setters write through a transaction and report
 * failures as CertException. AdminHomePage stands apart: it reads the application configuration
 * file and keeps set values only in a static field.
 */
using System;
using SecUser.Remote.Entities;
using SecUser.Cert.DAL.Data;
using SecUser.Cert.DAL.Entities;
using System.Configuration;

namespace SecUser.Cert.BLL
{
	/// <summary>
    /// 全局配置
	/// </summary>
    public class CGlobalCfg : ISecUser.IGlobalCfg
	{
        /// <summary>
        /// These strings are the FieldName keys of the configuration rows. A getter and its setter
        /// must use the same key, or a written value lands in a row the getter never reads.
        /// Renaming a string here leaves rows already stored under the old key unread.
        /// </summary>
        private const string DEFAULT_CERT_COUNT = "DefaultCertCount";
        private const string MUST_NEED_IDENTIFER = "MustNeedIdentifer";
        private const string ARTIFICIAL_AUDIT = "ArtificialAudit";
        private const string CAN_BACK_RESTORE_CERT = "CanBackRestoreCert";
        private const string CERT_SUBJECT = "CertSubject";
        private const string CERT_PERIOD_DAYS = "CertPeriodDays";
        private const string VISIT_EXPIRED = "VisitExpired";
        private const string ADMIN_HOME_PAGE = "AdminHomePage";
        private const string HOME_PAGE = "HomePage";

        /// <summary>
        /// Default certificate count. It reads IntValue and yields 1 when the row is absent or
        /// IntValue is null; any stored number, zero or negative included, comes back unchanged.
        /// </summary>
        public int DefaultCertCount
        {
            get 
            {
                // This class keeps no cached copy, so every read of the property is a separate
                // lookup.
                R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(DEFAULT_CERT_COUNT);
                if (cfg == null)
                {
                    return 1;
                }
                else
                {
                    if (cfg.IntValue != null)
                    {
                        return cfg.IntValue.Value;
                    }
                    else 
                    {
                        return 1;
                    }
                }
            }
            set 
            {
                // Every setter does an upsert inside one transaction: it reads the row through the
                // transaction, then inserts or updates it. Any failure rolls back and is rethrown
                // as CertException with SetGloCfgFail, keeping the message and stack trace text.
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    // The row is looked up through the same transaction as the write, so the
                    // insert-or-update choice and the write commit or roll back together.
                    R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(transaction, DEFAULT_CERT_COUNT);
                    if (cfg == null)
                    {
                        // Only IntValue is filled in, so StrValue on a newly inserted row keeps
                        // whatever default the entity gives it.
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = DEFAULT_CERT_COUNT;
                        cfg.IntValue = value;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.IntValue = value;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    // Commit is reached only if the lookup and the write both return normally; any
                    // exception from them skips it and goes to the catch.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    // Only the text is carried over, so a caller catching CertException cannot
                    // inspect the original exception's type.
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Manual audit flag. A stored 1 reads as true and 0 as false, but so does any other
        /// non-zero value: 2 or -1 also read as true. A missing row or null IntValue reads as
        /// false.
        /// </summary>
        public bool ArtificialAudit
        {
            get
            {
                R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(ARTIFICIAL_AUDIT);
                if (cfg == null)
                {
                    return false;
                }
                else
                {
                    if (cfg.IntValue != null)
                    {
                        return cfg.IntValue.Value == 0 ? false : true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            set
            {
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(transaction, ARTIFICIAL_AUDIT);
                    if (cfg == null)
                    {
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = ARTIFICIAL_AUDIT;
                        // true is written as 1 and false as 0, so writing a value and reading it
                        // back through the getter returns the same bool.
                        cfg.IntValue = value == true ? 1 : 0;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.IntValue = value == true ? 1 : 0;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Same 1/0 storage and false default as ArtificialAudit, under its own key.
        /// </summary>
        public bool CanBackRestoreCert
        {
            get
            {
                R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(CAN_BACK_RESTORE_CERT);
                if (cfg == null)
                {
                    return false;
                }
                else
                {
                    if (cfg.IntValue != null)
                    {
                        return cfg.IntValue.Value == 0 ? false : true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            set
            {
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(transaction, CAN_BACK_RESTORE_CERT);
                    if (cfg == null)
                    {
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = CAN_BACK_RESTORE_CERT;
                        cfg.IntValue = value == true ? 1 : 0;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.IntValue = value == true ? 1 : 0;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Certificate subject string. Only a missing row or a null StrValue gives the default
        /// "CN=xxx"; any other stored string is returned as it is.
        /// </summary>
        public string CertSubject
        {
            get
            {
                R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(CERT_SUBJECT);
                if (cfg == null)
                {
                    return "CN=xxx";
                }
                else
                {
                    if (cfg.StrValue != null)
                    {
                        return cfg.StrValue;
                    }
                    else
                    {
                        return "CN=xxx";
                    }
                }
            }
            set
            {
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(transaction, CERT_SUBJECT);
                    if (cfg == null)
                    {
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = CERT_SUBJECT;
                        // Setting null stores null, which the getter then reports as the default
                        // subject, so null acts as a reset to the default.
                        cfg.StrValue = value;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.StrValue = value;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Certificate period in days, 30 when the row or IntValue is missing. Neither the getter
        /// nor the setter checks the range, so zero or negative values pass through.
        /// </summary>
        public int CertPeriodDays
        {
            get
            {
                R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(CERT_PERIOD_DAYS);
                if (cfg == null)
                {
                    return 30;
                }
                else
                {
                    if (cfg.IntValue != null)
                    {
                        return cfg.IntValue.Value;
                    }
                    else
                    {
                        return 30;
                    }
                }
            }
            set
            {
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(transaction, CERT_PERIOD_DAYS);
                    if (cfg == null)
                    {
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = CERT_PERIOD_DAYS;
                        cfg.IntValue = value;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.IntValue = value;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Being static, this value is shared by every CGlobalCfg instance in the process and is
        /// lost when the process ends. While it is null, the getter falls back to the configuration
        /// file.
        /// </summary>
        private static string m_AdminHomePage;

        /// <summary>
        /// Unlike the other settings, this one lives in the application configuration, not in the
        /// database. A value set here comes before it for the running process.
        /// </summary>
        public string AdminHomePage
        {
            get
            {
                // An in-memory value wins over the configuration file. For example, after setting
                // "home.aspx" the getter returns that string whatever AppSettings holds; after
                // setting null it returns the AppSettings value again.
                string pageUrl = m_AdminHomePage ?? ConfigurationManager.AppSettings[ADMIN_HOME_PAGE];
                if (pageUrl == null)
                {
                    // Reached only when no value was set in memory and the AdminHomePage key is
                    // missing from the configuration file.
                    return "about:blank";
                }
                else
                {
                    return pageUrl;
                }
            }
            set
            {
                // The AppSettings collection is read-only at run time, so the value is kept in memory
                // for the running process. Nothing here saves it to the configuration file.
                m_AdminHomePage = value;
            }
        }

        /// <summary>
        /// Home page address, kept in the database unlike AdminHomePage. It is "about:blank" when
        /// the row or StrValue is null, so writing null also brings back that default.
        /// </summary>
        public string HomePage
        {
            get
            {
                R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(HOME_PAGE);
                if (cfg == null)
                {
                    return "about:blank";
                }
                else
                {
                    if (cfg.StrValue != null)
                    {
                        return cfg.StrValue;
                    }
                    else
                    {
                        return "about:blank";
                    }
                }
            }
            set
            {
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(transaction, HOME_PAGE);
                    if (cfg == null)
                    {
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = HOME_PAGE;
                        cfg.StrValue = value;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.StrValue = value;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Visit expiry in seconds; the default 1800 is 30 minutes. The setter stores any value
        /// unchanged, and the limits are applied only when reading.
        /// </summary>
        public int VisitExpired
        {
            get
            {
                // Reads without a transaction, like the other getters.
                R_GlobalCfg cfg =
                    DataRepository.R_GlobalCfgProvider.GetByFieldName(VISIT_EXPIRED);
                if (cfg == null)
                {
                    //默认访问过期时效30分钟
                    return 1800;
                }
                else
                {
                    if (cfg.IntValue != null)
                    {
                        // This raises low values to a floor of 30 with no upper limit. A stored
                        // 10, 0 or -5 reads as 30, while 600 reads as 600.
                        if (cfg.IntValue.Value < 30)
                        {
                            return 30;
                        }

                        return cfg.IntValue.Value;
                    }
                    else
                    {
                        // A row that exists with a null IntValue gives the full default of 1800,
                        // not the floor of 30.
                        return 1800;
                    }
                }
            }
            set
            {
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    R_GlobalCfg cfg =
                        DataRepository.R_GlobalCfgProvider.GetByFieldName(
                        transaction, VISIT_EXPIRED);
                    if (cfg == null)
                    {
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = VISIT_EXPIRED;
                        // The raw value is written, so a later read of a stored 10 still reports
                        // 30 until a larger value is set.
                        cfg.IntValue = value;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.IntValue = value;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Same 1/0 storage and false default as the other flags, under the MustNeedIdentifer key.
        /// </summary>
        public bool MustNeedIdentifer
        {
            get
            {
                R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(MUST_NEED_IDENTIFER);
                if (cfg == null)
                {
                    return false;
                }
                else
                {
                    if (cfg.IntValue != null)
                    {
                        return cfg.IntValue.Value == 0 ? false : true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            set
            {
                TransactionManager transaction = DataRepository.Provider.CreateTransaction();
                transaction.BeginTransaction();
                try
                {
                    R_GlobalCfg cfg = DataRepository.R_GlobalCfgProvider.GetByFieldName(transaction, MUST_NEED_IDENTIFER);
                    if (cfg == null)
                    {
                        cfg = new R_GlobalCfg();
                        cfg.FieldName = MUST_NEED_IDENTIFER;
                        // Same mapping as the other boolean setters, so the getter's non-zero test
                        // sees exactly the 1 written for true.
                        cfg.IntValue = value == true ? 1 : 0;
                        DataRepository.R_GlobalCfgProvider.Insert(transaction, cfg);
                    }
                    else
                    {
                        cfg.IntValue = value == true ? 1 : 0;
                        DataRepository.R_GlobalCfgProvider.Update(transaction, cfg);
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new CertException(T_CertErrorCode.SetGloCfgFail, ex.Message, ex.StackTrace);
                }
            }
        }
    }
}
