/*
 * Implements IDAL over System.Data.SQLite. The constructor rewrites the connection string once.
 * Every call then gets a fresh connection from Open and a command with the caller's parameters
 * from CreateCommand, and disposes both before returning. ExecuteDataRow is built on Query. Both
 * ExecuteSqlTran overloads run all their statements on one connection inside a single transaction,
 * which commits only after the last statement succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using DALMEVIA.DAL;

namespace DALMEVIA.VALMENO.DAL
{
    /// <summary>
    /// SQLite 实现。每次调用打开自己的连接，因为调用方把 DAL 放在静态字段里并在后台线程中使用。
    /// </summary>
    public class SQLiteDAL : IDAL
    {
        /// <summary>Length of the Guid that callers append to each SQL key of ExecuteSqlTran.</summary>
        private const int GuidSuffixLength = 36;

        /// <summary>
        /// The rewritten string, with no password and with text GUID binding; it is used for every
        /// connection.
        /// </summary>
        private readonly string _connectionString;

        public SQLiteDAL(string connectionString)
        {
            // The package used here has no encryption, so the password of the given string is not
            // passed on (System.Data.SQLite refuses to open with one). Guid parameters are bound as
            // text, the form in which the code writes its IDs.
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder(connectionString);
            builder.Remove("password");
            builder.BinaryGUID = false;
            _connectionString = builder.ConnectionString;
        }

        /// <summary>
        /// Returns an already-open connection that the caller owns and must dispose.
        /// </summary>
        private SQLiteConnection Open()
        {
            SQLiteConnection conn = new SQLiteConnection(_connectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Null entries in the array are skipped. The caller's parameter objects are attached to
        /// the command directly rather than copied.
        /// </summary>
        private static SQLiteCommand CreateCommand(SQLiteConnection conn, string sql, IDataParameter[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            if (parameters != null)
            {
                foreach (IDataParameter p in parameters)
                {
                    if (p != null)
                    {
                        cmd.Parameters.Add(p);
                    }
                }
            }
            return cmd;
        }

        public DataSet Query(string sql)
        {
            return Query(sql, null);
        }

        public DataSet Query(string sql, IDataParameter[] parameters)
        {
            using (SQLiteConnection conn = Open())
            using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // A batch holding several SELECT statements fills one table per result set.
                adapter.Fill(ds);
                // Detaches the caller's parameter objects from this command before it is disposed.
                cmd.Parameters.Clear();
                return ds;
            }
        }

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, null);
        }

        public int ExecuteNonQuery(string sql, IDataParameter[] parameters)
        {
            using (SQLiteConnection conn = Open())
            using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
            {
                int rows = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rows;
            }
        }

        public DataRow ExecuteDataRow(string sql)
        {
            return ExecuteDataRow(sql, null);
        }

        public DataRow ExecuteDataRow(string sql, IDataParameter[] parameters)
        {
            DataSet ds = Query(sql, parameters);
            // No table (for example, a statement that returns no result set) or an empty first
            // table gives null.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Each list item's ToString is run as SQL. If any statement throws, Commit is never
        /// reached, and disposing the uncommitted transaction rolls back the statements that
        /// already ran.
        /// </summary>
        public void ExecuteSqlTran(ArrayList sqlList)
        {
            using (SQLiteConnection conn = Open())
            using (SQLiteTransaction tran = conn.BeginTransaction())
            {
                foreach (object sql in sqlList)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), conn, tran))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                tran.Commit();
            }
        }

        public void ExecuteSqlTran(Dictionary<string, IDataParameter[]> sqlList)
        {
            using (SQLiteConnection conn = Open())
            using (SQLiteTransaction tran = conn.BeginTransaction())
            {
                foreach (KeyValuePair<string, IDataParameter[]> item in sqlList)
                {
                    // Removes the 36-character Guid suffix; for example, a 62-character key
                    // holding 26 characters of SQL yields Substring(0, 26). A key shorter than 36
                    // characters throws.
                    string sql = item.Key.Substring(0, item.Key.Length - GuidSuffixLength);
                    using (SQLiteCommand cmd = CreateCommand(conn, sql, item.Value))
                    {
                        // CreateCommand does not set a transaction, so it is set here to make each
                        // command run inside tran.
                        cmd.Transaction = tran;
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }
                }
                tran.Commit();
            }
        }
    }
}
