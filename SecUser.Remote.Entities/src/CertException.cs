/*
 * Wraps a certificate error code, and optionally a message and stack trace, in an exception whose
 * CertError object carries the same data in serializable form.
 */
using System;

namespace SecUser.Remote.Entities
{
    public class CertException : Exception
    {
        private T_CertError m_CertError = new T_CertError();
        public T_CertError CertError { get { return m_CertError; } }

        public CertException(T_CertErrorCode errorCode) : base(errorCode.ToString())
        {
            m_CertError.Error = errorCode;
            m_CertError.StackTrace = StackTrace;
        }
        /// <summary>
        /// The message joins the enum name and the text, e.g. InvalidUserPwd with "bad password"
        /// gives code=InvalidUserPwd;err=bad password.
        /// </summary>
        public CertException(T_CertErrorCode errorCode, string errMsg) : base("code=" + errorCode.ToString() + ";err=" + errMsg)
        {
            m_CertError.Error = errorCode;
            m_CertError.ErrMsg = errMsg;
            m_CertError.StackTrace = StackTrace;
        }
        /// <summary>
        /// Stores the stack trace the caller passes in, not this exception's own.
        /// </summary>
        public CertException(T_CertErrorCode errorCode, string errMsg, string stackTrace) : base("code=" + errorCode.ToString() + ";err=" + errMsg)
        {
            m_CertError.Error = errorCode;
            m_CertError.ErrMsg = errMsg;
            m_CertError.StackTrace = stackTrace;
        }
    }
}
