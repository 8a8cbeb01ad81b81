/*
 * Copies SecUser.Remote.Web's config, home page and bin folder into a new temporary folder. It
 * creates that site's database with user alice and a HomePage setting, then starts xsp4 under mono
 * on a free loopback port and polls until the home page answers. The single test walks CCertClient
 * through apply, fetch, logon, a page visit, check, update, revoke and logout, then points it at a
 * closed port. Dispose kills the server process and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using SecUser.Remote.Client;
using SecUser.Remote.Entities;
using Xunit;

// CCertClient against the server, started by the xsp4 stand-in on loopback from a
// copy of SecUser.Remote.Web with a new database.
public class EndToEndTests : IDisposable
{
    /// <summary>
    /// A new Guid per instance gives every test run its own site folder.
    /// </summary>
    string m_Site = Path.Combine(Path.GetTempPath(), "SecUser.Remote.Tests." + Guid.NewGuid().ToString("N"));
    string m_Url;
    Process m_Server;

    public EndToEndTests()
    {
        // Path from the test output directory to the web project.
        string web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../SecUser.Remote.Web");
        Directory.CreateDirectory(Path.Combine(m_Site, "bin"));
        Directory.CreateDirectory(Path.Combine(m_Site, "App_Data"));
        File.Copy(Path.Combine(web, "Web.config"), Path.Combine(m_Site, "Web.config"));
        File.Copy(Path.Combine(web, "HomePage.aspx"), Path.Combine(m_Site, "HomePage.aspx"));
        foreach (string file in Directory.GetFiles(Path.Combine(web, "bin")))
        {
            File.Copy(file, Path.Combine(m_Site, "bin", Path.GetFileName(file)));
        }

        // The database file lives in the copied App_Data, and its schema comes from the copied bin
        // folder.
        SqlDatabase db = new SqlDatabase("Data Source=" + Path.Combine(m_Site, "App_Data/secuser.db"));
        db.ExecuteNonQuery(db.GetSqlStringCommand(File.ReadAllText(Path.Combine(m_Site, "bin/Schema.sql"))));
        db.ExecuteNonQuery(db.GetSqlStringCommand("INSERT INTO R_UserBaseInfo (UserName, Password) VALUES ('alice', 'secret')"));
        db.ExecuteNonQuery(db.GetSqlStringCommand("INSERT INTO R_GlobalCfg (FieldName, StrValue) VALUES ('HomePage', 'HomePage.aspx')"));

        // Port 0 lets the system pick a free port. The listener is stopped before xsp4 starts so
        // the server can bind that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        m_Url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)free.LocalEndpoint).Port);
        free.Stop();
        m_Server = Process.Start(new ProcessStartInfo("mono", string.Format("bin/xsp4.exe --address 127.0.0.1 --port {0} --root . --nonstop", new Uri(m_Url).Port))
            { WorkingDirectory = m_Site, UseShellExecute = false });
        // Polls up to 100 times at 300 ms, about 30 seconds. Get answers null until the server
        // responds; if it never does, the loop just ends and the test's requests fail.
        for (int i = 0; Get("HomePage.aspx", "", "") == null && i < 100; i++)
        {
            Thread.Sleep(300);
        }
    }

    public void Dispose()
    {
        m_Server.Kill();
        m_Server.WaitForExit();
        Directory.Delete(m_Site, true);
    }

    string Get(string page, string certId, string token)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_Url + page);
            // Cookies are sent as a raw header; polling sends them empty.
            request.Headers[HttpRequestHeader.Cookie] = string.Format("CertId={0}; Token={1}", certId, token);
            using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
        catch (WebException)
        {
            return null;
        }
    }

    [Fact]
    public void ClientAppliesLogsOnOpensHomePageUpdatesRevokesAndLogsOut()
    {
        List<string> errors = new List<string>();
        X509Certificate2 local = null;
        CCertClient client = new CCertClient();
        client.Url = m_Url + "CertServer.ashx";
        // Both handlers record only the code name, so the assertions compare lists of names.
        client.OnCertErrorEvent = (code, msg, stackTrace) => errors.Add(code.ToString());
        client.OnWebCommErrorEvent = (code, msg, stackTrace) => errors.Add(code.ToString());
        client.GetLocalCertEvent = () => local;
        client.SaveLocalCert = cert => local = cert;

        // A wrong password returns INVALID_CERT_ID and raises exactly one InvalidUserPwd.
        Assert.Equal(CCertClient.INVALID_CERT_ID, client.Apply("alice", "wrong", "e2e", false));
        Assert.Equal(new[] { "InvalidUserPwd" }, errors);
        errors.Clear();

        int certId = client.Apply("alice", "secret", "e2e", false);
        // GetRemoteCert hands the fetched certificate to SaveLocalCert, which keeps it in local,
        // where later calls read it through GetLocalCertEvent.
        Assert.NotNull(client.GetRemoteCert("alice", "secret", certId));
        T_LogonAck ack;
        string key;
        Assert.True(client.Logon("alice", "secret", certId, out ack, out key));
        Assert.Equal("HomePage.aspx", ack.NextUrl);
        // The page gets the token DES-encrypted with the key Logon returned, just as a browser
        // cookie would carry it.
        Assert.Equal("Home page of alice: CertId=" + certId + " IsAdmin=False",
            Get(ack.NextUrl, certId.ToString(), CSecurity.DesEncryptString(ack.Token.ToString(), key)).Trim());

        Assert.True(client.Check(T_Opr.Logon, "alice", "secret", certId));
        T_UpdateAck updateAck;
        Assert.True(client.Update("alice", "secret", certId, out updateAck));
        Assert.NotEqual(certId, updateAck.CertId);
        local = null;
        Assert.NotNull(client.GetRemoteCert("alice", "secret", updateAck.CertId));
        Assert.True(client.Revoke("alice", "secret", updateAck.CertId));
        // No error may have been raised by this point, because the Check after the revoke is
        // expected to fail.
        Assert.Empty(errors);
        Assert.False(client.Check(T_Opr.Logon, "alice", "secret", updateAck.CertId));

        // A logout with a newer token ends the session, and the page then reports
        // BasePageIvalidCertId in its text.
        Assert.True(client.Logout(certId, CSecurity.DesEncryptString((ack.Token + 1).ToString(), key)));
        Assert.Contains("BasePageIvalidCertId",
            Get(ack.NextUrl, certId.ToString(), CSecurity.DesEncryptString((ack.Token + 2).ToString(), key)));

        errors.Clear();
        // Nothing listens on loopback port 1, so the request fails and the client reports
        // NetError.
        client.Url = "http://127.0.0.1:1/CertServer.ashx";
        Assert.False(client.Logout(certId, ""));
        Assert.Equal(new[] { "NetError" }, errors);
        // Without error handlers a failure still answers false; a DES key under 8 bytes is refused.
        Assert.False(new CCertClient { Url = client.Url }.Logout(certId, ""));
        Assert.Throws<ArgumentOutOfRangeException>(() => CSecurity.DesEncryptString("1", "short"));
    }
}
