/*
 * Returns one page of rows from a table by first counting the matching rows, then fetching every
 * row up to the end of the requested page and deleting the earlier rows in memory. ParaWhereString
 * writes the parameter values into the condition text before either query is built, so both
 * queries run as plain text with no parameters attached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace SecUser.Cert.BLL
{
    public class DataRepositoryEx
    {
        /// <summary>
        /// 根据分页情况从数据库得到数据集（rows从pageNo*pageLength起，连续pageLength行）并计算数据行数
        /// </summary>
        /// <param name="condition">调用格式 where="name = @para and sex=@sex". 注意使用跟参数一致的大小写</param>
        /// <param name="parameters">whereString使用的参数集</param>
        /// <param name="orderBy">调用格式 (e,g.: order by [id] ASC,[sex] ASC)</param>
        /// <param name="pageNo">页数 (零起始)</param>
        /// <param name="pageLength">页长</param>
        /// <param name="count">数据集中行数</param>
        /// <returns>数据集内命中符合要求的记录</returns>
        public static DataTable SelectPaged(
            string fields,
            string tableName,
            string condition,
            List<System.Data.SqlClient.SqlParameter> parameters,
            string orderBy,
            int pageNo,
            int pageLength,
            out int count)
        {
            // These checks run only in debug builds.
            Debug.Assert(pageNo >= 0);
            Debug.Assert(pageLength > 0);

            // where 条件应该只需处理一次
            ParaWhereString paraProcessor = new ParaWhereString();
            string realCondition = paraProcessor.GetWhereString(condition,parameters);


            string sql;
            // This runs after GetWhereString, which returns null for a null condition; the
            // branches below test condition, while the SQL uses realCondition.
            if (condition==null) condition="";
            if (condition=="")
            {
                sql = string.Format("select count(*) cnt from {0}",
                    tableName);
            }
            else
            {
                sql = string.Format("select count(*) cnt from {0} where {1}",
                    tableName,
                    realCondition);
            }
            

            DataSet ds = SecUser.Cert.DAL.Data.DataRepository.Provider.ExecuteDataSet(CommandType.Text, sql);
            count = (int)ds.Tables[0].Rows[0]["cnt"];

            // Example: pageNo 2 and pageLength 10 give topRows 30 and hitpos 20, so rows 20 to 29
            // of the ordered result remain.
            int topRows = (pageNo + 1) * pageLength;
            int hitpos = pageNo * pageLength;
            if (condition=="")
            {
                sql = string.Format("select top {0} {1} from {2} ",
                    topRows,
                    fields,
                    tableName);
            }
            else
            {
                sql = string.Format("select top {0} {1} from {2} where {3} ",
                    topRows,
                    fields,
                    tableName,
                    realCondition);
            }

            // orderBy is appended as it stands after the trailing space, so it must carry its own
            // "order by" keywords; the count query ignores it.
            if (orderBy != "" && orderBy != null) sql += orderBy;

            ds = SecUser.Cert.DAL.Data.DataRepository.Provider.ExecuteDataSet(CommandType.Text, sql);

            // If the fetch returns no more rows than the page offset, the page lies past the end,
            // and an empty table with the same columns is returned.
            if (ds.Tables[0].Rows.Count <= hitpos)
            {
                ds.Tables[0].Clear();
            }
            else
            {
                // Removing the front row hitpos times leaves the page's first row at index 0.
                for (int i = 0; i < hitpos; ++i)
                {
                    ds.Tables[0].Rows.RemoveAt(0);
                }
            }

            return ds.Tables[0];
        }
    }
}
