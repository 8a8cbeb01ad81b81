/*
 * Serializable revoke request carrying only the shared T_LogonInfo credentials.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public class T_Revoke
    {
        public T_LogonInfo LogonInfo;
    }
}
