/*
 * Runs invoice collection and upload as a lazily created singleton that shares its state through
 * Global. On construction it restores or refreshes the database backup, then loads the web service
 * URL and the remotely fetched upload settings. It then reads the tax device identity, matches it
 * to a stored taxpayer and loads that taxpayer's time windows. Start and StartEx check the
 * settings and launch two background threads. One thread calls the collector whenever auto mode or
 * Collectnow is on and the upload counters match. The other drains the issued and voided invoice
 * queues in batches of up to 100, uploads each batch, and widens the recorded time windows in both
 * the store and Global.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using veltelix.DbHelper;
using veltelix.Methods;
using veltelix.Model;
using veltelix.Queue;
using veltelix.DriverHelper;
using veltelix.XmlHelper;
using veltelix.Log;


namespace veltelix
{
    public class IDC : IDisposable
    {
        /// <summary>
        /// Marked volatile so that the unlocked null check in Instance sees a fully published
        /// instance.
        /// </summary>
        private static volatile IDC instance = null;
        private static object lockHelper = new object();
        private static object lockStartThread = new object();
        /// <summary>
        /// Adds up the invoices the server confirms and is reset to zero when both queues are
        /// empty; nothing else in this class reads it.
        /// </summary>
        private static int testCount = 0;
        /// <summary>
        /// A null value means the interval has not been fetched yet, so a failed fetch is tried
        /// again on the next call; the first successful value is kept for the rest of the process.
        /// </summary>
        private static int? IntervalValue = null;
        /// <summary>
        /// A null result from the remote call stays null and is fetched again next time, while an
        /// empty string is cached and reported as "1".
        /// </summary>
        private static string IsUpLoadValue = null;
        private Thread thdCollect;
        private Thread thdUpload;
        /// <summary>
        /// Because this is false, UploadFpkj sends every batch to the server; the other branch
        /// builds the response locally.
        /// </summary>
        private bool isTest = false;
        private IDC()
        {
            LogHelper.WriteLog("veltelix.IDC");
            // SettingModel must exist before anything below writes into it.
            Global.SettingModel = new SettingModel();
            //恢复备份数据库
            RollBackDatabase();
            // Only the WEBSERVICEURL key is used, compared case-insensitively; if more than one
            // row matches, the last one wins.
            foreach (KeyValuePair<string, string> entry in SqliteHelper.Instance.GetSyspara())
            {
                if (entry.Key.ToUpper() == "WEBSERVICEURL")
                {
                    Global.SettingModel.WebServiceUrl = entry.Value.Trim();
                }
            }
            Global.SettingModel.Interval = GetIntervalValue();
            Global.SettingModel.IsAuto = GetIsUpLoadValue();
            Msg Msg = DriveHelper.GetTaxInfo();
            // A non-empty MsgData means the device read failed. The constructor then stops here,
            // so the taxpayer fields stay empty, the time windows are not loaded and Start will
            // refuse to run.
            if (!string.IsNullOrEmpty(Msg.MsgData))
                return;
            Taxpayerinfo Taxpayerinfo = new Taxpayerinfo();
            Taxpayerinfo.TaxDeviceNo = Msg.DeviceNo;
            Taxpayerinfo.TaxpayerCode = Msg.TaxpayerNo;
            Taxpayerinfo.TaxpayerName = Msg.TaxpayerName;
            // The lookup replaces the probe object and may return null when no stored taxpayer
            // matches.
            Taxpayerinfo = SqliteHelper.Instance.GetTaxpayerInfoModel(Taxpayerinfo);
            if (Taxpayerinfo != null)
            {
                Global.SettingModel.TaxpayerAlias = Taxpayerinfo.TaxpayerAlias;
                Global.SettingModel.TaxpayerAlias = Taxpayerinfo.TaxpayerAlias;
                Global.SettingModel.TaxpayerCode = Taxpayerinfo.TaxpayerCode;
                Global.SettingModel.TaxpayerName = Taxpayerinfo.TaxpayerName;
                Global.SettingModel.DeviceNo = Taxpayerinfo.TaxDeviceNo;
                Global.TaxpayerSeq = Taxpayerinfo.TaxpayerSeq;
            }
            else
            {
                Global.TaxpayerSeq = "";
            }
            // With a null taxpayer only BeginDt is reset.
            Global.GetTimes(Taxpayerinfo);
        }

        /// <summary>
        /// 根据key从143获取设置值方法
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetSettingValueByKey(string key)
        {

            try
            {
                // Returns the value field of the JSON response. It returns null when the helper
                // reports a network failure or when anything throws, for example on malformed JSON
                // or a missing data node, so every caller must handle null.
                string requestUrl = DALMEVIA.VALMENO.Framework.GlobalManager.instance.get143APIUrl("getPsystemValueByKey");
                long tick = Convert.ToInt64(DALMEVIA.VALMENO.Framework.SystemHelper.GetTimestamp());
                string sign = DALMEVIA.VALMENO.Framework.SystemHelper.getSign("{\"key\":\"" + key + "\"}");
                string result = DALMEVIA.VALMENO.Framework.NetRequestHelper.SendAutoJsonRequest(requestUrl, sign, 10000);
                if (result == "网络连接异常")
                {
                    return null;
                }
                else
                {
                    DALMEVIA.VALMENO.BLL.Model.SystemParamsModel systemParamsModel = JsonConvert.DeserializeObject<DALMEVIA.VALMENO.BLL.Model.SystemParamsModel>(result);
                    return systemParamsModel.data.value;
                }
            }
            catch (Exception ex)
            {
                DALMEVIA.VALMENO.Framework.LogHelper.ErrorLog(string.Format("获取{0}设置失败", key), ex);
                return null;
            }
        }
        /// <summary>
        /// 获取自动上传时间间隔
        /// </summary>
        /// <returns></returns>
        public static int GetIntervalValue()
        {

            try
            {
                if (IntervalValue == null)
                {
                    // A null or non-numeric remote value makes int.Parse throw, so the fallback is
                    // returned and nothing is cached. For example, a remote "5" is cached and
                    // returned as 5 from then on.
                    IntervalValue = int.Parse(IDC.GetSettingValueByKey("UoloadInoiceInfoTime"));
                }
                return IntervalValue.Value;
            }
            catch (Exception ex)
            {
                DALMEVIA.VALMENO.Framework.LogHelper.ErrorLog("获取自动上传间隔失败", ex);
                // StartCollectData uses this value as minutes, so the fallback means a 10-minute
                // pause between automatic collections.
                return 10;
            }

        }
        /// <summary>
        /// 获取是否自动上传
        /// </summary>
        /// <returns></returns>
        public static string GetIsUpLoadValue()
        {

            try
            {
                if (IsUpLoadValue == null)
                {
                    IsUpLoadValue = IDC.GetSettingValueByKey("UoloadInoiceInfoSwitch");
                }
                if (string.IsNullOrEmpty(IsUpLoadValue))
                {
                    // "1" turns automatic upload on, and Start refuses to run only when the value
                    // is exactly "0".
                    return "1";
                }
                else
                {
                    return IsUpLoadValue;
                }
            }
            catch (Exception ex)
            {
                DALMEVIA.VALMENO.Framework.LogHelper.ErrorLog("获取是否自动上传失败", ex);
                return "1";
            }

        }

        /// <summary>
        /// Double-checked locking ensures the constructor runs once. That first access does the
        /// database, network and device work, so it can be slow.
        /// </summary>
        public static IDC Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockHelper)
                    {
                        if (instance == null)
                        {
                            instance = new IDC();
                        }
                    }
                }
                return instance;
            }
        }





        /// <summary>
        /// Registers the taxpayer with the server and saves the result locally. When registration
        /// fails, the server's message is returned, or a timeout message if it sent none. When it
        /// succeeds, the returned sequence is stored in Global, the local taxpayer row is added or
        /// updated, and the parameters are saved. Either way Global.SettingModel becomes sm unless
        /// an exception occurs; an empty return value means success.
        /// </summary>
        public string SetSettingsEx(SettingModel sm)
        {
            string msg = "";
            try
            {
                Global.SettingModel.WebServiceUrl = sm.WebServiceUrl;
                string resSeq;
                string resTime;
                //调用电子发票服务器获取纳税人流水号
                if (!XmlService.Instance.GetResponseSeqForTaxpayerInfoSaveRequest(XmlBuilder.Instance.TaxpayerInfoSaveRequest(sm.ToTaxPayerInfo(Global.TaxpayerSeq, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))), out resSeq, out resTime))
                {
                    if (string.IsNullOrEmpty(resSeq))
                    {
                        msg = "连接服务器超时，请稍后重试!";
                    }
                    else
                    {
                        msg = resSeq;
                    }
                }
                else
                {
                    // An empty sequence and time are passed only to find an existing row for this
                    // taxpayer.
                    Taxpayerinfo taxpayerinfo = SqliteHelper.Instance.GetTaxpayerInfoModel(sm.ToTaxPayerInfo("", ""));
                    Global.TaxpayerSeq = resSeq;
                    if (taxpayerinfo == null)
                    {
                        SqliteHelper.Instance.AddTaxpayerInfo(sm.ToTaxPayerInfo(resSeq, resTime));
                    }
                    else
                    {
                        taxpayerinfo.TaxpayerAlias = sm.TaxpayerAlias;
                        SqliteHelper.Instance.UpdateTaxpayerInfo(sm.ToTaxPayerInfo(taxpayerinfo.TaxpayerSeq, resTime));
                    }
                    // Saves Global.SettingModel as it stands here, which is the earlier model with
                    // only WebServiceUrl copied from sm; sm itself is assigned after this.
                    foreach (Syspara sy in Global.SettingModel.ToSysparaList())
                    {
                        SqliteHelper.Instance.UpdateSyspara(sy);
                    }
                    msg = "";
                    // For a newly added taxpayer, taxpayerinfo is still null here, so only BeginDt
                    // is reset.
                    Global.GetTimes(taxpayerinfo);
                }
                Global.SettingModel = sm;
            }
            catch (Exception ex)
            {
                msg = "访问服务器失败!";
                LogHelper.ErrorLog("IDC.SetSettingsEx error", ex);
            }
            return msg;
        }
        /// <summary>
        /// Updates only local settings and makes no server call. A failed URL update sets the error
        /// message but the remaining steps still run, so the in-memory settings change even when
        /// that message is returned.
        /// </summary>
        public string SetSettings(SettingModel sm)
        {
            string msg = "";
            try
            {
                Global.SettingModel.WebServiceUrl = sm.WebServiceUrl;
                Taxpayerinfo Taxpayerinfo = SqliteHelper.Instance.GetTaxpayerInfoModel(sm.ToTaxPayerInfo("", ""));
                // Fewer than one affected row is treated as failure.
                if (SqliteHelper.Instance.UpdateSysparaWebservice(sm.WebServiceUrl) < 1)
                {
                    msg = "设置系统参数失败!";
                }
                Global.SettingModel = sm;
                if (Taxpayerinfo != null)
                {
                    Global.GetTimes(Taxpayerinfo);
                    // The stored alias overrides the one in sm.
                    Global.SettingModel.TaxpayerAlias = Taxpayerinfo.TaxpayerAlias;
                }
                foreach (KeyValuePair<string, string> entry in SqliteHelper.Instance.GetSyspara())
                {
                    if (entry.Key.ToUpper() == "WEBSERVICEURL")
                    {
                        // The URL is read back from the store after sm is assigned, so the stored
                        // value replaces whatever sm carried.
                        Global.SettingModel.WebServiceUrl = entry.Value.Trim();
                    }
                }
                Global.SettingModel.Interval = GetIntervalValue();
                Global.SettingModel.IsAuto = GetIsUpLoadValue();
            }
            catch (Exception ex)
            {
                msg = "设置系统参数出错!";
                LogHelper.ErrorLog("IDC.SetSettings error", ex);
            }
            return msg;
        }
        /// <summary>
        /// Refreshes Global.SettingModel from the store and the cached remote settings, then
        /// returns it. With nsrsbh it looks up that taxpayer code; otherwise it uses the store's
        /// default lookup. If an exception occurs before the last assignment, a new empty model is
        /// returned, and any Global fields already assigned keep their new values.
        /// </summary>
        public SettingModel GetSettings(string nsrsbh = "")
        {
            SettingModel sm = new SettingModel();
            try
            {
                foreach (KeyValuePair<string, string> entry in SqliteHelper.Instance.GetSyspara())
                {
                    if (entry.Key.ToUpper() == "WEBSERVICEURL")
                    {
                        Global.SettingModel.WebServiceUrl = entry.Value.Trim();
                    }
                }
                Global.SettingModel.Interval = GetIntervalValue();
                Global.SettingModel.IsAuto = GetIsUpLoadValue();
                Taxpayerinfo Taxpayerinfo = new Taxpayerinfo();
                Taxpayerinfo Taxpayer;
                if (!string.IsNullOrEmpty(nsrsbh))
                {
                    Taxpayerinfo.TaxpayerCode = nsrsbh;
                    Taxpayer = SqliteHelper.Instance.GetTaxpayerInfoModel(Taxpayerinfo);
                }
                else
                {
                    Taxpayer = SqliteHelper.Instance.GetTaxpayerInfoModel();
                }
                if (Taxpayer != null)
                {
                    // Trim throws on a null field, which the catch below handles, so the fields
                    // before it stay updated.
                    Global.SettingModel.DeviceNo = Taxpayer.TaxDeviceNo.Trim();
                    Global.SettingModel.TaxpayerAlias = Taxpayer.TaxpayerAlias.Trim();
                    Global.SettingModel.TaxpayerCode = Taxpayer.TaxpayerCode.Trim();
                    Global.SettingModel.TaxpayerName = Taxpayer.TaxpayerName.Trim();
                    Global.SettingModel.UpdateTime = Taxpayer.UpdateDate.Trim();
                    Global.TaxpayerSeq = Taxpayer.TaxpayerSeq.Trim();
                }
                sm = Global.SettingModel;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.GetSettings error", ex);
            }
            return sm;
        }

        /// <summary>
        /// Returns an empty string when the threads were started, and otherwise a message naming
        /// the first check that failed. The auto-upload switch is checked first, so "0" blocks
        /// starting even when every other field is set.
        /// </summary>
        public string Start()
        {
            string msg = "";
            try
            {
                LogHelper.WriteLog("veltelix.Start");
                if (Global.SettingModel.IsAuto == "0")
                {
                    msg = "非自动启动";
                    LogHelper.WriteLog(msg);
                    return msg;
                }
                if (string.IsNullOrEmpty(Global.SettingModel.WebServiceUrl))
                {
                    msg = "webserviceUrl为空";
                    LogHelper.WriteLog(msg);
                    return msg;
                }
                if (string.IsNullOrEmpty(Global.SettingModel.TaxpayerCode))
                {
                    msg = "纳税人识别号为空";
                    LogHelper.WriteLog(msg);
                    return msg;
                }
                if (string.IsNullOrEmpty(Global.SettingModel.TaxpayerName))
                {
                    msg = "纳税人名称为空";
                    LogHelper.WriteLog(msg);
                    return msg;
                }
                if (string.IsNullOrEmpty(Global.SettingModel.DeviceNo))
                {
                    msg = "设备编号为空";
                    LogHelper.WriteLog(msg);
                    return msg;
                }
                StartThread();
            }
            catch (Exception ex)
            {
                msg = "启动出错:" + ex.ToString();
            }
            return msg;
        }
        /// <summary>
        /// Runs the same checks as Start, except for the auto-upload switch and the logging. The
        /// collection thread still collects only when IsAuto is "1" or Collectnow is set.
        /// </summary>
        public string StartEx()
        {
            string msg = "";
            try
            {
                if (string.IsNullOrEmpty(Global.SettingModel.WebServiceUrl))
                {
                    msg = "webserviceUrl为空";
                    return msg;
                }
                if (string.IsNullOrEmpty(Global.SettingModel.TaxpayerCode))
                {
                    msg = "纳税人识别号为空";
                    return msg;
                }
                if (string.IsNullOrEmpty(Global.SettingModel.TaxpayerName))
                {
                    msg = "纳税人名称为空";
                    return msg;
                }
                if (string.IsNullOrEmpty(Global.SettingModel.DeviceNo))
                {
                    msg = "设备编号为空";
                    return msg;
                }
                StartThread();
            }
            catch (Exception ex)
            {
                msg = "启动出错:" + ex.ToString();
            }
            return msg;
        }
        /// <summary>
        /// Aborts both threads and waits 500 ms before returning. A later Start creates new threads
        /// because IsAlive is then false.
        /// </summary>
        public string Stop()
        {
            string msg = "";
            try
            {
                if (thdCollect != null && thdCollect.IsAlive)
                {
                    thdCollect.Abort();
                }
                if (thdUpload != null && thdUpload.IsAlive)
                {
                    thdUpload.Abort();
                }
                Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                msg = "停止出错:" + ex.ToString();
            }
            return msg;
        }
        /// <summary>
        /// The lock stops two concurrent starts from creating duplicate threads, and only a thread
        /// that is missing or has ended is replaced. Background threads do not keep the process
        /// alive.
        /// </summary>
        private void StartThread()
        {
            lock (lockStartThread)
            {
                if (thdCollect == null || !thdCollect.IsAlive)
                {
                    thdCollect = new Thread(new ThreadStart(StartCollectData));
                    thdCollect.IsBackground = true;
                    thdCollect.Name = "thdCollect";
                    thdCollect.Start();
                }
                if (thdUpload == null || !thdUpload.IsAlive)
                {
                    thdUpload = new Thread(new ThreadStart(StartUploadData));
                    thdUpload.IsBackground = true;
                    thdUpload.Name = "thdUpload";
                    thdUpload.Start();
                }
            }
        }
        /// <summary>
        /// A continue inside the try still runs the finally block, so every pass sleeps. In auto
        /// mode the sleep is the full interval; otherwise the pass clears Collectnow, so a manual
        /// request that gets skipped is also dropped.
        /// </summary>
        private void StartCollectData()
        {
            while (true)
            {
                try
                {
                    if (Global.Collectnow || Global.SettingModel.IsAuto == "1")
                    {
                        
                        // Unequal counters mean the uploads from the previous run are not
                        // finished, so this pass does not collect.
                        if (Global.DoneUploadCount != Global.NeedUploadCount)
                        {
                            continue;
                        }
                        Msg msg = DriveHelper.GetTaxInfo();
                        if (!string.IsNullOrEmpty(msg.MsgData))
                        {
                            LogHelper.WriteLog(msg.MsgData);
                            continue;
                        }
                        else
                        {
                            // A device other than the configured one is logged and skipped rather
                            // than collected.
                            if (msg.DeviceNo != Global.SettingModel.DeviceNo)
                            {
                                LogHelper.WriteLog("税控盘编号改变!");
                                continue;
                            }
                        }
                        // Reloads the time windows from the store before each collection run.
                        Global.GetTimes(Global.SettingModel.ToTaxPayerInfo("", ""));
                        // Both counters start from zero for the new run.
                        Global.NeedUploadCount = 0;
                        Global.DoneUploadCount = 0;
                        Global.IsRunning = true;
                        LogHelper.WriteLog("调用采集方法");
                        CollectDataMethods.Instance.Begin(msg.Stype, msg.DeviceNo, msg.TaxpayerNo);
                        Global.IsRunning = false;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("IDC.StartCollectData：", ex);
                }
                finally
                {
                    if (Global.SettingModel.IsAuto == "1")
                    {
                         // Interval is in minutes, so for example 10 gives 600000 ms, followed by
                         // the 100 ms below.
                         Thread.Sleep(Global.SettingModel.Interval * 60 * 1000);
                    }
                    else
                    {
                        Global.Collectnow = false;
                    }
                    Thread.Sleep(100);
                }

            }
        }
        public void StartUploadData()
        {
            try
            {
                DealUploadInvoiceQueue();
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.StartUploadData error", ex);
            }

        }
        /// <summary>
        /// The issued-invoice queue always goes first, and voided invoices are sent only when it is
        /// empty. Between batches the loop sleeps 100 ms. Only when both queues are empty does it
        /// back up the database and sleep 10 seconds.
        /// </summary>
        private void DealUploadInvoiceQueue()
        {
            while (true)
            {
                int sleepTime = 100;
                if (FpkjUploadQueue.Instance.Count() > 0)
                {
                    Fpkj[] array = GetUploadFpkj();
                    if (array != null)
                    {
                        UploadFpkj(array);
                    }
                }
                else if (FpkjZfUploadQueue.Instance.Count() > 0)
                {
                    Fpkj[] array = GetUploadZfFpkj();
                    if (array != null)
                    {
                        UploadZfFpkj(array);
                    }
                }
                else
                {
                    testCount = 0;
                    BackupDatabase();
                    sleepTime = 10000;
                }
                Thread.Sleep(sleepTime);
            }
        }
        /// <summary>
        /// Dequeues at most 100 items at a time; for example, 250 queued invoices go out as batches
        /// of 100, 100 and 50. It returns null when the queue is empty.
        /// </summary>
        private Fpkj[] GetUploadFpkj()
        {
            ///上传数量
            Fpkj[] array = null;
            int uploadNum = 100;
            if (FpkjUploadQueue.Instance.Count() > 0)
            {
                if (FpkjUploadQueue.Instance.Count() >= uploadNum)
                {
                    array = new Fpkj[uploadNum];
                }
                else
                {
                    array = new Fpkj[FpkjUploadQueue.Instance.Count()];
                }
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = FpkjUploadQueue.Instance.DeQueue();
                }
            }
            return array;
        }
        private Fpkj[] GetUploadZfFpkj()
        {
            ///上传数量
            Fpkj[] array = null;
            int uploadNum = 100;
            if (FpkjZfUploadQueue.Instance.Count() > 0)
            {
                if (FpkjZfUploadQueue.Instance.Count() >= uploadNum)
                {
                    array = new Fpkj[uploadNum];
                }
                else
                {
                    array = new Fpkj[FpkjZfUploadQueue.Instance.Count()];
                }
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = FpkjZfUploadQueue.Instance.DeQueue();
                }
            }
            return array;
        }
        /// <summary>
        /// The server response maps each accepted invoice to its issue time. When the upload
        /// succeeds, the earliest and latest of those times widen the range between Global.BeginDt
        /// and Global.EndDt. The store is written first, and the Global field changes only when
        /// that write succeeds.
        /// </summary>
        private void UploadFpkj(object obj)
        {
            try
            {
                Fpkj[] models = obj as Fpkj[];
                if (models != null)
                {
                    Dictionary<string, DateTime> dictionary = new Dictionary<string, DateTime>();
                    string msg = "";
                    bool result = false;
                    if (!isTest)
                    {
                        result = XmlService.Instance.GetResponseForInvoiceListRequest(XmlBuilder.Instance.InvoiceListRequest(models), out dictionary, out msg);
                    }
                    else
                    {
                        foreach (Fpkj item in models)
                        {
                            // Test keys take the form code~number, with the issue time as the
                            // value.
                            dictionary.Add(item.fpdm + "~" + item.fphm, Convert.ToDateTime(item.kprq));
                        }
                        result = true;
                    }
                    if (result && dictionary.Count > 0)
                    {
                        testCount += dictionary.Count;
                        // Example: with a window from 10:00 to 10:30 and a batch timed 09:00 and
                        // 11:00, this earliest pass moves BeginDt to 09:00, and the latest pass
                        // below moves EndDt to 11:00.
                        DateTime begin = dictionary.OrderBy(d => d.Value).Select(d => d.Value).FirstOrDefault();

                        Taxpayerinfo tax = Global.SettingModel.ToTaxPayerInfo("", "");
                        if (begin < Global.BeginDt)
                        {
                            //判断是否修改数据成功再改变全局变量时间
                            if (SqliteHelper.Instance.AddOrUpdateMarkTime(tax, begin.ToString("yyyy-MM-dd HH:mm:ss"), Global.EndDt.ToString("yyyy-MM-dd HH:mm:ss")))
                            {
                                Global.BeginDt = begin;
                            }
                            Thread.Sleep(1);
                        }
                        else
                        {
                            if (begin > Global.EndDt)
                            {
                                //判断是否修改数据成功再改变全局变量时间
                                if (SqliteHelper.Instance.AddOrUpdateMarkTime(tax, Global.BeginDt.ToString("yyyy-MM-dd HH:mm:ss"), begin.ToString("yyyy-MM-dd HH:mm:ss")))
                                {
                                    Global.EndDt = begin;
                                }
                                Thread.Sleep(1);
                            }
                        }
                        // Repeats the same check with the latest time, so both ends of the batch
                        // are covered.
                        begin = dictionary.OrderByDescending(d => d.Value).Select(d => d.Value).FirstOrDefault();
                        if (begin < Global.BeginDt)
                        {
                            //判断是否修改数据成功再改变全局变量时间
                            if (SqliteHelper.Instance.AddOrUpdateMarkTime(tax, begin.ToString("yyyy-MM-dd HH:mm:ss"), Global.EndDt.ToString("yyyy-MM-dd HH:mm:ss")))
                            {
                                Global.BeginDt = begin;
                            }
                            Thread.Sleep(1);
                        }
                        else
                        {
                            if (begin > Global.EndDt)
                            {
                                //判断是否修改数据成功再改变全局变量时间
                                if (SqliteHelper.Instance.AddOrUpdateMarkTime(tax, Global.BeginDt.ToString("yyyy-MM-dd HH:mm:ss"), begin.ToString("yyyy-MM-dd HH:mm:ss")))
                                {
                                    Global.EndDt = begin;
                                }
                                Thread.Sleep(1);
                            }
                        }
                    }
                    else
                    {
                        // A failed upload or an empty response discards the whole remaining queue,
                        // not just this batch.
                        FpkjUploadQueue.Instance.ClearQueue();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.UploadFpkj error", ex);
            }
            finally
            {
                if (obj != null)
                {
                    Fpkj[] models = obj as Fpkj[];
                    if (models != null)
                    {
                        // The batch counts as done whether or not the upload succeeded.
                        Global.DoneUploadCount += models.Length;
                        LogHelper.WriteLog("CurrentThreadNo:" + Thread.CurrentThread.ManagedThreadId.ToString() + ",Time:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ",TotalDoneNum:" + Global.DoneUploadCount);
                    }
                }
            }
        }
        /// <summary>
        /// Sends voided invoices and widens the voided time window. Unlike UploadFpkj, it writes
        /// both bounds to the store in a single call, and only when at least one of them moved.
        /// </summary>
        private void UploadZfFpkj(Fpkj[] models)
        {
            try
            {
                string xml = XmlBuilder.Instance.ZfInvoiceListRequest(models);
                Dictionary<string, DateTime> dictionary = new Dictionary<string, DateTime>();
                string msg = "";
                if (XmlService.Instance.GetResponseForInvoiceListRequest(xml, out dictionary, out msg) && dictionary.Count > 0)
                {
                    testCount += dictionary.Count;
                    // The bounds come from the first and last keys in the dictionary's enumeration
                    // order; the times are not sorted.
                    string[] array = dictionary.Keys.ToArray<string>();
                    DateTime begin;
                    DateTime end;
                    if (dictionary.Count == 1)
                    {
                        begin = dictionary[array[0]];
                        end = dictionary[array[0]];
                    }
                    else
                    {
                        begin = dictionary[array[0]];
                        end = dictionary[array[array.Length - 1]];
                    }


                    bool changed1 = false;
                    bool changed2 = false;
                    if (begin < Global.ZfBeginDt)
                    {
                        changed1 = true;
                    }
                    else
                    {
                        // A bound that did not move is replaced by the current Global value, so
                        // the single write keeps it unchanged.
                        begin = Global.ZfBeginDt;
                    }
                    if (end > Global.ZfEndDt)
                    {
                        changed2 = true;
                    }
                    else
                    {
                        end = Global.ZfEndDt;
                    }
                    if (changed1 || changed2)
                    {
                        Taxpayerinfo tax = Global.SettingModel.ToTaxPayerInfo("", "");
                        if (SqliteHelper.Instance.AddOrUpdateZfMarkTime(tax, begin.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss")))
                        {
                            Global.ZfBeginDt = begin;
                            Global.ZfEndDt = end;
                        }
                    }
                    Thread.Sleep(1);
                }
                else
                {
                    // On failure or an empty response, the whole voided queue is cleared.
                    FpkjZfUploadQueue.Instance.ClearQueue();
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.UploadZfFpkj error", ex);
            }
            finally
            {
                // The batch counts as done whether or not the upload succeeded.
                Global.DoneUploadCount += models.Length;
                LogHelper.WriteLog("CurrentThreadNo:" + Thread.CurrentThread.ManagedThreadId.ToString() + ",Time:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ",TotalDoneNum:" + Global.DoneUploadCount);
            }
        }
        /// <summary>
        /// 用备份覆盖数据库
        /// </summary>
        private void RollBackDatabase()
        {
            // An empty main file is replaced from the backup. A non-empty one is copied over the
            // backup. A missing one is restored from the backup when a backup exists.
            try
            {
                if (File.Exists(Global.DatabasePath))
                {
                    FileInfo fileInfo = new FileInfo(Global.DatabasePath);
                    if (fileInfo.Length == 0)
                    {
                        LogHelper.WriteLog("database 0 kb,rollback:" + Global.DatabasePath);
                        if (File.Exists(Global.BackupDatabasePath))
                        {
                            File.Copy(Global.BackupDatabasePath, Global.DatabasePath, true);
                        }
                    }
                    else
                    {
                        File.Copy(Global.DatabasePath, Global.BackupDatabasePath, true);
                    }
                }
                else
                {
                    if (System.IO.File.Exists(Global.BackupDatabasePath))
                    {
                        File.Copy(Global.BackupDatabasePath, Global.DatabasePath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.RollBackDatabase出错!", ex);
            }
        }
        /// <summary>
        /// 备份数据库
        /// </summary>
        private void BackupDatabase()
        {
            try
            {
                if (File.Exists(Global.DatabasePath))
                {
                    FileInfo fileInfo = new FileInfo(Global.DatabasePath);
                    // An empty database file is never copied, so a truncated file cannot overwrite
                    // a good backup.
                    if (fileInfo.Length > 0)
                    {
                        File.Copy(Global.DatabasePath, Global.BackupDatabasePath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("IDC.BackupDatabase出错!", ex);
            }
        }


        #region 释放资源

        /// <summary>
        /// Dispose only sets this flag; it neither stops the threads nor resets the singleton.
        /// </summary>
        private bool m_disposed;

        public void Dispose()
        {
            // 此代码添加的目的是正确实现可处置模式。
            Dispose(true);
            // 防止派生类进行析构
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~IDC()
        {
            // Passes false, which this class treats the same as true.
            Dispose(false);
        }

        #endregion 释放资源
    }
}
