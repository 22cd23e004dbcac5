/*
 * Checks the tax-disk records and the timer setting the certificate detection service reads. The
 * first test reports a disk with the same HTTP GET the device poll sends to the configured
 * platform server. It then reads that disk, deletes it and reads it again through TaxDiscBLL. The
 * second test seeds taxpayer and taxdisc rows under a random suffix, runs the password update and
 * removes the rows in finally. The third reads the timer system parameter from the local database.
 */
using System;
using System.Data;
using CertificateDetectionService.Model;
using CertificateDetectionService.TaxDiskServiceBLL;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.Framework;
using Xunit;

namespace Tests
{
    // 012 CertificateDetectionService: what runs under Mono beneath its WPF window (MainWindow, which holds the
    // socket server and the timers, can't load here): the server record of a disk and the timed upload's interval.
    // With the device stand-ins answering no device, 009's DriveCheckHelper never sends on port 1113, so that
    // exchange isn't run here.
    public class CertificateServiceTests
    {
        [Fact]
        public void DiskReportedToTheServerIsFoundByItsNumberUntilDeleted()
        {
            // Reading Instance starts the platform server on first use, so this line makes sure it
            // is listening before the GET.
            Assert.NotNull(ConfiguredPlatformServer.Instance);
            // What the device poll sends when a disk comes (MainWindow.UploadTaxInformation).
            string webUrl = string.Format("willConnect?nsrsbh={0}&type={1}&ip={2}&pwd={3}&sbh={4}&port={5}", "91110000TEST0012", 2, "127.0.0.1", "12345678", "661200000012", "1113");
            NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("Business/CertificateInformationSBUP.ashx"), webUrl);

            var bll = new TaxDiscBLL();
            // The lookup takes the disk number first and the taxpayer second. The same disk number
            // under another taxpayer gives null, so a record is found only by the pair.
            TaxdiscModel disc = bll.GetTaxDiscByDiscId("661200000012", "91110000TEST0012");
            Assert.NotNull(disc);
            Assert.Equal("91110000TEST0012", disc.TaxpayerId);
            Assert.Equal("2", disc.DiscType);
            Assert.Equal("12345678", disc.CertificatePwd);
            Assert.Null(bll.GetTaxDiscByDiscId("661200000012", "91110000OTHER"));

            // Delete reports true when a row went. A second delete of the same pair gives false
            // rather than throwing.
            Assert.True(bll.DelTaxDiscByDiscNo("661200000012", "91110000TEST0012"));
            Assert.Null(bll.GetTaxDiscByDiscId("661200000012", "91110000TEST0012"));
            Assert.False(bll.DelTaxDiscByDiscNo("661200000012", "91110000TEST0012"));
        }

        [Fact]
        public void UpdatingTheDiskPasswordChangesTheLocalRowOfTheTaxpayer()
        {
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // An 8-character slice of a new GUID keeps taxpayer and narsbh unique to this run, so
            // the cleanup deletes only these rows.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8), taxpayer = "T-" + id, narsbh = "N-" + id;
            try
            {
                dal.ExecuteNonQuery("insert into taxpayer(taxpayerid, narsbh) values(@t, @n)", PluginsTests.SqlParams("@t", taxpayer, "@n", narsbh));
                // The disc row is linked by TaxpayerId, but UpdateTaxdiscPwd is called with
                // narsbh, so the update has to reach the disc through the taxpayer row.
                dal.ExecuteNonQuery("insert into taxdisc(TaxpayerId, pwd, isuploaded) values(@t, 'old', '1')", PluginsTests.SqlParams("@t", taxpayer));

                Assert.True(new TaxDiscBLL().UpdateTaxdiscPwd("new", narsbh));

                DataRow row = dal.ExecuteDataRow("select pwd, isuploaded from taxdisc where TaxpayerId=@t", PluginsTests.SqlParams("@t", taxpayer));
                // Besides the password, the update is expected to turn isuploaded from '1' to '0'.
                Assert.Equal(new[] { "new", "0" }, new[] { row["pwd"].ToString(), row["isuploaded"].ToString() });
            }
            finally
            {
                // taxdisc is cleared before taxpayer, undoing the inserts in reverse order.
                dal.ExecuteNonQuery("delete from taxdisc where TaxpayerId=@t", PluginsTests.SqlParams("@t", taxpayer));
                dal.ExecuteNonQuery("delete from taxpayer where taxpayerid=@t", PluginsTests.SqlParams("@t", taxpayer));
            }
        }

        [Fact]
        public void TimedUploadIntervalIsTheLocalTimerParameter()
        {
            // The shipped database holds 300 under the key timer. An unknown key gives null rather
            // than an empty model.
            SystemParameterModel timer = new SystemParameterBLL().GetSystemParameterByKey("timer");
            Assert.Equal("300", timer.P_VALUE);
            Assert.Null(new SystemParameterBLL().GetSystemParameterByKey("no-such-key"));
        }
    }
}
