/*
 * Serializable check request pairing an operation kind with logon details; None is zero, so an
 * unset Opr reads as None.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public enum T_Opr
    {
        None = 0,
        Apply = 1,
        Logon = 2,
        Update = 3,
        Backup = 4,
        Restore = 5,
        Remove = 6,
    }

    [Serializable]
    public class T_Check
    {
        public T_Opr Opr;
        public T_LogonInfo LogonInfo;
    }
}
