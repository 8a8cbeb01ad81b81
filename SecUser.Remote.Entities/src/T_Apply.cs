/*
 * Serializable request fields for applying for a certificate, and its reply, which returns a
 * certificate id.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public class T_Apply
    {
        public string UserName;
        public string Password;
        public string FriendName;
        public string Identifier;
        public string IdPrivateKey;
        public bool IsAdmin;
    }

    [Serializable]
    public class T_ApplyAck
    {
        public int CertId;
    }
}
