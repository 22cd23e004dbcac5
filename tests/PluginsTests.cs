/*
 * Drives the BLL's notice, lottery and system-parameter calls against the shared
 * ConfiguredPlatformServer instance, then checks both the client's answers and what the server
 * recorded. Each test swaps UserAndSoftInfo.loginReturnInfo for a fresh user and puts the old
 * value back in finally, because other tests in the collection read the same static login. Notice
 * rows reach the local database through the BLL and are deleted by user afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using Xunit;
using Stand = PlatformServer.PlatformServer;

namespace Tests
{
    /// <summary>017 feedback and 018 notice window: the BLL calls they make, as they make them
    /// (the WPF views themselves don't run under Mono). They change the shared login, so they run with the BLL tests.</summary>
    [Collection("bll")]
    public class PluginsTests
    {
        /// <summary>
        /// Local database, used here only to remove this test's Notice rows during cleanup.
        /// </summary>
        private readonly IDAL dal = GlobalManager.instance.GetLocalDAL();

        internal static IDataParameter[] SqlParams(params object[] nv)
        {
            List<IDataParameter> ps = new List<IDataParameter>();
            for (int i = 0; i < nv.Length; i += 2) ps.Add(new SQLiteParameter((string)nv[i], nv[i + 1]));
            return ps.ToArray();
        }

        [Fact]
        public void PagingThroughNoticesReportsEachReadAndFlagsItLocally()
        {
            // A GUID in the user id keeps this run's notices apart from rows left by other runs,
            // and lets cleanup delete exactly these.
            string user = "pl-user-" + Guid.NewGuid();
            NoticeControlBll bll = new NoticeControlBll();
            Stand server = ConfiguredPlatformServer.Instance;
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            try
            {
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { USER_ID = user };
                // Points the client's requests at the loopback server; it is reset to null in
                // finally.
                RequestDataHelper.ServerUrl = server.Url;
                List<string> ids = new List<string> { Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
                foreach (string id in ids)
                    bll.AddNotice(new NoticeModel()
                    {
                        ID = id, TITLE = "通知", CONTENT = "内容", ReadNotice = "0", INFOTYPE = 0, ISSHOW = "0", popupType = "0",
                        CREATE_DATE = "2020-01-01 00:00:00", UPDATE_DATE = "2020-01-01 00:00:00", EFFECTIVE_DATE = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"),
                    }, user, "TAX1");
                // Both notices start unread for this user and product before any page is shown.
                Assert.Equal(2, bll.getNoticeListUnread(user, "TAX1").Count);

                // ShowNotice.LoadPage, page by page: report the read; only when the server took it, flag it locally.
                foreach (string id in ids)
                {
                    string faileInfo;
                    // SetReadNew reports the read to the server first, and ReadFlag then marks the
                    // local row, so a report that returned false would leave the notice unread
                    // locally.
                    Assert.True(bll.SetReadNew("张三", id, user, "0", "", "127.0.0.1", "TAX1", out faileInfo));
                    bll.ReadFlag(id);
                }
                // The server holds the reads in the order they were sent, matching the ids list.
                Assert.Equal(ids, server.NoticesReadBy(user));
                Assert.Empty(bll.getNoticeListUnread(user, "TAX1"));

                string msg;
                // An empty notice id makes SetReadNew return false and set its out message.
                Assert.False(bll.SetReadNew("张三", "", user, "0", "", "127.0.0.1", "TAX1", out msg));
                Assert.Equal("缺少通知或用户", msg);
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                RequestDataHelper.ServerUrl = null;
                dal.ExecuteNonQuery("delete from Notice where USERID=@u", SqlParams("@u", user));
            }
        }

        [Fact]
        public void LotteryDrawsUntilNoneAreLeftAndAddsThePrizesPoints()
        {
            Stand server = ConfiguredPlatformServer.Instance;
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            string user = "pl-user-" + Guid.NewGuid();
            try
            {
                // Allows two draws per person within a week-long window. The award list is
                // replaced so that draws can only land on the two prizes below.
                server.LotterySettings = new Stand.LotteryRuleData { lotteryNumber = 2, lotteryRule = "每人两次", lotteryStartDate = DateTime.Today, lotteryEndDate = DateTime.Today.AddDays(7) };
                server.LotteryAwards.Clear();
                server.LotteryAwards.AddRange(new[] { new Stand.LotteryAward { id = "1", awardName = "10积分", awardScore = 10 }, new Stand.LotteryAward { id = "2", awardName = "20积分", awardScore = 20 } });
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { USER_ID = user, ORGID = "" };

                // PanelChoujiang: the rule, the prizes and my draws left; then draws while any are left.
                LotterySetAwardReturnModel set = LotteryBLL.GetLotterySetAward();
                Assert.Equal(2, set.LotterySet.lotteryNumber);
                Assert.Equal(new[] { "10积分", "20积分" }, set.lotteryAwardList.Select(a => a.awardName));
                Assert.Empty(set.lotteryWinList);

                List<string> won = new List<string>();
                // left is the number of draws the server should report as remaining after each
                // draw: 1 after the first and 0 after the second. The win list grows by one each
                // time.
                for (int left = 1; left >= 0; left--)
                {
                    LotteryResultReturnModel r = LotteryBLL.GetLotteryResult();
                    Assert.Equal(left, r.lotteryCan);
                    Assert.True(set.lotteryAwardList.FindIndex(a => a.awardName == r.awardName) > -1);
                    won.Add(r.awardName);
                    Assert.Equal(won.Count, r.lotteryWinList.Count);
                }
                // A third draw, with none left, returns no award and still reports 0 remaining.
                LotteryResultReturnModel none = LotteryBLL.GetLotteryResult();
                Assert.Null(none.awardName);
                Assert.Equal(0, none.lotteryCan);

                UserIntegralReturnModel points = UserBLL.GetScoreRecordList();
                Assert.Equal("SUCCESS", points.type);
                // The personal score is the sum of the prizes won, returned as a string. A 10 and
                // a 20 give "30"; two 20s give "40".
                Assert.Equal(won.Sum(w => w == "10积分" ? 10 : 20).ToString(), points.data.personalIntegral);
                Assert.Contains(LotteryBLL.GetLotteryWinList(), w => w.winUserid == user && w.winName == won[0]);
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                // Only the settings are reset here; the award list keeps the two prizes added
                // above.
                server.LotterySettings = null;
            }
        }

        [Fact]
        public void FeedbackAddressComesFromTheServicesNameParameter()
        {
            Stand server = ConfiguredPlatformServer.Instance;
            NetRequestHelper.getJWT();
            server.SetSystemParam("servicesName", "http://127.0.0.1:18143/svc/");
            // PanelAdvise.Goto: "{servicesName}feedback/index.aspx?..."; no parameter, no page.
            Assert.Equal("http://127.0.0.1:18143/svc/", LoginBLL.GetSysParamValue("servicesName"));
            // A parameter the server doesn't have comes back as an empty string, not null. The
            // random suffix keeps this name unset.
            Assert.Equal("", LoginBLL.GetSysParamValue("pl-no-such-" + Guid.NewGuid()));
        }
    }
}
