namespace WebComm
{
    /// <summary>
    /// WebComm自身处理的消息事件号，不与业务事件号（T_CertEventNo，1000起）重叠
    /// </summary>
    public enum MsgEvent
    {
        /// <summary>
        /// 请求服务器的RSA公钥，由服务端WebComm直接应答，不交给业务处理
        /// </summary>
        REQUEST_KEY = 1,
    }
}
