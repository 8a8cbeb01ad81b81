/*
 * Stand-in for the Windows logon calls of advapi32.dll and kernel32.dll (LogonUser,
 * DuplicateToken, CloseHandle) that Security.NetworkSecurity.ImpersonateUser makes through
 * SecuUtil32. A small C library, built with the machine's gcc by Security/Security.csproj
 * into liblogon.so beside Security.dll; Security.dll.config maps both DLL names to it.
 * LogonUser checks the Linux account's password against its shadow entry and hands back the
 * account's uid as the token, which is what Mono's WindowsIdentity takes on Linux. On failure
 * (unknown user, wrong password, or a shadow file it may not read) it leaves Windows'
 * ERROR_LOGON_FAILURE in errno, where Mono's Marshal.GetLastWin32Error reads it.
 */
#include <crypt.h>
#include <errno.h>
#include <pwd.h>
#include <shadow.h>
#include <stdint.h>
#include <string.h>

#define ERROR_LOGON_FAILURE 1326

int LogonUser(const char *user, const char *domain, const char *password,
              int logonType, int logonProvider, intptr_t *token)
{
    struct passwd *pw;
    struct spwd *sp;
    const char *hash;

    /* the shadow entry can be read by root only */
    pw = user ? getpwnam(user) : NULL;
    sp = pw ? getspnam(user) : NULL;
    hash = sp ? crypt(password ? password : "", sp->sp_pwdp) : NULL;
    if (hash == NULL || strcmp(hash, sp->sp_pwdp) != 0) {
        errno = ERROR_LOGON_FAILURE;
        return 0;
    }
    *token = (intptr_t)pw->pw_uid;
    return 1;
}

int DuplicateToken(intptr_t existingToken, int impersonationLevel, intptr_t *duplicateToken)
{
    *duplicateToken = existingToken;
    return 1;
}

int CloseHandle(intptr_t handle)
{
    return 1;
}
