/*
 * Reads invoices from the billing program's SQLite database and hands them to the upload queues.
 * Begin picks the database from the disk type and runs two queries for this taxpayer. One finds
 * issued invoices outside the uploaded range, the other voided invoices outside the voided range,
 * and each queued invoice adds one to Global.NeedUploadCount. A voided invoice outside both ranges
 * is therefore queued twice. Read loads each invoice with its items, Query fills a DataTable, and
 * ToModel copies string columns into the model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using veltelix.Log;
using veltelix.Model;
using veltelix.Queue;

namespace veltelix.Methods
{
    /// <summary>
    /// 采集开票软件的发票：读取开票软件的发票库（金税盘 kprj.db，税控盘 skpkprj.db，位于 DataBase 目录），
    /// 把本纳税人尚未上传的开具发票（开票日期在已上传区间 BeginDt..EndDt 之外）放入 FpkjUploadQueue，
    /// 作废发票（开票日期在 ZfBeginDt..ZfEndDt 之外；上传回执按开票日期记录作废区间）放入 FpkjZfUploadQueue，并计入 NeedUploadCount。
    /// </summary>
    public class CollectDataMethods
    {
        private static volatile CollectDataMethods instance = null;
        private static object lockHelper = new object();
        private CollectDataMethods() { }

        public static CollectDataMethods Instance
        {
            get
            {
                // Checked outside and again inside the lock: only the earliest callers take the
                // lock, and only one instance is built.
                if (instance == null)
                {
                    lock (lockHelper)
                        if (instance == null)
                            instance = new CollectDataMethods();
                }
                return instance;
            }
        }

        /// <summary>
        /// 开始采集
        /// </summary>
        /// <param name="stype">税盘类型（1 金税盘，2 税控盘）</param>
        /// <param name="deviceNo">税盘编号</param>
        /// <param name="taxpayerNo">纳税人识别号</param>
        public void Begin(int stype, string deviceNo, string taxpayerNo)
        {
            DBType dbType = stype == 1 ? DBType.Jsp : stype == 2 ? DBType.Skp : DBType.None;
            // Set before the type is checked, so an unknown type leaves CurrentType at None. The
            // XML builder reads this value for the device type.
            Global.CurrentType = (int)dbType;
            if (dbType == DBType.None)
            {
                LogHelper.WriteLog("CollectDataMethods.Begin 未知税盘类型:" + stype);
                return;
            }
            // Jsp reads Global.TempDbName and Skp reads Global.SkpTempDbName, both under
            // TempDbPath in the base directory. A missing file is logged, and nothing is queued.
            string dbFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Global.TempDbPath, dbType == DBType.Jsp ? Global.TempDbName : Global.SkpTempDbName);
            if (!File.Exists(dbFile))
            {
                LogHelper.WriteLog("CollectDataMethods.Begin 未找到开票数据库:" + dbFile);
                return;
            }
            using (SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0};Version=3;", dbFile)))
            {
                conn.Open();
                // Dates are compared as fixed-width yyyy-MM-dd HH:mm:ss strings, where text order
                // matches time order; 08:05 sorts between 08:00 and 09:00 either way.
                string from = Global.BeginDt.ToString("yyyy-MM-dd HH:mm:ss");
                string to = Global.EndDt.ToString("yyyy-MM-dd HH:mm:ss");
                // Takes issued invoices strictly before BeginDt or after EndDt; an invoice on
                // either bound or inside the range is skipped.
                foreach (Fpkj fpkj in Read(conn, "select * from fpkj where xf_nsrsbh=@nsrsbh and (kprq<@begin or kprq>@end)", taxpayerNo, from, to))
                {
                    FpkjUploadQueue.Instance.EnQueue(fpkj);
                    Global.NeedUploadCount++;
                }
                from = Global.ZfBeginDt.ToString("yyyy-MM-dd HH:mm:ss");
                to = Global.ZfEndDt.ToString("yyyy-MM-dd HH:mm:ss");
                // Applies the same test against the void range, limited to zfbz Y; that range is
                // compared with the issue date kprq, not the void date zfrq.
                foreach (Fpkj fpkj in Read(conn, "select * from fpkj where xf_nsrsbh=@nsrsbh and zfbz='Y' and (kprq<@begin or kprq>@end)", taxpayerNo, from, to))
                {
                    FpkjZfUploadQueue.Instance.EnQueue(fpkj);
                    Global.NeedUploadCount++;
                }
            }
        }

        /// <summary>
        /// 读取发票及其明细（qdbz 为 Y 的明细属于清单）
        /// </summary>
        private List<Fpkj> Read(SQLiteConnection conn, string sql, string nsrsbh, string begin, string end)
        {
            List<Fpkj> list = new List<Fpkj>();
            foreach (DataRow row in Query(conn, sql, new SQLiteParameter("@nsrsbh", nsrsbh), new SQLiteParameter("@begin", begin), new SQLiteParameter("@end", end)).Rows)
            {
                Fpkj fpkj = ToModel<Fpkj>(row);
                // Items are fetched for each invoice by code and number, in item order.
                DataTable mx = Query(conn, "select * from fpkjmx where fpdm=@fpdm and fphm=@fphm order by fpmxxh", new SQLiteParameter("@fpdm", fpkj.fpdm), new SQLiteParameter("@fphm", fpkj.fphm));
                foreach (DataRow mxRow in mx.Rows)
                {
                    Fpkjmx item = ToModel<Fpkjmx>(mxRow);
                    // Items marked Y go to the list items; all others, including a null qdbz, go
                    // to the ordinary items.
                    if (item.qdbz == "Y")
                        fpkj.FpkjqdItems.Add(item);
                    else
                        fpkj.FpkjmxItems.Add(item);
                }
                list.Add(fpkj);
            }
            return list;
        }

        private DataTable Query(SQLiteConnection conn, string sql, params SQLiteParameter[] parameters)
        {
            DataTable dt = new DataTable();
            using (SQLiteCommand command = new SQLiteCommand(sql, conn))
            {
                command.Parameters.AddRange(parameters);
                // conn is already open, so Fill leaves it open for the next query; the command is
                // disposed after the fill.
                new SQLiteDataAdapter(command).Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// 按列名填充同名属性
        /// </summary>
        private T ToModel<T>(DataRow row) where T : new()
        {
            T model = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                // Lookup is by exact, case-sensitive name, and columns without a matching property
                // are skipped.
                var property = typeof(T).GetProperty(column.ColumnName);
                // Only string properties are filled, using the value's ToString(). DBNull leaves
                // the property at its default, so a string property stays null.
                if (property != null && property.PropertyType == typeof(string) && row[column] != DBNull.Value)
                    property.SetValue(model, row[column].ToString(), null);
            }
            return model;
        }
    }
}
