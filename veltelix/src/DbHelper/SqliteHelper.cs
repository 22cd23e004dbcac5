/*
 * Keeps one process-wide helper that owns a single SQLite connection, opened lazily from
 * Global.ConString, and runs parameterised reads and writes against three tables: fpkjmark for
 * per-taxpayer time ranges, syspara for key/value settings and taxpayerinfo. Each method except
 * GetSchema takes lockHelper1, begins a transaction on the shared connection, runs its commands
 * and commits. Errors are caught and turned into default results such as false, 0, null, unfilled
 * array slots or an empty or partly filled dictionary, and only GetSyspara logs them. Dispose
 * closes the connection and clears the singleton, so the next Instance access builds a fresh
 * helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using veltelix.Model;
using System.Security.Cryptography;
using veltelix.Log;

namespace veltelix.DbHelper
{
   public class SqliteHelper : IDisposable
    {
        #region 定义构造函数

        /// <summary>
        /// Volatile so that the unlocked first check in Instance sees a fully built helper once
        /// another thread has published it.
        /// </summary>
        private static volatile SqliteHelper instance = null;
        /// <summary>
        /// Guards only the creation of the singleton; database work is serialised by lockHelper1
        /// instead.
        /// </summary>
        private static object lockHelper = new object();
        /// <summary>
        /// Taken by the two mark-time upserts, GetFpkjTime, the syspara and the taxpayer methods, so
        /// each one's statements and transaction run without another of them interleaving on the
        /// shared connection.
        /// </summary>
        private static object lockHelper1 = new object();
        /// <summary>
        /// Backing field for the connection property; it is set once the first Open succeeds and
        /// reset to null only by Dispose.
        /// </summary>
        private SQLiteConnection _connection;
        /// <summary>
        /// Private, so Instance is the only way to obtain a helper.
        /// </summary>
        private SqliteHelper()
        {

        }
        /// <summary>
        /// 获取实例
        /// </summary>
        public static SqliteHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the helper exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (lockHelper)
                    {
                        if (instance == null)
                        {
                            instance = new SqliteHelper();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion

        #region 定义公共变量

        /// <summary>
        /// Opens the connection on first use and hands back the same open object afterwards. If
        /// creating or opening it throws, the exception is swallowed, _connection stays null and
        /// null is returned. The caller's BeginTransaction then throws into that caller's own
        /// catch, and the next access tries to open again.
        /// </summary>
        private SQLiteConnection connection
        {
            get
            {
                try
                {
                    if (_connection == null)
                    {

                        SQLiteConnection conn = new SQLiteConnection(veltelix.Global.ConString);
                        conn.Open();
                        _connection = conn;
                    }
                }
                catch (Exception)
                {
                }
                return _connection;
            }
        }
        /// <summary>
        /// 创建SQLite参数  
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private SQLiteParameter CreateSqliteParameter(string name, object value)
        {
            // Every value is typed as DbType.String whatever its CLR type, so the provider binds
            // it as text.
            return new SQLiteParameter(name, DbType.String) { Value = value };
        }
        /// <summary>
        /// 创建SQLite参数  
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private SQLiteParameter CreateSqliteParameter(string name, DbType type)
        {
            // Creates a typed parameter with no value; the caller must set Value before the
            // command runs, as AddSyspara, UpdateSyspara and UpdateSysparaWebservice do.
            return new SQLiteParameter(name, type);
        }

        #endregion

        #region 发票开具时间

        /// <summary>
        /// 添加修改发票开具时间
        /// </summary>
        /// <param name="taxpayerinfo"></param>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public bool AddOrUpdateMarkTime(Taxpayerinfo taxpayerinfo, String starttime, String endtime)
        {
            // Upserts the starttime/endtime pair for the row identified by device number, name and
            // code. The existence check and the write run under one lock and one transaction, so
            // no other method holding lockHelper1 can insert the same row between them.
            lock (lockHelper1)
            {
                Boolean result = false;
                DataTable dt = new DataTable();
                try
                {
                    // The transaction starts before the select, so the check and the write that
                    // follows form one unit on the shared connection.
                    DbTransaction tran = connection.BeginTransaction();

                    SQLiteCommand command = new SQLiteCommand(connection);
                    SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                        CreateSqliteParameter("@TaxDeviceNo",taxpayerinfo.TaxDeviceNo),CreateSqliteParameter("@TaxpayerName",taxpayerinfo.TaxpayerName),CreateSqliteParameter("@TaxpayerCode",taxpayerinfo.TaxpayerCode)};
                    command.CommandText = " select * from fpkjmark  where TaxDeviceNo=@TaxDeviceNo and  TaxpayerName=@TaxpayerName and TaxpayerCode=@TaxpayerCode";
                    String sql = command.CommandText;
                    command.Parameters.AddRange(commandParameters);

                    SQLiteDataAdapter oda = new SQLiteDataAdapter(command);
                    // Fill is used only to learn whether a matching row exists; none of its
                    // columns are read.
                    oda.Fill(dt);

                    command = new SQLiteCommand(connection);
                    commandParameters = new SQLiteParameter[]
                    {
                      CreateSqliteParameter("@starttime",starttime),CreateSqliteParameter("@endtime",endtime),
                      CreateSqliteParameter("@TaxDeviceNo",taxpayerinfo.TaxDeviceNo),CreateSqliteParameter("@TaxpayerName",taxpayerinfo.TaxpayerName),CreateSqliteParameter("@TaxpayerCode",taxpayerinfo.TaxpayerCode)
                    };
                    // When a row exists, the update sets starttime and endtime on every row
                    // matching the triple; otherwise the insert creates one row with only these
                    // two time columns set. Example: the first call for a taxpayer inserts (count
                    // 1, true) and a second call updates that row (count 1, true).
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        command.CommandText = "update fpkjmark  set  starttime=@starttime,  endtime=@endtime  where TaxDeviceNo=@TaxDeviceNo and  TaxpayerName=@TaxpayerName and TaxpayerCode=@TaxpayerCode";
                    }
                    else
                    {
                        command.CommandText = "insert into fpkjmark ( TaxDeviceNo,TaxpayerName,TaxpayerCode,starttime,endtime  ) values ( @TaxDeviceNo,@TaxpayerName,@TaxpayerCode,@starttime,@endtime  ) ";
                    }
                    sql = command.CommandText;
                    command.Parameters.AddRange(commandParameters);

                    int count = command.ExecuteNonQuery();
                    // Commit runs only after the write succeeds; if any earlier step throws,
                    // Commit is skipped and the method returns false.
                    tran.Commit();


                    // Success means at least one row was inserted or updated.
                    if (count > 0)
                    {
                        result = true;
                    }

                }
                catch (Exception)
                {
                }



                return result;
            }



        }


        /// <summary>
        /// 添加修改发票开具时间
        /// </summary>
        /// <param name="taxpayerinfo"></param>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public bool AddOrUpdateZfMarkTime(Taxpayerinfo taxpayerinfo, String starttime, String endtime)
        {
            // Does the same select-then-write as AddOrUpdateMarkTime but for ZfStartTime and
            // ZfEndTime. Both methods key on the same triple in fpkjmark, so whichever runs first
            // inserts the row and the other then updates its own two columns on that row.
            lock (lockHelper1)
            {
                Boolean result = false;
                DataTable dt = new DataTable();
                try
                {
                    DbTransaction tran = connection.BeginTransaction();

                    SQLiteCommand command = new SQLiteCommand(connection);
                    SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                        CreateSqliteParameter("@TaxDeviceNo",taxpayerinfo.TaxDeviceNo),CreateSqliteParameter("@TaxpayerName",taxpayerinfo.TaxpayerName),CreateSqliteParameter("@TaxpayerCode",taxpayerinfo.TaxpayerCode)};
                    command.CommandText = " select * from fpkjmark  where TaxDeviceNo=@TaxDeviceNo and  TaxpayerName=@TaxpayerName and TaxpayerCode=@TaxpayerCode";
                     String sql = command.CommandText;
                    command.Parameters.AddRange(commandParameters);

                    SQLiteDataAdapter oda = new SQLiteDataAdapter(command);
                    oda.Fill(dt);

                    command = new SQLiteCommand(connection);
                    commandParameters = new SQLiteParameter[]
                    {
                      CreateSqliteParameter("@starttime",starttime),CreateSqliteParameter("@endtime",endtime),
                      CreateSqliteParameter("@TaxDeviceNo",taxpayerinfo.TaxDeviceNo),CreateSqliteParameter("@TaxpayerName",taxpayerinfo.TaxpayerName),CreateSqliteParameter("@TaxpayerCode",taxpayerinfo.TaxpayerCode)
                    };
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        command.CommandText = "update fpkjmark  set  ZfStartTime=@starttime,  ZfEndTime=@endtime  where TaxDeviceNo=@TaxDeviceNo and  TaxpayerName=@TaxpayerName and TaxpayerCode=@TaxpayerCode";
                    }
                    else
                    {
                        // The insert sets only the Zf pair; starttime and endtime keep the schema
                        // default until AddOrUpdateMarkTime updates them.
                        command.CommandText = "insert into fpkjmark ( TaxDeviceNo,TaxpayerName,TaxpayerCode,ZfStartTime,ZfEndTime  ) values ( @TaxDeviceNo,@TaxpayerName,@TaxpayerCode,@starttime,@endtime  ) ";
                    }
                    sql = command.CommandText;
                    command.Parameters.AddRange(commandParameters);

                    int count = command.ExecuteNonQuery();
                    tran.Commit();


                    if (count > 0)
                    {
                        result = true;
                    }

                }
                catch (Exception)
                {
                }



                return result;
            }



        }

        /// <summary>
        ///  获取发票开具时间
        /// </summary>
        /// <returns></returns>
        public String[] GetFpkjTime(Taxpayerinfo taxpayerinfo)
        {
            // Four fixed slots are filled from the first matching row: [0] starttime, [1] endtime,
            // [2] ZfStartTime, [3] ZfEndTime. With no match or on any error every slot stays null,
            // and a column holding SQL NULL gives an empty string because DBNull.ToString returns
            // one.
            String[] result = new String[4];
            DataTable dt = new DataTable();
            lock (lockHelper1)
            {
            try
            {
                // Takes lockHelper1 so that it never shares the connection with an upsert in progress.
                DbTransaction tran = connection.BeginTransaction();

                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                        CreateSqliteParameter("@TaxDeviceNo",taxpayerinfo.TaxDeviceNo),CreateSqliteParameter("@TaxpayerName",taxpayerinfo.TaxpayerName),CreateSqliteParameter("@TaxpayerCode",taxpayerinfo.TaxpayerCode)};
                command.CommandText = "select * from fpkjmark  where TaxDeviceNo=@TaxDeviceNo and  TaxpayerName=@TaxpayerName and TaxpayerCode=@TaxpayerCode";
                String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                SQLiteDataAdapter oda = new SQLiteDataAdapter(command);
                oda.Fill(dt);
                // The read-only transaction is committed straight after Fill, since the rows are
                // already held in dt.
                tran.Commit();
                if (dt != null && dt.Rows.Count > 0)
                {
                    result[0] = dt.Rows[0]["starttime"].ToString();
                    result[1] = dt.Rows[0]["endtime"].ToString();
                    result[2] = dt.Rows[0]["ZfStartTime"].ToString();
                   result[3] = dt.Rows[0]["ZfEndTime"].ToString();

                }






            }
            catch (Exception)
            {
            }
            }

            return result;
        }

        #endregion


        #region  系统参数

        /// <summary>
        /// 获取系统参数
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetSyspara()
        {
            // Declared outside the try so that the catch can put the query text into the log
            // message.
            string sql = "";
            // Returned even on failure, so callers always get a dictionary, which may be empty or
            // partly filled.
            Dictionary<string, string> sysparas = new Dictionary<string, string>();
          
            DataTable dt = new DataTable();
            lock (lockHelper1)
            {
            try
            {
                DbTransaction tran = connection.BeginTransaction();

                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{

                    };
                command.CommandText = "select * from syspara" ;
                sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                SQLiteDataAdapter oda = new SQLiteDataAdapter(command);
                oda.Fill(dt);
                tran.Commit();
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Keys and values are trimmed before storing. Dictionary.Add throws on a
                        // repeated key, so two rows whose keys trim to the same text (say "a" and
                        // "a ") stop the loop at the second row; the exception is logged and the
                        // entries added so far are returned.
                        sysparas.Add(dt.Rows[i]["key"].ToString().Trim(), dt.Rows[i]["value"].ToString().Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(" GetSyspara出错!" + sql, ex);
            }
            }

            return sysparas;
        }


        /// <summary>
        /// 保存参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddSyspara(Syspara model)
        {

            int count = 0;
            lock (lockHelper1)
            {
            // Kept outside the try so the catch can dispose it; disposing an uncommitted
            // transaction rolls back the insert.
            DbTransaction tran = null;
            try
            {
                tran = connection.BeginTransaction();
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{

                           CreateSqliteParameter("@key",DbType.String),CreateSqliteParameter("@value",DbType.String)
                };
                commandParameters[0].Value = model.key;
                commandParameters[1].Value = model.value;


                // Returns 1 when the row is inserted and 0 when anything throws.
                command.CommandText = "insert into syspara ( key,value  ) values ( @key,@value  ) ";


                String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                count = command.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception)
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
            }



            return count;
        }


        /// <summary>
        /// 更新系统参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int UpdateSyspara(Syspara model)
        {

            int count = 0;
            lock (lockHelper1)
            {
            try
            {
                DbTransaction tran = connection.BeginTransaction();
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{

                          CreateSqliteParameter("@key",DbType.String),CreateSqliteParameter("@value",DbType.String)
                };
                commandParameters[0].Value = model.key;
                commandParameters[1].Value = model.value;


                // Changes only the value of an existing key and returns the number of rows
                // matched. A result of 0 means the key is absent and nothing was added; AddSyspara
                // is the call that creates keys.
                command.CommandText = "update syspara set  value = @value  where key=@key " ;

                String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                count = command.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception)
            {
            }



            }
            return count;
        }


        /// <summary>
        /// 删除系统参数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int DeleteSyspara(string key)
        {
            int count = 0;

            lock (lockHelper1)
            {
            try
            {
                DbTransaction tran = connection.BeginTransaction();
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                        CreateSqliteParameter("@key",key)
                };        
                // Returns how many rows carried this key, or 0 when none did or the delete failed.
                command.CommandText = "delete from syspara where key=@key"; ;

                String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                count = command.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception)
            {
            }

            }
            return count;
        }

        /// <summary>
        /// 更新系统参数web服务
        /// </summary>
        /// <param name="webservice"></param>
        /// <returns></returns>
        public int UpdateSysparaWebservice(string webservice)
        {
            int count = 0;
            lock (lockHelper1)
            {
            try
            {
                DbTransaction tran = connection.BeginTransaction();
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                          CreateSqliteParameter("@key",DbType.String),CreateSqliteParameter("@value",DbType.String)
                };
                // The key is fixed, so this updates only the "webserviceurl" entry and returns 0
                // if that key has no row yet.
                commandParameters[0].Value = "webserviceurl";
                commandParameters[1].Value = webservice;


                command.CommandText = "update syspara set  value = @value  where key=@key ";


                String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                count = command.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception)
            {
            }


            }
            return count;
        }


        #endregion

        #region 纳税人信息
        /// <summary>
        /// 保存纳税人信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddTaxpayerInfo(veltelix.Model.Taxpayerinfo model)
        {

            int count = 0;
            lock (lockHelper1)
            {
            try
            {
                DbTransaction tran = connection.BeginTransaction();
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                        CreateSqliteParameter("@TaxpayerSeq",model.TaxpayerSeq),CreateSqliteParameter("@TaxpayerCode",model.TaxpayerCode),CreateSqliteParameter("@TaxDeviceNo",model.TaxDeviceNo),
                        CreateSqliteParameter("@TaxpayerName",model.TaxpayerName),CreateSqliteParameter("@TaxpayerAlias",model.TaxpayerAlias),CreateSqliteParameter("@UpdateDate",model.UpdateDate)};

                // Inserts one taxpayerinfo row from all six model fields, each bound as text;
                // returns 1 on success and 0 if anything throws.
                command.CommandText = "insert into taxpayerinfo(  TaxpayerSeq,TaxpayerCode,TaxDeviceNo,  TaxpayerName,TaxpayerAlias,UpdateDate)  values ( @TaxpayerSeq,@TaxpayerCode,@TaxDeviceNo,  @TaxpayerName,@TaxpayerAlias,@UpdateDate) ";


                String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                count = command.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception)
            {
            }
            }


            return count;
        }
        /// <summary>
        /// 更新纳税人信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int UpdateTaxpayerInfo(veltelix.Model.Taxpayerinfo model)
        {
            int count = 0;

            lock (lockHelper1)
            {
            try
            {
                DbTransaction tran = connection.BeginTransaction();
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                        CreateSqliteParameter("@TaxpayerSeq",model.TaxpayerSeq),CreateSqliteParameter("@TaxpayerCode",model.TaxpayerCode),CreateSqliteParameter("@TaxDeviceNo",model.TaxDeviceNo),
                        CreateSqliteParameter("@TaxpayerName",model.TaxpayerName),CreateSqliteParameter("@TaxpayerAlias",model.TaxpayerAlias),CreateSqliteParameter("@UpdateDate",model.UpdateDate)};

                // Only TaxpayerAlias and UpdateDate change, on rows whose TaxpayerSeq matches;
                // code, device number and name stay as stored.
                command.CommandText = " update taxpayerinfo set  TaxpayerAlias=@TaxpayerAlias,  UpdateDate=@UpdateDate  where TaxpayerSeq=@TaxpayerSeq "; ;

                String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                count = command.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception)
            {
            }
            }


            return count;
        }

        /// <summary>
        /// 获取纳税人信息
        /// </summary>
        /// <returns></returns>
        public Taxpayerinfo GetTaxpayerInfoModel()
        {
            
            // Reads every taxpayerinfo row and maps only the first. With no ORDER BY, SQLite
            // decides which row comes first. Returns null when the table is empty or the read
            // fails.
            DataTable dt = new DataTable();
            lock (lockHelper1)
            {
            try
            {
                StringBuilder sbWhere = new StringBuilder();


                sbWhere.Append("");
                sbWhere.Append(" where ");
                DbTransaction tran = connection.BeginTransaction();

                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                      };
              command.CommandText = " select TaxpayerSeq,TaxpayerCode,TaxDeviceNo, TaxpayerName,TaxpayerAlias,UpdateDate from taxpayerinfo ";
              String sql = command.CommandText;
                command.Parameters.AddRange(commandParameters);

                
                SQLiteDataAdapter oda = new SQLiteDataAdapter(command);
                oda.Fill(dt);

                tran.Commit();

                if (dt.Rows.Count > 0)
                {
                    return DataRowToModel(dt.Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            }

        }

        /// <summary>
        /// 获取纳税人信息
        /// </summary>
        /// <returns></returns>
        public Taxpayerinfo GetTaxpayerInfoModel(Taxpayerinfo taxpayer)
        {
            DataTable dt = new DataTable();
            lock (lockHelper1)
            {
            try
            {
                StringBuilder sbWhere = new StringBuilder();


                sbWhere.Append("");
                sbWhere.Append(" where ");
                DbTransaction tran = connection.BeginTransaction();
                 
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteParameter[] commandParameters = new SQLiteParameter[]{
                        CreateSqliteParameter("@TaxpayerCode",taxpayer.TaxpayerCode),CreateSqliteParameter("@TaxDeviceNo",taxpayer.TaxDeviceNo),CreateSqliteParameter("@TaxpayerName",taxpayer.TaxpayerName)
                      };
              // Matches rows whose TaxpayerCode or TaxDeviceNo equals the given one, so a taxpayer
              // found by either identifier counts. The first such row is mapped, and null comes
              // back when none match or the read fails.
              command.CommandText = " select TaxpayerSeq,TaxpayerCode,TaxDeviceNo, TaxpayerName,TaxpayerAlias,UpdateDate from taxpayerinfo  where TaxpayerCode=@TaxpayerCode or TaxpayerCode=@TaxpayerCode  or  TaxDeviceNo=@TaxDeviceNo ";
                command.Parameters.AddRange(commandParameters);



                SQLiteDataAdapter oda = new SQLiteDataAdapter(command);
                oda.Fill(dt);

                tran.Commit();

                if (dt.Rows.Count > 0)
                {
                    return DataRowToModel(dt.Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            }
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public veltelix.Model.Taxpayerinfo DataRowToModel(DataRow row)
        {
            // Builds a model from one row of the taxpayerinfo select. The null tests compare
            // against C# null, but a SQL NULL read through a DataTable is DBNull, which passes the
            // test and becomes an empty string. A null row yields a model with every field unset,
            // and the row's table must contain all six columns or the indexer throws.
            veltelix.Model.Taxpayerinfo model = new veltelix.Model.Taxpayerinfo();
            if (row != null)
            {
                if (row["TaxpayerSeq"] != null)
                {
                    model.TaxpayerSeq = row["TaxpayerSeq"].ToString();
                }
                if (row["TaxpayerCode"] != null)
                {
                    model.TaxpayerCode = row["TaxpayerCode"].ToString();
                }
                if (row["TaxDeviceNo"] != null)
                {
                    model.TaxDeviceNo = row["TaxDeviceNo"].ToString();
                }
                if (row["TaxpayerName"] != null)
                {
                    model.TaxpayerName = row["TaxpayerName"].ToString();
                }
                if (row["TaxpayerAlias"] != null)
                {
                    model.TaxpayerAlias = row["TaxpayerAlias"].ToString();
                }
                if (row["UpdateDate"] != null)
                {
                    model.UpdateDate = row["UpdateDate"].ToString();
                }

            }
            return model;
        }

        #endregion


        #region SQLITE信息

        /// <summary>
        /// 获取数据库表信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetSchema()
        {
            // Returns the provider's TABLES schema collection, with one row per table, or an empty
            // table if the call throws. Unlike the other methods it does not take lockHelper1.
            DataTable dt = new DataTable();
            try
            {
                dt = connection.GetSchema("TABLES");
            }
            catch (Exception)
            {
            }

            return dt;
        }


        #endregion

        #region IDisposable Support
        /// <summary>
        /// Set by the first Dispose so that later calls do nothing.
        /// </summary>
        private bool m_disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {

                    // With disposing true, this closes the connection, clears its pooled entries
                    // and drops both the connection and the singleton. The next Instance access
                    // then starts over with a new helper and a newly opened connection.
                    _connection.Close();
                    SQLiteConnection.ClearPool(_connection);
                    _connection = null;
                    instance = null;
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// The finalizer calls Dispose(false), which only marks the object disposed and leaves the
        /// connection alone.
        /// </summary>
        ~SqliteHelper()
        {
            Dispose(false);
        }
        #endregion
    }
}
