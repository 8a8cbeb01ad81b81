#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml.XPath;
using System.Xml.Serialization;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

using SecUser.Cert.DAL;
using SecUser.Cert.DAL.Data;
using SecUser.Cert.DAL.Data.SqlClient;
using SecUser.Cert.DAL.Entities;
using SecUser.Cert.DAL.Data.Bases;

#endregion

namespace SecUser.Cert.DAL.Data.SqlClient
{
	///<summary>
	/// This class is the strongly-typed Data Access implementation for the 'R_UserCert' table.
	/// You can easily inherit from the base class for additional customization.
	///</summary>
	public class SqlR_UserCertProviderBase : R_UserCertProviderBase
	{
		#region Private Variables
		
		private string _connectionString;
		private bool _useStoredProcedure = false;
		private string _providerInvariantName;		
		#endregion
		
		#region Constructors
		/// <summary>
		/// This leaves the connection string and provider name null and stored procedures off. Set
		/// the properties before any call.
		/// </summary>
		public SqlR_UserCertProviderBase() {}
		public SqlR_UserCertProviderBase(string connectionString, bool useStoredProcedure, string providerInvariantName)
		{
			_connectionString = connectionString;
			_useStoredProcedure = useStoredProcedure;
			_providerInvariantName = providerInvariantName;
		}
		#endregion
		
		#region Properties
		public string ConnectionString
		{
			set { _connectionString = value; }
			get { return _connectionString; }
		}
		
		public bool UseStoredProcedure 
		{
			set { _useStoredProcedure = value; }
			get { return _useStoredProcedure; }
		}

		public string ProviderInvariantName
		{
			set { _providerInvariantName = value; }
			get { return _providerInvariantName; }
		}
		#endregion
		
		#region Delete Methods

		///<summary>
		/// Deletes a row from the DataSource.
		///</summary>
		///<remarks>Returns true if operation suceeded.</remarks>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="certId">. Primary Key.</param>
		///<returns>Returns true if operation suceeded.</returns>
		public override bool Delete(TransactionManager transactionManager, int certId)
		{
			// A new SqlDatabase is created per call from the current connection string, so later
			// changes to ConnectionString take effect on the next call.
			Database database = new SqlDatabase(_connectionString);

			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_Delete", _useStoredProcedure);

			database.AddInParameter(commandWrapper, "@CertId", DbType.Int32, certId);

			// Handlers see the command before execution. If execution throws, OnDataRequested is
			// never raised.
			this.OnDataRequesting(new CommandEventArgs(commandWrapper, "Delete"));

			int results = 0;
			if (transactionManager != null)
			{
				results = Utility.ExecuteNonQuery(transactionManager, commandWrapper);
			}
			else
			{
				results = Utility.ExecuteNonQuery(database, commandWrapper);
			}
			
			// The key is built from certId alone. It leaves tracking even when no row was deleted.
			if (DataRepository.Provider.EnableEntityTracking)
			{
				EntityManager.StopTracking(EntityLocator.ConstructKeyFromPkItems(typeof(R_UserCert), certId));
			}
			this.OnDataRequested(new CommandEventArgs(commandWrapper, "Delete"));
			// Zero affected rows returns false, but only after tracking was stopped and the
			// completion event raised.
			if (results == 0)
			{
				return false;
			}
			commandWrapper = null;
			// A non-zero count, including a negative one, is true.
			return Convert.ToBoolean(results);
		}
		#endregion

		#region Find Methods
			
		///<summary>
		/// Returns rows meeting the whereClause condition from the DataSource.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="whereClause">Specifies the condition for the rows returned by a query have to meet.</param>
		///<param name="start">Index of first row to return.</param>
		///<param name="pageLength">Number of rows to return.</param>
		///<param name="count">Number of all items matching the filter.</param>
		///<returns>Returns a typed collection of R_UserCert objects.</returns>
		public override SecUser.Cert.DAL.Entities.TList<R_UserCert> Find(TransactionManager transactionManager, string whereClause, int start, int pageLength, out int count)
		{
			// -1 means the total is unknown. It stays -1 when the ";" check returns early or when
			// no second result set arrives.
			count = -1;
			// Any ";", even inside a quoted value, returns an empty list without querying. A null
			// whereClause throws NullReferenceException here.
			if (whereClause.IndexOf(";") > -1) 
				return new TList<R_UserCert>(); //For security reason don't accept operator ";" 

			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_Find", _useStoredProcedure);
			bool searchUsingOR = false;

			// A single upper-case " OR " anywhere turns the whole search into OR. The match needs
			// the surrounding spaces, and a lower-case " or " is not detected.
			if(whereClause.IndexOf(" OR ") > 0)
				searchUsingOR = true;

			// Every filter starts as DBNull. Only the columns named in the clause are given a
			// value below.
			database.AddInParameter(commandWrapper, "@SearchUsingOR", DbType.Boolean, searchUsingOR);
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@CertId", DbType.Int32, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@CertState", DbType.Int32, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@CertData", DbType.AnsiString, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@PrivateKey", DbType.AnsiString, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@Identifier", DbType.String, System.DBNull.Value);
			
			// Only upper-case " AND " and " OR " split the clause, because lowering happens after
			// the split. A quoted value that contains " AND " is split as well. For example
			// "UserId = 5 AND CertState = 1" gives "userid = 5" and "certstate = 1".
			whereClause = whereClause.Replace(" AND ", "|").Replace(" OR ", "|");
			// ToLower also applies to the values, so string filters such as Identifier reach the
			// command in lower case.
			string[] clauses = whereClause.ToLower().Split('|');
			string clause;
			char[] TrimStartChar = { '=' };
			char[] TrimChar = { '\'' };
			for (int i=0; i<clauses.Length; i++)
			{
				clause = clauses[i];
				
				if(clause.Trim().StartsWith("userid ") || clause.Trim().StartsWith("userid="))
				{
					// Replace removes every "userid" in the clause, value included. Only equality
					// is parsed: "userid = '5'" becomes "= '5'", then "'5'", then "5". Any other
					// operator text, such as "> 5", stays in the value.
					database.SetParameterValue(commandWrapper, "@UserId", clause.Replace("userid", "").Trim().TrimStart(TrimStartChar).Trim().Trim(TrimChar));
					continue;
				}
				if(clause.Trim().StartsWith("certid ") || clause.Trim().StartsWith("certid="))
				{
					database.SetParameterValue(commandWrapper, "@CertId", clause.Replace("certid", "").Trim().TrimStart(TrimStartChar).Trim().Trim(TrimChar));
					continue;
				}
				if(clause.Trim().StartsWith("certstate ") || clause.Trim().StartsWith("certstate="))
				{
					database.SetParameterValue(commandWrapper, "@CertState", clause.Replace("certstate", "").Trim().TrimStart(TrimStartChar).Trim().Trim(TrimChar));
					continue;
				}
				if(clause.Trim().StartsWith("certdata ") || clause.Trim().StartsWith("certdata="))
				{
					database.SetParameterValue(commandWrapper, "@CertData", clause.Replace("certdata", "").Trim().TrimStart(TrimStartChar).Trim().Trim(TrimChar));
					continue;
				}
				if(clause.Trim().StartsWith("privatekey ") || clause.Trim().StartsWith("privatekey="))
				{
					database.SetParameterValue(commandWrapper, "@PrivateKey", clause.Replace("privatekey", "").Trim().TrimStart(TrimStartChar).Trim().Trim(TrimChar));
					continue;
				}
				if(clause.Trim().StartsWith("identifier ") || clause.Trim().StartsWith("identifier="))
				{
					database.SetParameterValue(commandWrapper, "@Identifier", clause.Replace("identifier", "").Trim().TrimStart(TrimStartChar).Trim().Trim(TrimChar));
					continue;
				}
				// Any part that names none of the six columns throws. An empty whereClause splits
				// to one empty part, so it throws here too.
				throw new System.ArgumentException("Unable to use this part of the where clause in this version of Find: " + clause );
			}
			
			IDataReader reader = null;	
			TList<R_UserCert> rows = new TList<R_UserCert>();
			
			try
			{
				this.OnDataRequesting(new CommandEventArgs(commandWrapper, "Find", rows));
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}
				// Here start and pageLength go to Fill rather than to the command.
				Fill(reader, rows, start, pageLength);
				// The total comes from a second result set. It can only be read after Fill has
				// consumed the rows.
				if (reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				this.OnDataRequested(new CommandEventArgs(commandWrapper, "Find", rows));
			}
			finally
			{
				// The reader is closed even when Fill or the count read throws.
				if (reader != null)
					reader.Close();
				commandWrapper = null;
			}
			
			return rows;
		}
	
		///<summary>
		/// Returns rows meeting the whereClause condition from the DataSource.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="parameters">A collection of <see cref="SqlFilterParameter"/> objects.</param>
		///<param name="orderBy">An expression to order the results.</param>
		///<param name="start">Index of first row to return.</param>
		///<param name="pageLength">Number of rows to return.</param>
		///<param name="count">Number of all items matching the filter.</param>
		///<returns>Returns a typed collection of R_UserCert objects.</returns>
		public override SecUser.Cert.DAL.Entities.TList<R_UserCert> Find(TransactionManager transactionManager, SqlFilterParameterCollection parameters, string orderBy, int start, int pageLength, out int count)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_Find_Dynamic", typeof(R_UserCertColumn), parameters, orderBy, start, pageLength);
			// A null collection adds no parameters. Values are added after the command text is
			// built from the same collection.
			if(parameters != null) {for (int i=0; i<parameters.Count; i++) database.AddInParameter(commandWrapper, parameters[i].Name, parameters[i].DbType, parameters[i].GetValue());}

			IDataReader reader = null;
			TList<R_UserCert> rows = new TList<R_UserCert>();
			try
			{
				this.OnDataRequesting(new CommandEventArgs(commandWrapper, "Find", rows));
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}
				// Paging was handed to the command builder, so every returned row is kept.
				Fill(reader, rows, 0, int.MaxValue);
				// The total defaults to the page size when the command returns no count result
				// set.
				count = rows.Count;
				if (reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				this.OnDataRequested(new CommandEventArgs(commandWrapper, "Find", rows));
			}
			finally
			{
				if (reader != null)
					reader.Close();
				commandWrapper = null;
			}
			
			return rows;
		}
	
		#endregion
		
		#region Get By Index Functions

		///<summary>
		/// Gets all rows from the DataSource.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="start">Number of rows to skip.</param>
		///<param name="pageLength">Number of rows to return.</param>
		///<param name="count">Number of items in the <see cref="TList"/>.</param>
		///<returns>Returns a typed collection of SecUser.Cert.DAL.Entities.R_UserCert objects.</returns>
		public override TList<R_UserCert> GetAll(TransactionManager transactionManager, int start, int pageLength, out int count)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_Get_List", _useStoredProcedure);

			IDataReader reader = null;
			TList<R_UserCert> rows = new TList<R_UserCert>();
			try
			{
				this.OnDataRequesting(new CommandEventArgs(commandWrapper, "GetAll", rows));
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}
				Fill(reader, rows, start, pageLength);
				// Unlike GetPaged, the total stays -1 here when no count result set is returned.
				count = -1;
				if (reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				this.OnDataRequested(new CommandEventArgs(commandWrapper, "GetAll", rows));
			}
			finally
			{
				if (reader != null)
					reader.Close();
				commandWrapper = null;
			}
			return rows;
		}
				
		///<summary>
		/// Gets rows from the datasource based on the WhereClause condition.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="whereClause">Specifies the condition for the rows returned by a query have to meet.</param>
		///<param name="orderBy">An expression to order the results.</param>
		///<param name="start">Index of first row to return.</param>
		///<param name="pageLength">Number of rows to return.</param>
		///<param name="count">Number of items in the <see cref="TList"/>.</param>
		///<returns>Returns a typed collection of SecUser.Cert.DAL.Entities.R_UserCert objects.</returns>
		public override TList<R_UserCert> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_GetPaged", _useStoredProcedure);

			database.AddInParameter(commandWrapper, "@WhereClause", DbType.String, whereClause);
			database.AddInParameter(commandWrapper, "@OrderBy", DbType.String, orderBy);
			// start goes unchanged into @PageIndex, and paging happens in the procedure. That is
			// why Fill below keeps every returned row.
			database.AddInParameter(commandWrapper, "@PageIndex", DbType.Int32, start);
			database.AddInParameter(commandWrapper, "@PageSize", DbType.Int32, pageLength);

			IDataReader reader = null;
			TList<R_UserCert> rows = new TList<R_UserCert>();
			try
			{
				this.OnDataRequesting(new CommandEventArgs(commandWrapper, "GetPaged", rows));
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}
				Fill(reader, rows, 0, int.MaxValue);
				count = rows.Count;
				if (reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				this.OnDataRequested(new CommandEventArgs(commandWrapper, "GetPaged", rows));
			}
			catch(Exception)
			{
				throw;
			}
		
			finally
			{
				if (reader != null)
					reader.Close();
				commandWrapper = null;
			}
			return rows;
		}
		
		///<summary>
		/// Gets a row from the DataSource based on its primary key.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="certId">. Primary Key.</param>
		///<param name="start">Number of rows to skip.</param>
		///<param name="pageLength">Number of rows to return.</param>
		///<param name="count">Number of items in the <see cref="TList"/>.</param>
		///<returns>Returns an instance of the Entity class.</returns>
		public override R_UserCert GetByCertId(TransactionManager transactionManager, int certId, int start, int pageLength, out int count)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_GetByCertId", _useStoredProcedure);
			database.AddInParameter(commandWrapper, "@CertId", DbType.Int32, certId);

			IDataReader reader = null;
			TList<R_UserCert> rows = new TList<R_UserCert>();
			try
			{
				this.OnDataRequesting(new CommandEventArgs(commandWrapper, "GetByCertId", rows));
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}
				Fill(reader, rows, start, pageLength);
				count = -1;
				if (reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				this.OnDataRequested(new CommandEventArgs(commandWrapper, "GetByCertId", rows));
			}
			finally
			{
				if (reader != null)
					reader.Close();
				commandWrapper = null;
			}

			// Zero rows returns null and more than one throws, so callers must handle a null
			// result.
			if (rows.Count == 1)
			{
				return rows[0];
			}
			else if (rows.Count == 0)
			{
				return null;
			}
			else
			{
				throw new DataException("Cannot find the unique instance of the class.");
			}
		}
		
		///<summary>
		/// Gets rows from the DataSource based on the WhereClause condition.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="userId">. Primary Key.</param>
		///<param name="start">Number of rows to skip.</param>
		///<param name="pageLength">Number of rows to return.</param>
		///<param name="count">Number of items in the <see cref="TList"/>.</param>
		///<returns>Returns a typed collection of SecUser.Cert.DAL.Entities.R_UserCert objects.</returns>
		public override TList<R_UserCert> GetByUserId(TransactionManager transactionManager, int userId, int start, int pageLength, out int count)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_GetByUserId", _useStoredProcedure);

			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, userId);

			IDataReader reader = null;
			TList<R_UserCert> rows = new TList<R_UserCert>();
			try
			{
				this.OnDataRequesting(new CommandEventArgs(commandWrapper, "GetByUserId", rows));
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}
				Fill(reader, rows, start, pageLength);
				count = -1;
				if (reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				this.OnDataRequested(new CommandEventArgs(commandWrapper, "GetByUserId", rows));
			}
			finally
			{
				if (reader != null)
					reader.Close();
				commandWrapper = null;
			}
			return rows;
		}
		#endregion
		
		#region Custom Methods

		///<summary>
		/// Saves a list into the database
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="entities">R_UserCert Collection</param>
		public override void BulkInsert(TransactionManager transactionManager, TList<R_UserCert> entities)
		{
			SqlBulkCopy bulkCopy = null;

			// A manager that exists but is not open falls back to a separate connection. Its rows
			// are then written outside that transaction.
			if (transactionManager != null && transactionManager.IsOpen)
			{
				SqlConnection conn = transactionManager.TransactionObject.Connection as SqlConnection;
				SqlTransaction tx = transactionManager.TransactionObject as SqlTransaction;
				// CheckConstraints makes the server enforce check and foreign key constraints
				// during the copy.
				bulkCopy = new SqlBulkCopy(conn, SqlBulkCopyOptions.CheckConstraints, tx);
			}
			else
			{
				bulkCopy = new SqlBulkCopy(_connectionString, SqlBulkCopyOptions.CheckConstraints);
			}
			// The value is in seconds, so the copy may run for up to six minutes.
			bulkCopy.BulkCopyTimeout = 360;
			// The table name is unqualified, so it resolves through the login's default schema.
			bulkCopy.DestinationTableName = "R_UserCert";
			
			// Create the underlying DataTable
			DataTable dataTable = new DataTable();
			
			DataColumn PkUserIdColumn = dataTable.Columns.Add("UserId", typeof(Int32));
			PkUserIdColumn.AllowDBNull = false;
			
			// Without SqlBulkCopyOptions.KeepIdentity, an identity destination column gets
			// server-generated values. Entities are not refreshed with them afterwards.
			DataColumn PkCertIdColumn = dataTable.Columns.Add("CertId", typeof(Int32));
			PkCertIdColumn.AllowDBNull = false;
			
			// NonPK
			DataColumn CertStateColumn = dataTable.Columns.Add("CertState", typeof(Int32));
			CertStateColumn.AllowDBNull = false;
			// NonPK
			DataColumn CertDataColumn = dataTable.Columns.Add("CertData", typeof(String));
			CertDataColumn.AllowDBNull = true;
			// NonPK
			DataColumn PrivateKeyColumn = dataTable.Columns.Add("PrivateKey", typeof(String));
			PrivateKeyColumn.AllowDBNull = true;
			// NonPK
			DataColumn IdentifierColumn = dataTable.Columns.Add("Identifier", typeof(String));
			IdentifierColumn.AllowDBNull = true;

			// Add Column Mappings
			
			// UserId
			bulkCopy.ColumnMappings.Add("UserId", "UserId");
			
			// CertId
			bulkCopy.ColumnMappings.Add("CertId", "CertId");
			
			// CertState
			bulkCopy.ColumnMappings.Add("CertState", "CertState");
			
			// CertData
			bulkCopy.ColumnMappings.Add("CertData", "CertData");
			
			// PrivateKey
			bulkCopy.ColumnMappings.Add("PrivateKey", "PrivateKey");
			
			// Identifier
			bulkCopy.ColumnMappings.Add("Identifier", "Identifier");
			
			// Create Data Rows
			foreach(R_UserCert entity in entities)
			{
				// Only Added entities are copied. The loop after the copy uses the same test, so
				// exactly these rows get AcceptChanges.
				if (entity.EntityState != EntityState.Added)
					continue; // Skip rows that are not to be saved!

				DataRow row = dataTable.NewRow();
				
				row["UserId"] = entity.UserId;
				row["CertId"] = entity.CertId;
				row["CertState"] = entity.CertState;
				// Null strings are stored as DBNull, which the nullable columns accept.
				row["CertData"] = (object)entity.CertData ?? DBNull.Value;
				row["PrivateKey"] = (object)entity.PrivateKey ?? DBNull.Value;
				row["Identifier"] = (object)entity.Identifier ?? DBNull.Value;

				dataTable.Rows.Add(row);
 			}
			
			// Write the rows to the database
			try
			{
				bulkCopy.WriteToServer(dataTable);
			}
			finally
			{
				// Releases the connection the bulk copy opened itself; a transaction's stays open.
				bulkCopy.Close();
			}
		
			
			// Accept the changes
			foreach(R_UserCert entity in entities)
			{
				if (entity.EntityState != EntityState.Added)
					continue; // Skip rows that are not to be saved!

				entity.AcceptChanges();
 			}
			
		}
		#endregion
		
		#region Insert Methods


		#region Insert - HasIdentity
			
		///<summary>
		/// Inserts a row into the DataSource.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="entity">SecUser.Cert.DAL.Entities.R_UserCert object.</param>
		///<returns>Returns true if operation succeeded.</returns>
		public override bool Insert(TransactionManager transactionManager, R_UserCert entity)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_Insert", _useStoredProcedure);
			

			// create a new out parameter for an Auto increment column.
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, entity.UserId);
			// CertId is output only, so entity.CertId is ignored on insert. 4 is the byte size of
			// an Int32.
			database.AddOutParameter(commandWrapper, "@CertId", DbType.Int32, 4);
			database.AddInParameter(commandWrapper, "@CertState", DbType.Int32, entity.CertState);
			database.AddInParameter(commandWrapper, "@CertData", DbType.AnsiString, entity.CertData);
			database.AddInParameter(commandWrapper, "@PrivateKey", DbType.AnsiString, entity.PrivateKey);
			database.AddInParameter(commandWrapper, "@Identifier", DbType.String, entity.Identifier);
			
			int results = 0;
			
            this.OnDataRequesting(new CommandEventArgs(commandWrapper, "Insert", entity));
			if (transactionManager != null)
			{
				results = Utility.ExecuteNonQuery(transactionManager, commandWrapper);
			}
			else
			{
				results = Utility.ExecuteNonQuery(database, commandWrapper);
			}
			
			// get the updated AutoIncrement column
			entity.CertId = (System.Int32)database.GetParameterValue(commandWrapper, "@CertId");
			
			// The entity is marked clean whatever the affected-row count was, even 0.
			entity.AcceptChanges();
			this.OnDataRequested(new CommandEventArgs(commandWrapper, "Insert", entity));
			// Any non-zero count, negative ones included, returns true.
			return Convert.ToBoolean(results);
		}
		#endregion
		
		
		#endregion
		
		#region Update Methods

		///<summary>
		/// Updates a row in the DataSource.
		///</summary>
		///<param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		///<param name="entity">SecUser.Cert.DAL.Entities.R_UserCert object.</param>
		///<returns>Returns true if operation suceeded.</returns>
		public override bool Update(TransactionManager transactionManager, R_UserCert entity)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCert_Update", _useStoredProcedure);
			
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, entity.UserId);
			database.AddInParameter(commandWrapper, "@CertId", DbType.Int32, entity.CertId);
			database.AddInParameter(commandWrapper, "@CertState", DbType.Int32, entity.CertState);
			database.AddInParameter(commandWrapper, "@CertData", DbType.AnsiString, entity.CertData);
			database.AddInParameter(commandWrapper, "@PrivateKey", DbType.AnsiString, entity.PrivateKey);
			database.AddInParameter(commandWrapper, "@Identifier", DbType.String, entity.Identifier);

			int results = 0;
			this.OnDataRequesting(new CommandEventArgs(commandWrapper, "Update", entity));
			if (transactionManager != null)
			{
				results = Utility.ExecuteNonQuery(transactionManager, commandWrapper);
			}
			else
			{
				results = Utility.ExecuteNonQuery(database, commandWrapper);
			}
			// The cached instance is dropped rather than refreshed, so the next tracked load
			// builds a new one.
			if (DataRepository.Provider.EnableEntityTracking)
				EntityManager.StopTracking(entity.EntityTrackingKey);

			// This runs even when no row matched, so a missed update still leaves the entity
			// unchanged-state.
			entity.AcceptChanges();
			this.OnDataRequested(new CommandEventArgs(commandWrapper, "Update", entity));
			return Convert.ToBoolean(results);
		}
		#endregion
	}
}
