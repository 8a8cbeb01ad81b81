using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml.Serialization;
using SecUser.Cert.DAL;
using SecUser.Cert.DAL.Data;
using SecUser.Cert.DAL.Entities;
using SecUser.Cert.DAL.Data.Bases;

namespace SecUser.Cert.DAL.Data.SqlClient
{
	/// <summary>
	/// Provides SqlClient implementation for SqlR_UserCfgProvider class.
	/// </summary>
	public class SqlR_UserCfgProviderBase : R_UserCfgProviderBase
	{
		private string _connectionString;
		private bool _useStoredProcedure;
		private string _providerInvariantName;
		
		#region Constructors
	
		/// <summary>
		/// Initializes a new instance of the SqlR_UserCfgProviderBase class.
		/// </summary>
		public SqlR_UserCfgProviderBase() {}
		
		/// <summary>
		/// Initializes a new instance of the SqlR_UserCfgProviderBase class.
		/// </summary>
		public SqlR_UserCfgProviderBase(string connectionString, bool useStoredProcedure, string providerInvariantName)
		{
			this._connectionString = connectionString;
			this._useStoredProcedure = useStoredProcedure;
			this._providerInvariantName = providerInvariantName;
		}
		
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Gets or sets the connection string.
		/// </summary>
		public string ConnectionString
		{
			get {return this._connectionString;}
			set {this._connectionString = value;}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether to use stored procedures.
		/// </summary>
		public bool UseStoredProcedure
		{
			get {return this._useStoredProcedure;}
			set {this._useStoredProcedure = value;}
		}
		
		/// <summary>
		/// Gets or sets the invariant provider name.
		/// </summary>
		public string ProviderInvariantName
		{
			get { return this._providerInvariantName; }
			set { this._providerInvariantName = value; }
		}
		
		#endregion
		
		#region Delete Methods

		/// <summary>
		///	This method wrap the 'R_UserCfg_Delete' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="userId"> A <c>System.Int32</c> instance.</param>
		/// <param name="fieldName"> A <c>System.String</c> instance that is the Primary Key Field.</param>
		/// <remarks>Deletes a record, wrapping the call in a transaction.</remarks>
		/// <returns>Returns true if operation suceeded, false if failed.</returns>
		public override bool Delete(TransactionManager transactionManager, int userId, string fieldName)
		{
			Database database = new SqlDatabase(_connectionString);
			
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_Delete", _useStoredProcedure);
			
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, userId);
			database.AddInParameter(commandWrapper, "@FieldName", DbType.StringFixedLength, fieldName);
			
			
			OnDataRequesting(new CommandEventArgs(commandWrapper, "Delete" ));
			
			int results = 0;
			
			if (transactionManager != null)
			{
				results = Utility.ExecuteNonQuery(transactionManager, commandWrapper);
			}
			else
			{
				results = Utility.ExecuteNonQuery(database, commandWrapper);
			}
			
			
			
			// The tracked copy is dropped whether or not a row was deleted, so a later lookup
			// reads from the database.
			if (DataRepository.Provider.EnableEntityTracking)
			{
				EntityManager.StopTracking(EntityLocator.ConstructKeyFromPkItems(typeof(R_UserCfg), userId, fieldName));
			}

				OnDataRequested(new CommandEventArgs(commandWrapper, "Delete"));

			
			// Zero affected rows means no record matched the key.
			if (results == 0)
			{
				return false;
			}
			
			commandWrapper = null;
			return System.Convert.ToBoolean(results);
			
		}

		#endregion
		
		#region Find Methods
		
		
		/// <summary>
		///	This method wrap the 'R_UserCfg_Find' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="whereClause">A <see cref="System.String"/> instance specifying the <c>WHERE</c> clause.</param>
		/// <param name="start">A <see cref="System.Int32"/> instance specifying the index of the first row to return.</param>
		/// <param name="pageLength">A <see cref="System.Int32"/> instance specifying the number of rows to return.</param>
		/// <param name="count">OUT. A <see cref="System.Int32"/> instance specifying the number of rows returned.</param>
		/// <remarks>The where clause may only hold equality comparisons on the table's columns, joined by AND or OR. Any other part of the clause results in an ArgumentException being thrown.</remarks>
		/// <returns>Returns a typed collection of R_UserCfg objects.</returns>
		public override SecUser.Cert.DAL.Entities.TList<R_UserCfg> Find(TransactionManager transactionManager, string whereClause, int start, int pageLength, out int count)
		{
			count = -1;
			Database database;
			DbCommand commandWrapper;
			// A where clause containing a semicolon is refused by returning an empty list rather
			// than throwing, and count stays -1, so callers cannot tell refusal from no match.
			if (whereClause.IndexOf(";") > -1) return new TList<R_UserCfg>();
			
			//Create instance of the Database class.
			database = new SqlDatabase(_connectionString);

			commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_Find", _useStoredProcedure);
			
			bool searchUsingOR = false;
			// The check needs spaces around OR and is case-sensitive, so a lower-case " or " is
			// not seen as a connective and stays inside one part, which then fails to parse.
			if (whereClause.IndexOf(" OR ") > 0)
				searchUsingOR = true;
			
			database.AddInParameter(commandWrapper, "@SearchUsingOR", System.Data.DbType.Boolean, searchUsingOR);
			database.AddInParameter(commandWrapper, "@UserId", System.Data.DbType.Int32, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@FieldName", System.Data.DbType.StringFixedLength, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@IntValue", System.Data.DbType.Int32, System.DBNull.Value);
			database.AddInParameter(commandWrapper, "@StrValue", System.Data.DbType.String, System.DBNull.Value);
			
			// Both connectives collapse to one separator, so the parts lose which joined them; the
			// single @SearchUsingOR flag set above decides for the whole clause, and a mix of AND
			// and OR is searched as all OR.
			whereClause = whereClause.Replace(" AND ", "|").Replace(" OR ", "|");
			//parse query by splitting it up
			string[] queryparts = whereClause.ToLower().Split('|');
			char[] trimStartChars = {'='};
			char[] trimmer = {'\''};
			foreach(string query in queryparts)
			{
				// Each column is matched only when followed by a space or '=', so a part such as
				// "useridx=1" falls through to the exception below.
				if (query.Trim().StartsWith("userid ") || query.Trim().StartsWith("userid="))
				{
					// Removing the column name, then leading '=' and surrounding quotes leaves the
					// bare value, e.g. "userid = 5" gives "5"; Replace removes every occurrence of
					// the name, including any inside the value.
					database.SetParameterValue(commandWrapper, "@UserId", query.Replace("userid", "").Trim().TrimStart(trimStartChars).Trim().Trim(trimmer)); 
				}
				else if (query.Trim().StartsWith("fieldname ") || query.Trim().StartsWith("fieldname="))
				{
					database.SetParameterValue(commandWrapper, "@FieldName", query.Replace("fieldname", "").Trim().TrimStart(trimStartChars).Trim().Trim(trimmer)); 
				}
				else if (query.Trim().StartsWith("intvalue ") || query.Trim().StartsWith("intvalue="))
				{
					database.SetParameterValue(commandWrapper, "@IntValue", query.Replace("intvalue", "").Trim().TrimStart(trimStartChars).Trim().Trim(trimmer)); 
				}
				else if (query.Trim().StartsWith("strvalue ") || query.Trim().StartsWith("strvalue="))
				{
					database.SetParameterValue(commandWrapper, "@StrValue", query.Replace("strvalue", "").Trim().TrimStart(trimStartChars).Trim().Trim(trimmer)); 
				}
				else
				{
					// Any part that is not one of the four columns throws, which also covers
					// operators other than '=' placed before a recognised name, since only a
					// leading column name is tested.
					throw new ArgumentException("Unable to use this part of the where clause in this version of Find: " + query);
				}
			}
			    
			IDataReader reader = null;
			TList<R_UserCfg> rowCollection = new TList<R_UserCfg>();
			
			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "Find", rowCollection));
				
				//Read all rows into a sql data reader. 
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}
					
				//Fill the list.
				R_UserCfgProviderBaseCore.Fill(reader, rowCollection, start, pageLength);
				
				// fetch additional resultsets
				// Move to second result.If more resultsets, then get count resultset
				if (reader.NextResult())
				{
					//read next resultset
					if (reader.Read())
					{
						// The second result set, when present, holds the total match count in its
						// first column; otherwise count stays -1.
						count = reader.GetInt32(0);
					}
				}
				
				OnDataRequested(new CommandEventArgs(commandWrapper, "Find", rowCollection));
			}
			finally
			{
				if (reader != null) reader.Close();
				
				commandWrapper = null;
			}
			return rowCollection;
		} 
		
		/// <summary>
		/// 	Returns rows meeting the where condition considering paging.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="parameters">An array of <see cref="SqlFilterParameter"/> objects.</param>
		/// <param name="orderBy">A <see cref="System.String"/> instance specifying the <c>ORDER BY</c> clause. Specify <c>null</c> or <c>String.Empty</c> if no ORDER BY is needed.</param>
		/// <param name="start">A <see cref="System.Int32"/> instance specifying the index of the first row to return.</param>
		/// <param name="pageLength">A <see cref="System.Int32"/> instance specifying the number of rows to return.</param>
		/// <param name="count">OUT. A <see cref="System.Int32"/> instance specifying the number of rows returned.</param>
		/// <remarks>Operators must be used explicitly. Valid operators can be found by looking up the SqlFilterParameter class.</remarks>
		/// <returns>Returns a typed collection of R_UserCfg objects.</returns>
		public override SecUser.Cert.DAL.Entities.TList<R_UserCfg> Find(TransactionManager transactionManager, SqlFilterParameterCollection parameters, string orderBy, int start, int pageLength, out int count)
		{
			//Create instance of the Database class.
			Database database = new SqlDatabase(_connectionString);
			// This overload builds paging and ordering into the command itself, so Fill below is
			// told to keep every row rather than page again.
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_Find_Dynamic", typeof(R_UserCfgColumn), parameters, orderBy, start, pageLength);
			if (parameters != null)
			{
				for (int i = 0; i < parameters.Count; i++)
				{
					database.AddInParameter(commandWrapper, parameters[i].Name, parameters[i].DbType, parameters[i].GetValue());
				}
			}
			TList<R_UserCfg> rowCollection = new TList<R_UserCfg>();
			IDataReader reader = null;
			
			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "Find", rowCollection));
				
				//Read all rows into a sql data reader. 
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}				    
				    
				//Fill the list.
				R_UserCfgProviderBaseCore.Fill(reader, rowCollection, 0, int.MaxValue);
	            // Without a second result set holding a total, count is the number of rows on this
	            // page.
	            count = rowCollection.Count;

				// fetch additional resultsets
				// Move to second result.If more resultsets, then get count resultset
				if(reader.NextResult())
				{
					//read next resultset
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				
				OnDataRequested(new CommandEventArgs(commandWrapper, "Find", rowCollection));
			}
			finally
			{
				if (reader != null) reader.Close();
				
				commandWrapper = null;
			}
			
			return rowCollection;
		} 
		
		#endregion
		
		#region Get Methods
		
		/// <summary>
		///	This method wrap the 'R_UserCfg_Get_List' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="count">Out. The number of rows returned by the stored procedure. If the data provider supports it - a separate count query will be executed. Otherwise an estimate will be returned.</param>
		/// <param name="start">A <see cref="System.Int32"/> instance only records beginning at this index will be returned.</param>
		/// <param name="pageLength">A <see cref="System.Int32"/> instance specifying the maximum number of records that will returned.begin returning records at this index.</param>
		/// <remarks>Gets All R_UserCfg objects.</remarks>
		/// <returns>Returns a typed collection of R_UserCfg objects.</returns>
		public override SecUser.Cert.DAL.Entities.TList<R_UserCfg> GetAll(TransactionManager transactionManager, int start, int pageLength, out int count)
		{
			//Create instance of the Database class.
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_Get_List", _useStoredProcedure);
			IDataReader reader = null;
			TList<R_UserCfg> rowCollection = new TList<R_UserCfg>();

			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "GetAll", rowCollection));
				
				//Read all rows into a sql data reader. 
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}				    
				    
				//Fill the list.
				R_UserCfgProviderBaseCore.Fill(reader, rowCollection, start, pageLength);

				// fetch additional resultsets
				// Move to second result.If more resultsets, then get count resultset
				count = -1;
				if(reader.NextResult())
				{
					//read next resultset
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				
				OnDataRequested(new CommandEventArgs(commandWrapper, "GetAll", rowCollection));
			}
			finally
			{
				if (reader != null) reader.Close();
				
				commandWrapper = null;
			}
			return rowCollection;
			
		} 
		
		/// <summary>
		///	This method wrap the 'R_UserCfg_GetPaged' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="whereClause">A <see cref="System.String"/> instance specifying the <c>WHERE</c> clause.</param>
		/// <param name="orderBy">A <see cref="System.String"/> instance specifying the <c>ORDER BY</c> clause.</param>
		/// <param name="start">A <see cref="System.Int32"/> instance specifying the index of the first row to return.</param>
		/// <param name="pageLength">A <see cref="System.Int32"/> instance specifying the number of rows to return.</param>
		/// <param name="count">OUT. A <see cref="System.Int32"/> instance specifying the number of rows returned.</param>
		/// <remarks>Use this method to get a page full of records using a where clause.</remarks>
		/// <returns>Returns a typed collection of R_UserCfg objects.</returns>
		public override SecUser.Cert.DAL.Entities.TList<R_UserCfg> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count)
		{
			//Create instance of the Database class.
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_GetPaged", _useStoredProcedure);
			database.AddInParameter(commandWrapper, "@WhereClause", DbType.String, whereClause);
			database.AddInParameter(commandWrapper, "@OrderBy", DbType.String, orderBy);
			database.AddInParameter(commandWrapper, "@PageIndex", DbType.Int32, start);
			database.AddInParameter(commandWrapper, "@PageSize", DbType.Int32, pageLength);
			IDataReader reader = null;
			TList<R_UserCfg> rowCollection = new TList<R_UserCfg>();

			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "GetPaged", rowCollection));
				
				//Read all rows into a sql data reader. 
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}				    
				    
				//Fill the list.
				R_UserCfgProviderBaseCore.Fill(reader, rowCollection, 0, int.MaxValue);
	            count = rowCollection.Count;
	            
				// fetch additional resultsets
				// Move to second result.If more resultsets, then get count resultset
				if(reader.NextResult())
				{
					//read next resultset
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
	            
				OnDataRequested(new CommandEventArgs(commandWrapper, "GetPaged", rowCollection));
			}
			catch (System.Exception)
			{
				throw;
			}
			finally
			{
				if (reader != null) reader.Close();
				
				commandWrapper = null;
			}
			return rowCollection;
		}
		
		/// <summary>
		///	This method wrap the 'R_UserCfg_GetByUserId' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="userId"> A <c>System.Int32</c> instance.</param>
		/// <param name="start">A <see cref="System.Int32"/> instance specifying the index of the first row to return.</param>
		/// <param name="pageLength">A <see cref="System.Int32"/> instance specifying the number of rows to return.</param>
		/// <param name="count">OUT. A <see cref="System.Int32"/> instance specifying the number of rows returned.</param>
		/// <returns>Returns a typed collection of R_UserCfg objects.</returns>
		public override SecUser.Cert.DAL.Entities.TList<R_UserCfg> GetByUserId(TransactionManager transactionManager, System.Int32 userId, int start, int pageLength, out int count)
		{
			//Create instance of the Database class.
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_GetByUserId", _useStoredProcedure);
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, userId);
			IDataReader reader = null;
			TList<R_UserCfg> rowCollection = new TList<R_UserCfg>();
			
			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "GetByUserId", rowCollection));
				
				//Read all rows into a sql data reader. 
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}				    
				    
				//Fill the list.
				R_UserCfgProviderBaseCore.Fill(reader, rowCollection, start, pageLength);

				// fetch additional resultsets
				// Move to second result.If more resultsets, then get count resultset
				count = -1;
				if(reader.NextResult())
				{
					//read next resultset
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				
				OnDataRequested(new CommandEventArgs(commandWrapper, "GetByUserId", rowCollection));
			}
			finally
			{
				if (reader != null) reader.Close();
				
				commandWrapper = null;
			}
			return rowCollection;
		} 
		
		/// <summary>
		///	This method wrap the 'R_UserCfg_GetByUserIdFieldName' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="userId"> A <c>System.Int32</c> instance.</param>
		/// <param name="fieldName"> A <c>System.String</c> instance that is the Primary Key Field.</param>
		/// <param name="start">A <see cref="System.Int32"/> instance specifying the index of the first row to return.</param>
		/// <param name="pageLength">A <see cref="System.Int32"/> instance specifying the number of rows to return.</param>
		/// <param name="count">OUT. A <see cref="System.Int32"/> instance specifying the number of rows returned.</param>
		/// <returns>Returns an instance of the Entity class.</returns>
		public override R_UserCfg GetByUserIdFieldName(TransactionManager transactionManager, System.Int32 userId, System.String fieldName, int start, int pageLength, out int count)
		{
			//Create instance of the Database class.
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_GetByUserIdFieldName", _useStoredProcedure);
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, userId);
			database.AddInParameter(commandWrapper, "@FieldName", DbType.StringFixedLength, fieldName);
			IDataReader reader = null;
			TList<R_UserCfg> rowCollection = new TList<R_UserCfg>();

			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "GetByUserIdFieldName", rowCollection));
				
				//Read all rows into a sql data reader. 
				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}				    
				    
				//Fill the list.
				R_UserCfgProviderBaseCore.Fill(reader, rowCollection, start, pageLength);

				// fetch additional resultsets
				// Move to second result.If more resultsets, then get count resultset
				count = -1;
				if(reader.NextResult())
				{
					//read next resultset
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}
				
				OnDataRequested(new CommandEventArgs(commandWrapper, "GetByUserIdFieldName", rowCollection));
			}
			finally
			{
				if (reader != null) reader.Close();
				
				commandWrapper = null;
			}
			// The pair of userId and fieldName is the key, so more than one row means the table
			// breaks that key and is reported as an error rather than picking one.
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
		
		#region Custom Methods

		/// <summary>
		/// Bulk inserts the data into the database. This uses an efficient SqlBulkCopy that is much faster than inserts
		/// </summary>
		/// <param name="entities">The entities.</param>
		public override void BulkInsert(TransactionManager transactionManager, TList<R_UserCfg> entities)
		{
		
			SqlBulkCopy bulkCopy = null;
			
			// A bulk copy joins the caller's transaction only when the manager is open; otherwise
			// it runs on its own connection and commits independently.
			if (transactionManager != null && transactionManager.IsOpen)
			{
				SqlConnection conn = transactionManager.TransactionObject.Connection as SqlConnection;
				SqlTransaction t = transactionManager.TransactionObject as SqlTransaction;

				// CheckConstraints makes the server enforce table constraints, which a bulk copy
				// skips by default.
				bulkCopy = new SqlBulkCopy(conn, SqlBulkCopyOptions.CheckConstraints, t); 
			}
			else
			{
				bulkCopy = new SqlBulkCopy(_connectionString, SqlBulkCopyOptions.CheckConstraints); 
			}

			// Timeout is in seconds, so 360 allows six minutes for the whole copy.
			bulkCopy.BulkCopyTimeout = 360;
			bulkCopy.DestinationTableName = "R_UserCfg";
			DataTable dataTable = new DataTable();
			
			
			DataColumn colUserId = dataTable.Columns.Add("UserId", typeof(System.Int32));
			colUserId.AllowDBNull = false;
			
			DataColumn colFieldName = dataTable.Columns.Add("FieldName", typeof(System.String));
			colFieldName.AllowDBNull = false;
			
			DataColumn colIntValue = dataTable.Columns.Add("IntValue", typeof(System.Int32));
			colIntValue.AllowDBNull = true;
			
			DataColumn colStrValue = dataTable.Columns.Add("StrValue", typeof(System.String));
			colStrValue.AllowDBNull = true;
			
			// Mappings are by name, so the DataTable column names must match the table's columns
			// exactly.
			bulkCopy.ColumnMappings.Add("UserId","UserId");
			bulkCopy.ColumnMappings.Add("FieldName","FieldName");
			bulkCopy.ColumnMappings.Add("IntValue","IntValue");
			bulkCopy.ColumnMappings.Add("StrValue","StrValue");
			foreach (R_UserCfg entity in entities)
			{				
			
				// Only entities in the Added state are copied; modified or deleted ones are left
				// untouched by this method.
				if(entity.EntityState==EntityState.Added) {
					DataRow row = dataTable.NewRow();
					
					row["UserId"] = entity.UserId;
					row["FieldName"] = entity.FieldName;
					
					if (entity.IntValue.HasValue)
						row["IntValue"] = entity.IntValue;
					else
						row["IntValue"] = DBNull.Value;
					
					// A null StrValue is stored as DBNull in a nullable column; FieldName and UserId
					// columns reject null, so such an entity makes Rows.Add throw before anything is
					// written.
					row["StrValue"] = (object)entity.StrValue ?? DBNull.Value;
	
					dataTable.Rows.Add(row);
				}
			}
			
			// All rows go in one call; if it throws, no entity has had AcceptChanges, so their
			// states still show Added.
			try
			{
				bulkCopy.WriteToServer(dataTable);
			}
			finally
			{
				// Releases the connection the bulk copy opened itself; a transaction's stays open.
				bulkCopy.Close();
			}
			
			// States are accepted only after the server write succeeded, and the same Added filter
			// picks the same entities as above.
			foreach (R_UserCfg entity in entities)
			{				
			
				if(entity.EntityState==EntityState.Added) {
					entity.AcceptChanges();
				}
			}
		}
		
		#endregion
		
		#region Insert Methods
		
		/// <summary>
		///	This method wrap the 'R_UserCfg_Insert' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="entity">R_UserCfg object.</param>
		/// <remarks>Inserts a record, wrapping the call in a transaction.</remarks>
		/// <returns>Returns true if operation suceeded, false if failed.</returns>
		public override bool Insert(TransactionManager transactionManager, R_UserCfg entity)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_Insert", _useStoredProcedure);
			
			// Loose Properties
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, entity.UserId);
			database.AddInParameter(commandWrapper, "@FieldName", DbType.StringFixedLength, entity.FieldName);
			// A nullable IntValue without a value is sent as DBNull so the column stores NULL.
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
			
			
			// The originals are set to the new key so a later Update can locate the row by its
			// stored key.
			entity.OriginalUserId = entity.UserId;
			entity.OriginalFieldName = entity.FieldName;
			
			
			// AcceptChanges runs even when no row was affected, because results is only returned,
			// not checked.
			entity.AcceptChanges();
			
			OnDataRequested(new CommandEventArgs(commandWrapper, "Insert", entity));
			
			
			return System.Convert.ToBoolean(results);
		}
		
		#endregion
		
		#region Update Methods
		
		/// <summary>
		///	This method wrap the 'R_UserCfg_Update' stored procedure.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="entity">R_UserCfg object.</param>
		/// <remarks>Updates a record, wrapping the call in a transaction.</remarks>
		/// <returns>Returns true if operation suceeded, false if failed.</returns>
		public override bool Update(TransactionManager transactionManager, R_UserCfg entity)
		{
			Database database = new SqlDatabase(_connectionString);
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.R_UserCfg_Update", _useStoredProcedure);
			database.AddInParameter(commandWrapper, "@UserId", DbType.Int32, entity.UserId);
			// Both the original and current key are passed so the procedure can find the row by
			// its old key while changing the key itself.
			database.AddInParameter(commandWrapper, "@OriginalUserId", DbType.Int32, entity.OriginalUserId);
			database.AddInParameter(commandWrapper, "@FieldName", DbType.StringFixedLength, entity.FieldName);
			database.AddInParameter(commandWrapper, "@OriginalFieldName", DbType.StringFixedLength, entity.OriginalFieldName);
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
	
				
			// The tracked entity is released so the cache does not keep the pre-update copy.
			if (DataRepository.Provider.EnableEntityTracking)
				EntityManager.StopTracking(entity.EntityTrackingKey);

			// The originals must follow the new key after the update, or the next Update would
			// look for the old key that no longer exists.
			entity.OriginalUserId = entity.UserId;
			entity.OriginalFieldName = entity.FieldName;
			
			
			entity.AcceptChanges();
			
			OnDataRequested(new CommandEventArgs(commandWrapper, "Update", entity));


			// True when at least one row was affected; zero means no row matched the original key.
			return System.Convert.ToBoolean(results);
		}
		
		#endregion

	}
} // end namespace
