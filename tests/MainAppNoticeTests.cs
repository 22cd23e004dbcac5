/*
 * Checks the unread popup notices the notice window loads. Rows are added for a random user, the
 * list is filtered by popup type and read state, and a read is reported to the platform server.
 * The test swaps in its own login info and RequestDataHelper's server URL, then resets both and
 * deletes its Notice rows in finally. The collection bll keeps it from running at the same time as
 * MainWindowTests, which changes the same static login info.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using Xunit;

namespace Tests
{
    /// <summary>007 Notice/NotificationMessage: the unread popup list it loads, closing it, and reading a notice (its BLL calls).</summary>
    [Collection("bll")]
    public class MainAppNoticeTests
    {
        private readonly IDAL dal = GlobalManager.instance.GetLocalDAL();

        [Fact]
        public void UnreadPopupsLeaveTheListWhenClosedOrRead()
        {
            // Random values keep this user's rows apart from other tests, and other and popup are
            // the two notice ids.
            string user = "nm-user-" + Guid.NewGuid(), other = Guid.NewGuid().ToString(), popup = Guid.NewGuid().ToString();
            NoticeControlBll bll = new NoticeControlBll();
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            try
            {
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { USER_ID = user, USER_NAME = "张三", TAXPAYERID = "TAX1" };
                // SetReadNew posts through RequestDataHelper, so its server URL is pointed at the
                // running platform server.
                RequestDataHelper.ServerUrl = ConfiguredPlatformServer.Instance.Url;
                foreach (var n in new[] { new { id = other, type = "other" }, new { id = popup, type = "0" } })
                    bll.AddNotice(new NoticeModel()
                    {
                        ID = n.id, TITLE = "通知", SUMMARY = "摘要", CONTENT = "内容", ReadNotice = "0", INFOTYPE = 2, ISSHOW = "0", popupType = n.type,
                        CREATE_DATE = "2020-01-01 00:00:00", UPDATE_DATE = "2020-01-01 00:00:00", EFFECTIVE_DATE = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"),
                    }, user, "TAX1");
                // Both new notices are unread and not yet shown, so both popup types come back.
                Assert.Equal(new[] { "0", "other" }, bll.getNoticeListUnreadAndisShow(user, "TAX1").Select(n => n.popupType).OrderBy(t => t));

                // Window_Closing: the plain popups are shown once; the "other" ones stay for the window.
                bll.SetIsShow(user);
                // After SetIsShow only the 'other' notice remains, and Assert.Single fails on zero
                // or several.
                Assert.Equal(other, Assert.Single(bll.getNoticeListUnreadAndisShow(user, "TAX1")).ID);

                // lblSummary: flagged read locally, reported to the server.
                bll.ReadFlag(other);
                string error;
                // The call must return true, which the test takes as the server having accepted
                // the read.
                Assert.True(bll.SetReadNew("张三", other, user, "", "", "127.0.0.1", "TAX1", out error));
                Assert.Empty(bll.getNoticeListUnreadAndisShow(user, "TAX1"));
                // The server's record of reads for this user must now include the notice.
                Assert.Contains(other, ConfiguredPlatformServer.Instance.NoticesReadBy(user));
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                // ServerUrl is reset to null, not to whatever it held before.
                RequestDataHelper.ServerUrl = null;
                dal.ExecuteNonQuery("delete from Notice where USERID=@u", new IDataParameter[] { new SQLiteParameter("@u", user) });
            }
        }
    }
}
