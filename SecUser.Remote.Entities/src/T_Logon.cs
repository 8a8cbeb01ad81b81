/*
 * T_LogonInfo holds the credential fields that check, revoke and update requests also embed;
 * T_Logon adds a private key, and T_LogonAck returns an admin flag, next URL and token.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public class T_LogonInfo
    {
        public string UserName;
        public string Password;
        public int CertId;
        public string Identifier;
        public string IdPrivateKey;
    }

    [Serializable]
    public class T_Logon
    {
        public T_LogonInfo LogonInfo;
        public string PrivateKey;
    }

    [Serializable]
    public class T_LogonAck
    {
        public bool IsAdmin;
        public string NextUrl;
        public int Token;
    }
}
