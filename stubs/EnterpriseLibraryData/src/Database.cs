// Stand-in for Enterprise Library's data block (assembly Microsoft.Practices.EnterpriseLibrary.Data)
// and for SQL Server, neither of which is to be had here. Database and Sql.SqlDatabase keep only the
// members the project calls, in the data block's shapes, and run each command on SQLite through
// Mono.Data.Sqlite; the connection string names the SQLite file ("Data Source=secuser.db").
// The T-SQL that the project sends is run as it is, after these rewrites into SQLite's dialect:
//   a "GO" line ends a statement; "dbo." goes; "int IDENTITY(1,1) ... PRIMARY KEY" becomes
//   "INTEGER ... PRIMARY KEY AUTOINCREMENT" (numbers never used again, as an identity); "(max)" goes; "select top N ..." becomes
//   "select ... limit N"; "OFFSET a ROWS FETCH NEXT b ROWS ONLY" becomes "LIMIT b OFFSET a";
//   "delete Table" becomes "delete from Table"; "SET @p = SCOPE_IDENTITY()" sets the output
//   parameter @p to the identity of the row just inserted.
// Results come back as SQL Server gives them: integer values typed Int32.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// 数据库：创建命令、添加参数并执行
    /// </summary>
    public abstract class Database
    {
        private string m_ConnectionString;
        private DbProviderFactory m_DbProviderFactory;

        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            m_ConnectionString = connectionString;
            m_DbProviderFactory = dbProviderFactory;
        }

        /// <summary>
        /// 数据提供者工厂（SQLite）
        /// </summary>
        public DbProviderFactory DbProviderFactory
        {
            get { return m_DbProviderFactory; }
        }

        /// <summary>
        /// 创建一个未打开的连接
        /// </summary>
        public DbConnection CreateConnection()
        {
            DbConnection connection = m_DbProviderFactory.CreateConnection();
            connection.ConnectionString = m_ConnectionString;
            return connection;
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return CreateCommand(CommandType.Text, query);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, value);
        }

        /// <summary>
        /// SQLite 的参数只有输入方向：输出参数由命令中的 "SET @p = SCOPE_IDENTITY()" 赋值
        /// </summary>
        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, DBNull.Value).Size = size;
        }

        public void SetParameterValue(DbCommand command, string parameterName, object value)
        {
            command.Parameters[parameterName].Value = value == null ? DBNull.Value : value;
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[name].Value;
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            return ExecuteDataSet(command, null);
        }

        public DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            DataSet result = new DataSet();
            Execute(command, transaction, result);
            return result;
        }

        public IDataReader ExecuteReader(DbCommand command)
        {
            return ExecuteDataSet(command, null).CreateDataReader();
        }

        public IDataReader ExecuteReader(DbCommand command, DbTransaction transaction)
        {
            return ExecuteDataSet(command, transaction).CreateDataReader();
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            return Execute(command, null, null);
        }

        public int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            return Execute(command, transaction, null);
        }

        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            DbCommand command = m_DbProviderFactory.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        private static DbParameter AddParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Value = value == null ? DBNull.Value : value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// 在事务的连接上（无事务时在新连接上）执行命令；result 不为 null 时装入各结果集
        /// </summary>
        private int Execute(DbCommand command, DbTransaction transaction, DataSet result)
        {
            string identityParameter;
            string sql = ToSqlite(command.CommandText, out identityParameter);
            DbConnection connection = transaction != null ? transaction.Connection : CreateConnection();
            if (transaction == null)
            {
                connection.Open();
            }
            try
            {
                using (DbCommand run = connection.CreateCommand())
                {
                    run.CommandText = sql;
                    run.CommandType = command.CommandType;
                    run.Transaction = transaction;
                    foreach (DbParameter parameter in command.Parameters)
                    {
                        if (parameter.ParameterName != identityParameter)
                        {
                            AddParameter(run, parameter.ParameterName, parameter.DbType, parameter.Value);
                        }
                    }
                    int rows = result == null ? run.ExecuteNonQuery() : Load(run, result);
                    if (identityParameter != null)
                    {
                        run.Parameters.Clear();
                        run.CommandText = "select last_insert_rowid()";
                        command.Parameters[identityParameter].Value = Convert.ToInt32(run.ExecuteScalar());
                    }
                    return rows;
                }
            }
            finally
            {
                if (transaction == null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// 装入每个有列的结果集，整数值取 Int32；装入的行与 DataAdapter.Fill 一样为未修改状态
        /// </summary>
        private static int Load(DbCommand run, DataSet result)
        {
            using (DbDataReader reader = run.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0)
                    {
                        continue;
                    }
                    DataTable table = result.Tables.Add();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        Type type = reader.GetFieldType(i);
                        table.Columns.Add(reader.GetName(i), type == typeof(long) ? typeof(int) : type);
                    }
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        for (int i = 0; i < values.Length; i++)
                        {
                            if (values[i] is long)
                            {
                                values[i] = checked((int)(long)values[i]);
                            }
                        }
                        table.Rows.Add(values);
                    }
                } while (reader.NextResult());
                result.AcceptChanges();
                return reader.RecordsAffected;
            }
        }

        /// <summary>
        /// T-SQL 改写为 SQLite 的写法；identityParameter 为 SCOPE_IDENTITY() 所赋的输出参数
        /// </summary>
        private static string ToSqlite(string sql, out string identityParameter)
        {
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline;
            sql = Regex.Replace(sql, @"^\s*GO\s*$", ";", options);
            sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", options);
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(.*?)\bPRIMARY\s+KEY\b", "INTEGER$1PRIMARY KEY AUTOINCREMENT", options);
            sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", options);
            sql = Regex.Replace(sql, @"\bdelete\s+(?!from\b)", "delete from ", options);
            sql = Regex.Replace(sql, @"\bOFFSET\s+(\d+)\s+ROWS\s+FETCH\s+NEXT\s+(\d+)\s+ROWS\s+ONLY\b", "LIMIT $2 OFFSET $1", options);
            Match top = Regex.Match(sql, @"^\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                sql = "select " + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " limit " + top.Groups[1].Value;
            }
            Match identity = Regex.Match(sql, @"\bSET\s+(@\w+)\s*=\s*SCOPE_IDENTITY\s*\(\s*\)\s*;?", options);
            identityParameter = identity.Success ? identity.Groups[1].Value : null;
            if (identity.Success)
            {
                sql = sql.Remove(identity.Index, identity.Length);
            }
            return sql;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    /// <summary>
    /// SQL Server 数据库（此处由 SQLite 文件代替）
    /// </summary>
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, Mono.Data.Sqlite.SqliteFactory.Instance)
        {
        }
    }
}
