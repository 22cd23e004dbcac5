/*
 * Covers what MainWindow relies on below its WPF layer. This is the swap from the guest token to a
 * user token after login and back on logout, the unread counts behind its badges, and the
 * online-service provider lookup. Each test seeds its own data on the shared platform server or in
 * the local Notice table and restores the static login info it changes. The server's Facilitators
 * list is changed only under its lock and is cleared again at the end of the test that fills it.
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
using DALMEVIA.VALMENO.MainApp;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What runs beneath 007's MainWindow (WPF doesn't run here): the tokens after a native login, the
    /// unread badges (RefreshMessage) and the online-service window's providers.
    /// </summary>
    [Collection("bll")]
    public class MainWindowTests
    {
        static PlatformServer.PlatformServer Server
        {
            get { return ConfiguredPlatformServer.Instance; }
        }

        [Fact]
        public void NativeLoginHoldsTheUsersTokensAndLogoutGoesBackToTheGuests()
        {
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Server.AddPerson(user, "id-" + user, "abc123", "张三");
            NetRequestHelper.getJWT();
            // The token held after getJWT with no user is kept as the guest token to compare
            // against.
            string guest = UserAndSoftInfo.currentAccessJWT;

            // IndividualUserLogin.login, then MainWindow.ShowMainPanel's getJWT(USER_ID).
            tiripPackage reply;
            LoginSuccessInfo info = MainAppAccountTests.LogIn(user, "abc123", out reply);
            // getJWT with the user id replaces the held token with one for that user, and the
            // server must accept it as valid.
            NetRequestHelper.getJWT(info.USER_ID);
            string mine = UserAndSoftInfo.currentAccessJWT;
            Assert.NotEqual(guest, mine);
            Assert.True(Server.CheckAccessToken(mine));

            // ApplyLogout: logout, then SetCurrentUserToGest reads the saved guest pair back.
            string logout = NetRequestHelper.SendAutoJsonRequest(GlobalManager.instance.get143APIUrl("logout"), SystemHelper.getSign(""), 10 * 1000);
            // logout answers status 200, after which the server no longer accepts the user's
            // token.
            Assert.Equal("200", (string)JObject.Parse(logout)["status"]);
            Assert.False(Server.CheckAccessToken(mine));
            // readJWT gives back the guest pair, not the user's, so setting it as current restores
            // the guest session. The navigation request then succeeds with it.
            JWTDataModel saved = SystemHelper.readJWT();
            Assert.Equal(guest, saved.accessToken);
            UserAndSoftInfo.currentAccessJWT = saved.accessToken;
            UserAndSoftInfo.currentRefreshJWT = saved.refreshToken;
            string nav = MainAppNavListTests.GetNavList(GlobalManager.instance.get143APIUrl("getNavList"));
            Assert.Equal("200", (string)JObject.Parse(nav)["status"]);
        }

        [Fact]
        public void UnreadBadgesCountTheUsersCurrentUnreadNoticesByType()
        {
            string user = "rm-" + Guid.NewGuid(), tax = "91110000RM";
            NoticeControlBll bll = new NoticeControlBll();
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            try
            {
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { USER_ID = user, TAXPAYERID = tax };
                // (type, days in effect): notices 0 0 0 (one then read), to-do 1 and an expired one, no message.
                var rows = new[] { new { type = 0, days = 30 }, new { type = 0, days = 30 }, new { type = 0, days = 30 }, new { type = 1, days = 30 }, new { type = 1, days = -1 } };
                List<string> ids = new List<string>();
                foreach (var r in rows)
                {
                    ids.Add(Guid.NewGuid().ToString());
                    bll.AddNotice(new NoticeModel()
                    {
                        ID = ids.Last(), TITLE = "通知", CONTENT = "内容", ReadNotice = "0", INFOTYPE = r.type, ISSHOW = "0",
                        UPDATE_DATE = "2020-01-01 00:00:00", EFFECTIVE_DATE = DateTime.Now.AddDays(r.days).ToString("yyyy-MM-dd HH:mm:ss"),
                    }, user, tax);
                }
                // A type-2 notice for a different user must not count for this user.
                bll.AddNotice(new NoticeModel() { ID = Guid.NewGuid().ToString(), CONTENT = "", ReadNotice = "0", INFOTYPE = 2, EFFECTIVE_DATE = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss") }, "other-" + user, tax);
                // Marking the third type-0 notice read leaves two unread.
                bll.ReadFlag(ids[2]);

                // MainWindow.RefreshMessage's counts, in SetUnReadMessageCout's order.
                Assert.Equal(new[] { 2, 1, 0 }, new[] { 0, 1, 2 }.Select(t => bll.UnreadNotice(t, user, tax).Count));
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                // Both this user's rows and the other user's row are deleted.
                dal.ExecuteNonQuery("delete from Notice where USERID in (@u, @o)", new IDataParameter[] { new SQLiteParameter("@u", user), new SQLiteParameter("@o", "other-" + user) });
            }
        }

        [Fact]
        public void OnlineServiceWindowGetsTheFirstProviderTheServerHas()
        {
            string status;
            // Clearing first, under the server's lock, makes sure no provider left by another test
            // is present.
            lock (Server.Facilitators) Server.Facilitators.Clear();
            NetRequestHelper.getJWT();

            // SelLocalAppFormViewModel with no provider set up: the "not established" panel, not the network fault.
            Assert.Null(AppBLL.GetAppFacilitator("1", out status));
            // With no provider the result is null but status is netok, which tells an empty answer
            // apart from a network fault.
            Assert.Equal("netok", status);

            lock (Server.Facilitators)
            {
                // Two providers are added, and the first one's fields come back, so the lookup
                // takes the first entry. The second has no URL or size.
                Server.Facilitators.Add(new { facilitatorName = "甲服务商", phone = "010-1", serviceUrl = "http://127.0.0.1/kefu", windowWidth = 800, windowHeigth = 600 });
                Server.Facilitators.Add(new { facilitatorName = "乙服务商", phone = "010-2" });
            }
            FacilitatorModel f = AppBLL.GetAppFacilitator("1", out status);
            Assert.Equal("甲服务商", f.facilitatorName);
            Assert.Equal("http://127.0.0.1/kefu", f.serviceUrl);
            Assert.Equal(800, f.windowWidth);
            // Cleared so later tests see no providers.
            lock (Server.Facilitators) Server.Facilitators.Clear();
        }
    }
}
