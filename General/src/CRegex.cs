/*
 * Runs .NET regular expressions with an optional case-insensitive flag, either joining every match
 * into one string or returning the capture groups of the first match.
 */
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace General
{
    /// <summary>
    /// 正则表达式匹配
    /// </summary>
    public class CRegex
    {
        /// <summary>
        /// 返回所有匹配串连接起来的结果，没有匹配时返回空串
        /// </summary>
        public static string GetMatchSum(string input, string pattern, bool ignoreCase)
        {
            StringBuilder sum = new StringBuilder();
            // Matches are found left to right without overlap: input "a1b22" with pattern \d+
            // gives "1" and "22", so the result is "122".
            foreach (Match match in Regex.Matches(input, pattern, Options(ignoreCase)))
            {
                sum.Append(match.Value);
            }
            return sum.ToString();
        }

        /// <summary>
        /// 取第一个匹配的各个分组（不含整个匹配），没有匹配时返回 false
        /// </summary>
        public static bool GetMatchStrings(string input, string pattern, bool ignoreCase, ref ArrayList groups)
        {
            Match match = Regex.Match(input, pattern, Options(ignoreCase));
            if (!match.Success)
            {
                return false;
            }
            // groups is cleared only on a successful match, so after a failed match it keeps
            // whatever it held before.
            groups.Clear();
            // Starts at 1 because group 0 is the whole match; a group that did not take part in
            // the match adds an empty string.
            for (int i = 1; i < match.Groups.Count; i++)
            {
                groups.Add(match.Groups[i].Value);
            }
            return true;
        }

        private static RegexOptions Options(bool ignoreCase)
        {
            return ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
        }
    }
}
