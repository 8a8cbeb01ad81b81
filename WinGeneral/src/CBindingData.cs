/*
 * Keeps one database table or view in memory as a DataTable, binds WinForms controls to its
 * columns, and writes the edited copy back to the database table. The object is its own
 * BindingSource: m_BindingSource points to this, and the static ListChanged and PositionChanged
 * handlers cast the sender back to CBindingData. Add or Update put the assigned buttons into edit
 * mode, and Apply or Cancel return them to browse mode. Apply is the one moment m_IsSave is true,
 * so empty rows are dropped only then. Saving copies the table and drops deleted rows and columns
 * the real table lacks. It then deletes, updates and bulk-inserts in that order, and reloads
 * through Query, which reapplies the stored column defaults and rebinds list boxes.
 */
using General;

namespace WinGeneral
{
    #region using

    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    ///     数据绑定类型的控件
    /// </summary>
    public class CBindingData : BindingSource
    {
        #region

        /// <summary>
        ///     保存到数据库之前调用的委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public delegate bool HandleBeforeSaveToDb(object sender, EventArgs e);

        /// <summary>
        ///     保存到数据库之后调用的委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void HandleAfterSaveToDb(object sender, EventArgs e);

        #endregion

        #region

        /// <summary>
        ///     允许空行
        /// </summary>
        private bool m_AllowEmptyRow;

        /// <summary>
        ///     数据库连接
        /// </summary>
        private CDatabase m_Database;

        /// <summary>
        ///     导航条
        /// </summary>
        private BindingNavigator m_Navigator;

        /// <summary>
        ///     添加按钮
        /// </summary>
        private Control m_AddButton;

        /// <summary>
        ///     更新按钮
        /// </summary>
        private Control m_UpdateButton;

        /// <summary>
        ///     删除按钮
        /// </summary>
        private Control m_DelButton;

        /// <summary>
        ///     应用按钮
        /// </summary>
        private Control m_ApplyButton;

        /// <summary>
        ///     取消按钮
        /// </summary>
        private Control m_CancelButton;

        /// <summary>
        ///     保存到数据库按钮
        /// </summary>
        private Control m_SaveToDbButton;

        /// <summary>
        ///     保存到数据库之前调用的事件
        /// </summary>
        private HandleBeforeSaveToDb m_OnBeforeSaveToDb;

        /// <summary>
        ///     保存到数据库之后调用的事件
        /// </summary>
        private HandleAfterSaveToDb m_OnAfterSaveToDb;

        /// <summary>
        ///     工具条的保存按钮
        /// </summary>
        private ToolStripButton m_ToolStripSaveButton;

        /// <summary>
        ///     关联的控件
        /// </summary>
        private ArrayList m_Controls;

        /// <summary>
        ///     数据查询条件
        /// </summary>
        private string m_WhereStr;

        /// <summary>
        ///     关键字
        /// </summary>
        private ArrayList m_Keys;

        /// <summary>
        ///     数据表
        /// </summary>
        private DataTable m_Table;

        /// <summary>
        ///     表名
        /// </summary>
        private string m_TableName;

        /// <summary>
        ///     视图名
        /// </summary>
        private string m_ViewName;

        /// <summary>
        ///     正在保存
        /// </summary>
        private bool m_IsSave;

        /// <summary>
        ///     默认值hashtable
        /// </summary>
        private Hashtable m_FieldDefaultTable;

        /// <summary>
        ///     控件对应的字段名
        /// </summary>
        private Hashtable m_ControlFieldName;

        /// <summary>
        ///     绑定的数据源
        /// </summary>
        private BindingSource m_BindingSource;

        #endregion

        #region 按钮的状态设置

        /// <summary>
        ///     Add,Update之前,按钮状态设置
        /// </summary>
        private void BeforeAddUpdate()
        {
            // Browse mode, entered by Apply or Cancel: save, delete, add and update are enabled,
            // apply and cancel are disabled. A form may assign only some buttons, so each one is
            // null-checked.
            if (m_SaveToDbButton != null)
            {
                m_SaveToDbButton.Enabled = true;
            }

            if (m_DelButton != null)
            {
                m_DelButton.Enabled = true;
            }

            if (m_AddButton != null)
            {
                m_AddButton.Enabled = true;
            }

            if (m_UpdateButton != null)
            {
                m_UpdateButton.Enabled = true;
            }

            if (m_ApplyButton != null)
            {
                m_ApplyButton.Enabled = false;
            }

            if (m_CancelButton != null)
            {
                m_CancelButton.Enabled = false;
            }
        }

        /// <summary>
        ///     Add,Update之后,按钮状态设置
        /// </summary>
        private void AfterAddUpdate()
        {
            // Edit mode, entered by Add or Update: of the assigned buttons only Apply and Cancel
            // stay enabled, so a half-edited row cannot be saved to the database or deleted until
            // the edit is ended.
            if (m_SaveToDbButton != null)
            {
                m_SaveToDbButton.Enabled = false;
            }

            if (m_DelButton != null)
            {
                m_DelButton.Enabled = false;
            }

            if (m_AddButton != null)
            {
                m_AddButton.Enabled = false;
            }

            if (m_UpdateButton != null)
            {
                m_UpdateButton.Enabled = false;
            }

            if (m_ApplyButton != null)
            {
                m_ApplyButton.Enabled = true;
            }

            if (m_CancelButton != null)
            {
                m_CancelButton.Enabled = true;
            }
        }

        #endregion

        #region 数据库

        /// <summary>
        ///     删除数据库里表的所有记录
        /// </summary>
        private void DeleteAllRowsFromDb()
        {
            // Used when no key columns are set. m_WhereStr is a whole clause, including its where
            // keyword, placed right after the table name; when it is null or empty the statement
            // removes every row of the table. The save then bulk-inserts the complete in-memory
            // copy again.
            string sql = string.Format("delete {0} {1}", m_TableName, m_WhereStr);
            m_Database.Excute(sql);
        }

        /// <summary>
        ///     删除数据库里没改的数据
        /// </summary>
        /// <param name="table"></param>
        private void DeleteUpdateFromDb(DataTable table)
        {
            // i numbers the parameters across all rows so each name (MyPara0, MyPara1, ...) is
            // unique in the statement; j counts rows so that only the first group is written
            // without a leading and.
            int i = 0;
            int j = 0;
            // Starts from the caller's where clause, so only rows inside the loaded filter can be
            // deleted.
            string sql = m_WhereStr ?? "";

            ArrayList para = new ArrayList();
            string paraName = "MyPara";
            // If no clause exists yet, the row conditions open one; otherwise they are ANDed onto
            // it. With zero rows nothing is added, and the statement deletes every row matching
            // m_WhereStr.
            if (sql.Trim() == "" && table.Rows.Count > 0)
            {
                sql += " where ";
            }
            else
            {
                if (table.Rows.Count > 0)
                {
                    sql += " and ";
                }
            }

            // Each in-memory row adds one parenthesised group, and groups are joined with and. A
            // database row is deleted only if it differs from every in-memory row, so only rows no
            // longer held in memory are removed.
            foreach (DataRow row in table.Rows)
            {
                if (j == 0)
                {
                    sql += " (";
                }
                else
                {
                    sql += " and (";
                }

                string temp = "";
                // Within a row, each non-null key column adds "[col] != @MyParaN", and these tests
                // are joined with or. A database row therefore escapes this group only if it
                // equals the in-memory row on every non-null key.
                for (int k = 0; k < table.Columns.Count; k++)
                {
                    if (row[k] != DBNull.Value)
                    {
                        foreach (string key in m_Keys)
                        {
                            // Key names match column names case-insensitively. The break stops at
                            // the first matching key, so a column listed twice in m_Keys still
                            // yields one test.
                            if (key.Equals(table.Columns[k].ColumnName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                SqlParameter p = new SqlParameter(paraName + i.ToString(), row[k]);
                                para.Add(p);
                                if (temp == "")
                                {
                                    temp += string.Format("[{0}] != @{1}", table.Columns[k].ColumnName, paraName + i.ToString());
                                }
                                else
                                {
                                    temp += string.Format(" or [{0}] != @{1}", table.Columns[k].ColumnName, paraName + i.ToString());
                                }

                                // Incremented for every key test, not per row, because all groups
                                // share one parameter list.
                                i += 1;
                                break;
                            }
                        }
                    }
                }

                sql = sql + temp + ")";
                j += 1;
            }

            // The statement is run with an array of clones of the collected parameters.
            SqlParameter[] pp = new SqlParameter[para.Count];
            {
                for (int k = 0; k < para.Count; k++)
                {
                    pp[k] = (SqlParameter)((ICloneable)para[k]).Clone();
                }

                {
                    // Example with key Id, in-memory rows Id=1 and Id=3, and no where clause. This
                    // gives "delete T  where  ([Id] != @MyPara0) and ([Id] != @MyPara1)", which
                    // removes every row of T except 1 and 3.
                    string s = string.Format("delete {0} {1}", m_TableName, sql);
                    m_Database.Excute(s, pp);
                }
            }
        }

        /// <summary>
        ///     更新数据库里有改动过具有关键字的数据
        /// </summary>
        /// <param name="table"></param>
        private void UpdateRowsFromDb(DataTable table)
        {
            // rowarr collects rows to remove from the copy once they are handled here. These are
            // rows updated in the database and rows with a null key, so the later bulk insert sees
            // only rows that are new to the database.
            ArrayList rowarr = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                string sql = "";
                // Each row builds its own where clause. It is the caller's clause followed by "
                // and ", or a fresh " where " when the caller has none.
                if ((m_WhereStr ?? "").Trim() == "")
                {
                    sql += " where ";
                }
                else
                {
                    if (table.Rows.Count > 0)
                    {
                        sql = sql + m_WhereStr + " and ";
                    }
                }

                ArrayList paraarr = new ArrayList();
                bool nullKey = false;
                // Every non-null column becomes a parameter named after the column. Key columns
                // also add "[col] = @col" to the where clause, with no leading and on the first
                // one. The break only leaves the key search, and continue moves on to the next
                // column.
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    DataColumn column = table.Columns[j];
                    if (row[j] != DBNull.Value)
                    {
                        SqlParameter p = new SqlParameter(column.ColumnName, row[j]);
                        paraarr.Add(p);
                        foreach (string key in m_Keys)
                        {
                            if (key.Equals(table.Columns[j].ColumnName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The clause still equals its starting text only before the first
                                // key condition, so that condition is written without a leading
                                // and.
                                if (sql == " where " || sql == m_WhereStr + " and ")
                                {
                                    sql += string.Format("[{0}] = @{0}", column.ColumnName);
                                    break;
                                }

                                sql += string.Format(" and [{0}] = @{0}", column.ColumnName);
                                break;
                            }
                        }

                        continue;
                    }

                    // A null value in a key column means the row cannot be matched. It goes into
                    // rowarr and is removed from the copy, so it is neither updated nor inserted.
                    foreach (string key in m_Keys)
                    {
                        if (key.Equals(table.Columns[j].ColumnName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            rowarr.Add(row);
                            nullKey = true;
                            break;
                        }
                    }

                    if (nullKey)
                    {
                        break;
                    }

                    // A cleared field is written as NULL, so the database does not keep the old value.
                    paraarr.Add(new SqlParameter(column.ColumnName, DBNull.Value));
                }

                // Example with keys {Id}, row Id=5, Name='A', Memo null, and no where clause. This
                // gives " where [Id] = @Id" with @Id=5, @Name='A' and @Memo=NULL; if the count
                // query finds the row, all three parameters go to the update.
                if (!nullKey)
                {
                    try
                    {
                        // Two arrays of clones are built, one for the count query and one for the
                        // update, so each command gets its own parameter objects.
                        SqlParameter[] para = new SqlParameter[paraarr.Count];
                        SqlParameter[] para2 = new SqlParameter[paraarr.Count];
                        int i = 0;
                        foreach (SqlParameter pp in paraarr)
                        {
                            para[i] = (SqlParameter)((ICloneable)pp).Clone();
                            para2[i] = (SqlParameter)((ICloneable)pp).Clone();
                            i += 1;
                        }

                        string sql2 = string.Format("select count(*) from {0} {1}", m_TableName, sql);
                        DataSet ds = m_Database.Query(sql2, para);
                        // If the count query or the update throws, the save stops and reports the
                        // error, so the row is not bulk inserted a second time.
                        if ((int)ds.Tables[0].Rows[0][0] > 0)
                        {
                            // The update statement is built from the parameters and the key where
                            // clause. Only after it runs is the row marked for removal; rows the
                            // count did not find stay in the copy and are inserted later.
                            sql2 = CDatabase.GetUpdateSql(m_TableName, para2, sql);
                            m_Database.Excute(sql2, para2);
                            rowarr.Add(row);
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
            }

            //更新过的先删掉
            foreach (DataRow row in rowarr)
            {
                // Rows are removed after the loop, because removing them from table.Rows while
                // enumerating it would end the foreach with an exception.
                table.Rows.Remove(row);
            }
        }

        #endregion

        #region 事件处理函数

        /// <summary>
        ///     数据保存到数据处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bindingNavigatorSaveToDbItem_Click(object sender, EventArgs e)
        {
            // A before-hook that returns false cancels the whole save, and the after-hook is not
            // called either.
            if (m_OnBeforeSaveToDb != null && !m_OnBeforeSaveToDb(sender, e))
            {
                return;
            }

            if (m_Database != null)
            {
                // The work is done on a copy, so the removals below do not disturb the bound table
                // or the controls showing it. The copy keeps each row's RowState.
                DataTable table = m_Table.Copy();
                ArrayList removeRows = new ArrayList();
                foreach (DataRow row in table.Rows)
                {
                    // Rows deleted in memory are still in the copy with state Deleted, and their
                    // current values cannot be read. They are collected first and removed after
                    // the loop, so they are never inserted. Their absence from the copy is what
                    // lets DeleteUpdateFromDb delete them in the database.
                    if (row.RowState == DataRowState.Deleted)
                    {
                        removeRows.Add(row);
                    }
                }

                foreach (DataRow row in removeRows)
                {
                    table.Rows.Remove(row);
                }

                DataSet ds;
                try
                {
                    // The schema comes from the real table, not the view. Columns that exist only
                    // in the view are dropped from the copy below so the statements and the bulk
                    // insert see only real columns.
                    ds = m_Database.GetQuerySchema(string.Format("select * from {0}", m_TableName));
                }
                catch (Exception ex)
                {
                    CMsgBox.ShowErrorMessageBox(ex.Message);
                    return;
                }

                ArrayList removeColumns = new ArrayList();
                foreach (DataColumn column in table.Columns)
                {
                    bool existed = false;
                    foreach (DataColumn column2 in ds.Tables[0].Columns)
                    {
                        if (column.ColumnName.Equals(column2.ColumnName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            existed = true;
                            break;
                        }
                    }

                    if (!existed)
                    {
                        removeColumns.Add(column);
                    }
                }

                foreach (DataColumn column in removeColumns)
                {
                    table.Columns.Remove(column);
                }

                try
                {
                    // With no keys, rows cannot be matched individually, so everything inside the
                    // filter is deleted and the whole copy is reinserted.
                    if (m_Keys == null)
                    {
                        DeleteAllRowsFromDb();
                    }
                    else
                    {
                        if (m_Keys.Count <= 0)
                        {
                            DeleteAllRowsFromDb();
                        }
                        else
                        {
                            // Delete must run before update. UpdateRowsFromDb removes rows from
                            // the copy, and a later delete would no longer see those rows and
                            // would delete them in the database.
                            DeleteUpdateFromDb(table);
                            UpdateRowsFromDb(table);
                        }
                    }

                    //无论什么情况都要把没有改动的行插入
                    ArrayList arr = new ArrayList();
                    // After the delete and update steps the copy holds only rows new to the
                    // database, or every row in the no-key case. BatchCopyOneTable fills arr with
                    // one entry per failed row.
                    m_Database.BatchCopyOneTable(table, ref arr);
                    if (arr.Count > 0)
                    {
                        var str = "";
                        foreach (InsertFailInfoStruc info in arr)
                        {
                            // Example: failures for rows 2 and 5 give two lines, "RowNo=2
                            // ErrMsg=..." and "RowNo=5 ErrMsg=...", in one error box.
                            str += $"\r\nRowNo={info.rowNo} ErrMsg={info.Message}";
                        }

                        CMsgBox.ShowErrorMessageBox(str);
                    }
                    else
                    {
                        CMsgBox.ShowInformMessageBox("成功保存到数据库!");
                    }
                }
                catch (Exception ex)
                {
                    // An exception from any of the delete, update or insert steps ends those steps
                    // and is shown to the user. The reload below still runs.
                    CMsgBox.ShowErrorMessageBox(ex.Message);
                }

                // The table is always reloaded from the database, so the form shows what the
                // database now holds and any in-memory changes that did not reach it are lost.
                Query();
            }

            // Runs even when no database is set, but not when the before-hook cancelled the save.
            if (OnAfterSaveToDb != null)
            {
                OnAfterSaveToDb(sender, e);
            }
        }

        /// <summary>
        ///     更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bindingNavigatorUpdateItem_Click(object sender, EventArgs e)
        {
            // Update switches the buttons into edit mode. The bound controls edit the current
            // row directly; the edit is begun here, as Mono's bindings do not, so Cancel can undo it.
            m_IsSave = false;
            (m_BindingSource.Current as IEditableObject)?.BeginEdit();
            AfterAddUpdate();
        }

        /// <summary>
        ///     添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bindingNavigatorAddItem_Click(object sender, EventArgs e)
        {
            // m_IsSave is false, so the ListChanged raised by adding the row does not remove it as
            // empty while the user is still filling it in.
            m_IsSave = false;
            // AddNew creates the row; column default values set through SetControlDefault are
            // filled in by the DataTable. The position moves to the new row here, as Mono's
            // BindingSource does not move it.
            m_BindingSource.Position = m_BindingSource.IndexOf(m_BindingSource.AddNew());
            AfterAddUpdate();
        }

        /// <summary>
        ///     删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bindingNavigatorDelItem_Click(object sender, EventArgs e)
        {
            // Only an explicit Yes deletes the record.
            if (CMsgBox.ShowYesNoMessageBox("是否要删除该条记录?") != DialogResult.Yes)
            {
                return;
            }

            m_IsSave = false;
            // Position is -1 when the list is empty, so nothing is removed then. A row that came
            // from the database stays in the table as Deleted until the next save.
            if (m_BindingSource.Position >= 0)
            {
                m_BindingSource.RemoveAt(m_BindingSource.Position);
            }
        }

        /// <summary>
        ///     应用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bindingNavigatorApplyItem_Click(object sender, EventArgs e)
        {
            // m_IsSave is true only around EndEdit. The ListChanged raised by committing the row
            // is therefore the only event that checks for an empty row, and resetting the flag
            // keeps later list changes from removing rows.
            m_IsSave = true;
            m_BindingSource.EndEdit();
            m_IsSave = false;
            BeforeAddUpdate();
        }

        /// <summary>
        ///     取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bindingNavigatorCancelItem_Click(object sender, EventArgs e)
        {
            // Pending edits on the current row are discarded, and the buttons return to browse
            // mode.
            m_BindingSource.CancelEdit();
            BeforeAddUpdate();
        }

        /// <summary>
        ///     ListBox的事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_Click(object sender, EventArgs e)
        {
            ListBox l = (ListBox)sender;
            // SelectedIndex is -1 when nothing is selected, and the position is then left
            // unchanged.
            if (l.SelectedIndex < 0)
            {
                return;
            }

            // The list box is bound to the same table as this source, so its item index is used
            // directly as the record position.
            m_BindingSource.Position = l.SelectedIndex;
        }

        /// <summary>
        ///     改变记录的状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bindingSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            // The handler is static and subscribed on this object itself, so sender is always the
            // CBindingData whose list changed.
            CBindingData bindingData = (CBindingData)sender;
            if (bindingData.m_DelButton != null)
            {
                // Delete is enabled only while there is at least one record, and this is updated
                // on every kind of list change.
                bindingData.m_DelButton.Enabled = bindingData.m_BindingSource.Count > 0;
            }

            // Only item-level changes are checked for empty rows; resets and schema changes stop
            // here.
            if (e.ListChangedType != ListChangedType.ItemAdded && e.ListChangedType != ListChangedType.ItemChanged
                && e.ListChangedType != ListChangedType.ItemDeleted && e.ListChangedType != ListChangedType.ItemMoved)
            {
                return;
            }

            // Indices outside the list, such as -1 on a reset, are ignored before the row lookup.
            if (e.NewIndex >= bindingData.m_BindingSource.Count || e.NewIndex < 0)
            {
                return;
            }

            // The check runs only while Apply commits an edit, only when empty rows are not
            // allowed, and never for deletions.
            if (bindingData.m_IsSave && !(bindingData.m_AllowEmptyRow) && e.ListChangedType != ListChangedType.ItemDeleted)
            {
                // The index is the list's, which skips deleted rows, so the row is taken from the list.
                DataRow row = ((DataRowView)bindingData.m_BindingSource[e.NewIndex]).Row;
                bool isEmpty = true;
                if (row.RowState != DataRowState.Deleted)
                {
                    for (int j = 0; j < bindingData.m_Table.Columns.Count; j++)
                    {
                        DataColumn column = bindingData.m_Table.Columns[j];
                        // A row counts as empty when every column without a default value is null.
                        // Columns with defaults are ignored, since AddNew fills them. For example,
                        // with Id defaulting to 0 and Name having none, a committed row with Id=0
                        // and Name null is removed.
                        if (column.DefaultValue == DBNull.Value && row[j] != DBNull.Value)
                        {
                            isEmpty = false;
                            break;
                        }
                    }

                    if (isEmpty)
                    {
                        // bindingData is the same object as m_BindingSource, so this removes the
                        // empty row from the bound list.
                        bindingData.RemoveAt(e.NewIndex);
                    }
                }
            }
        }

        /// <summary>
        ///     绑定ListBox的选项跟随改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bindingSource_PositionChanged(object sender, EventArgs e)
        {
            CBindingData bindingData = (CBindingData)sender;
            // Every list box added through AddControl follows the current record. Empty list boxes
            // are skipped, because a position index would be out of range there.
            foreach (Control c in bindingData.m_Controls)
            {
                if (c is ListBox && ((ListBox)c).Items.Count > 0)
                {
                    ((ListBox)c).SelectedIndex = bindingData.Position;
                }
            }
        }

        #endregion

        #region 属性

        /// <summary>
        ///     保存到数据库之前调用的事件
        /// </summary>
        public HandleBeforeSaveToDb OnBeforeSaveToDb
        {
            get
            {
                return m_OnBeforeSaveToDb;
            }
            set
            {
                m_OnBeforeSaveToDb = value;
            }
        }

        /// <summary>
        ///     保存到数据库之后调用的事件
        /// </summary>
        public HandleAfterSaveToDb OnAfterSaveToDb
        {
            get
            {
                return m_OnAfterSaveToDb;
            }
            set
            {
                m_OnAfterSaveToDb = value;
            }
        }

        /// <summary>
        ///     允许空行
        /// </summary>
        public bool AllowEmptyRow
        {
            get
            {
                return m_AllowEmptyRow;
            }
            set
            {
                m_AllowEmptyRow = value;
            }
        }

        /// <summary>
        ///     关联的关键字属性
        /// </summary>
        public ArrayList Keys
        {
            get
            {
                return m_Keys;
            }
            set
            {
                if (m_Keys == null)
                {
                    m_Keys = new ArrayList();
                }

                // The assigned list replaces the current one. Assigning null or an empty list
                // makes every save delete and reinsert all rows inside the filter.
                m_Keys = value;
            }
        }

        /// <summary>
        ///     关联的数据表的表名属性
        /// </summary>
        public string TableName
        {
            get
            {
                return m_TableName;
            }
        }

        /// <summary>
        ///     关联的数据表的视图名属性
        /// </summary>
        public string VeiwName
        {
            get
            {
                return m_ViewName;
            }
            set
            {
                m_ViewName = value;
            }
        }

        /// <summary>
        ///     关联的数据表的查询条件属性
        /// </summary>
        public string WhereStr
        {
            get
            {
                return m_WhereStr;
            }
            set
            {
                // The clause must include its where keyword, since it is appended right after the
                // view or table name.
                m_WhereStr = value;
                // Assigning the clause reloads the data at once; the constructor that takes a
                // where clause relies on this to load its rows.
                this.Query();
            }
        }

        /// <summary>
        ///     关联数据库属性
        /// </summary>
        public CDatabase Database
        {
            get
            {
                return m_Database;
            }
            set
            {
                m_Database = value;
            }
        }

        /// <summary>
        ///     导航条属性
        /// </summary>
        public BindingNavigator Navigator
        {
            get
            {
                return m_Navigator;
            }
            set
            {
                m_Navigator = value;
                // The navigator's move and count items then act on this object.
                m_Navigator.BindingSource = m_BindingSource;
            }
        }

        /// <summary>
        ///     保存到数据库按钮属性
        /// </summary>
        public Control SaveToDbButton
        {
            get
            {
                return m_SaveToDbButton;
            }
            set
            {
                m_SaveToDbButton = value;
                // Each assignment attaches another Click handler, so assigning the same control
                // twice runs the save twice per click.
                m_SaveToDbButton.Click += bindingNavigatorSaveToDbItem_Click;
            }
        }

        /// <summary>
        ///     添加按钮属性
        /// </summary>
        public Control AddButton
        {
            get
            {
                return m_AddButton;
            }
            set
            {
                m_AddButton = value;
                m_AddButton.Click += bindingNavigatorAddItem_Click;
            }
        }

        /// <summary>
        ///     更新按钮属性
        /// </summary>
        public Control UpdateButton
        {
            get
            {
                return m_UpdateButton;
            }
            set
            {
                m_UpdateButton = value;
                m_UpdateButton.Click += bindingNavigatorUpdateItem_Click;
            }
        }

        /// <summary>
        ///     删除按钮属性
        /// </summary>
        public Control DelButton
        {
            get
            {
                return m_DelButton;
            }
            set
            {
                m_DelButton = value;
                // The initial state matches the row count, as ListChanged keeps it afterwards.
                m_DelButton.Enabled = m_BindingSource.Count > 0;
                m_DelButton.Click += bindingNavigatorDelItem_Click;
            }
        }

        /// <summary>
        ///     应用按钮属性
        /// </summary>
        public Control ApplyButton
        {
            get
            {
                return m_ApplyButton;
            }
            set
            {
                m_ApplyButton = value;
                // Starts disabled because the form opens in browse mode.
                m_ApplyButton.Enabled = false;
                m_ApplyButton.Click += bindingNavigatorApplyItem_Click;
            }
        }

        /// <summary>
        ///     取消按钮属性
        /// </summary>
        public Control CancelButton
        {
            get
            {
                return m_CancelButton;
            }
            set
            {
                m_CancelButton = value;
                m_CancelButton.Enabled = false;
                m_CancelButton.Click += bindingNavigatorCancelItem_Click;
            }
        }

        /// <summary>
        ///     工具条的保存按钮属性
        /// </summary>
        public ToolStripButton ToolStripSaveButton
        {
            get
            {
                return m_ToolStripSaveButton;
            }
            set
            {
                m_ToolStripSaveButton = value;
                // The click runs the Apply handler. It commits the current edit and returns to
                // browse mode, and does not write to the database.
                m_ToolStripSaveButton.Click += bindingNavigatorApplyItem_Click;
            }
        }

        #endregion

        #region constructor

        /// <summary>
        ///     变量初始化
        /// </summary>
        private void initVar()
        {
            // m_BindingSource is this object. Every data call below goes to the object itself, and
            // so do the two event subscriptions.
            this.m_BindingSource = this;
            m_Database = null;
            m_AllowEmptyRow = false;
            m_Controls = new ArrayList();
            m_BindingSource.PositionChanged += bindingSource_PositionChanged;
            m_BindingSource.ListChanged += bindingSource_ListChanged;
            // Keys start as an empty list, so a save deletes and reinserts all rows until key
            // columns are added.
            m_Keys = new ArrayList();
            m_FieldDefaultTable = new Hashtable();
            m_ControlFieldName = new Hashtable();
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="database"></param>
        /// <param name="tableName"></param>
        public CBindingData(CDatabase database, string tableName)
        {
            // initVar must run first, because QuerySchma uses the default-value table and
            // m_BindingSource.
            initVar();
            m_Database = database;
            m_TableName = tableName;
            m_ViewName = tableName;
            // Only the schema and at most one row are loaded here; all rows are loaded by Query.
            this.QuerySchma();
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="database"></param>
        /// <param name="tableName"></param>
        /// <param name="whereStr"></param>
        public CBindingData(CDatabase database, string tableName, string whereStr)
        {
            this.initVar();
            m_Database = database;
            m_TableName = tableName;
            m_ViewName = tableName;
            // Assigning the property runs Query, so this constructor loads every row matching the
            // clause.
            this.WhereStr = whereStr;
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="table"></param>
        /// <param name="tableName"></param>
        public CBindingData(DataTable table, string tableName)
        {
            this.initVar();          
                // The caller's table is bound directly and no database is set. A save therefore
                // runs only the before- and after-hooks.
                this.m_BindingSource.DataSource = table;
                m_Table = table;
                m_TableName = tableName;
                m_Table.TableName = m_TableName;   
        }

        #endregion

        #region 函数

        /// <summary>
        ///     查询数据表的结构
        /// </summary>
        private void QuerySchma()
        {
            // Reads through the view so that view-only columns exist for binding. top 1 keeps the
            // load to a single row.
            string sql = string.Format("select top 1 * from {0} {1}", m_ViewName, m_WhereStr);
            try
            {
                DataSet ds = m_Database.Query(sql);
                m_Table = ds.Tables[0];
                // Each query creates a new DataTable, so the defaults stored by SetControlDefault
                // are applied again. A stored field missing from the result raises an exception
                // and is reported.
                foreach (string fieldName in m_FieldDefaultTable.Keys)
                {
                    m_Table.Columns[fieldName].DefaultValue = m_FieldDefaultTable[fieldName];
                }

                // The defaults are set before binding, so AddNew fills them in from the first new
                // row on.
                m_BindingSource.DataSource = m_Table;
                // The DataTable is named after the table, not the view, and the copy passed to
                // BatchCopyOneTable carries this name.
                m_Table.TableName = m_TableName;
            }
            catch (Exception ex)
            {
                CMsgBox.ShowErrorMessageBox(ex.Message);
            }
        }

        /// <summary>
        ///     查询数据表
        /// </summary>
        public void Query()
        {
            // Same load as QuerySchma but without top, so every row inside the filter is loaded.
            string sql = string.Format("select * from {0} {1}", m_ViewName, m_WhereStr);
            try
            {
                DataSet ds = m_Database.Query(sql);
                m_Table = ds.Tables[0];
                foreach (string fieldName in m_FieldDefaultTable.Keys)
                {
                    m_Table.Columns[fieldName].DefaultValue = m_FieldDefaultTable[fieldName];
                }

                m_BindingSource.DataSource = m_Table;
                m_Table.TableName = m_TableName;

                //重新绑定ListBox
                foreach (Control c in m_Controls)
                {
                    // List boxes hold the old DataTable directly and are rebound here. Other
                    // controls bind through this object and follow the new DataSource on their
                    // own.
                    if (c is ListBox)
                    {
                        ((ListBox)c).DataSource = m_BindingSource.DataSource;
                        ((ListBox)c).DisplayMember = (string)m_ControlFieldName[c];
                    }
                }
            }
            catch (Exception ex)
            {
                CMsgBox.ShowErrorMessageBox(ex.Message);
            }
        }

        /// <summary>
        ///     设置默认值
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="defaultValue"></param>
        public void SetControlDefault(string fieldName, object defaultValue)
        {
            try
            {
                // The default is stored before it is applied, so it survives later reloads even if
                // applying it to the current table fails.
                m_FieldDefaultTable[fieldName] = defaultValue;
                // Assumes the current DataSource is a DataTable, which every constructor and query
                // sets.
                DataTable t = (DataTable)m_BindingSource.DataSource;
                t.Columns[fieldName].DefaultValue = defaultValue;
            }
            catch (Exception ex)
            {
                CMsgBox.ShowErrorMessageBox(ex.Message);
            }
        }

        /// <summary>
        ///     添加控件
        /// </summary>
        /// <param name="control"></param>
        /// <param name="fieldName"></param>
        /// <param name="defaultValue"></param>
        public void AddControl(Control control, string fieldName, object defaultValue)
        {
            // A null argument means no default, so this overload cannot make null a column's
            // default.
            if (defaultValue != null)
            {
                SetControlDefault(fieldName, defaultValue);
            }

            // A list box is bound to the whole table as a list of rows; clicking an item moves the
            // current record there. Every other control gets a simple binding through this object
            // to the current row.
            if (control is ListBox)
            {
                ((ListBox)control).DataSource = m_BindingSource.DataSource;
                ((ListBox)control).DisplayMember = fieldName;
                ((ListBox)control).Click += listBox_Click;
            }
            else
            {
                if (control is CheckBox)
                {
                    // Formatting is turned on for every binding, so a database null can be shown
                    // and written back through the control's property.
                    control.DataBindings.Add(new Binding("Checked", m_BindingSource, fieldName, true));
                }
                else
                {
                    if (control is DateTimePicker)
                    {
                        control.DataBindings.Add(new Binding("Value", m_BindingSource, fieldName, true));
                    }
                    else
                    {
                        if (control is NumericUpDown)
                        {
                            control.DataBindings.Add(new Binding("Value", m_BindingSource, fieldName, true));
                        }
                        else
                        {
                            control.DataBindings.Add(new Binding("Text", m_BindingSource, fieldName, true));
                        }
                    }
                }
            }

            // The field name and control are kept so Query can rebind list boxes and
            // PositionChanged can keep their selection in step.
            m_ControlFieldName[control] = fieldName;
            m_Controls.Add(control);
        }

        /// <summary>
        ///     添加控件
        /// </summary>
        /// <param name="control"></param>
        /// <param name="fieldName"></param>
        public void AddControl(Control control, string fieldName)
        {
            AddControl(control, fieldName, null);
        }

        #endregion
    }
}
