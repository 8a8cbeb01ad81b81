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
	/// Provides a strongly-typed implementation of a <see cref="V_UserCertProviderBase"/> class
	/// that reads the view V_UserCert (each user with each of its certificates) through the SQL
	/// Server data block.
	///</summary>
	public class SqlV_UserCertProviderBase : V_UserCertProviderBase
	{
		private string _connectionString;

		#region Constructors

		public SqlV_UserCertProviderBase(string connectionString)
		{
			this._connectionString = connectionString;
		}

		#endregion

		#region GetPaged

		/// <summary>
		/// Gets Paged rows from the DataSource.
		/// </summary>
		/// <param name="transactionManager">A <see cref="TransactionManager"/> object.</param>
		/// <param name="whereClause">Specifies the condition for retrieving data.</param>
		/// <param name="orderBy">Specifies the sort expression.</param>
		/// <param name="start">Specifies the page index (zero based).</param>
		/// <param name="pageLength">Specifies the number of rows to return.</param>
		/// <param name="count">Gets the total number of records.</param>
		/// <returns>Returns a typed collection of V_UserCert objects.</returns>
		public override VList<V_UserCert> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count)
		{
			Database database = new SqlDatabase(_connectionString);
			// The where clause and sort expression are SQL text, so the query is built as text,
			// which pages on the server.
			SqlFilterParameterCollection filter = new SqlFilterParameterCollection();
			filter.FilterExpression = whereClause;
			DbCommand commandWrapper = StoredProcedureProvider.GetCommandWrapper(database, "dbo.V_UserCert_Find_Dynamic", typeof(V_UserCertColumn), filter, orderBy, start * pageLength, pageLength);

			IDataReader reader = null;
			VList<V_UserCert> rows = new VList<V_UserCert>();
			try
			{
				OnDataRequesting(new CommandEventArgs(commandWrapper, "GetPaged", rows));

				if (transactionManager != null)
				{
					reader = Utility.ExecuteReader(transactionManager, commandWrapper);
				}
				else
				{
					reader = Utility.ExecuteReader(database, commandWrapper);
				}

				V_UserCertProviderBaseCore.Fill(reader, rows, 0, int.MaxValue);
				count = rows.Count;

				// Check to see if we need to get a 'total row count'
				if (reader.NextResult())
				{
					if (reader.Read())
					{
						count = reader.GetInt32(0);
					}
				}

				OnDataRequested(new CommandEventArgs(commandWrapper, "GetPaged", rows));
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
	}
}
