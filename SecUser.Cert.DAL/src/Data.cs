/*
 * Holds the entry points of the data layer. DataRepository builds one provider from configuration
 * on first use and forwards its per-table providers. TransactionManager opens a connection and a
 * transaction that Utility's overloads pass to each command. CommandEventArgs and the filter
 * classes carry data for notifications and dynamic queries. A write in a transaction runs
 * CreateTransaction, BeginTransaction, the provider calls with the manager, then Commit or
 * Rollback, which both close the connection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using SecUser.Cert.DAL.Data.Bases;

namespace SecUser.Cert.DAL.Data
{
    /// <summary>
    /// 数据访问的入口。数据提供者按配置创建：
    /// appSettings["DataProvider"] 为提供者的类型名，connectionStrings["SecUser"] 为连接串，
    /// appSettings["UseStoredProcedure"] 为是否调用存储过程（缺省 false：执行过程的 SQL）
    /// </summary>
    public static class DataRepository
    {
        /// <summary>
        /// Created on the first read of Provider and reused by every later call.
        /// </summary>
        private static DataProviderBase m_Provider;
        /// <summary>
        /// Guards the lazy creation so concurrent first calls build only one provider.
        /// </summary>
        private static object m_SyncRoot = new object();

        /// <summary>
        /// 缺省的数据提供者
        /// </summary>
        public static DataProviderBase Provider
        {
            get
            {
                // The lock is taken on every read, not only the first, so reads after creation
                // also wait on each other.
                lock (m_SyncRoot)
                {
                    if (m_Provider == null)
                    {
                        // If the SecUser connection string is absent, connection is null and
                        // reading ConnectionString below throws NullReferenceException.
                        ConnectionStringSettings connection = ConfigurationManager.ConnectionStrings["SecUser"];
                        // The second argument true makes GetType throw instead of returning null
                        // when the type name cannot be resolved.
                        Type type = Type.GetType(ConfigurationManager.AppSettings["DataProvider"], true);
                        // Convert.ToBoolean returns false for a missing (null) setting and throws
                        // FormatException for text other than "true" or "false" in any case.
                        bool useStoredProcedure = Convert.ToBoolean(ConfigurationManager.AppSettings["UseStoredProcedure"]);
                        // The named type must have a public constructor taking (string, bool,
                        // string); SqlDataProvider has one.
                        m_Provider = (DataProviderBase)Activator.CreateInstance(
                            type, connection.ConnectionString, useStoredProcedure, connection.ProviderName);
                    }
                    return m_Provider;
                }
            }
        }

        public static R_UserProviderBase R_UserProvider
        {
            // Each forwarding property reads Provider, so the first access to any of them triggers
            // creation from configuration.
            get { return Provider.R_UserProvider; }
        }

        public static R_UserCertProviderBase R_UserCertProvider
        {
            get { return Provider.R_UserCertProvider; }
        }

        public static R_UserCfgProviderBase R_UserCfgProvider
        {
            get { return Provider.R_UserCfgProvider; }
        }

        public static R_GlobalCfgProviderBase R_GlobalCfgProvider
        {
            get { return Provider.R_GlobalCfgProvider; }
        }

        public static V_UserCertProviderBase V_UserCertProvider
        {
            get { return Provider.V_UserCertProvider; }
        }
    }

    /// <summary>
    /// 一个连接上的数据库事务
    /// </summary>
    public class TransactionManager
    {
        private Database m_Database;
        /// <summary>
        /// Null until BeginTransaction and again after Commit or Rollback.
        /// </summary>
        private DbConnection m_Connection;
        private DbTransaction m_Transaction;

        public TransactionManager(string connectionString)
        {
            m_Database = new SqlDatabase(connectionString);
        }

        public Database Database
        {
            get { return m_Database; }
        }

        /// <summary>
        /// 事务是否已经开始且尚未结束
        /// </summary>
        public bool IsOpen
        {
            get { return m_Transaction != null; }
        }

        public DbTransaction TransactionObject
        {
            get { return m_Transaction; }
        }

        public void BeginTransaction()
        {
            // Each call opens a new connection; calling it again before Commit or Rollback
            // replaces the stored connection and transaction.
            m_Connection = m_Database.CreateConnection();
            m_Connection.Open();
            m_Transaction = m_Connection.BeginTransaction();
        }

        public void Commit()
        {
            // Before BeginTransaction m_Transaction is null, so Commit throws
            // NullReferenceException; Rollback behaves the same.
            m_Transaction.Commit();
            Close();
        }

        public void Rollback()
        {
            m_Transaction.Rollback();
            Close();
        }

        private void Close()
        {
            // Clearing m_Transaction first makes IsOpen false and TransactionObject null again.
            m_Transaction = null;
            m_Connection.Close();
            m_Connection = null;
        }
    }

    /// <summary>
    /// 在事务中（或不用事务）执行命令
    /// </summary>
    public static class Utility
    {
        public static IDataReader ExecuteReader(Database database, DbCommand dbCommand)
        {
            return database.ExecuteReader(dbCommand);
        }

        public static IDataReader ExecuteReader(TransactionManager transactionManager, DbCommand dbCommand)
        {
            // The command runs on the transaction's connection; unless the connection string
            // enables MARS, SQL Server allows one open reader per connection, so close it before
            // the next command.
            return transactionManager.Database.ExecuteReader(dbCommand, transactionManager.TransactionObject);
        }

        public static int ExecuteNonQuery(Database database, DbCommand dbCommand)
        {
            return database.ExecuteNonQuery(dbCommand);
        }

        public static int ExecuteNonQuery(TransactionManager transactionManager, DbCommand dbCommand)
        {
            return transactionManager.Database.ExecuteNonQuery(dbCommand, transactionManager.TransactionObject);
        }
    }

    /// <summary>
    /// 执行命令前后通知的参数
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        private DbCommand m_Command;
        private string m_MethodName;
        /// <summary>
        /// Null when the two-argument constructor is used.
        /// </summary>
        private object m_Parameter;

        public CommandEventArgs(DbCommand command, string methodName)
            : this(command, methodName, null)
        {
        }

        public CommandEventArgs(DbCommand command, string methodName, object parameter)
        {
            m_Command = command;
            m_MethodName = methodName;
            m_Parameter = parameter;
        }

        public DbCommand Command { get { return m_Command; } }
        public string MethodName { get { return m_MethodName; } }
        /// <summary>
        /// 命令所读写的实体或实体集合
        /// </summary>
        public object Parameter { get { return m_Parameter; } }
    }

    /// <summary>
    /// 查询条件中的一个参数
    /// </summary>
    public class SqlFilterParameter
    {
        private string m_Name;
        private DbType m_DbType;
        private object m_Value;

        public SqlFilterParameter(string name, DbType dbType, object value)
        {
            m_Name = name;
            m_DbType = dbType;
            m_Value = value;
        }

        public string Name { get { return m_Name; } }
        public DbType DbType { get { return m_DbType; } }

        /// <summary>
        /// Returns the value stored by the constructor, unchanged.
        /// </summary>
        public object GetValue()
        {
            return m_Value;
        }
    }

    /// <summary>
    /// 查询条件（FilterExpression，如 "UserName = @UserName"）及其参数
    /// </summary>
    public class SqlFilterParameterCollection : List<SqlFilterParameter>
    {
        /// <summary>
        /// Used as it stands after WHERE by the paged query builder; null or empty means no WHERE
        /// clause.
        /// </summary>
        private string m_FilterExpression;

        public string FilterExpression
        {
            get { return m_FilterExpression; }
            set { m_FilterExpression = value; }
        }
    }
}
