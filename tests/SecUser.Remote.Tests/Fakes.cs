using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using ISecUser;
using SecUser.Remote.Entities;

// In-test stand-ins for the services CCertServer is given: one user "alice" with password "pw",
// one certificate whose state, key, identifier and rights each test sets.
class FakeUserCertManage : IUserCertManage
{
    /// <summary>
    /// Returned as the certificate's private key; it must be the private half of the pair the tests
    /// encrypt with, or the server can't decrypt their fields.
    /// </summary>
    public RSAParameters PrivateKey;
    public string Identifier;
    /// <summary>
    /// Released by default, so a logon succeeds unless a test changes the state.
    /// </summary>
    public T_CertState State = T_CertState.Released;
    public bool IsAdmin;
    public bool CanBackRestore;
    /// <summary>
    /// Returned as the same list, so certificates a test adds are what the server sees.
    /// </summary>
    public List<T_UserCertListInfo> CertList = new List<T_UserCertListInfo>();

    public ICertManage CertManage { get; set; }
    public IGlobalCfg GlobalCfg { get; set; }
    public void GetUserCertInfo(string userName, int certId, out RSAParameters privateKey, out string identifier, out T_CertState certState, out bool isAdmin)
    {
        // userName and certId are ignored, so every certificate gets the same answers.
        privateKey = PrivateKey; identifier = Identifier; certState = State; isAdmin = IsAdmin;
    }
    /// <summary>
    /// Every user name and type maps to id 7.
    /// </summary>
    public int GetCertUserId(string userName, T_UserType userType) { return 7; }
    public bool GetCanBackRestoreCert(int userId) { return CanBackRestore; }
    public List<T_UserCertListInfo> GetUserCertList(int userId) { return CertList; }

    public int Apply(T_Apply applyInfo) { throw new NotImplementedException(); }
    public T_GetCertAck GetCert(T_GetCert getCert) { throw new NotImplementedException(); }
    public int UpdateCert(T_Update update) { throw new NotImplementedException(); }
    public void SetUserCertCount(int userId, int count) { throw new NotImplementedException(); }
    public int GetUserCertCount(int userId) { throw new NotImplementedException(); }
    public void SetArtificialAudit(int userId, bool needAudit) { throw new NotImplementedException(); }
    public bool GetArtificialAudit(int userId) { throw new NotImplementedException(); }
    public void SetMustNeedIdentifer(int userId, bool needIdentifer) { throw new NotImplementedException(); }
    public bool GetMustNeedIdentifer(int userId) { throw new NotImplementedException(); }
    public void SetCanBackRestoreCert(int userId, bool can) { throw new NotImplementedException(); }
    public void SetCertPeriodDays(int userId, int periodDays) { throw new NotImplementedException(); }
    public int GetCertPeriodDays(int userId) { throw new NotImplementedException(); }
    public T_UserInfo GetUserInfo(int userId) { throw new NotImplementedException(); }
    public List<T_UserListInfo> SearchUserInfos(string condition, List<SqlParameter> parameters, string orderBy, int pageNo, int pageLength, out int count) { throw new NotImplementedException(); }
    public T_UserCertInfo GetCertInfo(int certId) { throw new NotImplementedException(); }
    public void RemoveUser(int userId) { throw new NotImplementedException(); }
    public void RemoveCert(int certId) { throw new NotImplementedException(); }
    public void SetCertState(int certId, T_CertState state) { throw new NotImplementedException(); }
}

class FakeUserPassword : IUserPassword
{
    public object CheckUserPassword(string username, string password)
    {
        // Answers a boxed 1 only for alice with "pw", and null for anything else.
        return username == "alice" && password == "pw" ? (object)1 : null;
    }
}

class FakeCertManage : ICertManage
{
    public X509Certificate2 CreateX509Cert(string friendlyName, string subject, DateTime beginDate, DateTime endDate, int serialNumber, out RSAParameters privateKey)
    {
        throw new NotImplementedException();
    }
}

class FakeGlobalCfg : IGlobalCfg
{
    public int DefaultCertCount { get; set; }
    public bool ArtificialAudit { get; set; }
    public bool MustNeedIdentifer { get; set; }
    public bool CanBackRestoreCert { get; set; }
    public string CertSubject { get; set; }
    public int CertPeriodDays { get; set; }
    /// <summary>
    /// AdminHomePage and HomePage supply the logon NextUrl, and VisitExpired has a nonzero default
    /// so sessions last through a test. The other settings default to zero, false or null, which
    /// leaves backup and restore off.
    /// </summary>
    public string AdminHomePage { get; set; } = "Admin.aspx";
    public string HomePage { get; set; } = "Home.aspx";
    public int VisitExpired { get; set; } = 1800;
}

// A request of the application "/" in this process, so that CUserCache and CBasePage find an
// HttpContext; System.Web reads the application's paths from the domain's data.
static class WebContext
{
    static WebContext()
    {
        // The static constructor runs once, before the first Begin; the install directory is the
        // runtime folder that holds the assembly of object.
        AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        AppDomain.CurrentDomain.SetData(".appId", "SecUser.Remote.Tests");
        AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
        AppDomain.CurrentDomain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
    }

    public static void Begin(params HttpCookie[] cookies)
    {
        // An empty file name and query, with the root URL of localhost.
        HttpRequest request = new HttpRequest("", "http://localhost/", "");
        foreach (HttpCookie cookie in cookies)
        {
            request.Cookies.Add(cookie);
        }
        // Each call replaces the current context. Sessions stored at logon survive the swap, as
        // the page tests show.
        HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));
    }
}
