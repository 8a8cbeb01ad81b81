/*
 * A sample Windows Forms window over a Person table. Main opens the CDatabase named by the
 * "Example" connection string; if counting rows throws, it creates the table and seeds three rows,
 * then runs FormExample. The form binds the table through CBindingData to a read-only grid and
 * three text boxes, gives the binding six edit buttons, and adds input checks. A column of buttons
 * on the right opens the message boxes and list dialogs, and each dialog's result is written to
 * the bottom label through ShowResult.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using General;
using WinGeneral;

namespace WinGeneralExample
{
    /// <summary>
    /// WinGeneral 的示例窗口：Person 表经 CDatabase 由 CBindingData 绑定到表格和输入框，
    /// CControlDisplay 检查输入，右边的按钮打开各个对话框，结果显示在窗口下方
    /// </summary>
    public class FormExample : Form
    {
        private CBindingData m_Binding;
        private Label m_Result;

        public FormExample(CDatabase database)
        {
            this.Text = "WinGeneral example";
            this.ClientSize = new Size(720, 430);

            // The grid, the text boxes and both list dialogs all read their rows from this single
            // binding.
            m_Binding = new CBindingData(database, "Person", "");
            // Code is listed as the key column, the same column Main creates as the primary key.
            m_Binding.Keys = new ArrayList { "Code" };
            m_Binding.SetControlDefault("Age", 20);

            DataGridView grid = new DataGridView();
            grid.SetBounds(10, 10, 420, 200);
            // The grid is only for viewing and choosing rows; edits go through the text boxes and
            // the binding's buttons.
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.DataSource = m_Binding;
            this.Controls.Add(grid);
            // 表格的列在窗口显示时才生成
            this.Load += delegate { DataGridViewExt.DisplayColumnsBySql("Code as No, Name, Age", grid); };

            // Rows 0, 1 and 2 put the boxes at y 220, 250 and 280, just below the grid, which ends
            // at y 210.
            TextBox code = this.AddField("Code", 0);
            TextBox name = this.AddField("Name", 1);
            TextBox age = this.AddField("Age", 2);
            m_Binding.AddControl(code, "Code");
            m_Binding.AddControl(name, "Name");
            m_Binding.AddControl(age, "Age");
            // Code must be one or more word characters, and Age must fall in the range "0,150".
            CControlDisplay.RegexCheck(code, @"^\w+$", false, "Code: letters and digits, not empty");
            CControlDisplay.RangeCheck(age, "0,150", true, "Age: a number from 0 to 150");

            // These six buttons get no click handler here; each goes to m_Binding, in one row at y
            // 330 spaced 70 pixels apart.
            m_Binding.AddButton = this.AddButton("Add", 10, 330, null);
            m_Binding.UpdateButton = this.AddButton("Update", 80, 330, null);
            m_Binding.DelButton = this.AddButton("Delete", 150, 330, null);
            m_Binding.ApplyButton = this.AddButton("Apply", 220, 330, null);
            m_Binding.CancelButton = this.AddButton("Cancel", 290, 330, null);
            m_Binding.SaveToDbButton = this.AddButton("Save", 360, 330, null);

            // The right-hand column starts at x 460 and steps down 35 pixels per button, from y 10
            // to y 255.
            this.AddButton("Error", 460, 10, delegate
            {
                CMsgBox.ShowErrorMessageBox("An error message");
                this.ShowResult("error box closed");
            });
            this.AddButton("Inform", 460, 45, delegate
            {
                CMsgBox.ShowInformMessageBox("An information");
                this.ShowResult("inform box closed");
            });
            this.AddButton("Yes/No", 460, 80, delegate
            {
                this.ShowResult(CMsgBox.ShowYesNoMessageBox("Yes or no?"));
            });
            this.AddButton("Text Yes/No", 460, 115, delegate
            {
                this.ShowResult(CMsgBox.ShowTextBoxYesNoMessageBox("A long text\r\nover\r\nseveral lines.\r\nGo on?"));
            });
            this.AddButton("Yes/All/No", 460, 150, delegate
            {
                this.ShowResult(CMsgBox.ShowMutiResultMessageBox("Copy", "Overwrite the file?"));
            });
            this.AddButton("Pick one", 460, 185, delegate { this.PickText(false); });
            this.AddButton("Pick many", 460, 220, delegate { this.PickText(true); });
            this.AddButton("Pick in tree", 460, 255, delegate
            {
                FormTreeList form = new FormTreeList();
                // Each row shows its Name with Code as its value, green when Age is under 40 and
                // blue otherwise; with the seed rows, Ann (30) is green and Bob (40) and Cid (50)
                // are blue.
                foreach (DataRowView row in m_Binding)
                {
                    form.AddItem(row["Name"].ToString(), row["Code"], (int)row["Age"] < 40 ? Color.Green : Color.Blue);
                }
                object selected;
                // The chosen item's value comes back through selected and is shown after the
                // dialog result.
                DialogResult result = form.ShowDialog(out selected);
                this.ShowResult(result + " " + selected);
            });

            m_Result = new Label();
            m_Result.SetBounds(10, 370, 700, 40);
            this.Controls.Add(m_Result);
        }

        private TextBox AddField(string caption, int row)
        {
            Label label = new Label();
            label.Text = caption;
            // The label sits 2 pixels lower than its box (222 against 220), and rows are 30 pixels
            // apart.
            label.SetBounds(10, 222 + row * 30, 60, 20);
            TextBox box = new TextBox();
            box.SetBounds(80, 220 + row * 30, 200, 20);
            this.Controls.Add(label);
            this.Controls.Add(box);
            return box;
        }

        private Button AddButton(string text, int left, int top, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            // Captions longer than 8 characters get a 100-pixel button, others 65: "Text Yes/No"
            // (11) and "Pick many" (9) are wide, while "Pick one" (8) and "Add" are narrow.
            button.SetBounds(left, top, text.Length > 8 ? 100 : 65, 28);
            // A null click leaves the button without a handler, as with the six buttons given to
            // m_Binding.
            if (click != null)
            {
                button.Click += click;
            }
            this.Controls.Add(button);
            return button;
        }

        private void PickText(bool muti)
        {
            FormTextList form = new FormTextList();
            // muti selects single or multiple choice, matching the "Pick one" and "Pick many"
            // buttons.
            form.MutiSelect = muti;
            foreach (DataRowView row in m_Binding)
            {
                form.AddItem(row["Name"].ToString(), row["Code"]);
            }
            object[] selected;
            DialogResult result = form.ShowDialog(out selected);
            // A null selected is shown as empty; otherwise values are joined with commas, giving
            // for example "OK P1,P3".
            this.ShowResult(result + " " + (selected == null ? "" : string.Join(",", selected)));
        }

        private void ShowResult(object result)
        {
            m_Result.Text = "Result: " + result;
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            CDatabase database = new CDatabase(ConfigurationManager.ConnectionStrings["Example"].ConnectionString);
            try
            {
                // This count serves as an existence check: any exception here is taken to mean the
                // table has to be created.
                database.Query("select count(*) from Person");
            }
            catch
            {
                // 第一次运行：建表并放入几行
                database.Excute("create table Person (Code nvarchar(10) primary key, Name nvarchar(50) not null, Age int)");
                string[] names = { "Ann", "Bob", "Cid" };
                // Seeds P1 Ann 30, P2 Bob 40 and P3 Cid 50 through parameters, with Age growing by
                // 10 per row.
                for (int i = 0; i < names.Length; i++)
                {
                    database.Excute("insert into Person (Code, Name, Age) values (@Code, @Name, @Age)", new SqlParameter[]
                    {
                        new SqlParameter("Code", "P" + (i + 1)), new SqlParameter("Name", names[i]), new SqlParameter("Age", 30 + i * 10)
                    });
                }
            }
            // Runs the form on the database, whether it already held the table or the table was
            // just seeded.
            Application.Run(new FormExample(database));
        }
    }
}
