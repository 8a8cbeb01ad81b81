/*
 * Error codes for the client/server exchange, and T_SrvError, the serializable object the server
 * sends back instead of a normal reply when handling a request throws.
 */
using System;

namespace WebComm
{
    /// <summary>
    /// 通讯错误编码
    /// </summary>
    [Serializable]
    public enum T_CommError
    {
        /// <summary>
        /// 连接或发送失败（网络不通、HTTP错误）
        /// </summary>
        NetError = 1,

        /// <summary>
        /// 服务器的应答无法解密或解析
        /// </summary>
        InvalidReply = 2,

        /// <summary>
        /// 服务器处理请求失败（请求无法解密、解析或处理时出错）
        /// </summary>
        ServerError = 3,
    }

    /// <summary>
    /// 服务器处理失败时回传的错误
    /// </summary>
    [Serializable]
    public class T_SrvError
    {
        public T_CommError Error;
        public string ErrMsg;
        /// <summary>
        /// Filled from the server-side exception's StackTrace in CSrvWebComm.ProcessRequest.
        /// </summary>
        public string StackTrace;

        public T_SrvError(T_CommError error, string errMsg, string stackTrace)
        {
            Error = error;
            ErrMsg = errMsg;
            StackTrace = stackTrace;
        }
    }
}
