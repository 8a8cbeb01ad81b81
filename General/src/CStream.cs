/*
 * Converts a string to an in-memory byte stream and back, using the encoding the caller names.
 */
using System.IO;
using System.Text;

namespace General
{
    /// <summary>
    /// 字符串与流之间的转换，编码按名称给出（如 "utf-8"），不写字节顺序标记
    /// </summary>
    public class CStream
    {
        public static Stream WriteStringToStream(string str, string encoding)
        {
            // The stream starts at position 0 and holds exactly the encoded bytes.
            return new MemoryStream(Encoding.GetEncoding(encoding).GetBytes(str));
        }

        public static void ReadStreamToString(Stream s, out string str, string encoding)
        {
            // StreamReader reads from the stream's current position and switches encoding if it
            // finds a byte order mark.
            str = new StreamReader(s, Encoding.GetEncoding(encoding)).ReadToEnd();
        }
    }
}
