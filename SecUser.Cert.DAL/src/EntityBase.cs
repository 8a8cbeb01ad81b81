using System;
using System.Collections.Generic;

namespace SecUser.Cert.DAL.Entities
{
    /// <summary>
    /// 实体的状态
    /// </summary>
    public enum EntityState
    {
        /// <summary>
        /// 与数据库一致
        /// </summary>
        Unchanged,
        /// <summary>
        /// 新建，尚未写入数据库
        /// </summary>
        Added
    }

    /// <summary>
    /// 表实体的基类
    /// </summary>
    [Serializable]
    public abstract class EntityBase
    {
        private EntityState m_EntityState = EntityState.Added;

        /// <summary>
        /// 实体的状态，新建时为 Added
        /// </summary>
        public EntityState EntityState
        {
            get { return m_EntityState; }
            set { m_EntityState = value; }
        }

        /// <summary>
        /// 实体跟踪的键：类型名与主键值
        /// </summary>
        public abstract string EntityTrackingKey { get; }

        /// <summary>
        /// 写入或读出数据库以后，实体与数据库一致
        /// </summary>
        public void AcceptChanges()
        {
            m_EntityState = EntityState.Unchanged;
        }
    }

    /// <summary>
    /// 表实体的集合
    /// </summary>
    [Serializable]
    public class TList<T> : List<T>
    {
    }

    /// <summary>
    /// 视图实体的集合
    /// </summary>
    [Serializable]
    public class VList<T> : List<T>
    {
    }

    /// <summary>
    /// 由主键值组成实体跟踪的键
    /// </summary>
    public static class EntityLocator
    {
        public static string ConstructKeyFromPkItems(Type entityType, params object[] pkItems)
        {
            string key = entityType.FullName;
            foreach (object item in pkItems)
            {
                key += "|" + Convert.ToString(item);
            }
            return key;
        }
    }

    /// <summary>
    /// 实体跟踪。本层读出的实体不放入跟踪缓存（EnableEntityTracking 为 false），停止跟踪时无事可做
    /// </summary>
    public static class EntityManager
    {
        public static void StopTracking(string key)
        {
        }
    }
}
