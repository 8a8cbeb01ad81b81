using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace WinGeneral
{
    public class DataGridViewExt
    {

        /// <summary>
        /// Hides every column, then shows only the columns named in the comma-separated select
        /// list, in list order. For example, "id as Code, name" shows id captioned Code first, then
        /// name captioned name.
        /// </summary>
        public static void DisplayColumnsBySql(String sql, DataGridView dataGridView)
        {

            String[] columnExps = Regex.Split(sql, ",");
            int i;
            for (i = 0; i < dataGridView.Columns.Count; i++)
            {
                dataGridView.Columns[i].Visible = false;
            }

            int index = 0;
            foreach (String exp in columnExps)
            {
                String filedName;
                String newName;

                // An item with no "x as y" form uses its trimmed text, less a table name such as
                // "t.", as both column name and caption.
                Match match = Regex.Match(exp, @"(\w+)\s+as\s+(\w+)", RegexOptions.IgnoreCase);
                if (!match.Success || match.Groups.Count < 3)
                {
                    filedName = Regex.Replace(exp.Trim(), @"^\w+\.", "");
                    newName = filedName;
                }
                else
                {
                    filedName = match.Groups[1].Value.Trim();
                    newName = match.Groups[2].Value.Trim();
                }

                // An item that names no grid column, such as an expression, is skipped.
                if (dataGridView.Columns[filedName] == null)
                {
                    continue;
                }

                dataGridView.Columns[filedName].Visible = true;
                dataGridView.Columns[filedName].DisplayIndex = index;
                dataGridView.Columns[filedName].HeaderText = newName;

                index++;
            }
        }
    }
}
