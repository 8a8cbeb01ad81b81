/*
 * Reads the V_UserCert view, whose rows carry both user and certificate columns, through one
 * abstract paging query and a static Fill. The convenience GetPaged passes a null
 * TransactionManager and hands back the count that the implementation reports.
 */
using System;
using System.Data;
using SecUser.Cert.DAL.Entities;

namespace SecUser.Cert.DAL.Data.Bases
{
    /// <summary>
    /// 视图 V_UserCert 的提供者
    /// </summary>
    public abstract class V_UserCertProviderBase : V_UserCertProviderBaseCore
    {
    }

    public abstract class V_UserCertProviderBaseCore : EntityProviderBase
    {
        public abstract VList<V_UserCert> GetPaged(TransactionManager transactionManager, string whereClause, string orderBy, int start, int pageLength, out int count);

        public VList<V_UserCert> GetPaged(string whereClause, string orderBy, int start, int pageLength, out int count)
        {
            return GetPaged(null, whereClause, orderBy, start, pageLength, out count);
        }

        /// <summary>
        /// 从 reader 中跳过 start 行，读出至多 pageLength 行
        /// </summary>
        public static VList<V_UserCert> Fill(IDataReader reader, VList<V_UserCert> rows, int start, int pageLength)
        {
            // Skipping is bounded by the reader: if fewer than start rows exist, the list is
            // returned as it was passed in.
            for (int i = 0; i < start; i++)
            {
                if (!reader.Read())
                {
                    return rows;
                }
            }
            // Reads at most pageLength rows. With start 10 and pageLength 10 over 15 rows, rows 11
            // to 15 are added.
            for (int i = 0; i < pageLength && reader.Read(); i++)
            {
                V_UserCert c = new V_UserCert();
                // Column ordinals come from the V_UserCertColumn enum values minus one. The six
                // integer and name columns are cast without NULL checks.
                c.UserId = (System.Int32)reader[((int)V_UserCertColumn.UserId - 1)];
                c.UserName = (System.String)reader[((int)V_UserCertColumn.UserName - 1)];
                c.UserType = (System.Int32)reader[((int)V_UserCertColumn.UserType - 1)];
                c.CertCount = (System.Int32)reader[((int)V_UserCertColumn.CertCount - 1)];
                c.CertId = (System.Int32)reader[((int)V_UserCertColumn.CertId - 1)];
                c.CertState = (System.Int32)reader[((int)V_UserCertColumn.CertState - 1)];
                c.CertData = (reader.IsDBNull(((int)V_UserCertColumn.CertData - 1))) ? null : (System.String)reader[((int)V_UserCertColumn.CertData - 1)];
                c.PrivateKey = (reader.IsDBNull(((int)V_UserCertColumn.PrivateKey - 1))) ? null : (System.String)reader[((int)V_UserCertColumn.PrivateKey - 1)];
                c.Identifier = (reader.IsDBNull(((int)V_UserCertColumn.Identifier - 1))) ? null : (System.String)reader[((int)V_UserCertColumn.Identifier - 1)];
                // Unlike the table Fill methods, no AcceptChanges call is made before the row is
                // added.
                rows.Add(c);
            }
            return rows;
        }
    }
}
