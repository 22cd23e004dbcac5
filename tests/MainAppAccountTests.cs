/*
 * Drives the main app's account flows (login, registration, password recovery and manager login)
 * through the BLL calls and reply parsing the screens use, against the server from
 * ConfiguredPlatformServer. It also covers the tax-news columns read from the local Information
 * table and the tax-disk password kept on the server. The helpers LogIn, Register and ManagerLogIn
 * return null when the reply code is not their success code, and they hand back the raw reply so
 * tests can check its message. Each test seeds its own user, mobile, company, area or disk with a
 * GUID or a clock-based value.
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
using Xunit;

namespace Tests
{
    /// <summary>
    /// 007 main app's account screens (IndividualUserLogin, RegPage, ModifyPassword) through the BLL calls
    /// they make, against the platform stand-in tests/app.config points the client at.
    /// </summary>
    public class MainAppAccountTests
    {
        /// <summary>
        /// Every test here talks to the one platform server shared with the other test classes.
        /// </summary>
        static PlatformServer.PlatformServer Server
        {
            get { return ConfiguredPlatformServer.Instance; }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so this check repeats every time, but only
        /// the first one starts the server.
        /// </summary>
        public MainAppAccountTests()
        {
            // The stand-in runs before a test's first call.
            Assert.NotNull(Server);
        }

        /// <summary>IndividualUserLogin's call; the reply read as it reads it.</summary>
        internal static LoginSuccessInfo LogIn(string user, string password, out tiripPackage reply)
        {
            LoginBLL bll = new LoginBLL();
            string key;
            // ChekedLogin posts to the configured login URL with the fixed taxpayer number
            // 91110000A1 and returns the raw XML reply. The key it gives back through out is what
            // StringConvertXML needs to read the content.
            string ret = bll.ChekedLogin(user, password, "91110000A1", GlobalManager.instance.GetServerUrl(Constants.LoginUrl), "127.0.0.1", out key);
            reply = XmlHelper.DESerializer<tiripPackage>(ret);
            // Only returnCode '0000' counts as success. Any other code yields null, while reply
            // still carries the server's message.
            return reply.returnState.returnCode == "0000" ? bll.StringConvertXML(ret, Constants.LoginReturnDataType_1, key) : null;
        }

        /// <summary>RegPage.Register: a new person by mobile number; returns the USER_ID the server gives.</summary>
        internal static string Register(string mobile, string password, out tiripPackage reply)
        {
            UserRegInfo reg = new UserRegInfo { REGTYPE = "1", MOBILE = mobile, USERPWD = password, REALNAME = "王五", ISPERSONAL = "1" };
            string aes = "";
            // The registration is serialized to XML and posted under USER_REGISTER, and PostData
            // fills aes for the decryption below.
            reply = CommonBLL.PostData(XmlHelper.Serializer(reg), ConstUtil.USER_REGISTER, ref aes);
            if (reply.returnState.returnCode != ConstUtil.SERVICE_CODE_SUCCESS)
            {
                return null;
            }
            // The business content is AES-decrypted with the lower-cased aes key, then
            // deserialized to read USER_ID.
            return XmlHelper.DESerializer<ManageUserRegInfo>(EncryptHelper.AESDecrypt(reply.businessContent, aes.ToLower())).USER_ID;
        }

        internal static string NewMobile()
        {
            // The mobile is 139 plus the last eight digits of the clock ticks, zero-padded. For
            // example, ticks ending in 00012345 give 13900012345.
            return "139" + (DateTime.Now.Ticks % 100000000).ToString("D8");
        }

        [Fact]
        public void LoginGivesTheUserAndAWrongPasswordIsRefused()
        {
            // A ten-character GUID slice keeps the user name unique on the shared server.
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // AddPerson puts the user on the server directly with id 'id-'+user and password
            // abc123, so the login below needs no registration call.
            Server.AddPerson(user, "id-" + user, "abc123", "张三");
            // The token is fetched first so the login request goes out with one.
            NetRequestHelper.getJWT();

            tiripPackage reply;
            LoginSuccessInfo info = LogIn(user, "abc123", out reply);
            // USER_ID and USER_NAME come from what AddPerson stored, and TAXPAYERID echoes the
            // number LogIn sends.
            Assert.Equal("id-" + user, info.USER_ID);
            Assert.Equal(user, info.USER_NAME);
            Assert.Equal("91110000A1", info.TAXPAYERID);

            // A wrong password gives a non-success code, so LogIn returns null, and the reply
            // still holds a message.
            Assert.Null(LogIn(user, "nope99", out reply));
            Assert.False(string.IsNullOrEmpty(reply.returnState.returnMessage));
        }

        [Fact]
        public void RegisteredPersonLogsInAndCannotRegisterTwice()
        {
            string mobile = NewMobile();
            NetRequestHelper.getJWT();
            tiripPackage reply;
            string id = Register(mobile, "abc123", out reply);
            Assert.False(string.IsNullOrEmpty(id));
            // Logging in with the mobile as the user name gives back the id that registration
            // returned.
            Assert.Equal(id, LogIn(mobile, "abc123", out reply).USER_ID);

            // A second registration with the same mobile fails even with another password.
            Assert.Null(Register(mobile, "xyz789", out reply));
            Assert.False(string.IsNullOrEmpty(reply.returnState.returnMessage));
        }

        [Fact]
        public void ForgottenPasswordIsSetAnewByMobileAndAnEmptyOneIsRefused()
        {
            string mobile = NewMobile();
            NetRequestHelper.getJWT();
            tiripPackage reply;
            Register(mobile, "abc123", out reply);

            // ForgotPassword: the code sent to the number, then checked ("1" passes).
            Assert.Equal("2", CommonBLL.GetVerificationCode(mobile, 1));
            // A wrong code 'x' must not give '1'. The code the server recorded for the mobile,
            // read through SentCode, does pass.
            Assert.NotEqual("1", CommonBLL.CheckVerificationCode(mobile, 1, "x"));
            Assert.Equal("1", CommonBLL.CheckVerificationCode(mobile, 1, Server.SentCode(mobile)));

            // ModifyPassword.PostModifyPassword with the type ForgotPassword passes for a mobile: "1" is success.
            string err = "";
            // The request with an empty NEWPASSWORD is refused, and the same request with xyz789
            // then succeeds.
            ModifyPwd pwd = new ModifyPwd { NSRSBH = "", MOBILE = mobile, MAIL = "", TYPE = ModifyPassword.ByMobile, NEWPASSWORD = "" };
            Assert.NotEqual("1", CommonBLL.PostData(XmlHelper.Serializer(pwd), "ModifyPwd", ref err).returnState.returnCode);
            pwd.NEWPASSWORD = "xyz789";
            Assert.Equal("1", CommonBLL.PostData(XmlHelper.Serializer(pwd), "ModifyPwd", ref err).returnState.returnCode);

            // After the reset the old password fails and the new one works, so the change reached
            // the server's account.
            Assert.Null(LogIn(mobile, "abc123", out reply));
            Assert.NotNull(LogIn(mobile, "xyz789", out reply));
        }

        /// <summary>ManageUserLogin's call; the reply read as it reads it (7000 is a pass).</summary>
        internal static RetrunModelManagerLogin ManagerLogIn(string nsrsbh, string orgId, string password, out tiripPackage reply)
        {
            string key;
            // The manager login goes in as admin with the company's taxpayer number and org id,
            // posting to the manager service URL.
            string ret = new LoginBLL().ChekedLoginForManager("admin", password, nsrsbh, orgId, GlobalManager.instance.GetServerUrl(GlobalManager.Config_ManagerServiceKey), "127.0.0.1", out key);
            reply = XmlHelper.DESerializer<tiripPackage>(ret);
            // Success here is the LoginValidateState.CheckPass value as a string, not '0000' as in
            // LogIn. Any other code yields null.
            if (reply.returnState.returnCode != ((int)EnumType.LoginValidateState.CheckPass).ToString())
            {
                return null;
            }
            // The content is decrypted with the lower-cased key the login call returned.
            return XmlHelper.DESerializer<RetrunModelManagerLogin>(EncryptHelper.AESDecrypt(reply.businessContent, key.ToLower()));
        }

        [Fact]
        public void ManagerLogsInWithTheCompanysPasswordAndResetsIt()
        {
            // nsrsbh is '9111' plus the org id, so org 'o-1a2b3c4d' gives '9111o-1a2b3c4d'.
            string org = "o-" + Guid.NewGuid().ToString("N").Substring(0, 8), nsrsbh = "9111" + org;
            Server.AddCompany(org, nsrsbh, "丁公司");
            // The manager password is set on the server for this company before any login is
            // tried.
            Server.SetManagerPassword(org, "abc123");
            tiripPackage reply;
            Assert.Equal(org, ManagerLogIn(nsrsbh, org, "abc123", out reply).ORGID);
            Assert.Null(ManagerLogIn(nsrsbh, org, "nope99", out reply));
            Assert.False(string.IsNullOrEmpty(reply.returnState.returnMessage));

            // ManageForgotPassword: "0000" is success.
            string tip = "";
            ManageUpdataPwd pwd = new ManageUpdataPwd { ORGID = org, NEWPASSWORD = "xyz789" };
            // The reset names only ORGID and the new password, with no old one. The two logins
            // after it check that only xyz789 still works.
            Assert.Equal("0000", CommonBLL.PostData(XmlHelper.Serializer(pwd), "InvoiceManage/updateAdminPass", ref tip).returnState.returnCode);
            Assert.Null(ManagerLogIn(nsrsbh, org, "abc123", out reply));
            Assert.NotNull(ManagerLogIn(nsrsbh, org, "xyz789", out reply));
        }
    }

    /// <summary>007 main app's tax news (TaxConsultingView): the columns of the local Information rows of the user's area.</summary>
    public class MainAppTaxNewsTests
    {
        [Fact]
        public void ColumnsHoldTheUsersAreasArticles()
        {
            // The area code is random, so only rows inserted here match the user's area.
            string area = "a" + Guid.NewGuid().ToString("N").Substring(0, 8);
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // The static login info and orgID are saved here and put back in finally, because
            // other tests read the same statics.
            LoginSuccessInfo before = UserAndSoftInfo.loginReturnInfo;
            string orgBefore = UserAndSoftInfo.orgID;
            try
            {
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo { AREACODE = area };
                UserAndSoftInfo.orgID = null;
                // Two articles go in one column and two in another, and the last of these is
                // written under a different area code.
                string[][] rows = { new[] { "政策解读", "新政一" }, new[] { "政策解读", "新政二" }, new[] { "行业新闻", "新闻一" }, new[] { "行业新闻", "他区" } };
                for (int i = 0; i < rows.Length; i++)
                {
                    // Ids are area plus the row index, so the cleanup below can match them all by
                    // prefix.
                    dal.ExecuteNonQuery("insert into Information(id, areaCode, title, url, columnName) values(@id, @area, @title, 'http://127.0.0.1/n', @col)",
                        new IDataParameter[] { new SQLiteParameter("@id", area + i), new SQLiteParameter("@area", i == 3 ? "other" + area : area), new SQLiteParameter("@title", rows[i][1]), new SQLiteParameter("@col", rows[i][0]) });
                }

                List<TaxColumn> columns = TaxConsultingHandleBLL.GetTaxConsultingColumnList(false);
                // Columns are compared in sorted order, since their order is not asserted. The
                // article in the other area is missing from the second column.
                Assert.Equal(new[] { "政策解读", "行业新闻" }, columns.Select(c => c.columnName).OrderBy(c => c));
                Assert.Equal(new[] { "新政一", "新政二" }, columns.Single(c => c.columnName == "政策解读").information.Select(x => x.title).OrderBy(x => x));
                Assert.Equal(new[] { "新闻一" }, columns.Single(c => c.columnName == "行业新闻").information.Select(x => x.title));
            }
            finally
            {
                // The pattern area+'%' removes every row whose id starts with this area, which
                // covers area0 to area3.
                dal.ExecuteNonQuery("delete from Information where id like @id", new IDataParameter[] { new SQLiteParameter("@id", area + "%") });
                UserAndSoftInfo.loginReturnInfo = before;
                UserAndSoftInfo.orgID = orgBefore;
            }
        }
    }
}

namespace Tests
{
    /// <summary>007 main app's settings, tax-disk tab (SystemSetNew): the certificate password changed on the server.</summary>
    public class MainAppTaxDiskSettingTests
    {
        [Fact]
        public void ChangedCertificatePasswordIsWhatTheServerGivesBack()
        {
            Assert.NotNull(ConfiguredPlatformServer.Instance);
            NetRequestHelper.getJWT();
            // The disk number is 66 plus ten digits of the clock ticks, so each run uploads a disk
            // the server has not seen.
            string discNo = "66" + (DateTime.Now.Ticks % 10000000000).ToString("D10");
            TaxdiscModel disc = new TaxdiscModel { discNo = discNo, taxpayerId = "91110000A1", discType = "1", certificatePwd = "88888888", port = "1113" };
            // The upload answers '200' for a new disk and again for the same disk with a new
            // password, so a repeated upload updates the record.
            Assert.Equal("200", TaxDiscBLL.Instance().UpLoadTaxDisc(disc).status);

            disc.certificatePwd = "12345678";
            Assert.Equal("200", TaxDiscBLL.Instance().UpLoadTaxDisc(disc).status);
            string msg;
            // GetTaxDiscByDiscIdNew reads from the server by disk number and taxpayer. A different
            // taxpayer gives null.
            TaxdiscModel back = TaxDiscBLL.Instance().GetTaxDiscByDiscIdNew(discNo, "91110000A1", out msg);
            Assert.Equal("12345678", back.certificatePwd);
            Assert.Equal("1113", back.port);
            Assert.Null(TaxDiscBLL.Instance().GetTaxDiscByDiscIdNew(discNo, "91110000ZZ", out msg));
        }
    }
}
