#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Data;

using SecUser.Cert.DAL.Data;
#endregion

namespace SecUser.Cert.DAL.Data.SqlClient
{
	///<summary>
	/// Creates the command of a procedure: the procedure itself, or, when stored procedures are not
	/// used, the procedure's SQL (its body in the embedded Procedures.sql) run as text.
	///</summary>
	public static class StoredProcedureProvider
	{
		private static Dictionary<string, string> _procedures;

		///<summary>
		/// Gets the command of the procedure named commandName (e.g. "dbo.R_User_Insert").
		///</summary>
		public static DbCommand GetCommandWrapper(Database database, string commandName, bool useStoredProcedure)
		{
			if (useStoredProcedure)
			{
				return database.GetStoredProcCommand(commandName);
			}
			return database.GetSqlStringCommand(GetProcedureBody(commandName));
		}

		///<summary>
		/// Gets a query of the table or view whose columns columnEnum lists: the rows that match
		/// parameters.FilterExpression, sorted by orderBy (by the first column when empty), from row
		/// start on, at most pageLength rows; then the count of all matching rows.
		///</summary>
		public static DbCommand GetCommandWrapper(Database database, string commandName, Type columnEnum, SqlFilterParameterCollection parameters, string orderBy, int start, int pageLength)
		{
			string[] columns = Enum.GetNames(columnEnum);
			string table = "[dbo].[" + columnEnum.Name.Substring(0, columnEnum.Name.Length - "Column".Length) + "]";
			string where = "";
			if (parameters != null && !string.IsNullOrEmpty(parameters.FilterExpression))
			{
				where = " WHERE " + parameters.FilterExpression;
			}
			if (string.IsNullOrEmpty(orderBy))
			{
				orderBy = "[" + columns[0] + "]";
			}

			string sql = string.Format(
				"SELECT [{0}] FROM {1}{2} ORDER BY {3} OFFSET {4} ROWS FETCH NEXT {5} ROWS ONLY;\nSELECT COUNT(*) FROM {1}{2};",
				string.Join("], [", columns), table, where, orderBy, start, pageLength);
			return database.GetSqlStringCommand(sql);
		}

		///<summary>
		/// The body (the SQL after AS) of a procedure in Procedures.sql.
		///</summary>
		private static string GetProcedureBody(string commandName)
		{
			lock (typeof(StoredProcedureProvider))
			{
				if (_procedures == null)
				{
					_procedures = new Dictionary<string, string>();
					using (StreamReader reader = new StreamReader(
						typeof(StoredProcedureProvider).Assembly.GetManifestResourceStream("Procedures.sql")))
					{
						foreach (Match procedure in Regex.Matches(reader.ReadToEnd(),
							@"^CREATE PROCEDURE\s+(\S+).*?^AS\s*$(.*?)^GO\s*$",
							RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase))
						{
							_procedures[procedure.Groups[1].Value] = procedure.Groups[2].Value.Trim();
						}
					}
				}
			}
			string body;
			if (!_procedures.TryGetValue(commandName, out body))
			{
				throw new ArgumentException("No SQL for the procedure " + commandName, "commandName");
			}
			return body;
		}
	}
}
