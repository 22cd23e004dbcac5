using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace DALMEVIA.DAL
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DBTypeEnum
    {
        SQLite
    }

    /// <summary>
    /// 本地数据库访问接口（GlobalManager.GetLocalDAL 返回）
    /// </summary>
    public interface IDAL
    {
        DataSet Query(string sql);

        DataSet Query(string sql, IDataParameter[] parameters);

        int ExecuteNonQuery(string sql);

        int ExecuteNonQuery(string sql, IDataParameter[] parameters);

        /// <summary>
        /// 返回第一行，没有数据时返回 null
        /// </summary>
        DataRow ExecuteDataRow(string sql);

        DataRow ExecuteDataRow(string sql, IDataParameter[] parameters);

        /// <summary>
        /// 在一个事务中依次执行多条 SQL 语句
        /// </summary>
        void ExecuteSqlTran(ArrayList sqlList);

        /// <summary>
        /// 在一个事务中按加入顺序执行；键为 SQL 语句后接一个 Guid（36 个字符）以保证键不重复
        /// </summary>
        void ExecuteSqlTran(Dictionary<string, IDataParameter[]> sqlList);
    }
}
