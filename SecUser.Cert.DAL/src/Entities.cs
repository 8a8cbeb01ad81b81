/*
 * Defines entity classes for the tables R_User, R_UserCert, R_UserCfg and R_GlobalCfg and for the
 * view V_UserCert, each a set of plain properties over private fields, plus one column enum per
 * table or view. The table entities derive from EntityBase and build their tracking key from their
 * primary key values through EntityLocator; the view class has no base class and no key. Enum
 * member names must match the database column names exactly, because the paged query uses them as
 * column names and takes the table or view name from the enum's type name minus its Column suffix.
 */
using System;

namespace SecUser.Cert.DAL.Entities
{
    /// <summary>
    /// 证书用户（表 R_User）
    /// </summary>
    [Serializable]
    public class R_User : EntityBase
    {
        /// <summary>
        /// Setters do no checks; any value, including 0 or negative, is stored as given.
        /// </summary>
        private int m_UserId;
        private string m_UserName;
        private int m_UserType;
        private int m_CertCount;

        public int UserId { get { return m_UserId; } set { m_UserId = value; } }
        public string UserName { get { return m_UserName; } set { m_UserName = value; } }
        /// <summary>
        /// 用户类型（ISecUser.T_UserType）
        /// </summary>
        public int UserType { get { return m_UserType; } set { m_UserType = value; } }
        /// <summary>
        /// 用户能申请的证书数量
        /// </summary>
        public int CertCount { get { return m_CertCount; } set { m_CertCount = value; } }

        public override string EntityTrackingKey
        {
            // Keyed by UserId alone, so two R_User objects with the same UserId share one tracking
            // key.
            get { return EntityLocator.ConstructKeyFromPkItems(typeof(R_User), m_UserId); }
        }
    }

    /// <summary>
    /// R_User 的列，序号从 1 起
    /// </summary>
    public enum R_UserColumn
    {
        /// <summary>
        /// Enum.GetNames orders names by value, so a generated SELECT lists these columns in this
        /// order and, with no orderBy given, sorts by UserId.
        /// </summary>
        UserId = 1,
        UserName = 2,
        UserType = 3,
        CertCount = 4
    }

    /// <summary>
    /// 用户的数字证书（表 R_UserCert）
    /// </summary>
    [Serializable]
    public class R_UserCert : EntityBase
    {
        private int m_UserId;
        private int m_CertId;
        /// <summary>
        /// A plain int; no range is checked here, so any number can be stored.
        /// </summary>
        private int m_CertState;
        private string m_CertData;
        /// <summary>
        /// Stored as a string next to the certificate; since the class is [Serializable], binary
        /// serialization writes it along with the other fields.
        /// </summary>
        private string m_PrivateKey;
        private string m_Identifier;

        public int UserId { get { return m_UserId; } set { m_UserId = value; } }
        public int CertId { get { return m_CertId; } set { m_CertId = value; } }
        /// <summary>
        /// 证书状态（ISecUser.T_CertState）
        /// </summary>
        public int CertState { get { return m_CertState; } set { m_CertState = value; } }
        /// <summary>
        /// 证书字符串
        /// </summary>
        public string CertData { get { return m_CertData; } set { m_CertData = value; } }
        /// <summary>
        /// 证书私钥字符串
        /// </summary>
        public string PrivateKey { get { return m_PrivateKey; } set { m_PrivateKey = value; } }
        /// <summary>
        /// 安全识别码
        /// </summary>
        public string Identifier { get { return m_Identifier; } set { m_Identifier = value; } }

        public override string EntityTrackingKey
        {
            // The key uses CertId alone; UserId is not part of it.
            get { return EntityLocator.ConstructKeyFromPkItems(typeof(R_UserCert), m_CertId); }
        }
    }

    /// <summary>
    /// R_UserCert 的列，序号从 1 起
    /// </summary>
    public enum R_UserCertColumn
    {
        UserId = 1,
        CertId = 2,
        CertState = 3,
        CertData = 4,
        PrivateKey = 5,
        Identifier = 6
    }

    /// <summary>
    /// 用户的配置项（表 R_UserCfg），主键为 UserId 与 FieldName
    /// </summary>
    [Serializable]
    public class R_UserCfg : EntityBase
    {
        private int m_UserId;
        private string m_FieldName;
        /// <summary>
        /// Nullable, so a setting that holds only a string has null here rather than 0.
        /// </summary>
        private int? m_IntValue;
        private string m_StrValue;
        /// <summary>
        /// Nothing in this class copies UserId into this field; it stays 0, and OriginalFieldName
        /// null, until a caller sets them.
        /// </summary>
        private int m_OriginalUserId;
        private string m_OriginalFieldName;

        public int UserId { get { return m_UserId; } set { m_UserId = value; } }
        public string FieldName { get { return m_FieldName; } set { m_FieldName = value; } }
        public int? IntValue { get { return m_IntValue; } set { m_IntValue = value; } }
        public string StrValue { get { return m_StrValue; } set { m_StrValue = value; } }
        /// <summary>
        /// 数据库中的主键值（更新时据此找到行）
        /// </summary>
        public int OriginalUserId { get { return m_OriginalUserId; } set { m_OriginalUserId = value; } }
        public string OriginalFieldName { get { return m_OriginalFieldName; } set { m_OriginalFieldName = value; } }

        public override string EntityTrackingKey
        {
            // Two-part key from the current UserId and FieldName, not from the Original values, so
            // changing either changes the key.
            get { return EntityLocator.ConstructKeyFromPkItems(typeof(R_UserCfg), m_UserId, m_FieldName); }
        }
    }

    /// <summary>
    /// R_UserCfg 的列，序号从 1 起
    /// </summary>
    public enum R_UserCfgColumn
    {
        UserId = 1,
        FieldName = 2,
        IntValue = 3,
        StrValue = 4
    }

    /// <summary>
    /// 全局配置项（表 R_GlobalCfg），主键为 FieldName
    /// </summary>
    [Serializable]
    public class R_GlobalCfg : EntityBase
    {
        private string m_FieldName;
        /// <summary>
        /// SqlR_GlobalCfgProviderBase's Insert and Update send DBNull to the database when this is
        /// null.
        /// </summary>
        private int? m_IntValue;
        private string m_StrValue;

        public string FieldName { get { return m_FieldName; } set { m_FieldName = value; } }
        public int? IntValue { get { return m_IntValue; } set { m_IntValue = value; } }
        public string StrValue { get { return m_StrValue; } set { m_StrValue = value; } }

        public override string EntityTrackingKey
        {
            // Keyed by FieldName alone; GetByFieldName returns null when no row has that name and
            // throws when more than one does.
            get { return EntityLocator.ConstructKeyFromPkItems(typeof(R_GlobalCfg), m_FieldName); }
        }
    }

    /// <summary>
    /// R_GlobalCfg 的列，序号从 1 起
    /// </summary>
    public enum R_GlobalCfgColumn
    {
        FieldName = 1,
        IntValue = 2,
        StrValue = 3
    }

    /// <summary>
    /// 用户及其数字证书（视图 V_UserCert：R_User 连接 R_UserCert）
    /// </summary>
    [Serializable]
    public class V_UserCert
    {
        /// <summary>
        /// Only read, through the paged query; it has no tracking key and no change tracking.
        /// </summary>
        private int m_UserId;
        private string m_UserName;
        private int m_UserType;
        private int m_CertCount;
        private int m_CertId;
        private int m_CertState;
        private string m_CertData;
        private string m_PrivateKey;
        private string m_Identifier;

        public int UserId { get { return m_UserId; } set { m_UserId = value; } }
        public string UserName { get { return m_UserName; } set { m_UserName = value; } }
        public int UserType { get { return m_UserType; } set { m_UserType = value; } }
        public int CertCount { get { return m_CertCount; } set { m_CertCount = value; } }
        public int CertId { get { return m_CertId; } set { m_CertId = value; } }
        public int CertState { get { return m_CertState; } set { m_CertState = value; } }
        public string CertData { get { return m_CertData; } set { m_CertData = value; } }
        public string PrivateKey { get { return m_PrivateKey; } set { m_PrivateKey = value; } }
        public string Identifier { get { return m_Identifier; } set { m_Identifier = value; } }
    }

    /// <summary>
    /// V_UserCert 的列，序号从 1 起
    /// </summary>
    public enum V_UserCertColumn
    {
        /// <summary>
        /// The paged query turns this enum into "SELECT [UserId], [UserName], ... [Identifier] FROM
        /// [dbo].[V_UserCert]", the table name coming from V_UserCertColumn minus "Column"; with no
        /// orderBy it sorts by [UserId], the value-1 name.
        /// </summary>
        UserId = 1,
        UserName = 2,
        UserType = 3,
        CertCount = 4,
        CertId = 5,
        CertState = 6,
        CertData = 7,
        PrivateKey = 8,
        Identifier = 9
    }
}
