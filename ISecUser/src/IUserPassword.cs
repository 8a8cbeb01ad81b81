namespace ISecUser {
    /// <summary>
    /// Implementations back the login check; the result is an object so null can signal failure.
    /// </summary>
    public interface IUserPassword {
        /// <summary>
        /// 校验用户名密码是否正确，如果成功则返回用户的ID号，失败则返回NULL
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <returns>用户ID,失败返回NULL(用户名或者密码不正确、用户已经锁定、安全用户状态失效)</returns>
        object CheckUserPassword(string username, string password);
    }
}
