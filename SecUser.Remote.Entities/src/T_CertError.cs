/*
 * Serializable error record of a code, a message and a stack trace, filled by CertException or
 * directly through these constructors.
 */
using System;

namespace SecUser.Remote.Entities
{
    [Serializable]
    public class T_CertError
    {
        public T_CertErrorCode Error;
        public string ErrMsg;
        public string StackTrace;

        /// <summary>
        /// Leaves Error at Success, the enum's zero value, and both strings null.
        /// </summary>
        public T_CertError()
        {
        }
        public T_CertError(T_CertErrorCode code)
        {
            Error = code;
        }
        public T_CertError(T_CertErrorCode code, string errMsg)
        {
            Error = code;
            ErrMsg = errMsg;
        }
        public T_CertError(T_CertErrorCode code, string errMsg, string stackTrace)
        {
            Error = code;
            ErrMsg = errMsg;
            StackTrace = stackTrace;
        }
    }
}
