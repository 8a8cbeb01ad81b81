/*
 * Declares the abstract provider that DataRepository creates and the base class of the table and
 * view providers. A concrete provider supplies one provider object per table and view, creates
 * transactions, and runs SQL text or procedures directly. Entity providers raise DataRequesting
 * before and DataRequested after each command, passing the command and the entity or rows it reads
 * or writes.
 */
using System;
using System.Data;

namespace SecUser.Cert.DAL.Data.Bases
{
    /// <summary>
    /// 数据提供者：各表、视图的提供者，事务，以及直接执行的 SQL
    /// </summary>
    public abstract class DataProviderBase
    {
        /// <summary>
        /// 是否跟踪读出的实体（本层不跟踪）
        /// </summary>
        public bool EnableEntityTracking
        {
            // Always false, so an Update that checks this flag skips EntityManager.StopTracking.
            get { return false; }
        }

        public abstract R_UserProviderBase R_UserProvider { get; }
        public abstract R_UserCertProviderBase R_UserCertProvider { get; }
        public abstract R_UserCfgProviderBase R_UserCfgProvider { get; }
        public abstract R_GlobalCfgProviderBase R_GlobalCfgProvider { get; }
        public abstract V_UserCertProviderBase V_UserCertProvider { get; }

        /// <summary>
        /// 创建一个事务（调用 BeginTransaction 后开始）
        /// </summary>
        public abstract TransactionManager CreateTransaction();

        public abstract DataSet ExecuteDataSet(CommandType commandType, string commandText);
        public abstract DataSet ExecuteDataSet(TransactionManager transactionManager, CommandType commandType, string commandText);
        /// <summary>
        /// There is no non-transactional ExecuteNonQuery here; direct writes must pass a
        /// TransactionManager.
        /// </summary>
        public abstract int ExecuteNonQuery(TransactionManager transactionManager, CommandType commandType, string commandText);
    }

    /// <summary>
    /// 表、视图提供者的基类：执行命令前后发出通知
    /// </summary>
    public abstract class EntityProviderBase
    {
        public event EventHandler<CommandEventArgs> DataRequesting;
        public event EventHandler<CommandEventArgs> DataRequested;

        protected void OnDataRequesting(CommandEventArgs e)
        {
            // With no subscribers the event field is null, so the check is needed before invoking;
            // handlers run synchronously on the calling thread before the command executes.
            if (DataRequesting != null)
            {
                DataRequesting(this, e);
            }
        }

        protected void OnDataRequested(CommandEventArgs e)
        {
            // Raised after the reader or non-query has finished, so handlers see the filled
            // collection or the accepted entity.
            if (DataRequested != null)
            {
                DataRequested(this, e);
            }
        }
    }
}
