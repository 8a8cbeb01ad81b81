/*
 * Defines the data-access contract for the R_UserCert table: lookup by certificate or by user,
 * find, paging, insert, update, delete and bulk insert, all taking a TransactionManager. The
 * non-abstract overloads call the abstract ones with a null transaction, a start of zero and
 * int.MaxValue as the page length, and drop the count. Fill maps reader rows to R_UserCert
 * entities one page at a time.
 */
using System;
using System.Data;
using SecUser.Cert.DAL.Entities;

namespace SecUser.Cert.DAL.Data.Bases
{
    /// <summary>
    /// 表 R_UserCert 的提供者
    /// </summary>
    public abstract class R_UserCertProviderBase : R_UserCertProviderBaseCore
    {
    }

    public abstract class R_UserCertProviderBaseCore : EntityProviderBase
    {
        public abstract bool Delete(TransactionManager transactionManager, System.Int32 certId);
        public abstract TList<R_UserCert> Find(TransactionManager transactionManager, string whereClause, int start, int pageLength, out int count);
        public abstract TList<R_UserCert> Find(TransactionManager transactionManager, SqlFilterParameterCollection parameters, string orderBy, int start, int pageLength, out int count);
        public abstract TList<R_UserCert> GetAll(TransactionManager transactionManager, int start, int pageLength, out int count);
        public abstract TList<R_UserCert> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count);
        public abstract R_UserCert GetByCertId(TransactionManager transactionManager, System.Int32 certId, int start, int pageLength, out int count);
        public abstract TList<R_UserCert> GetByUserId(TransactionManager transactionManager, System.Int32 userId, int start, int pageLength, out int count);
        public abstract void BulkInsert(TransactionManager transactionManager, TList<R_UserCert> entities);
        public abstract bool Insert(TransactionManager transactionManager, R_UserCert entity);
        public abstract bool Update(TransactionManager transactionManager, R_UserCert entity);

        public R_UserCert GetByCertId(System.Int32 certId)
        {
            return GetByCertId(null, certId);
        }

        public R_UserCert GetByCertId(TransactionManager transactionManager, System.Int32 certId)
        {
            int count = -1;
            // Asks for a single page that starts at row zero with no size limit. The total count
            // reported by the implementation is thrown away.
            return GetByCertId(transactionManager, certId, 0, int.MaxValue, out count);
        }

        public TList<R_UserCert> GetByUserId(System.Int32 userId)
        {
            int count = -1;
            // Returns every certificate row for the user in one list, because the page length is
            // int.MaxValue.
            return GetByUserId(null, userId, 0, int.MaxValue, out count);
        }

        /// <summary>
        /// 从 reader 中跳过 start 行，读出至多 pageLength 行
        /// </summary>
        public static TList<R_UserCert> Fill(IDataReader reader, TList<R_UserCert> rows, int start, int pageLength)
        {
            // With start 2 and pageLength 3 over six rows, rows one and two are skipped and rows
            // three to five are added. If the reader ends while skipping, the list comes back
            // unchanged.
            for (int i = 0; i < start; i++)
            {
                if (!reader.Read())
                {
                    return rows;
                }
            }
            // pageLength is checked before Read is called, so no extra row is consumed once the
            // page is full.
            for (int i = 0; i < pageLength && reader.Read(); i++)
            {
                R_UserCert c = new R_UserCert();
                // UserId, CertId and CertState are cast straight to Int32, so a NULL in any of
                // them throws. The three string columns are checked with IsDBNull and become null
                // when empty.
                c.UserId = (System.Int32)reader[((int)R_UserCertColumn.UserId - 1)];
                c.CertId = (System.Int32)reader[((int)R_UserCertColumn.CertId - 1)];
                c.CertState = (System.Int32)reader[((int)R_UserCertColumn.CertState - 1)];
                c.CertData = (reader.IsDBNull(((int)R_UserCertColumn.CertData - 1))) ? null : (System.String)reader[((int)R_UserCertColumn.CertData - 1)];
                c.PrivateKey = (reader.IsDBNull(((int)R_UserCertColumn.PrivateKey - 1))) ? null : (System.String)reader[((int)R_UserCertColumn.PrivateKey - 1)];
                c.Identifier = (reader.IsDBNull(((int)R_UserCertColumn.Identifier - 1))) ? null : (System.String)reader[((int)R_UserCertColumn.Identifier - 1)];
                // Moves the loaded entity from the default Added state to Unchanged.
                c.AcceptChanges();
                rows.Add(c);
            }
            return rows;
        }
    }
}
