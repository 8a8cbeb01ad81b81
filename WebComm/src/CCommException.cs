/*
 * An exception that pairs its message with a T_CommError code, which the constructor sets once and
 * ErrorCode only reads.
 */
using System;

namespace WebComm
{
    /// <summary>
    /// 客户端通讯失败时抛出的异常
    /// </summary>
    public class CCommException : Exception
    {
        private T_CommError m_ErrorCode;
        public T_CommError ErrorCode
        {
            get
            {
                return m_ErrorCode;
            }
        }

        public CCommException(T_CommError errorCode, string message) : base(message)
        {
            m_ErrorCode = errorCode;
        }
    }
}
