/*
 * Wraps an Access database reached through the Jet OLEDB 4.0 provider. The connection string is
 * built once in the constructor. Each method then opens and disposes its own connection, so an
 * instance holds no open connection between calls.
 */
using System.Data;
using System.Data.OleDb;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// Access 数据库操作（Jet OLEDB）。构造参数为数据源，可带附加连接参数（如 ";Jet OLEDB:Database Password=..."）。
    /// </summary>
    public class AccessOperater
    {
        private readonly string _connStr;

        public AccessOperater(string dataSource)
        {
            // Everything after the data source path is appended to the string unchanged, so extra
            // settings passed after a semicolon reach the provider.
            _connStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dataSource;
        }

        public DataTable SelectToDataTable(string sql)
        {
            using (OleDbConnection conn = new OleDbConnection(_connStr))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(sql, conn))
            {
                DataTable dt = new DataTable();
                // Fill opens and closes the connection itself, which is why there is no explicit
                // Open here.
                adapter.Fill(dt);
                return dt;
            }
        }

        public DataSet SelectToDataSet(string sql, string tableName)
        {
            using (OleDbConnection conn = new OleDbConnection(_connStr))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(sql, conn))
            {
                DataSet ds = new DataSet();
                // The rows land in a DataSet table named tableName.
                adapter.Fill(ds, tableName);
                return ds;
            }
        }

        public int ExecuteSQLNonquery(string sql)
        {
            using (OleDbConnection conn = new OleDbConnection(_connStr))
            using (OleDbCommand cmd = new OleDbCommand(sql, conn))
            {
                // ExecuteNonQuery needs an open connection, unlike Fill; the return value is the
                // number of rows affected.
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
