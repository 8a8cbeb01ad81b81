/*
 * Defines the data-access contract for R_UserCfg, a table keyed by user id and field name. It
 * offers lookups by user or by the pair, find, paging and writes, each under a TransactionManager.
 * The concrete GetByUserIdFieldName overloads forward to the abstract paged form with a null
 * transaction and no page limit. Fill copies reader rows into R_UserCfg entities, including the
 * original key values.
 */
using System;
using System.Data;
using SecUser.Cert.DAL.Entities;

namespace SecUser.Cert.DAL.Data.Bases
{
    /// <summary>
    /// 表 R_UserCfg 的提供者
    /// </summary>
    public abstract class R_UserCfgProviderBase : R_UserCfgProviderBaseCore
    {
    }

    public abstract class R_UserCfgProviderBaseCore : EntityProviderBase
    {
        public abstract bool Delete(TransactionManager transactionManager, System.Int32 userId, System.String fieldName);
        public abstract TList<R_UserCfg> Find(TransactionManager transactionManager, string whereClause, int start, int pageLength, out int count);
        public abstract TList<R_UserCfg> Find(TransactionManager transactionManager, SqlFilterParameterCollection parameters, string orderBy, int start, int pageLength, out int count);
        public abstract TList<R_UserCfg> GetAll(TransactionManager transactionManager, int start, int pageLength, out int count);
        public abstract TList<R_UserCfg> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count);
        public abstract TList<R_UserCfg> GetByUserId(TransactionManager transactionManager, System.Int32 userId, int start, int pageLength, out int count);
        public abstract R_UserCfg GetByUserIdFieldName(TransactionManager transactionManager, System.Int32 userId, System.String fieldName, int start, int pageLength, out int count);
        public abstract void BulkInsert(TransactionManager transactionManager, TList<R_UserCfg> entities);
        public abstract bool Insert(TransactionManager transactionManager, R_UserCfg entity);
        public abstract bool Update(TransactionManager transactionManager, R_UserCfg entity);

        public R_UserCfg GetByUserIdFieldName(System.Int32 userId, System.String fieldName)
        {
            return GetByUserIdFieldName(null, userId, fieldName);
        }

        public R_UserCfg GetByUserIdFieldName(TransactionManager transactionManager, System.Int32 userId, System.String fieldName)
        {
            int count = -1;
            // Reads from row zero with int.MaxValue as the page length; the count from the out
            // parameter is not used.
            return GetByUserIdFieldName(transactionManager, userId, fieldName, 0, int.MaxValue, out count);
        }

        /// <summary>
        /// 从 reader 中跳过 start 行，读出至多 pageLength 行
        /// </summary>
        public static TList<R_UserCfg> Fill(IDataReader reader, TList<R_UserCfg> rows, int start, int pageLength)
        {
            // Skips start rows first, and returns the list untouched if the reader ends during the
            // skip.
            for (int i = 0; i < start; i++)
            {
                if (!reader.Read())
                {
                    return rows;
                }
            }
            // pageLength is tested before Read, so a full page leaves the next row unread. A
            // pageLength of zero adds nothing.
            for (int i = 0; i < pageLength && reader.Read(); i++)
            {
                R_UserCfg c = new R_UserCfg();
                c.UserId = (System.Int32)reader[((int)R_UserCfgColumn.UserId - 1)];
                // The key as read is also kept in OriginalUserId and OriginalFieldName, so it
                // stays available if UserId or FieldName is later changed on the entity.
                c.OriginalUserId = c.UserId;
                c.FieldName = (System.String)reader[((int)R_UserCfgColumn.FieldName - 1)];
                c.OriginalFieldName = c.FieldName;
                // IntValue and StrValue may be NULL in the row and map to null. The key columns
                // are cast directly.
                c.IntValue = (reader.IsDBNull(((int)R_UserCfgColumn.IntValue - 1))) ? null : (System.Int32?)reader[((int)R_UserCfgColumn.IntValue - 1)];
                c.StrValue = (reader.IsDBNull(((int)R_UserCfgColumn.StrValue - 1))) ? null : (System.String)reader[((int)R_UserCfgColumn.StrValue - 1)];
                // Clears the default Added state, since the row was just read from the database.
                c.AcceptChanges();
                rows.Add(c);
            }
            return rows;
        }
    }
}
