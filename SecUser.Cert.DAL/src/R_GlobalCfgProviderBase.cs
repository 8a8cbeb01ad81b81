/*
 * Reads rows of the R_GlobalCfg table into entities. The GetByFieldName convenience overloads call
 * the abstract paged form with no transaction, a start of zero and no page limit. The static Fill
 * turns the rows of an open reader into one page of a TList.
 */
using System;
using System.Data;
using SecUser.Cert.DAL.Entities;

namespace SecUser.Cert.DAL.Data.Bases
{
    /// <summary>
    /// 表 R_GlobalCfg 的提供者
    /// </summary>
    public abstract class R_GlobalCfgProviderBase : R_GlobalCfgProviderBaseCore
    {
    }

    public abstract class R_GlobalCfgProviderBaseCore : EntityProviderBase
    {
        public abstract R_GlobalCfg GetByFieldName(TransactionManager transactionManager, System.String fieldName, int start, int pageLength, out int count);
        public abstract bool Insert(TransactionManager transactionManager, R_GlobalCfg entity);
        public abstract bool Update(TransactionManager transactionManager, R_GlobalCfg entity);

        public R_GlobalCfg GetByFieldName(System.String fieldName)
        {
            return GetByFieldName(null, fieldName);
        }

        /// <summary>
        /// Reads from row zero with int.MaxValue as the page length, and discards the row count
        /// returned through the out parameter.
        /// </summary>
        public R_GlobalCfg GetByFieldName(TransactionManager transactionManager, System.String fieldName)
        {
            int count = -1;
            return GetByFieldName(transactionManager, fieldName, 0, int.MaxValue, out count);
        }

        /// <summary>
        /// 从 reader 中跳过 start 行，读出至多 pageLength 行
        /// </summary>
        public static TList<R_GlobalCfg> Fill(IDataReader reader, TList<R_GlobalCfg> rows, int start, int pageLength)
        {
            // Skipping stops early if the reader runs out. For example, start 5 on a three-row
            // result returns the list exactly as it was passed in.
            for (int i = 0; i < start; i++)
            {
                if (!reader.Read())
                {
                    return rows;
                }
            }
            for (int i = 0; i < pageLength && reader.Read(); i++)
            {
                R_GlobalCfg c = new R_GlobalCfg();
                // Each column enum value minus one is used as the zero-based field ordinal, so the
                // reader's columns must come in the enum's order.
                c.FieldName = (System.String)reader[((int)R_GlobalCfgColumn.FieldName - 1)];
                c.IntValue = (reader.IsDBNull(((int)R_GlobalCfgColumn.IntValue - 1))) ? null : (System.Int32?)reader[((int)R_GlobalCfgColumn.IntValue - 1)];
                c.StrValue = (reader.IsDBNull(((int)R_GlobalCfgColumn.StrValue - 1))) ? null : (System.String)reader[((int)R_GlobalCfgColumn.StrValue - 1)];
                // New entities start in the Added state; marking them Unchanged records that they
                // match the database.
                c.AcceptChanges();
                rows.Add(c);
            }
            return rows;
        }
    }
}
