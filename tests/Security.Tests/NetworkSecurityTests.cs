/*
 * Checks NetworkSecurity.ImpersonateUser against a local account created with useradd and
 * chpasswd. With the right password the current identity name becomes that account until Undo; a
 * wrong password throws an ApplicationException whose message starts "LogonUser failed".
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using Security;
using Xunit;

// Impersonation changes the effective user of the whole process: run it alone.
[CollectionDefinition("Impersonation", DisableParallelization = true)]
public class ImpersonationCollection { }

[Collection("Impersonation")]
public class NetworkSecurityTests
{
    const string User = "secutest";
    const string Password = "Right-pass1";

    // The local account, made here if missing (the tests run as root).
    static NetworkSecurityTests()
    {
        // No home directory and a nologin shell. If the account already exists, useradd's error is
        // read and dropped, and chpasswd still sets the password.
        Run("useradd", "-M -s /usr/sbin/nologin " + User, null);
        Run("chpasswd", "", User + ":" + Password);
    }

    static void Run(string file, string args, string input)
    {
        // Standard input feeds chpasswd its "user:password" line. Standard error is read to the
        // end before WaitForExit so a full pipe can't stall the child.
        ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true };
        using (Process p = Process.Start(psi))
        {
            p.StandardInput.Write(input ?? "");
            p.StandardInput.Close();
            p.StandardError.ReadToEnd();
            p.WaitForExit();
        }
    }

    [Fact]
    public void ImpersonateUserWithRightPasswordRunsAsThatAccountUntilUndo()
    {
        string before = WindowsIdentity.GetCurrent().Name;
        WindowsImpersonationContext context = NetworkSecurity.ImpersonateUser("", User, Password, LogonType.LOGON32_LOGON_INTERACTIVE, LogonProvider.LOGON32_PROVIDER_DEFAULT);
        string during = WindowsIdentity.GetCurrent().Name;
        // Undo runs before the assertions, so a failing assertion doesn't leave the process
        // impersonating.
        context.Undo();
        Assert.Equal(User, during);
        Assert.Equal(before, WindowsIdentity.GetCurrent().Name);
    }

    [Fact]
    public void ImpersonateUserWithWrongPasswordThrows()
    {
        ApplicationException e = Assert.Throws<ApplicationException>(() => NetworkSecurity.ImpersonateUser("", User, "wrong", LogonType.LOGON32_LOGON_INTERACTIVE, LogonProvider.LOGON32_PROVIDER_DEFAULT));
        Assert.StartsWith("LogonUser failed", e.Message);
    }
}
