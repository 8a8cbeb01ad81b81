/*
 * Serializable update request built from T_LogonInfo; its reply returns a certificate id.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public class T_Update
    {
        public T_LogonInfo LogonInfo;
    }

    [Serializable]
    public class T_UpdateAck
    {
        public int CertId;
    }
}
