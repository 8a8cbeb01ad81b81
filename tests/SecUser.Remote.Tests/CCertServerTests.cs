/*
 * Drives CCertServer.ProcessMessage with event numbers and message entities, using in-test
 * services and a made-up HttpContext. Each test makes an RSA key pair. The fake manager returns
 * the private half, so the server can decrypt the password and session key that the tests encrypt
 * with the public half. A logon stores a session that CBasePage, built from request cookies, later
 * checks. Logout and CUserCache.GetUserCurStateList read the same session.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using ISecUser;
using Security;
using SecUser.Remote.Entities;
using SecUser.Remote.Server;
using Xunit;
using ClientSecurity = SecUser.Remote.Client.CSecurity;

// CCertServer.ProcessMessage, CBasePage and CUserCache with in-test services (Fakes.cs).
public class CCertServerTests
{
    const int CertId = 5;
    /// <summary>
    /// The session key is eight characters because DesEncryptString refuses shorter keys. Tokens in
    /// cookies and logouts are DES-encrypted with it.
    /// </summary>
    const string Key = "k1234567";
    RSAParameters m_Pub, m_Priv;
    FakeUserCertManage m_Certs = new FakeUserCertManage();
    FakeGlobalCfg m_Cfg = new FakeGlobalCfg();
    CCertServer m_Server = new CCertServer();

    /// <summary>
    /// Records the error code in place of the base page's handling; Code stays null when the page
    /// accepts the request. Creating the page is enough to run the cookie checks, as Visit shows.
    /// </summary>
    class TestPage : CBasePage
    {
        public T_CertErrorCode? Code;
        public string Name { get { return UserName; } }
        protected override void SecUserPageError(T_CertErrorCode code, string msg) { Code = code; }
    }

    public CCertServerTests()
    {
        RSAEncryption.CreatePairedKeys(out m_Pub, out m_Priv);
        m_Certs.PrivateKey = m_Priv;
        m_Server.UserCertManage = m_Certs;
        m_Server.UserPassword = new FakeUserPassword();
        m_Server.CertManage = new FakeCertManage();
        m_Server.GlobalCfg = m_Cfg;
        // Logon stores its session through CUserCache, which needs a current HttpContext.
        WebContext.Begin();
    }

    T_LogonInfo Info(string password)
    {
        // Only the password is RSA-encrypted; the identifier is left null unless a test sets it.
        return new T_LogonInfo { UserName = "alice", Password = RSAEncryption.RSAEncryptString(password, m_Pub), CertId = CertId };
    }

    object Send(int evt, object msg)
    {
        object response;
        // Failures come back through the out reply as T_CertError objects, not as exceptions.
        m_Server.ProcessMessage(evt, msg, out response);
        return response;
    }

    static T_CertErrorCode? ErrorOf(object response)
    {
        // Null means the reply is not an error, and this includes a null reply.
        return response is T_CertError ? ((T_CertError)response).Error : (T_CertErrorCode?)null;
    }

    object Logon(T_LogonInfo info)
    {
        // The session key travels RSA-encrypted in PrivateKey; the server then expects tokens
        // DES-encrypted with it.
        return Send(T_CertEventNo.EV_LOGON, new T_Logon { LogonInfo = info, PrivateKey = RSAEncryption.RSAEncryptString(Key, m_Pub) });
    }

    int LogonToken()
    {
        return ((T_LogonAck)Logon(Info("pw"))).Token;
    }

    /// <summary>
    /// Each call replaces HttpContext.Current with a request carrying the given cookies; a null
    /// argument leaves that cookie out.
    /// </summary>
    static TestPage Visit(int? certId, int? token)
    {
        List<HttpCookie> cookies = new List<HttpCookie>();
        if (certId != null) cookies.Add(new HttpCookie("CertId", certId.ToString()));
        if (token != null) cookies.Add(new HttpCookie("Token", ClientSecurity.DesEncryptString(token.ToString(), Key)));
        WebContext.Begin(cookies.ToArray());
        return new TestPage();
    }

    [Theory]
    [InlineData(T_CertState.Released, "wrong", T_CertErrorCode.InvalidUserPwd)]
    [InlineData(T_CertState.Applying, "pw", T_CertErrorCode.CertNeedAudit)]
    [InlineData(T_CertState.Audited, "pw", T_CertErrorCode.CertNotRelease)]
    [InlineData(T_CertState.Refused, "pw", T_CertErrorCode.CertRefused)]
    [InlineData(T_CertState.Idle, "pw", T_CertErrorCode.CertNotExists)]
    [InlineData((T_CertState)9, "pw", T_CertErrorCode.UnKnowCertState)]
    public void LogonRefusesWrongPasswordAndEveryStateButReleased(T_CertState state, string password, T_CertErrorCode expected)
    {
        // Only Released lets a logon through. The wrong-password case uses Released so the state
        // check can't mask it, and an unmapped state value answers UnKnowCertState.
        m_Certs.State = state;
        Assert.Equal(expected, ErrorOf(Logon(Info(password))));
    }

    [Fact]
    public void UnexpectedErrorsReturnNoServerInternals()
    {
        // A T_Logout sent as EV_APPLY fails inside the server, and the reply carries only Unknow,
        // with no message and no stack trace.
        T_CertError error = (T_CertError)Send(T_CertEventNo.EV_APPLY, new T_Logout());
        Assert.Equal(new object[] { T_CertErrorCode.Unknow, null, null }, new object[] { error.Error, error.ErrMsg, error.StackTrace });
    }

    [Fact]
    public void IdentifierMustMatchTheCertificates()
    {
        // The identifier is DES-encrypted with "d1234567", and that key is sent RSA-encrypted in
        // IdPrivateKey. Without that key the answer is NullApplyPKey; a decrypted identifier that
        // differs from the certificate's answers InvalidClient.
        m_Certs.Identifier = "client-1";
        T_LogonInfo info = Info("pw");
        info.Identifier = ClientSecurity.DesEncryptString("client-1", "d1234567");
        Assert.Equal(T_CertErrorCode.NullApplyPKey, ErrorOf(Logon(info)));

        info = Info("pw");
        info.IdPrivateKey = RSAEncryption.RSAEncryptString("d1234567", m_Pub);
        info.Identifier = ClientSecurity.DesEncryptString("client-1", "d1234567");
        Assert.IsType<T_LogonAck>(Logon(info));

        info = Info("pw");
        info.IdPrivateKey = RSAEncryption.RSAEncryptString("d1234567", m_Pub);
        info.Identifier = ClientSecurity.DesEncryptString("client-2", "d1234567");
        Assert.Equal(T_CertErrorCode.InvalidClient, ErrorOf(Logon(info)));
    }

    [Fact]
    public void BackupAndRestoreNeedCanBackRestoreCert()
    {
        // EV_CHECK replies null on success. Backup and restore are refused with
        // CannotBackupRestore until the user may back up and restore.
        Assert.Null(Send(T_CertEventNo.EV_CHECK, new T_Check { Opr = T_Opr.Logon, LogonInfo = Info("pw") }));
        Assert.Equal(T_CertErrorCode.CannotBackupRestore, ErrorOf(Send(T_CertEventNo.EV_CHECK, new T_Check { Opr = T_Opr.Backup, LogonInfo = Info("pw") })));
        Assert.Equal(T_CertErrorCode.CannotBackupRestore, ErrorOf(Send(T_CertEventNo.EV_CHECK, new T_Check { Opr = T_Opr.Restore, LogonInfo = Info("pw") })));
        m_Certs.CanBackRestore = true;
        Assert.Null(Send(T_CertEventNo.EV_CHECK, new T_Check { Opr = T_Opr.Restore, LogonInfo = Info("pw") }));
    }

    [Fact]
    public void BasePageChecksCookiesAgainstTheSession()
    {
        int token = LogonToken();
        // The checks run in order: missing CertId, then missing token, then a CertId with no
        // session.
        Assert.Equal(T_CertErrorCode.BasePageNoCertId, Visit(null, null).Code);
        Assert.Equal(T_CertErrorCode.BasePageNoToken, Visit(CertId, null).Code);
        Assert.Equal(T_CertErrorCode.BasePageIvalidCertId, Visit(424242, token).Code);

        TestPage page = Visit(CertId, token);
        Assert.Null(page.Code);
        Assert.Equal("alice", page.Name);
        // The page refuses a token lower than the issued one but accepts a higher one.
        Assert.Equal(T_CertErrorCode.BasePageIvalidToken, Visit(CertId, token - 1).Code);
        Assert.Null(Visit(CertId, token + 1).Code);

        // With VisitExpired at 0, a 20 ms pause is enough for the session to have expired by the
        // next visit.
        m_Cfg.VisitExpired = 0;
        token = LogonToken();
        Thread.Sleep(20);
        Assert.Equal(T_CertErrorCode.BasePageExpired, Visit(CertId, token).Code);
    }

    [Fact]
    public void LogoutDropsTheSessionOnlyForANewerToken()
    {
        int token = LogonToken();
        // A logout with an older token answers null and leaves the session in place. A newer token
        // removes it, so the next visit finds no session for the CertId.
        Assert.Null(Send(T_CertEventNo.EV_LOGOUT, new T_Logout { CertId = CertId, Token = ClientSecurity.DesEncryptString((token - 1).ToString(), Key) }));
        Assert.Null(Visit(CertId, token).Code);

        Send(T_CertEventNo.EV_LOGOUT, new T_Logout { CertId = CertId, Token = ClientSecurity.DesEncryptString((token + 1).ToString(), Key) });
        Assert.Equal(T_CertErrorCode.BasePageIvalidCertId, Visit(CertId, token + 2).Code);
    }

    [Fact]
    public void UserCurStateListShowsWhichCertificatesAreLoggedOn()
    {
        // An admin's logon points NextUrl at AdminHomePage, which defaults to "Admin.aspx" in
        // FakeGlobalCfg.
        m_Certs.IsAdmin = true;
        m_Certs.CertList.Add(new T_UserCertListInfo { CertId = CertId });
        m_Certs.CertList.Add(new T_UserCertListInfo { CertId = 6 });
        T_LogonAck ack = (T_LogonAck)Logon(Info("pw"));
        Assert.Equal("Admin.aspx", ack.NextUrl);

        // The list follows CertList order. Only certificate 5 has a session, and its stored token
        // is one less than the token in the acknowledgement.
        List<T_UserCurState> list = CUserCache.GetUserCurStateList(1, m_Certs);
        Assert.True(list[0].Logon);
        Assert.Equal(T_UserType.Admin, list[0].UserType);
        Assert.Equal(ack.Token - 1, list[0].Token);
        Assert.False(list[1].Logon);
    }
}
