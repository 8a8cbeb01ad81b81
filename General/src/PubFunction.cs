/*
 * Converts between byte arrays and Base64 text with the framework's Convert class;
 * FromBase64String throws FormatException for text that is not valid Base64.
 */
using System;

namespace General
{
    /// <summary>
    /// 公用函数
    /// </summary>
    public class PubFunction
    {
        public static string BytesToBase64String(byte[] buf)
        {
            return Convert.ToBase64String(buf);
        }

        public static byte[] Base64StringToBytes(string str)
        {
            return Convert.FromBase64String(str);
        }
    }
}
