/*
 * Implements the abstract data provider for SQL Server. The constructor builds one provider per
 * table and view from the same connection string, and the properties hand out those same instances
 * for the object's lifetime. The three table providers take the stored-procedure flag and provider
 * name, the global setting provider takes only the flag, and the view provider takes only the
 * connection string. Direct SQL outside a transaction builds a fresh SqlDatabase from the stored
 * connection string, while calls with a TransactionManager use the database and transaction it
 * holds.
 */
#region Using Directives
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

using SecUser.Cert.DAL.Data;
using SecUser.Cert.DAL.Data.Bases;
#endregion

namespace SecUser.Cert.DAL.Data.SqlClient
{
	///<summary>
	/// The SQL Server data provider that DataRepository creates from the settings: the providers of
	/// the tables and the view, transactions, and SQL run directly.
	///</summary>
	public class SqlDataProvider : DataProviderBase
	{
		/// <summary>
		/// Kept so CreateTransaction and the non-transactional ExecuteDataSet can build their own
		/// database objects.
		/// </summary>
		private string _connectionString;
		private SqlR_UserProviderBase _r_UserProvider;
		private SqlR_UserCertProviderBase _r_UserCertProvider;
		private SqlR_UserCfgProviderBase _r_UserCfgProvider;
		private SqlR_GlobalCfgProviderBase _r_GlobalCfgProvider;
		private SqlV_UserCertProviderBase _v_UserCertProvider;

		/// <summary>
		/// This (string, bool, string) signature matches what DataRepository passes to
		/// Activator.CreateInstance: connection string, stored-procedure flag, provider name.
		/// </summary>
		public SqlDataProvider(string connectionString, bool useStoredProcedure, string providerInvariantName)
		{
			_connectionString = connectionString;
			_r_UserProvider = new SqlR_UserProviderBase(connectionString, useStoredProcedure, providerInvariantName);
			_r_UserCertProvider = new SqlR_UserCertProviderBase(connectionString, useStoredProcedure, providerInvariantName);
			_r_UserCfgProvider = new SqlR_UserCfgProviderBase(connectionString, useStoredProcedure, providerInvariantName);
			_r_GlobalCfgProvider = new SqlR_GlobalCfgProviderBase(connectionString, useStoredProcedure);
			_v_UserCertProvider = new SqlV_UserCertProviderBase(connectionString);
		}

		public override R_UserProviderBase R_UserProvider { get { return _r_UserProvider; } }
		public override R_UserCertProviderBase R_UserCertProvider { get { return _r_UserCertProvider; } }
		public override R_UserCfgProviderBase R_UserCfgProvider { get { return _r_UserCfgProvider; } }
		public override R_GlobalCfgProviderBase R_GlobalCfgProvider { get { return _r_GlobalCfgProvider; } }
		public override V_UserCertProviderBase V_UserCertProvider { get { return _v_UserCertProvider; } }

		public override TransactionManager CreateTransaction()
		{
			// The transaction is not begun here; its TransactionObject stays null until the caller
			// calls BeginTransaction.
			return new TransactionManager(_connectionString);
		}

		public override DataSet ExecuteDataSet(CommandType commandType, string commandText)
		{
			Database database = new SqlDatabase(_connectionString);
			return database.ExecuteDataSet(GetCommand(database, commandType, commandText));
		}

		public override DataSet ExecuteDataSet(TransactionManager transactionManager, CommandType commandType, string commandText)
		{
			// Uses the manager's own database and transaction so the command runs on the
			// transaction's connection; TransactionObject is null before BeginTransaction and
			// after Commit or Rollback.
			Database database = transactionManager.Database;
			return database.ExecuteDataSet(GetCommand(database, commandType, commandText), transactionManager.TransactionObject);
		}

		public override int ExecuteNonQuery(TransactionManager transactionManager, CommandType commandType, string commandText)
		{
			Database database = transactionManager.Database;
			return database.ExecuteNonQuery(GetCommand(database, commandType, commandText), transactionManager.TransactionObject);
		}

		private static DbCommand GetCommand(Database database, CommandType commandType, string commandText)
		{
			// Any CommandType other than StoredProcedure, including TableDirect, is run as SQL
			// text.
			return commandType == CommandType.StoredProcedure
				? database.GetStoredProcCommand(commandText)
				: database.GetSqlStringCommand(commandText);
		}
	}
}
