/*
 * Turns a where condition containing @name placeholders into literal SQL text. A
 * character-by-character state machine splits the condition into words of plain text, quoted
 * literals and parameter names. GetWhereString then replaces each parameter word with its value
 * formatted as a SQL literal and joins the words back in order. The scanning fields are kept per
 * instance and reset on each GetWhereString call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Diagnostics;

namespace SecUser.Cert.BLL
{
    /// <summary>
    /// Thrown when a parameter word has no matching entry or its value has an unsupported type.
    /// </summary>
    public class ParaWhereStringException : Exception
    {
        public ParaWhereStringException(String message) : base(message)
        { }
    }

    public class ParaWhereString
    {
        enum T_STATE
        {
            Idle,// 空闲状态
            At,//参数的第一个字符
            Str,// 引号运行状态
        }

        T_STATE m_State;
        int m_LastPos;
        int m_CurPos;
        string m_WhereString;
        List<string> m_Words = new List<string>();

        /// <summary>
        /// GetWhereString calls this before each split, because SplitWhereString resets the
        /// positions but not m_Words.
        /// </summary>
        private void Clear()
        {
            m_State = T_STATE.Idle;
            m_LastPos = 0;
            m_CurPos = 0;
            m_WhereString = "";
            m_Words = new List<string>();
        }
        private void ChangeState(T_STATE curState)
        {
            m_State = curState;
            NewWord();
        }
        private void EndWord()
        {
            // 收集剩余的字符串
            m_Words.Add(m_WhereString.Substring(m_LastPos, m_WhereString.Length - m_LastPos));
        }
        /// <summary>
        /// The character at m_CurPos is left out of the word and becomes the first character of the
        /// next one; a state change at the very start of a word adds an empty word.
        /// </summary>
        private void NewWord()
        {
            // 收集字符串
            m_Words.Add(m_WhereString.Substring(m_LastPos, m_CurPos-m_LastPos));
            m_LastPos = m_CurPos;
        }
        private void StateMachine(char ch)
        {
            //  状态转换函数
            switch (m_State)
            {
                case T_STATE.Idle:
                    if (ch == '@')
                    {// 参数的第一个字符
                        ChangeState(T_STATE.At);
                    }
                    else if (ch == '\'') 
                    {
                        // 字符串的开始
                        ChangeState(T_STATE.Str);
                    }
                    break;
                case T_STATE.At:
                    // Digits extend a name only after at least one character follows the '@', so
                    // "@p1" is one word, while "@1" ends the word "@" at the digit.
                    if ( (ch>='a'&&ch<='z') || (ch>='A'&&ch<='Z') || ch=='_')
                    {
                        break;
                    }
                    else if ((ch >= '0' && ch <= '9') && (m_CurPos - m_LastPos > 1))
                    {
                        break;
                    }
                    else if (ch == '\'')
                    {
                        // 字符串的开始
                        ChangeState(T_STATE.Str);
                    }
                    else
                    {
                        ChangeState(T_STATE.Idle);
                    }
                    break;
                case T_STATE.Str:
                    if (ch == '\'')
                    {
                        // 如果出现两个单引号表示转义成一个单引号
                        // 如果出现单个引号表示字符串结束
                        m_CurPos++;
                        // m_CurPos now points past the quote; a second quote keeps the state in
                        // Str and the loop's increment skips it, so 'it''s' stays one word that
                        // includes its closing quote.
                        if (m_CurPos >= m_WhereString.Length || m_WhereString[m_CurPos] != '\'')
                        {
                            ChangeState(T_STATE.Idle);
                        }
                    }
                    break;
            }
            // This flushes the last open word; when a literal closes on the final character,
            // NewWord has already taken everything and m_CurPos is past this index.
            if ( m_CurPos == m_WhereString.Length-1)
            {
                EndWord();
            }
        }

        private void SplitWhereString(String whereString)
        {
            Debug.Assert(whereString != null);
            // m_WhereString must already hold the same text, since StateMachine reads characters
            // and substrings from that field.
            m_State = T_STATE.Idle;
            m_LastPos = 0;
            m_CurPos = 0;

            while (m_CurPos < whereString.Length)
            {
                // 状态机的输入是每一个字符
                StateMachine(whereString[m_CurPos]);
                ++m_CurPos;
            }
        }

        private string GetParaValue(string paraName, object value)
        {
            // The invariant culture keeps a double 1.5 as "1.5" whatever the current culture.
            if (value is int
                 || value is uint
                 || value is short
                 || value is ushort
                 || value is sbyte
                 || value is byte
                 || value is long
                 || value is ulong
                 || value is float
                 || value is double
                 || value is decimal)
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            else if (value is string || value is char || value is Guid)
            {
                // 转义字符：'=》''
                return "'" + value.ToString().Replace("'", "''") + "'";
            }
            else if (value is DateTime)
            {
                DateTime dt = (DateTime)value;
                return "'" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            }
            else if (value == DBNull.Value)
            {
                // DBNull 应该在 WHERE 条件语句中得到反应
                return "NULL";
            }
            else
            {
                throw new ParaWhereStringException(
                    string.Format("invalid type of para={0}!", paraName));
            }
        }
        public string GetWhereString(string whereString, List<System.Data.SqlClient.SqlParameter> parameters)
        {
            // If either argument is null, the condition is returned unchanged without tokenizing.
            if (parameters == null || whereString == null) return whereString;

            Clear();
            m_WhereString = whereString;
            SplitWhereString(whereString);

            // 取值表
            Hashtable paraValues = new Hashtable();
            foreach (System.Data.SqlClient.SqlParameter para in parameters)
            {
                if (para.Value == null)
                {
                    // Keys get exactly one leading '@' and lower case, so "Para" and "@@PARA" both
                    // become "@para", and a later duplicate overwrites an earlier one. A null
                    // value is stored as DBNull, so a null lookup below means only a missing name.
                    paraValues["@" + para.ParameterName.TrimStart('@').ToLower()] = DBNull.Value;
                }
                else
                {
                    paraValues["@" + para.ParameterName.TrimStart('@').ToLower()] = para.Value;
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (String str in m_Words)
            {
                if (str.Length > 0 && str[0] == '@')
                {
                    // 参数
                    object o = paraValues[str.ToLower().Trim()];
                    if (o==null)
                    {
                        throw new ParaWhereStringException(
                            string.Format("para={0} does not in parameters!",str));
                    }
                    // The formatted value replaces the whole word; for example, "@para" holding
                    // the string O'Brien becomes 'O''Brien'.
                    sb.Append(GetParaValue(str, o));
                }
                else
                {
                    // 字符串
                    sb.Append(str);
                }
            }

            return sb.ToString();
        }

    }
}
