/*
 * Tests CUserCertManage and CGlobalCfg against the SQL database named by the "SecUser" connection
 * string. Small helpers fill request entities (T_Apply, T_GetCert) and call the manager. Error
 * turns an expected CertException into its error code, so assertions compare codes. The tests
 * cover apply, fetch, update, quota, audit and identifier rules, per-user settings falling back to
 * global ones, paged search, removal and password checks. The manager is handed m_Global, the same
 * object the tests change, so a global setting changed in a test is what the manager reads next.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ISecUser;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using SecUser.Cert.BLL;
using SecUser.Remote.Entities;
using SecUser.User.BLL;
using Xunit;

// Each test starts on a new database file made from Schema.sql (the file named by App.config).
public class CUserCertManageTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets its own manager,
    /// global settings and database objects.
    /// </summary>
    readonly CUserCertManage m_Manage = new CUserCertManage();
    readonly CGlobalCfg m_Global = new CGlobalCfg();
    readonly Database m_Db = new SqlDatabase(ConfigurationManager.ConnectionStrings["SecUser"].ConnectionString);

    public CUserCertManageTests()
    {
        // File.Delete does nothing when the file is missing, so the first run needs no database
        // file.
        File.Delete("secuser-tests.db");
        // The whole Schema.sql text runs as a single command.
        m_Db.ExecuteNonQuery(m_Db.GetSqlStringCommand(File.ReadAllText("Schema.sql")));
        m_Manage.CertManage = new CCertManage();
        // Tests change m_Global properties and expect the manager to follow them, so the manager
        // is given this same CGlobalCfg object.
        m_Manage.GlobalCfg = m_Global;
    }

    /// <summary>
    /// Returns the new certificate id; a null identifier means the request carries none.
    /// </summary>
    int Apply(string user, bool admin = false, string identifier = null)
    {
        T_Apply apply = new T_Apply();
        apply.UserName = user;
        apply.IsAdmin = admin;
        apply.Identifier = identifier;
        return m_Manage.Apply(apply);
    }

    T_GetCertAck GetCert(string user, int certId, string identifier = null)
    {
        T_GetCert getCert = new T_GetCert();
        getCert.UserName = user;
        getCert.CertId = certId;
        getCert.Identifier = identifier;
        return m_Manage.GetCert(getCert);
    }

    /// <summary>
    /// GetCertInfo throws CertException with InvalidCertId for a removed certificate, so State can
    /// only be used on live ids.
    /// </summary>
    T_CertState State(int certId) { return m_Manage.GetCertInfo(certId).CertState; }

    /// <summary>
    /// Only Normal users are found this way; admins are looked up with T_UserType.Admin.
    /// </summary>
    int UserId(string user) { return m_Manage.GetCertUserId(user, T_UserType.Normal); }

    /// <summary>
    /// Assert.Throws fails the test if the action throws nothing or another exception type;
    /// otherwise the certificate error code is returned for comparison.
    /// </summary>
    static T_CertErrorCode Error(Action action) { return Assert.Throws<CertException>(action).CertError.Error; }

    [Fact]
    public void ApplyFetchAndUpdateCertificate()
    {
        // With the default global settings the first application is audited at once.
        int certId = Apply("alice", identifier: "id1");
        Assert.Equal(T_CertState.Audited, State(certId));

        // Fetching the certificate moves it from Audited to Released, and its subject comes from
        // the global CertSubject, which defaults to "CN=xxx".
        X509Certificate2 cert = Security.X509Certificate.StringToCert(GetCert("alice", certId, "id1").CertData);
        Assert.Equal("CN=xxx", cert.Subject);
        Assert.Equal(T_CertState.Released, State(certId));

        RSAParameters key; string identifier; T_CertState state; bool isAdmin;
        m_Manage.GetUserCertInfo("alice", certId, out key, out identifier, out state, out isAdmin);
        // The modulus of the stored key equals the issued certificate's public modulus, so the
        // stored key belongs to that certificate.
        Assert.Equal(((RSACryptoServiceProvider)cert.PublicKey.Key).ExportParameters(false).Modulus, key.Modulus);
        Assert.Equal(new object[] { "id1", T_CertState.Released, false }, new object[] { identifier, state, isAdmin });

        T_Update update = new T_Update();
        update.LogonInfo = new T_LogonInfo();
        update.LogonInfo.UserName = "alice";
        update.LogonInfo.CertId = certId;
        update.LogonInfo.Identifier = "id1";
        // After the update the user's list holds only the new id, so the old certificate is
        // replaced rather than kept.
        int newId = m_Manage.UpdateCert(update);
        Assert.Equal(new[] { newId }, m_Manage.GetUserCertList(UserId("alice")).Select(c => c.CertId));
        Assert.NotEqual(certId, newId);
        Assert.NotNull(m_Manage.GetCertInfo(newId).Cert);
    }

    [Fact]
    public void ApplyBeyondQuotaIsRefused()
    {
        // DefaultCertCount starts at 1, so a second application is refused with NoApplicableCert
        // until the user's count is raised to 2.
        Apply("bob");
        Assert.Equal(T_CertErrorCode.NoApplicableCert, Error(() => Apply("bob")));
        m_Manage.SetUserCertCount(UserId("bob"), 2);
        Apply("bob");
        Assert.Equal(2, m_Manage.GetUserInfo(UserId("bob")).CertCount);
    }

    [Fact]
    public void FirstAdminIsAuditedLaterAdminsWaitForAudit()
    {
        // Only the first admin is audited at once; a later admin application waits in Applying.
        Assert.Equal(T_CertState.Audited, State(Apply("root", admin: true)));
        Assert.Equal(T_CertState.Applying, State(Apply("root2", admin: true)));
        Assert.Equal(T_UserType.Admin, m_Manage.GetUserInfo(m_Manage.GetCertUserId("root2", T_UserType.Admin)).UserType);
    }

    [Fact]
    public void GlobalAuditAppliesUnlessTheUserSettingSaysOtherwise()
    {
        // With global ArtificialAudit on, the application waits. The user's own false setting then
        // overrides the global one. The count is raised to 2 first so the quota doesn't refuse the
        // second application.
        m_Global.ArtificialAudit = true;
        Assert.Equal(T_CertState.Applying, State(Apply("carol")));
        int userId = UserId("carol");
        m_Manage.SetUserCertCount(userId, 2);
        m_Manage.SetArtificialAudit(userId, false);
        Assert.Equal(T_CertState.Audited, State(Apply("carol")));
    }

    [Fact]
    public void IdentifierRequiredWhenMustNeedIdentifer()
    {
        m_Global.MustNeedIdentifer = true;
        // With MustNeedIdentifer on, an application without an identifier is refused, and one with
        // an identifier stores it on the certificate.
        Assert.Equal(T_CertErrorCode.MustNeedIdentifer, Error(() => Apply("dave")));
        Assert.Equal("x", m_Manage.GetCertInfo(Apply("dave", identifier: "x")).Identifier);
    }

    [Fact]
    public void GetCertRefusesCertificatesNotAuditedOrNotInUse()
    {
        // SetCertState forces each state directly. GetCert answers CertNotExists for Applying and
        // Idle, CertRefused for Refused, and returns data for Released. A user who doesn't own the
        // certificate also gets CertNotExists.
        int certId = Apply("erin");
        m_Manage.SetCertState(certId, T_CertState.Applying);
        Assert.Equal(T_CertErrorCode.CertNotExists, Error(() => GetCert("erin", certId)));
        m_Manage.SetCertState(certId, T_CertState.Refused);
        Assert.Equal(T_CertErrorCode.CertRefused, Error(() => GetCert("erin", certId)));
        m_Manage.SetCertState(certId, T_CertState.Idle);
        Assert.Equal(T_CertErrorCode.CertNotExists, Error(() => GetCert("erin", certId)));
        m_Manage.SetCertState(certId, T_CertState.Released);
        Assert.NotNull(GetCert("erin", certId).CertData);
        Assert.Equal(T_CertErrorCode.CertNotExists, Error(() => GetCert("nobody", certId)));
    }

    [Fact]
    public void UserSettingsFallBackToGlobalSettings()
    {
        Apply("frank");
        int userId = UserId("frank");
        // 30 is the global default. Once the global value is 10, a user with no own value reads
        // 10. The user's value is written twice, and reading 6 shows the second write replaces the
        // first.
        Assert.Equal(30, m_Manage.GetCertPeriodDays(userId));
        m_Global.CertPeriodDays = 10;
        Assert.Equal(10, m_Manage.GetCertPeriodDays(userId));
        m_Manage.SetCertPeriodDays(userId, 5);
        m_Manage.SetCertPeriodDays(userId, 6);
        Assert.Equal(6, m_Manage.GetCertPeriodDays(userId));

        m_Global.CanBackRestoreCert = true;
        Assert.True(m_Manage.GetCanBackRestoreCert(userId));
        m_Manage.SetCanBackRestoreCert(userId, false);
        Assert.False(m_Manage.GetCanBackRestoreCert(userId));

        m_Manage.SetMustNeedIdentifer(userId, true);
        Assert.True(m_Manage.GetMustNeedIdentifer(userId));
        // The user has no ArtificialAudit value of their own, so the global default false applies.
        Assert.False(m_Manage.GetArtificialAudit(userId));

        m_Global.DefaultCertCount = 3;
        // userId + 100 belongs to no user, yet the global default count of 3 is returned, so this
        // lookup doesn't require the user to exist.
        Assert.Equal(3, m_Manage.GetUserCertCount(userId + 100));
    }

    [Fact]
    public void GlobalSettingsReadDefaultsAndUpsert()
    {
        // The defaults a new database gives for every global setting.
        Assert.Equal(new object[] { 1, false, false, false, "CN=xxx", 30, "about:blank", 1800 },
            new object[] { m_Global.DefaultCertCount, m_Global.ArtificialAudit, m_Global.MustNeedIdentifer,
                m_Global.CanBackRestoreCert, m_Global.CertSubject, m_Global.CertPeriodDays, m_Global.HomePage, m_Global.VisitExpired });

        m_Global.DefaultCertCount = 3;
        m_Global.DefaultCertCount = 4;
        m_Global.CertSubject = "CN=a";
        m_Global.CertSubject = "CN=b";
        m_Global.HomePage = "home.aspx";
        m_Global.VisitExpired = 10;
        // The last write wins for the count and the subject, and a VisitExpired of 10 reads back
        // as 30.
        Assert.Equal(new object[] { 4, "CN=b", "home.aspx", 30 },
            new object[] { m_Global.DefaultCertCount, m_Global.CertSubject, m_Global.HomePage, m_Global.VisitExpired });
        // A certificate issued after the change carries the new subject.
        Assert.Equal("CN=b", Security.X509Certificate.StringToCert(GetCert("gus", Apply("gus")).CertData).Subject);
        m_Global.AdminHomePage = "admin.aspx";
        // A new CGlobalCfg sees the value, so settings are read from the database and not held per
        // instance.
        Assert.Equal("admin.aspx", new CGlobalCfg().AdminHomePage);
        m_Global.AdminHomePage = null;
    }

    [Fact]
    public void SearchUserInfosPagesAndFiltersByCertState()
    {
        Apply("u1");
        int applying = Apply("u2");
        Apply("u3");
        m_Manage.SetCertState(applying, T_CertState.Applying);

        int count;
        // Page number 1 with a page length of 2 over three users returns only u3, so pages count
        // from zero. The out count is the total number of matches, not the page size.
        List<T_UserListInfo> page = m_Manage.SearchUserInfos("", new List<SqlParameter>(), "order by UserId", 1, 2, out count);
        Assert.Equal(3, count);
        Assert.Equal(new[] { "u3" }, page.Select(u => u.UserName));
        // A null condition matches everything, just like an empty one.
        Assert.Equal(3, m_Manage.SearchUserInfos(null, new List<SqlParameter>(), "order by UserId", 0, 10, out count).Count);

        List<SqlParameter> parameters = new List<SqlParameter>();
        parameters.Add(new SqlParameter("@CertState", (object)(int)T_CertState.Applying));
        // The parameterised condition keeps only u2, which has one certificate and the default
        // maximum of 1.
        page = m_Manage.SearchUserInfos("CertState = @CertState", parameters, "order by UserId", 0, 10, out count);
        Assert.Equal(1, count);
        T_UserListInfo info = page.Single();
        Assert.Equal(new object[] { "u2", 1, 1, T_UserType.Normal }, new object[] { info.UserName, info.CurCertCount, info.MaxCertCount, info.UserType });
    }

    [Fact]
    public void RemoveCertAndRemoveUserWithSettingsAndCertificates()
    {
        int first = Apply("hal");
        int userId = UserId("hal");
        m_Manage.SetUserCertCount(userId, 2);
        int second = Apply("hal");
        m_Manage.SetCertPeriodDays(userId, 5);

        // RemoveCert deletes only the given certificate; the user's other certificate stays.
        m_Manage.RemoveCert(first);
        Assert.Equal(new[] { second }, m_Manage.GetUserCertList(userId).Select(c => c.CertId));

        // RemoveUser also drops the user's certificates and own settings: the period falls back to
        // the global 30, and both the user and the certificate lookups then throw.
        m_Manage.RemoveUser(userId);
        Assert.Empty(m_Manage.GetUserCertList(userId));
        Assert.Equal(30, m_Manage.GetCertPeriodDays(userId));
        Assert.Equal(T_CertErrorCode.UserNotExists, Error(() => m_Manage.GetUserInfo(userId)));
        Assert.Equal(T_CertErrorCode.InvalidCertId, Error(() => m_Manage.GetCertInfo(second)));
    }

    [Fact]
    public void CheckUserPasswordAgainstUserBaseInfo()
    {
        // The row is written straight into R_UserBaseInfo, which CUserPassword checks against.
        DbCommand insert = m_Db.GetSqlStringCommand("INSERT INTO R_UserBaseInfo (UserName, Password) VALUES (@UserName, @Password)");
        m_Db.AddInParameter(insert, "@UserName", DbType.String, "ivy");
        m_Db.AddInParameter(insert, "@Password", DbType.String, "secret");
        m_Db.ExecuteNonQuery(insert);

        CUserPassword password = new CUserPassword();
        // A match answers 1; a wrong password or an unknown user answers null.
        Assert.Equal(1, password.CheckUserPassword("ivy", "secret"));
        Assert.Null(password.CheckUserPassword("ivy", "wrong"));
        Assert.Null(password.CheckUserPassword("nobody", "secret"));
    }
}
