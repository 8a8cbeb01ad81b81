/*
 * Reads or writes a whole text file in one call, with the encoding looked up by name;
 * Encoding.GetEncoding throws for a name it does not know.
 */
using System.IO;
using System.Text;

namespace General
{
    /// <summary>
    /// 文本文件的读写，编码按名称给出（如 "utf-8"）
    /// </summary>
    public class CFile
    {
        public static void WriteString(string fileName, string str, string encoding)
        {
            File.WriteAllText(fileName, str, Encoding.GetEncoding(encoding));
        }

        public static string ReadFileToString(string fileName, string encoding)
        {
            return File.ReadAllText(fileName, Encoding.GetEncoding(encoding));
        }
    }
}
