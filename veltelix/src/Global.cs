/*
 * Holds process-wide static state that the sync service shares: database file paths and SQLite
 * connection strings built from the application base directory, the active settings, the taxpayer
 * sequence, the time windows for issued and voided invoices, and the upload progress counters.
 * GetTimes loads the four window times from the SQLite store for one taxpayer. GetInternetStatus
 * asks the native connected-state call whether a connection exists.
 */
using log4net;
using System;

using veltelix.DbHelper;
using veltelix.Methods;
using veltelix.Model;
using veltelix.Queue;
using veltelix.DriverHelper;
using veltelix.XmlHelper;
using veltelix.Log;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using Newtonsoft.Json;

namespace veltelix
{
    public class Global
    {
        /// <summary>
        /// The backup sits beside the main database, and the service copies the file in either
        /// direction depending on whether the main file is empty or missing.
        /// </summary>
        public static string BackupDatabasePath = string.Format("{0}DataBase\\veltelix_bak.db", AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
        public static string DatabasePath = string.Format("{0}DataBase\\veltelix.db", AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
        public static string ConString = string.Format("Data Source={0}DataBase\\veltelix.db;Version=3;", AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
        public static string KprjConString = string.Format("Data Source={0}DataBase\\kprj.db;Version=3;", AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
        public static string WebserviceUrl = "";
        public static bool IsRunning = false;
        public static string TempDbName = "kprj.db";
        public static string SkpTempDbName = "skpkprj.db";
        public static string TempDbPath = "DataBase";
        public static string TaxpayerSeq = "";
        public static SettingModel SettingModel;
        //发票开具开始时间
        public static DateTime BeginDt;
        //发票开具结束时间
        public static DateTime EndDt;
        //作废发票开始时间
        public static DateTime ZfBeginDt;
        //作废发票结束时间
        public static DateTime ZfEndDt;
        public static int CurrentType = 0;
        //需要上传数量
        public static int NeedUploadCount = 0;
        //上传完成数量
        public static int DoneUploadCount = 0;
        public static bool Collectnow = false;
        public static Msg Msg;
        /// <summary>
        /// Expects the store to return at least four strings: issued begin, issued end, voided
        /// begin and voided end. Any exception is swallowed, so fields assigned before a failure
        /// keep their new values.
        /// </summary>
        public static void GetTimes(Taxpayerinfo taxpayerinfo)
        {
            try
            {
                if (taxpayerinfo != null)
                {
                    string[] result = SqliteHelper.Instance.GetFpkjTime(taxpayerinfo);
                    // An unparsable or empty begin time falls back to the current time, so the
                    // window starts at now.
                    if (!DateTime.TryParse(result[0], out Global.BeginDt))
                        Global.BeginDt = DateTime.Now;

                    // On a failed parse TryParse leaves EndDt at DateTime.MinValue, so any
                    // uploaded invoice time will count as later than the recorded end.
                    DateTime.TryParse(result[1], out Global.EndDt);

                    if (!DateTime.TryParse(result[2], out Global.ZfBeginDt))
                        Global.ZfBeginDt = DateTime.Now;

                    DateTime.TryParse(result[3], out Global.ZfEndDt);
                }
                else
                {
                    // With no taxpayer, only BeginDt is reset and the other three times keep their
                    // previous values.
                    Global.BeginDt = DateTime.Now;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The connection-description flags written into desc are discarded, and only the boolean
        /// result is returned.
        /// </summary>
        internal static bool GetInternetStatus()
        {
            int desc = 0;
            return NativeMethods.InternetGetConnectedState(ref desc, 0);
        }
    }
}
