/*
 * Wraps one Enterprise Library SqlDatabase built from a connection string and runs SQL text
 * through it, turning each SqlParameter into an input parameter of a new command. Query and Excute
 * both go through CreateCommand, so parameters passed to either keep only their name, DbType and
 * value. GetQuerySchema reads only the column structure of a query's result. GetUpdateSql builds
 * update text whose parameter names match the column names. BatchCopyOneTable inserts a DataTable
 * one row per command and collects the failures instead of stopping.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

namespace General
{
    /// <summary>
    /// 批量插入时插入失败的行：行号（从 0 开始）和出错信息
    /// </summary>
    public struct InsertFailInfoStruc
    {
        /// <summary>
        /// Zero-based index of the row in the DataTable's Rows collection, as counted by
        /// BatchCopyOneTable's loop.
        /// </summary>
        public int rowNo;
        /// <summary>
        /// Text of the exception that the insert of this row threw.
        /// </summary>
        public string Message;
    }

    /// <summary>
    /// 数据库访问：执行 SQL 语句（参数以 SqlParameter 给出）、查询表结构、批量插入
    /// </summary>
    public class CDatabase
    {
        /// <summary>
        /// Every command of this instance is created from this one database object.
        /// </summary>
        private Database m_Database;

        public CDatabase(string connectionString)
        {
            m_Database = new SqlDatabase(connectionString);
        }

        public DataSet Query(string sql)
        {
            // With null parameters CreateCommand adds none, so the SQL must not reference any @
            // names.
            return Query(sql, null);
        }

        public DataSet Query(string sql, SqlParameter[] paras)
        {
            // ExecuteDataSet fills a new DataSet with every result set the command returns, one
            // DataTable each.
            return m_Database.ExecuteDataSet(CreateCommand(sql, paras));
        }

        public int Excute(string sql)
        {
            return Excute(sql, null);
        }

        public int Excute(string sql, SqlParameter[] paras)
        {
            // Returns the number of rows affected as SQL Server reports it.
            return m_Database.ExecuteNonQuery(CreateCommand(sql, paras));
        }

        /// <summary>
        /// 只取查询结果的结构（列），不取数据
        /// </summary>
        public DataSet GetQuerySchema(string sql)
        {
            DataSet ds = new DataSet();
            // The command gets this connection explicitly; FillSchema opens a closed connection
            // and closes it again, and the using block disposes it afterwards.
            using (DbConnection conn = m_Database.CreateConnection())
            {
                DbDataAdapter adapter = m_Database.DbProviderFactory.CreateDataAdapter();
                adapter.SelectCommand = CreateCommand(sql, null);
                adapter.SelectCommand.Connection = conn;
                // SchemaType.Source keeps the column names as the query returns them; the tables
                // come back with columns and keys but no rows.
                adapter.FillSchema(ds, SchemaType.Source);
            }
            return ds;
        }

        /// <summary>
        /// 生成 update 语句：每个参数更新同名的列，whereSql 接在后面（须自带 where）
        /// </summary>
        public static string GetUpdateSql(string tableName, SqlParameter[] paras, string whereSql)
        {
            string sets = "";
            foreach (SqlParameter p in paras)
            {
                // The leading @ is stripped so the column and parameter share a name: "@Name"
                // gives "[Name] = @Name".
                string name = p.ParameterName.TrimStart('@');
                // The separator is added only after the first item: with @A and @B, sets becomes
                // "[A] = @A, [B] = @B".
                sets += string.Format("{0}[{1}] = @{1}", sets == "" ? "" : ", ", name);
            }
            // Example: GetUpdateSql("T", {@A, @B}, "where [Id] = 1") returns "update T set [A] =
            // @A, [B] = @B where [Id] = 1".
            return string.Format("update {0} set {1} {2}", tableName, sets, whereSql);
        }

        /// <summary>
        /// 把表的各行逐行插入到同名的数据库表（空值的列不插入，由数据库取默认值）；
        /// 插入失败的行记入 failInfos，其余行照常插入
        /// </summary>
        public void BatchCopyOneTable(DataTable table, ref ArrayList failInfos)
        {
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                string fields = "";
                string values = "";
                ArrayList paras = new ArrayList();
                foreach (DataColumn column in table.Columns)
                {
                    // DBNull columns are left out of both the column list and the values list, so
                    // the database uses its default for them.
                    if (row[column] == DBNull.Value)
                    {
                        continue;
                    }
                    // Names count the parameters added so far, not the column index, so they stay
                    // consecutive: if the second column is null, the third column gets p1.
                    string paraName = "p" + paras.Count;
                    fields += string.Format("{0}[{1}]", fields == "" ? "" : ", ", column.ColumnName);
                    values += string.Format("{0}@{1}", values == "" ? "" : ", ", paraName);
                    paras.Add(new SqlParameter(paraName, row[column]));
                }

                // Each row runs as its own command with no transaction, so a failing row does not
                // undo the rows already inserted before it.
                try
                {
                    string sql = string.Format("insert into {0} ({1}) values ({2})", table.TableName, fields, values);
                    // A SqlParameter built from a value infers its DbType from the value's type,
                    // and CreateCommand copies that DbType into the command.
                    Excute(sql, (SqlParameter[])paras.ToArray(typeof(SqlParameter)));
                }
                catch (Exception ex)
                {
                    InsertFailInfoStruc info;
                    // i is the row's position in table.Rows, so the caller can find the failed row
                    // again.
                    info.rowNo = i;
                    info.Message = ex.Message;
                    failInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// Only the name, DbType and Value of each SqlParameter carry over; AddInParameter makes an
        /// input parameter, so direction, size and precision are not copied.
        /// </summary>
        private DbCommand CreateCommand(string sql, SqlParameter[] paras)
        {
            DbCommand command = m_Database.GetSqlStringCommand(sql);
            if (paras != null)
            {
                foreach (SqlParameter p in paras)
                {
                    m_Database.AddInParameter(command, p.ParameterName, p.DbType, p.Value);
                }
            }
            return command;
        }
    }
}
