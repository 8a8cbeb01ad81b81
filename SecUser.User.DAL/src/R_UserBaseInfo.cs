/*
 * Loads a user's id, name and password from the R_UserBaseInfo table by user name. DataRepository
 * builds a provider from the SecUser connection string. The provider runs a parameterized SQL
 * query through Enterprise Library's SqlDatabase and maps the first row to an R_UserBaseInfo
 * entity.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using SecUser.User.DAL.Entities;
using SecUser.User.DAL.Data.Bases;

namespace SecUser.User.DAL.Entities
{
    /// <summary>
    /// 可以登录的用户（表 R_UserBaseInfo）
    /// </summary>
    [Serializable]
    public class R_UserBaseInfo
    {
        private int m_UserId;
        private string m_UserName;
        private string m_Password;

        public int UserId { get { return m_UserId; } set { m_UserId = value; } }
        public string UserName { get { return m_UserName; } set { m_UserName = value; } }
        public string Password { get { return m_Password; } set { m_Password = value; } }
    }
}

namespace SecUser.User.DAL.Data.Bases
{
    /// <summary>
    /// 表 R_UserBaseInfo 的提供者
    /// </summary>
    public class R_UserBaseInfoProviderBase
    {
        private string m_ConnectionString;

        public R_UserBaseInfoProviderBase(string connectionString)
        {
            m_ConnectionString = connectionString;
        }

        /// <summary>
        /// 按用户名取用户，没有时返回 null
        /// </summary>
        public R_UserBaseInfo GetByUserName(string userName)
        {
            // A new SqlDatabase is created on each call from the connection string given to the
            // constructor.
            Database database = new SqlDatabase(m_ConnectionString);
            DbCommand command = database.GetSqlStringCommand(
                "SELECT [UserId], [UserName], [Password] FROM [dbo].[R_UserBaseInfo] WHERE [UserName] = @UserName");
            // The user name is passed as a parameter rather than joined into the SQL text.
            database.AddInParameter(command, "@UserName", DbType.String, userName);
            DataTable table = database.ExecuteDataSet(command).Tables[0];
            if (table.Rows.Count == 0)
            {
                return null;
            }
            R_UserBaseInfo entity = new R_UserBaseInfo();
            // Only the first row is mapped; if several rows share the name, the others are
            // ignored. Each column is cast directly, so a NULL in any of them throws.
            entity.UserId = (int)table.Rows[0]["UserId"];
            entity.UserName = (string)table.Rows[0]["UserName"];
            entity.Password = (string)table.Rows[0]["Password"];
            return entity;
        }
    }
}

namespace SecUser.User.DAL.Data
{
    /// <summary>
    /// 数据访问的入口，连接串为 connectionStrings["SecUser"]
    /// </summary>
    public static class DataRepository
    {
        public static R_UserBaseInfoProviderBase R_UserBaseInfoProvider
        {
            // Each access to this property reads the configuration and returns a new provider.
            get { return new R_UserBaseInfoProviderBase(ConfigurationManager.ConnectionStrings["SecUser"].ConnectionString); }
        }
    }
}
