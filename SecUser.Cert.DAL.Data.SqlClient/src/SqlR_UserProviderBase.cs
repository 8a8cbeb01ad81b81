#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

using SecUser.Cert.DAL.Entities;
using SecUser.Cert.DAL.Data;
using SecUser.Cert.DAL.Data.Bases;
#endregion Using Directives

namespace SecUser.Cert.DAL.Data.SqlClient
{
	///<summary>
	/// Provides a strongly-typed implementation of a <see cref="R_UserProviderBase"/> class 
	/// that accesses data directly via ADO.NET using interfaces from System.Data.Common.
	/// This namespace uses the concrete ADO.NET provider for SQL Server 
	/// (that is, the classes <see cref="SqlConnection"/> and <see cref="SqlCommand"/>.
	/// This class supports the DataRepository library and provides support for transactions.
	///</summary>
	public class SqlR_UserProviderBase : R_UserProviderBase
	{
		private string _connectionString;
        private bool _useStoredProcedure;
        private string _providerInvariantName;

        #region Constructors
		///<summary>
		///	Initializes a new instance of the <see cref="SqlR_UserProviderBase"/> class.
		///</summary>
		public SqlR_UserProviderBase()
		{
		}
		
		///<summary>
		///	Initializes a new instance of the <see cref="SqlR_UserProviderBase"/> class.
		///</summary>
		public SqlR_UserProviderBase(string connectionString, bool useStoredProcedure, string providerInvariantName)
		{
			_connectionString = connectionString;
            _useStoredProcedure = useStoredProcedure;
            _providerInvariantName = providerInvariantName;
		}
		#endregion Constructors

        #region Properties
        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        public bool UseStoredProcedure
        {
            get { return _useStoredProcedure; }
            set { _useStoredProcedure = value; }
        }

        public string ProviderInvariantName
        {
            get { return _providerInvariantName; }
            set { _providerInvariantName = value; }
        }
        #endregion Properties

		#region Delete Methods
		
		///<summary>
		/// Deletes a row from the DataSource.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="userId">The user id. Primary Key.</param>
		/// <remarks>Deletes based on primary key(s).</remarks>
		/// <returns>Returns true if operation is successful.</returns>
		public override bool Delete(TransactionManager transactionManager, System.Int32 userId)
		{
            SqlDatabase db = new SqlDatabase(_connectionString);
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_Delete", _useStoredProcedure);
			db.AddInParameter(cmd, "@UserId", DbType.Int32, userId);	

			OnDataRequesting(new CommandEventArgs(cmd, "Delete"));

			int results = 0;
			if ( transactionManager != null )
			{
				results = Utility.
ExecuteNonQuery(transactionManager, cmd);
			}
			else
			{
				results = Utility.
ExecuteNonQuery(db, cmd);
			}
			
			// The deleted key is also removed from the tracking cache. This happens even when no
			// row was affected.
			if ( DataRepository.Provider.EnableEntityTracking )
			{
				EntityManager.StopTracking(EntityLocator.ConstructKeyFromPkItems(typeof(R_User), userId));
			}
			
			OnDataRequested(new CommandEventArgs(cmd, "Delete"));

			// True when any row was affected; 0 rows gives false. The procedure's row count
			// decides this.
			return Convert.ToBoolean(results);
		}
		
		
		#endregion
		
		#region Find Methods

		/// <summary>
		/// Find rows in the database (using the WHERE clause)  
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="whereClause">Specifies the condition for retrieving data.</param>
		/// <param name="start">Specifies the starting row offset.</param>
		/// <param name="pageLength">Specifies the number of rows to return.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns a typed collection of R_User objects.</returns>
		/// <remarks>
		/// This methods supports 'OR' operator.
		/// The supported parameters are : UserId, UserName, UserType, CertCount
		/// </remarks>
		public override TList<R_User> Find(TransactionManager transactionManager, string whereClause, int start, int pageLength, out int count)
		{	
			count = -1;

			// A where clause containing a semicolon returns an empty list without querying, and
			// count stays -1.
			if ( whereClause.IndexOf(";") > -1 ) return new TList<R_User>();
				SqlDatabase db = new SqlDatabase(_connectionString);
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_Find", _useStoredProcedure);
			
            bool searchUsingOR = false;
			// The " OR " check is case-sensitive and runs before lowercasing. A where clause with
			// a lowercase " or " leaves @SearchUsingOR false and stays glued into one condition.
			if ( whereClause.IndexOf(" OR ") >0) searchUsingOR = true;
			db.AddInParameter(cmd, "@SearchUsingOR", DbType.Boolean, searchUsingOR);
			db.AddInParameter(cmd, "@UserId", DbType.Int32, System.DBNull.Value);

			db.AddInParameter(cmd, "@UserName", DbType.StringFixedLength, System.DBNull.Value);

			db.AddInParameter(cmd, "@UserType", DbType.Int32, System.DBNull.Value);

			db.AddInParameter(cmd, "@CertCount", DbType.Int32, System.DBNull.Value);

		 	// Each condition is split on " AND " or " OR " with single spaces around them.
		 	// Conditions are not grouped, so "a OR b AND c" becomes three separate conditions
		 	// under one @SearchUsingOR flag.
		 	whereClause = whereClause.Replace(" AND ","|").Replace(" OR ","|");
			
			// Lowercasing happens after the split, so a clause such as "UserName = 'Bob'" sends
			// "bob" as the value. Only the four column names are matched, either followed by a
			// space or joined straight to "=". Any other condition throws ArgumentException.
			foreach (string searchString in whereClause.ToLower().Split('|'))
			{
				if ( searchString.Trim().StartsWith("userid ") || searchString.Trim().StartsWith("userid=") )
				{
					// This removes every "userid" in the condition, strips a leading "=" and outer
					// quotes, and passes the rest as a string. For example, "userid = '5'" becomes
					// "5". Only equality is parsed, and a repeated column keeps its last value.
					db.SetParameterValue(cmd, "@UserId", searchString.Replace("userid","").Trim().TrimStart("=".ToCharArray()).Trim().Trim('\'') );
				}
				else if ( searchString.Trim().StartsWith("username ") || searchString.Trim().StartsWith("username=") )
				{
					db.SetParameterValue(cmd, "@UserName", searchString.Replace("username","").Trim().TrimStart("=".ToCharArray()).Trim().Trim('\'') );
				}
				else if ( searchString.Trim().StartsWith("usertype ") || searchString.Trim().StartsWith("usertype=") )
				{
					db.SetParameterValue(cmd, "@UserType", searchString.Replace("usertype","").Trim().TrimStart("=".ToCharArray()).Trim().Trim('\'') );
				}
				else if ( searchString.Trim().StartsWith("certcount ") || searchString.Trim().StartsWith("certcount=") )
				{
					db.SetParameterValue(cmd, "@CertCount", searchString.Replace("certcount","").Trim().TrimStart("=".ToCharArray()).Trim().Trim('\'') );
				}
				else
					throw new ArgumentException("Unable to use this part of the where clause in this version of Find: " + searchString);
			}

			IDataReader reader = null;
			TList<R_User> rows = new TList<R_User>();
			
			try
			{
				OnDataRequesting(new CommandEventArgs(cmd, "Find", rows));
			
				if ( transactionManager != null )
				{
					reader = Utility.ExecuteReader(transactionManager, cmd);
				}
				else
				{
					reader = Utility.ExecuteReader(db, cmd);
				}
					
				// Paging happens on the client here. Fill skips the first start rows of the
				// returned set and keeps up to pageLength rows.
				R_UserProviderBaseCore.Fill(reader, rows, start, pageLength);
		
				// Check to see if we need to get a 'total row count'
				// this is an "unofficial" resultset
				if ( reader.NextResult() ) 
				{
					if ( reader.Read() )
					{
						count = reader.GetInt32(0);
					}
				}
				
				OnDataRequested(new CommandEventArgs(cmd, "Find", rows));
			}
			finally
			{
				if ( reader != null )
					reader.Close();
				cmd = null;
			}
			
			return rows;
		}
		/// <summary>
		/// Gets rows from the datasource based on the WHERE clause.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="parameters">A collection of <see cref="SqlFilterParameter"/> objects for the query WHERE clause.</param>
		/// <param name="orderBy">Specifies the sort expression for the query ORDER BY clause.</param>
		/// <param name="start">Specifies the starting row offset. The default values is 0.</param>
		/// <param name="pageLength">Specifies the number of rows to return.  Set to Int32.MaxValue for all rows.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns a typed collection of R_User objects.</returns>
		public override TList<R_User> Find(TransactionManager transactionManager, SqlFilterParameterCollection parameters, string orderBy, int start, int pageLength, out int count)
		{
            SqlDatabase db = new SqlDatabase(_connectionString);
			// The sort, start and page length are put into the command by the wrapper. That is why
			// Fill below takes every returned row (0, int.MaxValue) rather than paging again.
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_Find_Dynamic", typeof(R_UserColumn), parameters, orderBy, start, pageLength);
			
			// The filter values are added as command parameters, each with its declared DbType. A
			// null collection sends no parameters.
			if ( parameters != null )
			{
				for ( int i = 0; i < parameters.Count; i++ )
				{
					db.AddInParameter(cmd, parameters[i].Name, parameters[i].DbType, parameters[i].GetValue());
				}
			}

			IDataReader reader = null;
			TList<R_User> rows = new TList<R_User>();

			try
			{
				OnDataRequesting(new CommandEventArgs(cmd, "Find", rows));

				if ( transactionManager != null )
				{
					reader = Utility.ExecuteReader(transactionManager, cmd);
				}
				else
				{
					reader = Utility.ExecuteReader(db, cmd);
				}

				R_UserProviderBaseCore.Fill(reader, rows, 0, int.MaxValue);
				// This defaults count to the number of rows on this page. The optional total-count
				// result set replaces it when the procedure returns one.
				count = rows.Count;

				// Check to see if we need to get a 'total row count'
				// this is an "unofficial" resultset
				if ( reader.NextResult() )
				{
					if ( reader.Read() )
					{
						count = reader.GetInt32(0);
					}
				}

				OnDataRequested(new CommandEventArgs(cmd, "Find", rows));
			}
			finally
			{
				if ( reader != null )
					reader.Close();
				cmd = null;
			}

			return rows;
		}
		#endregion
		
		#region Get By Methods
			
		#region GetAll

		/// <summary>
		/// 	Gets All rows from the datasource.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="start">Specifies the starting row offset.</param>
		/// <param name="pageLength">Specifies the number of rows to return.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns a typed collection of R_User objects.</returns>
		public override TList<R_User> GetAll(TransactionManager transactionManager, int start, int pageLength, out int count)
		{
            SqlDatabase db = new SqlDatabase(_connectionString);
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_Get_List", _useStoredProcedure);
			
			IDataReader reader = null;
			
			TList<R_User> rows = new TList<R_User>();
			
			try
			{
				OnDataRequesting(new CommandEventArgs(cmd, "GetAll", rows));
				
				if ( transactionManager != null )
				{
					reader = Utility.ExecuteReader(transactionManager, cmd);
				}
				else
				{
					reader = Utility.ExecuteReader(db, cmd);
				}
				
				R_UserProviderBaseCore.Fill(reader, rows, start, pageLength);
				// Unlike the Find and GetPaged overloads, count is -1 here when no total-count
				// result set comes back.
				count = -1;

				// Check to see if we need to get a 'total row count'
				// this is an "unofficial" resultset
				if ( reader.NextResult() ) 
				{
					if ( reader.Read() )
					{
						count = reader.GetInt32(0);
					}
				}

				OnDataRequested(new CommandEventArgs(cmd, "GetAll", rows));
			}
			finally
			{
				if ( reader != null )
					reader.Close();
				cmd = null;
			}
			
			return rows;
		}
		
		#endregion
		
		#region GetPaged

		/// <summary>
		/// Gets Paged rows from the DataSource.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="whereClause">Specifies the condition for retrieving data.</param>
		/// <param name="orderBy">Specifies the sort expression.</param>
		/// <param name="start">Specifies the starting row offset.</param>
		/// <param name="pageLength">Specifies the number of rows to return.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns a typed collection of R_User objects.</returns>
		/// <remarks>The GetPaged method should be called when a developer wants to only return a segment of the data(records that fall within the given 'start'
		/// and 'end' row numbers return. In general, this method enables us to "paginate" the data from the database. By doing this a developer can then
		/// limit the number of records that are transferred over the wire.</remarks>
		public override TList<R_User> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count)
		{
            SqlDatabase db = new SqlDatabase(_connectionString);
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_GetPaged", _useStoredProcedure);
			
			// The where clause and sort expression are passed as text. The procedure is
			// responsible for how they are applied.
			db.AddInParameter(cmd, "@WhereClause", DbType.String, whereClause);
			db.AddInParameter(cmd, "@OrderBy", DbType.String, orderBy);
			// start goes to @PageIndex and pageLength to @PageSize, so the server does the paging.
			// Fill below therefore takes all returned rows.
			db.AddInParameter(cmd, "@PageIndex", DbType.Int32, start);
			db.AddInParameter(cmd, "@PageSize", DbType.Int32, pageLength);
			IDataReader reader = null;
			TList<R_User> rows = new TList<R_User>();
			try
			{
				OnDataRequesting(new CommandEventArgs(cmd, "GetPaged", rows));
				
				if ( transactionManager != null )
				{
					reader = Utility.ExecuteReader(transactionManager, cmd);
				}
				else
				{
					reader = Utility.ExecuteReader(db, cmd);
				}
				
				// Every row the procedure returns is kept. count falls back to the size of this
				// page when no total row count is returned.
				R_UserProviderBaseCore.Fill(reader, rows, 0, int.MaxValue);
				count = rows.Count;
		
				// Check to see if we need to get a 'total row count'
				if ( reader.NextResult() ) 
				{
					if ( reader.Read() )
					{
						count = reader.GetInt32(0);
					}
				}
				
				OnDataRequested(new CommandEventArgs(cmd, "GetPaged", rows));
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if ( reader != null )
					reader.Close();
				cmd = null;
			}
			
			return rows;
		}
		
		#endregion
		
		#region GetByUserId
		
		/// <summary>
		/// 	Gets a row from the DataSource based on its primary key.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="userId">The user id. Primary Key.</param>
		/// <param name="start">Specifies the starting row offset.</param>
		/// <param name="pageLength">Specifies the number of rows to return.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns an instance of the <see cref="SecUser.Cert.DAL.Entities.R_User"/> class.</returns>
		public override R_User GetByUserId(TransactionManager transactionManager, System.Int32 userId, int start, int pageLength, out int count)
		{
			SqlDatabase db = new SqlDatabase(_connectionString);
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_GetByUserId", _useStoredProcedure);
			
			db.AddInParameter(cmd, "@UserId", DbType.Int32, userId);
			
			IDataReader reader = null;
			TList<R_User> rows = new TList<R_User>();
			
			try
			{
				OnDataRequesting(new CommandEventArgs(cmd, "GetByUserId", rows));
				
				if ( transactionManager != null )
				{
					reader = Utility.ExecuteReader(transactionManager, cmd);
				}
				else
				{
					reader = Utility.ExecuteReader(db, cmd);
				}
				
				// start and pageLength still trim the returned rows on the client. With start of 1
				// or more, a row that exists is skipped and null is returned.
				R_UserProviderBaseCore.Fill(reader, rows, start, pageLength);
				count = -1;

				// Check to see if we need to get a 'total row count'
				// this is an "unofficial" resultset
				if ( reader.NextResult() ) 
				{
					if ( reader.Read() )
					{
						count = reader.GetInt32(0);
					}
				}

				OnDataRequested(new CommandEventArgs(cmd, "GetByUserId", rows));
			}
			finally
			{
				if ( reader != null )
					reader.Close();
				
				cmd = null;
			}
			
			// Make sure we did not get back more than 1 record
			if ( rows.Count > 1 )
			{
				throw new DataException("Cannot find the unique instance of the class.");
			}
			else if ( rows.Count < 1 )
			{
				return null;
			}
			
			return rows[0];
		}
		#endregion
		
		#region GetByUserNameUserType
		
		/// <summary>
		/// 	Gets a row from the DataSource based on its unique key.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="userName">UserName.</param>
		/// <param name="userType">UserType.</param>
		/// <param name="start">Specifies the starting row offset.</param>
		/// <param name="pageLength">Specifies the number of rows to return.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns an instance of the <see cref="SecUser.Cert.DAL.Entities.R_User"/> class.</returns>
		public override R_User GetByUserNameUserType(TransactionManager transactionManager, string userName, System.Int32 userType, int start, int pageLength, out int count)
		{
			SqlDatabase db = new SqlDatabase(_connectionString);
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_GetByUserNameUserType", _useStoredProcedure);
			
			// StringFixedLength maps to a fixed-length character type, so the name is compared
			// with padding rules that match the column type.
			db.AddInParameter(cmd, "@UserName", DbType.StringFixedLength, userName);
			db.AddInParameter(cmd, "@UserType", DbType.Int32, userType);
			
			IDataReader reader = null;
			TList<R_User> rows = new TList<R_User>();
			
			try
			{
				OnDataRequesting(new CommandEventArgs(cmd, "GetByUserNameUserType", rows));
				
				if ( transactionManager != null )
				{
					reader = Utility.ExecuteReader(transactionManager, cmd);
				}
				else
				{
					reader = Utility.ExecuteReader(db, cmd);
				}
				
				R_UserProviderBaseCore.Fill(reader, rows, start, pageLength);
				count = -1;

				// Check to see if we need to get a 'total row count'
				// this is an "unofficial" resultset
				if ( reader.NextResult() ) 
				{
					if ( reader.Read() )
					{
						count = reader.GetInt32(0);
					}
				}

				OnDataRequested(new CommandEventArgs(cmd, "GetByUserNameUserType", rows));
			}
			finally
			{
				if ( reader != null )
					reader.Close();
				
				cmd = null;
			}
			
			// Make sure we did not get back more than 1 record
			if ( rows.Count > 1 )
			{
				throw new DataException("Cannot find the unique instance of the class.");
			}
			else if ( rows.Count < 1 )
			{
				return null;
			}
			
			return rows[0];
		}
		#endregion
		
		#endregion
		
		#region Insert Methods
		
		///<summary>
		/// Bulk inserts a collection of R_User objects using the SqlBulkCopy class.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="entities">List of <c>R_User</c> objects.</param>
		public override void BulkInsert(TransactionManager transactionManager, TList<R_User> entities)
		{
			SqlBulkCopy bulkCopy = null;
			
            // If there is an open shared transaction, the bulk copy joins its connection and
            // transaction so it commits or rolls back with the other work. Otherwise it opens its
            // own connection and commits on its own.
            if (transactionManager != null && transactionManager.IsOpen)
			{
				SqlConnection connection = transactionManager.TransactionObject.Connection as SqlConnection;
				SqlTransaction trans = transactionManager.TransactionObject as SqlTransaction;
				// CheckConstraints makes the server enforce table constraints during the copy;
				// without it they would be skipped.
				bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.CheckConstraints, trans);
			}
			else 
			{
				bulkCopy = new SqlBulkCopy(_connectionString, SqlBulkCopyOptions.CheckConstraints);
			}
			
			// The timeout is in seconds, so 360 is six minutes for the whole copy.
			bulkCopy.BulkCopyTimeout = 360;
			bulkCopy.DestinationTableName = "R_User";

			DataTable dataTable = new DataTable();
			DataColumn dataColumn;

			// The column names must match the mappings and the target table. Every column rejects
			// nulls, so a null UserName throws while the row is being built, before anything is
			// sent.
			dataColumn = dataTable.Columns.Add("UserId", typeof(System.Int32));
			dataColumn.AllowDBNull = false;
			dataColumn = dataTable.Columns.Add("UserName", typeof(System.String));
			dataColumn.AllowDBNull = false;
			dataColumn = dataTable.Columns.Add("UserType", typeof(System.Int32));
			dataColumn.AllowDBNull = false;
			dataColumn = dataTable.Columns.Add("CertCount", typeof(System.Int32));
			dataColumn.AllowDBNull = false;

			bulkCopy.ColumnMappings.Add("UserId", "UserId");
			bulkCopy.ColumnMappings.Add("UserName", "UserName");
			bulkCopy.ColumnMappings.Add("UserType", "UserType");
			bulkCopy.ColumnMappings.Add("CertCount", "CertCount");

			foreach ( R_User entity in entities )
			{
				// Only entities in the Added state are copied. Others in the list are ignored and
				// keep their state.
				if ( entity.EntityState == EntityState.Added )
				{
					DataRow row;

					row = dataTable.NewRow();
					// UserId is copied as the entity holds it. No generated key is read back,
					// unlike Insert.
					row["UserId"] = entity.UserId;
					row["UserName"] = entity.UserName;
					row["UserType"] = entity.UserType;
					row["CertCount"] = entity.CertCount;
					dataTable.Rows.Add(row);
				}
			}

			// Entities are marked clean only after WriteToServer returns. If the copy fails, they
			// keep the Added state and can be retried.
			try
			{
				bulkCopy.WriteToServer(dataTable);
			}
			finally
			{
				// Releases the connection the bulk copy opened itself; a transaction's stays open.
				bulkCopy.Close();
			}

			foreach ( R_User entity in entities )
			{
				if ( entity.EntityState == EntityState.Added )
				{
					entity.AcceptChanges();
				}
			}
		}
	
		/// <summary>
		/// Inserts a SecUser.Cert.DAL.Entities.R_User object into the datasource using a transaction.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="entity">The <see cref="SecUser.Cert.DAL.Entities.R_User"/> object to insert.</param>
		/// <returns>Returns true if operation is successful.</returns>
		public override bool Insert(TransactionManager transactionManager, R_User entity)
		{
            SqlDatabase db = new SqlDatabase(_connectionString);
			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_Insert", _useStoredProcedure);
			
			// UserId is an output parameter of 4 bytes, the size of an Int32. The value the
			// procedure assigns is read back after execution.
			db.AddOutParameter(cmd, "@UserId", DbType.Int32, 4);
			db.AddInParameter(cmd, "@UserName", DbType.StringFixedLength, entity.UserName);

			db.AddInParameter(cmd, "@UserType", DbType.Int32, entity.UserType);

			db.AddInParameter(cmd, "@CertCount", DbType.Int32, entity.CertCount);

			int results = 0;
			
			OnDataRequesting(new CommandEventArgs(cmd, "Insert", entity));

			if ( transactionManager != null )
			{
				results = Utility.ExecuteNonQuery(transactionManager, cmd);
			}
			else
			{
				results = Utility.ExecuteNonQuery(db, cmd);
			}
			// Refresh the entity to update any ReadOnly properties.
			entity.UserId = (System.Int32)db.GetParameterValue(cmd, "@UserId");
			// AcceptChanges runs only after a successful execute. An exception leaves the entity
			// marked as changed.
			entity.AcceptChanges();

			OnDataRequested(new CommandEventArgs(cmd, "Insert", entity));
				
			// A result of 0 (no rows affected) becomes false. Any non-zero count, including -1
			// when the row count is switched off, becomes true.
			return Convert.ToBoolean(results);
		}
		
		#endregion
				
		#region Update Methods
	
		/// <summary>
		/// Updates the values of a <see cref="SecUser.Cert.DAL.Entities.R_User"/> object in the DataSource using a transaction.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="entity">Object with data to use for updating</param>
		/// <returns>Returns true if operation is successful.</returns>
		public override bool Update(TransactionManager transactionManager, R_User entity)
		{
			int results = 0;
            SqlDatabase db = new SqlDatabase(_connectionString);

			DbCommand cmd = StoredProcedureProvider.GetCommandWrapper(db, "dbo.R_User_Update", _useStoredProcedure);
			
			db.AddInParameter(cmd, "@UserId", DbType.Int32, entity.UserId);
			db.AddInParameter(cmd, "@UserName", DbType.StringFixedLength, entity.UserName);
			db.AddInParameter(cmd, "@UserType", DbType.Int32, entity.UserType);
			db.AddInParameter(cmd, "@CertCount", DbType.Int32, entity.CertCount);
			OnDataRequesting(new CommandEventArgs(cmd, "Update", entity));
			
			if ( transactionManager != null )
			{
				results = Utility.ExecuteNonQuery(transactionManager, cmd);
			}
			else
			{
				results = Utility.ExecuteNonQuery(db, cmd);
			}	
			
			// The entity is removed from the tracking cache so the next read reloads it from the
			// database rather than returning a stale copy.
			if ( DataRepository.Provider.EnableEntityTracking ) EntityManager.StopTracking(entity.EntityTrackingKey);
			
			entity.AcceptChanges();

			OnDataRequested(new CommandEventArgs(cmd, "Update", entity));
			
			return Convert.ToBoolean(results);
		}
		
		#endregion
	}
}
