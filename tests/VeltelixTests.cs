/*
 * Exercises the veltelix uploader end to end: it saves settings, collects invoices from a copied
 * billing database, uploads them to a loopback EtimServer and checks the progress marks. It also
 * tests the request builder and reply parser on their own. All tests share one server and the
 * XmlService and SqliteHelper singletons, so UseStandIn must run before XmlService is first used.
 * The static constructor fixes process-wide configuration and database paths before any test runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Xml;
using EtimWebService;
using veltelix;
using veltelix.DbHelper;
using veltelix.Methods;
using veltelix.Model;
using veltelix.XmlHelper;
using Xunit;

namespace Tests
{
    // 006 (veltelix): settings, collection from the billing program's database, upload to the invoice
    // web service (stubs/EtimWebService on loopback), progress marks in DataBase\veltelix.db.
    public class VeltelixTests
    {
        // XmlService keeps the address it was created with, so every test shares one stand-in.
        private static readonly EtimServer Server = EtimServer.StartOnFreePort();

        /// <summary>
        /// Runs once before the class's first test, so the configuration swap and path fixes below
        /// are in place for every test.
        /// </summary>
        static VeltelixTests()
        {
            // Under Mono, the SOAP proxy's first use (System.Web.Services) switches the process to the web
            // configuration system, which doesn't read tests/app.config, so later tests lose their server
            // settings: make that first use here and put the application's configuration back.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var factory = typeof(ConfigurationManager).GetField("configFactory", BindingFlags.NonPublic | BindingFlags.Static);
            // Reading an app setting makes ConfigurationManager load its configuration system
            // before the fields are saved, so what gets saved is the application's own.
            string touch = ConfigurationManager.AppSettings["143URL"];
            // Either private field may be absent on a given runtime. It then reads as null, and
            // nothing is restored.
            object savedSystem = system?.GetValue(null), savedFactory = factory?.GetValue(null);
            // Creating and disposing the proxy counts as the first SOAP use; the lines after it
            // undo its effect on configuration.
            new veltelix.EtimWebService.EtimWebService().Dispose();
            if (savedSystem != null)
            {
                system.SetValue(null, savedSystem);
                factory?.SetValue(null, savedFactory);
            }

            // Global builds its paths as ApplicationBase + "DataBase\\...": on .NET the base ends with a
            // separator, under Mono's test domain it doesn't, so the tests give the paths it means.
            string appBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // With a base of .../bin/Debug, Global would build "...bin/DebugDataBase\veltelix.db",
            // so the three paths are rebuilt here with Path.Combine. A base that ends in a
            // separator leaves Global unchanged.
            if (!appBase.EndsWith("/") && !appBase.EndsWith("\\"))
            {
                Global.DatabasePath = DataBasePath("veltelix.db");
                Global.BackupDatabasePath = DataBasePath("veltelix_bak.db");
                Global.ConString = "Data Source=" + DataBasePath("veltelix.db") + ";Version=3;";
            }
        }

        private static void UseStandIn()
        {
            IDC idc = IDC.Instance;
            // Set before XmlService.Instance is first read, so the instance keeps this server's
            // address.
            Global.SettingModel.WebServiceUrl = Server.Url;
            XmlService service = XmlService.Instance;
        }

        private static string DataBasePath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase", name);
        }

        /// <summary>Writes issued invoices into the billing program's database (stubs/BillingDb/kprj.db).</summary>
        private static void BillingInvoices(string nsrsbh, int count, DateTime first, string voidedOn)
        {
            // Overwrites the working copy with the template on each call, so rows from an earlier
            // call are dropped.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BillingDb", "kprj.db"), DataBasePath("kprj.db"), true);
            using (var conn = new SQLiteConnection("Data Source=" + DataBasePath("kprj.db") + ";Version=3;"))
            {
                conn.Open();
                for (int i = 0; i < count; i++)
                {
                    var cmd = new SQLiteCommand("insert into fpkj (fpzldm, fpdm, fphm, kprq, xf_nsrsbh, zfbz, zfrq) values ('0', '1100', @fphm, @kprq, @nsrsbh, @zfbz, @zfrq)", conn);
                    // Invoice numbers are 1-based and zero-padded to eight digits: i = 0 gives
                    // 00000001, and i = 100 gives 00000101.
                    cmd.Parameters.AddWithValue("@fphm", (i + 1).ToString("D8"));
                    // Issue times are one minute apart, so the last of n invoices falls n - 1
                    // minutes after first.
                    cmd.Parameters.AddWithValue("@kprq", first.AddMinutes(i).ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@nsrsbh", nsrsbh);
                    // Only the first invoice can be voided, and only when voidedOn is given. The
                    // others get N and a null void time.
                    cmd.Parameters.AddWithValue("@zfbz", i == 0 && voidedOn != null ? "Y" : "N");
                    cmd.Parameters.AddWithValue("@zfrq", i == 0 ? voidedOn : null);
                    cmd.ExecuteNonQuery();
                    cmd = new SQLiteCommand("insert into fpkjmx (fpdm, fphm, fpmxxh, spmc, je, qdbz) values ('1100', @fphm, '1', 'goods', '10.00', 'N')", conn);
                    cmd.Parameters.AddWithValue("@fphm", (i + 1).ToString("D8"));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void SavedSettingsThenCollectedInvoicesAreUploadedInBatchesAndMarkedInTheDatabase()
        {
            UseStandIn();
            using (var conn = new SQLiteConnection("Data Source=" + DataBasePath("veltelix.db") + ";Version=3;"))
            {
                conn.Open();
                // Empties the marks and taxpayer rows so that upload ranges from earlier runs
                // don't exclude the invoices inserted below.
                new SQLiteCommand("delete from fpkjmark; delete from taxpayerinfo;", conn).ExecuteNonQuery();
            }
            var sm = new SettingModel { WebServiceUrl = Server.Url, TaxpayerCode = "91110000TEST0001", TaxpayerName = "Test Co", TaxpayerAlias = "T", DeviceNo = "661234567890", IsAuto = "0", Interval = 10 };
            // SetSettingsEx returns an empty string on success and stores the taxpayer, which
            // receives a sequence number.
            Assert.Equal("", IDC.Instance.SetSettingsEx(sm));
            Taxpayerinfo stored = SqliteHelper.Instance.GetTaxpayerInfoModel(sm.ToTaxPayerInfo("", ""));
            Assert.NotNull(stored);
            Assert.False(string.IsNullOrEmpty(stored.TaxpayerSeq));

            var first = new DateTime(2026, 1, 1, 8, 0, 0);
            // Writes 101 invoices one minute apart from 08:00; the first is also voided.
            BillingInvoices(sm.TaxpayerCode, 101, first, "2026-02-01 10:00:00");
            // What the collect thread does once the device matches the settings.
            Global.GetTimes(Global.SettingModel.ToTaxPayerInfo("", ""));
            // The counters are reset because Begin only adds to NeedUploadCount, and the upload
            // only raises DoneUploadCount.
            Global.NeedUploadCount = 0;
            Global.DoneUploadCount = 0;
            CollectDataMethods.Instance.Begin(1, sm.DeviceNo, sm.TaxpayerCode);
            // Begin queues the 101 issued invoices and, separately, queues invoice 00000001 again
            // as a voided one, counting each.
            Assert.Equal(102, Global.NeedUploadCount); // 101 issued, one of them also voided

            Assert.Equal("", IDC.Instance.StartEx());
            // Waits up to 300 × 100 ms, about 30 seconds, for the upload to work through both
            // queues.
            for (int i = 0; i < 300 && Global.DoneUploadCount < Global.NeedUploadCount; i++)
                Thread.Sleep(100);
            Assert.Equal(Global.NeedUploadCount, Global.DoneUploadCount);
            // Server.Invoices is keyed "code~number" and holds the last business received for each
            // key, so 101 keys means every issued invoice arrived.
            Assert.Equal(101, System.Linq.Enumerable.Count(Server.Invoices.Keys, k => k.StartsWith("1100~")));
            Assert.Equal("InvoiceInfoCancel", Server.Invoices["1100~00000001"]); // sent again, voided, after the issued ones

            string[] marks = SqliteHelper.Instance.GetFpkjTime(sm.ToTaxPayerInfo("", ""));
            // The marks hold the issued range first, from the earliest issue time (08:00) to the
            // latest (100 minutes later). The voided range follows, here both ends at the first
            // invoice's issue time.
            Assert.Equal("2026-01-01 08:00:00", marks[0]);
            Assert.Equal(first.AddMinutes(100).ToString("yyyy-MM-dd HH:mm:ss"), marks[1]);
            Assert.Equal("2026-01-01 08:00:00", marks[2]); // the voided invoice, marked by its invoice date
            Assert.Equal("2026-01-01 08:00:00", marks[3]);
        }

        [Fact]
        public void AddingAnExistingSysparaKeyLeavesLaterWritesCommitted()
        {
            string connString = "Data Source=" + DataBasePath("veltelix.db") + ";Version=3;";
            // Reads through its own connection, so the value is what the database file holds,
            // apart from SqliteHelper's connection.
            Func<string> stored = () =>
            {
                using (var conn = new SQLiteConnection(connString))
                {
                    conn.Open();
                    return (string)new SQLiteCommand("select value from syspara where key='webserviceurl'", conn).ExecuteScalar();
                }
            };
            string original = stored();
            try
            {
                // The key is the table's primary key, so the insert fails and returns 0.
                Assert.Equal(0, SqliteHelper.Instance.AddSyspara(new Syspara { key = "webserviceurl", value = "x" }));
                // Returns 1 for the one row changed. Reading it back through a new connection
                // shows the write was committed after the failed insert.
                Assert.Equal(1, SqliteHelper.Instance.UpdateSysparaWebservice("http://127.0.0.1:1/changed"));
                Assert.Equal("http://127.0.0.1:1/changed", stored());
            }
            finally
            {
                // Puts the original URL back so later tests read the same setting.
                SqliteHelper.Instance.UpdateSysparaWebservice(original);
            }
        }

        [Fact]
        public void InvoiceRequestCarriesTheInvoiceItsItemsAndTheDeviceType()
        {
            var fpkj = new Fpkj { fpzldm = "0", fpdm = "1100", fphm = "00000001", kprq = "2026-01-01 08:00:00", gf_nsrmc = "A&B" };
            fpkj.FpkjmxItems.Add(new Fpkjmx { fpmxxh = "1", spmc = "goods", qdbz = "N" });
            fpkj.FpkjqdItems.Add(new Fpkjmx { fpmxxh = "2", spmc = "list" });
            // The device type comes from Global.CurrentType: Skp is written as SKSBLX 1 below.
            Global.CurrentType = (int)DBType.Skp;
            var envelope = new XmlDocument();
            envelope.LoadXml(XmlBuilder.Instance.InvoiceListRequest(new[] { fpkj }));
            Assert.Equal("InvoiceInfoUpload", envelope.SelectSingleNode("/root/head/business").InnerText);
            string content = envelope.SelectSingleNode("/root/body/content").InnerText;
            var inner = new XmlDocument();
            // The content node holds a separate XML document as text. Everything up to and
            // including its declaration's "?>" is cut off before loading.
            inner.LoadXml(content.Substring(content.IndexOf("?>") + 2));
            XmlNode invoice = inner.SelectSingleNode("/InvoiceList/Invoice");
            Assert.Equal("1100", invoice.SelectSingleNode("FPDM").InnerText);
            Assert.Equal("A&B", invoice.SelectSingleNode("GF_NSRMC").InnerText);
            Assert.Equal("1", invoice.SelectSingleNode("SKSBLX").InnerText);
            Assert.Equal("goods", invoice.SelectSingleNode("InvoiceItemList/InvoiceItem/SPMC").InnerText);
            Assert.Equal("N", invoice.SelectSingleNode("InvoiceItemList/InvoiceItem/QDBZ").InnerText);
            Assert.Equal("list", invoice.SelectSingleNode("InvoiceQDList/InvoiceItem/SPMC").InnerText);
            // List items carry no QDBZ element, unlike ordinary items.
            Assert.Null(invoice.SelectSingleNode("InvoiceQDList/InvoiceItem/QDBZ"));
            // The cancel request differs in its business element; splitting on the business tags
            // gives that element's text at index 1.
            Assert.Equal("InvoiceInfoCancel", XmlBuilder.Instance.ZfInvoiceListRequest(new[] { fpkj }).Split(new[] { "<business>", "</business>" }, StringSplitOptions.None)[1]);
        }

        [Fact]
        public void FailureRepliesGiveTheServersMessageOrLeaveTheInvoiceOut()
        {
            UseStandIn();
            // A head returnCode other than 0000: false, and the server's message.
            string request = XmlBuilder.Instance.GetSysTimeRequest();
            Dictionary<string, DateTime> dict;
            string msg;
            Assert.False(XmlService.Instance.GetResponseForInvoiceListRequest(request, out dict, out msg));
            Assert.Contains("GetSysTime", msg);
            Assert.Empty(dict);

            // An invoice rejected in the InvoiceList reply is left out; the call itself succeeds.
            var good = new Fpkj { fpzldm = "0", fpdm = "3100", fphm = "00000001", kprq = "2026-03-01 09:00:00" };
            // An empty issue date makes the server reject this invoice in its reply.
            var bad = new Fpkj { fpzldm = "0", fpdm = "3100", fphm = "00000002", kprq = "" };
            Assert.True(XmlService.Instance.GetResponseForInvoiceListRequest(XmlBuilder.Instance.InvoiceListRequest(new[] { good, bad }), out dict, out msg));
            // Only the accepted invoice appears in the result, keyed "code~number".
            Assert.Equal(new[] { "3100~00000001" }, dict.Keys);
        }
    }
}
