namespace SecUser.Remote.Server
{
    /// <summary>
    /// RSA解密函数，用以解密申请时的DES密钥
    /// </summary>
    /// <param name="input">RSA 解密前的字符串</param>
    /// <returns>RSA 解密后的字符串</returns>
    public delegate string HandlerRSADecrypt(string input);
}
