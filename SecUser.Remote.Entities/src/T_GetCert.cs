/*
 * Serializable request naming a user, password, certificate id and identifier, and its reply
 * holding certificate data as a string.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public class T_GetCert
    {
        public string UserName;
        public string Password;
        public int CertId;
        public string Identifier;
        public string IdPrivateKey;
    }

    [Serializable]
    public class T_GetCertAck
    {
        public string CertData;
    }
}
