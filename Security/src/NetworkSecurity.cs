/*
 * Logs a user on through the Win32 LogonUser call, duplicates the resulting token and starts
 * impersonating that identity on the calling thread. Calling Undo on the returned
 * WindowsImpersonationContext reverts the thread to its previous identity.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Security
{
    public class NetworkSecurity
    {
        public NetworkSecurity() { }

        /// <summary>
        /// This function use user's account to connect a server where use windows token authentication
        /// </summary>
        /// <param name="strDomain">The name of the machine.if "" parameter,the function will set "' to current environment</param>
        /// <param name="strLogin">User name</param>
        /// <param name="strPwd">Password</param>
        /// <param name="logonType">Logon type</param>
        /// <param name="logonProvider">Logon provider</param>
        /// <returns>WindowsImpersonationContext object</returns>
        public static WindowsImpersonationContext ImpersonateUser(string strDomain, string strLogin, string strPwd, LogonType logonType, LogonProvider logonProvider)
        {
            IntPtr tokenHandle = new IntPtr(0);
            IntPtr dupeTokenHandle = new IntPtr(0);
            tokenHandle = IntPtr.Zero;
            dupeTokenHandle = IntPtr.Zero;
            // Only an exactly empty domain is replaced with this machine's name, which selects a
            // local account; a null domain goes to LogonUser unchanged.
            if (strDomain == "")
                strDomain = Environment.MachineName;
            try
            {
                bool logonOk = SecuUtil32.LogonUser(strLogin, strDomain, strPwd, (int)logonType, (int)logonProvider, ref tokenHandle);

                if (!logonOk)
                {
                    // The error code is read here, before any other P/Invoke call can overwrite
                    // the saved Win32 error.
                    int errorCode = Marshal.GetLastWin32Error();
                    throw new ApplicationException(String.Format("LogonUser failed with error code : {0}", errorCode));
                }

                // Step3. 复制logon返回的token
                bool success = SecuUtil32.DuplicateToken(tokenHandle, 2, ref dupeTokenHandle);

                if (!success)
                {
                    SecuUtil32.CloseHandle(tokenHandle);
                    throw new ApplicationException("Failed to duplicate token");
                }

                // Step4. 创建新的上下文
                WindowsIdentity newId = new WindowsIdentity(dupeTokenHandle);
                // Impersonation starts here; the finally block then closes both raw handles,
                // whether this call succeeded or not.
                return newId.Impersonate();
            }
            catch (Exception exp)
            {
                // Every failure, including the ApplicationExceptions thrown above, is wrapped
                // again, so callers see an ApplicationException whose inner exception is the
                // original one.
                throw new ApplicationException(exp.Message, exp);
            }
            finally
            {
                if (tokenHandle != IntPtr.Zero)
                    SecuUtil32.CloseHandle(tokenHandle);
                if (dupeTokenHandle != IntPtr.Zero)
                    SecuUtil32.CloseHandle(dupeTokenHandle);
            }
        }
    }
}
