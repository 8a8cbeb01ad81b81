/*
 * Serializable logout request pairing a certificate id with a token string.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public class T_Logout
    {
        public int CertId;
        public string Token;
    }
}
