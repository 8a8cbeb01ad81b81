/*
 * Defines the data-access contract for the R_User table, where a user can be found by id or by the
 * pair of user name and user type. The concrete overloads supply a null TransactionManager, read
 * from row zero with no page limit and drop the count. Update(entity) likewise passes a null
 * transaction. Fill maps the four columns of each reader row onto an R_User entity.
 */
using System;
using System.Data;
using SecUser.Cert.DAL.Entities;

namespace SecUser.Cert.DAL.Data.Bases
{
    /// <summary>
    /// 表 R_User 的提供者
    /// </summary>
    public abstract class R_UserProviderBase : R_UserProviderBaseCore
    {
    }

    public abstract class R_UserProviderBaseCore : EntityProviderBase
    {
        public abstract bool Delete(TransactionManager transactionManager, System.Int32 userId);
        public abstract TList<R_User> Find(TransactionManager transactionManager, string whereClause, int start, int pageLength, out int count);
        public abstract TList<R_User> Find(TransactionManager transactionManager, SqlFilterParameterCollection parameters, string orderBy, int start, int pageLength, out int count);
        public abstract TList<R_User> GetAll(TransactionManager transactionManager, int start, int pageLength, out int count);
        public abstract TList<R_User> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count);
        public abstract R_User GetByUserId(TransactionManager transactionManager, System.Int32 userId, int start, int pageLength, out int count);
        public abstract R_User GetByUserNameUserType(TransactionManager transactionManager, string userName, System.Int32 userType, int start, int pageLength, out int count);
        public abstract void BulkInsert(TransactionManager transactionManager, TList<R_User> entities);
        public abstract bool Insert(TransactionManager transactionManager, R_User entity);
        public abstract bool Update(TransactionManager transactionManager, R_User entity);

        public R_User GetByUserId(System.Int32 userId)
        {
            return GetByUserId(null, userId);
        }

        public R_User GetByUserId(TransactionManager transactionManager, System.Int32 userId)
        {
            int count = -1;
            // A start of zero and int.MaxValue as the page length select every matching row; the
            // count output is ignored.
            return GetByUserId(transactionManager, userId, 0, int.MaxValue, out count);
        }

        public R_User GetByUserNameUserType(string userName, System.Int32 userType)
        {
            return GetByUserNameUserType(null, userName, userType);
        }

        public R_User GetByUserNameUserType(TransactionManager transactionManager, string userName, System.Int32 userType)
        {
            int count = -1;
            // Follows the same pattern for the lookup by name and type, passing both arguments to
            // the abstract form unchanged.
            return GetByUserNameUserType(transactionManager, userName, userType, 0, int.MaxValue, out count);
        }

        public bool Update(R_User entity)
        {
            // Calls the abstract Update without a transaction and returns whatever the
            // implementation returns.
            return Update(null, entity);
        }

        /// <summary>
        /// 从 reader 中跳过 start 行，读出至多 pageLength 行
        /// </summary>
        public static TList<R_User> Fill(IDataReader reader, TList<R_User> rows, int start, int pageLength)
        {
            // Consumes start rows before collecting any. Running out of rows here returns the list
            // as it was passed in.
            for (int i = 0; i < start; i++)
            {
                if (!reader.Read())
                {
                    return rows;
                }
            }
            // For example, start 0 and pageLength 2 over five rows adds the first two rows and
            // stops without reading the third.
            for (int i = 0; i < pageLength && reader.Read(); i++)
            {
                R_User c = new R_User();
                // All four columns are cast without IsDBNull checks, so each must hold a value of
                // the cast type.
                c.UserId = (System.Int32)reader[((int)R_UserColumn.UserId - 1)];
                c.UserName = (System.String)reader[((int)R_UserColumn.UserName - 1)];
                c.UserType = (System.Int32)reader[((int)R_UserColumn.UserType - 1)];
                c.CertCount = (System.Int32)reader[((int)R_UserColumn.CertCount - 1)];
                // Sets the entity to Unchanged, because EntityBase starts every entity as Added.
                c.AcceptChanges();
                rows.Add(c);
            }
            return rows;
        }
    }
}
