#region Using Directives
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

using SecUser.Cert.DAL.Entities;
using SecUser.Cert.DAL.Data;
using SecUser.Cert.DAL.Data.Bases;
#endregion

namespace SecUser.Cert.DAL.Data.SqlClient
{
	///<summary>
	/// Provides a strongly-typed implementation of a <see cref="R_GlobalCfgProviderBase"/> class
	/// that accesses the global settings table R_GlobalCfg through the SQL Server data block.
	///</summary>
	public class SqlR_GlobalCfgProviderBase : R_GlobalCfgProviderBase
	{
		private string _connectionString;
		private bool _useStoredProcedure;

		#region Constructors

		public SqlR_GlobalCfgProviderBase(string connectionString, bool useStoredProcedure)
		{
			this._connectionString = connectionString;
			this._useStoredProcedure = useStoredProcedure;
		}

		#endregion

		#region Get Methods

		/// <summary>
		/// 	Gets a row from the DataSource based on its primary key.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="fieldName">The setting's name. Primary Key.</param>
		/// <param name="start">Specifies the starting row offset.</param>
		/// <param name="pageLength">Specifies the number of rows to return.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns an instance of the <see cref="SecUser.Cert.DAL.Entities.R_GlobalCfg"/> class, or null.</returns>
		public override R_GlobalCfg GetByFieldName(TransactionManager transactionManager, System.String fieldName, int start, int pageLength, out int count)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_GlobalCfg_GetByFieldName", _useStoredProcedure);
			database.AddInParameter(commandWrapper, "@FieldName", DbType.StringFixedLength, fieldName);
			IDataReader reader = null;
			TList<R_GlobalCfg> rowCollection = new TList<R_GlobalCfg>();

			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "GetByFieldName", rowCollection));

				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}

				R_GlobalCfgProviderBaseCore.Fill(reader, rowCollection, start, pageLength);

				count = -1;
				if(reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}

				OnDataRequested(new CommandEventArgs(commandWrapper, "GetByFieldName", rowCollection));
			}
			finally
			{
				if (reader != null) reader.Close();

				commandWrapper = null;
			}
			if (rowCollection.Count == 1)
			{
				return rowCollection[0];
			}
			else if (rowCollection.Count == 0)
			{
				return null;
			}
			else
			{
				throw new DataException("Cannot find the unique instance of the class.");
			}
		}

		#endregion

		#region Insert Methods

		/// <summary>
		/// Inserts a SecUser.Cert.DAL.Entities.R_GlobalCfg object into the datasource using a transaction.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="entity">The <see cref="SecUser.Cert.DAL.Entities.R_GlobalCfg"/> object to insert.</param>
		/// <returns>Returns true if operation is successful.</returns>
		public override bool Insert(TransactionManager transactionManager, R_GlobalCfg entity)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_GlobalCfg_Insert", _useStoredProcedure);

			database.AddInParameter(commandWrapper, "@FieldName", DbType.StringFixedLength, entity.FieldName);
			database.AddInParameter(commandWrapper, "@IntValue", DbType.Int32, entity.IntValue.HasValue ? (object) entity.IntValue : System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@StrValue", DbType.String, entity.StrValue);

			int results = 0;

			OnDataRequesting(new CommandEventArgs(commandWrapper, "Insert", entity));

			if (transactionManager != null)
			{
				results = Utility.ExecuteNonQuery(transactionManager, commandWrapper);
			}
			else
			{
				results = Utility.ExecuteNonQuery(database, commandWrapper);
			}

			entity.AcceptChanges();

			OnDataRequested(new CommandEventArgs(commandWrapper, "Insert", entity));

			return System.Convert.ToBoolean(results);
		}

		#endregion

		#region Update Methods

		/// <summary>
		/// Updates the values of a <see cref="SecUser.Cert.DAL.Entities.R_GlobalCfg"/> object in the DataSource using a transaction.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="entity">Object with data to use for updating</param>
		/// <returns>Returns true if operation is successful.</returns>
		public override bool Update(TransactionManager transactionManager, R_GlobalCfg entity)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_GlobalCfg_Update", _useStoredProcedure);
			database.AddInParameter(commandWrapper, "@FieldName", DbType.StringFixedLength, entity.FieldName);
			database.AddInParameter(commandWrapper, "@IntValue", DbType.Int32, entity.IntValue.HasValue ? (object) entity.IntValue : System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@StrValue", DbType.String, entity.StrValue);
			int results = 0;

			OnDataRequesting(new CommandEventArgs(commandWrapper, "Update", entity));

			if (transactionManager != null)
			{
				results = Utility.ExecuteNonQuery(transactionManager, commandWrapper);
			}
			else
			{
				results = Utility.ExecuteNonQuery(database, commandWrapper);
			}

			if (DataRepository.Provider.EnableEntityTracking)
				EntityManager.StopTracking(entity.EntityTrackingKey);

			entity.AcceptChanges();

			OnDataRequested(new CommandEventArgs(commandWrapper, "Update", entity));

			return System.Convert.ToBoolean(results);
		}

		#endregion
	}
}
