/*
 * Runs the user-centre requests through the BLL against ConfiguredPlatformServer. Each test
 * creates a fresh person on the server, logs the client in as that person through UserAndSoftInfo,
 * and sends an update. It then reads the update back, or repeats it, to see that the server's
 * state changed. Requests are XML-serialized models posted with a service id, and success is the
 * return code Ok.
 */
using System;
using System.Linq;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 005 user centre: the calls its tabs make (profile, password, company list, company details),
    /// through the BLL against the platform stand-in that tests/app.config points the client at.
    /// </summary>
    public class UserCenterTests
    {
        /// <summary>
        /// Return code the server gives for a successful request; any other value counts as a
        /// failure.
        /// </summary>
        const string Ok = "00000000";

        static PlatformServer.PlatformServer Server
        {
            get { return ConfiguredPlatformServer.Instance; }
        }

        /// <summary>A new person on the server, logged in on the client as PersonInformation and EnterpriseList expect.</summary>
        static string LogInNewPerson(string password)
        {
            // The name is "u" plus the first 10 hex digits of a GUID, for example u3f2a9c1b7d. The
            // server's person id is "id-" plus that name.
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Server.AddPerson(user, "id-" + user, password, "张三");
            UserAndSoftInfo.userName = user;
            // Sets only the name, id and individual-user flag; TAXPAYERID and ORGID stay unset
            // until a real login fills them.
            UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo { USER_NAME = user, USER_ID = "id-" + user, isIndividualUser = true };
            return user;
        }

        static tiripPackage Post<T>(T content, string serviceId)
        {
            // PostData takes the key by ref. An empty key is passed in, and whatever comes back in
            // it is discarded.
            string key = "";
            return CommonBLL.PostData(XmlHelper.Serializer(content), serviceId, ref key);
        }

        [Fact]
        public void ProfileSaveIsReadBack()
        {
            string user = LogInNewPerson("abc123");
            uInfo edited = new uInfo { USERNAME = user, REALNAME = "李四", SEX = "1", MOBILE = "13800000000", EMAIL = "li@example.com", POSITION = "2", AREACODE = "110100" };

            Assert.Equal(Ok, Post(edited, "ZXTFPGL_UPLOAD_PERSONAL").returnState.returnCode);

            // The read-back goes through GetUserInfo with this user's name, and AREACODE returns
            // as areaCode.
            uInfo back = new UserBLL().GetUserInfo("", user, "", "0");
            Assert.Equal("李四", back.REALNAME);
            Assert.Equal("13800000000", back.MOBILE);
            Assert.Equal("110100", back.areaCode);
        }

        [Fact]
        public void PasswordTabChangeLetsTheNewPasswordLogInAndNotTheOld()
        {
            string user = LogInNewPerson("abc123");
            NetRequestHelper.getJWT();
            tiripPackage reply;
            // A real login replaces the hand-built LoginSuccessInfo, so TAXPAYERID and ORGID in
            // the request below come from the server.
            UserAndSoftInfo.loginReturnInfo = MainAppAccountTests.LogIn(user, "abc123", out reply);
            // ModifyPassword.btnOK_Click: "00000000" is success.
            LoginSuccessInfo me = UserAndSoftInfo.loginReturnInfo;
            UpPwd pwd = new UpPwd { TAXPAYERID = me.TAXPAYERID, ORGID = me.ORGID, USERNAME = me.USER_NAME, USERTYPE = 0.ToString(), USERPWD = "abc123", NEWPWD = "xyz789", IP = NetWorkHelper.GetAddressIP() };
            Assert.Equal(Ok, Post(pwd, "ZXTFPGL_CHANGEPWD").returnState.returnCode);

            // After the change, LogIn returns null for the old password and a login for the new
            // one.
            Assert.Null(MainAppAccountTests.LogIn(user, "abc123", out reply));
            Assert.NotNull(MainAppAccountTests.LogIn(user, "xyz789", out reply));
        }

        [Fact]
        public void CompanyListAndUnlink()
        {
            string user = LogInNewPerson("abc123");
            Server.AddCompany("o1-" + user, "91110000A1", "甲公司");
            Server.AddCompany("o2-" + user, "91110000B2", "乙公司");
            Server.Relate(user, "o1-" + user);
            Server.Relate(user, "o2-" + user);
            EnterpriseBLL bll = new EnterpriseBLL();

            EnterpriseListInfoResult list = bll.GetUserOrgList(user, "1");
            Assert.Equal("成功", list.SUCCESS);
            // Compared by taxpayer number, the list comes back in the order the relations were
            // made.
            Assert.Equal(new[] { "91110000A1", "91110000B2" }, list.list.Select(o => o.nsrsbh).ToArray());

            CancelAssociation cancel = new CancelAssociation { PERSONALID = "id-" + user, ORGID = "o1-" + user, NSRSBH = "91110000A1" };
            Assert.Equal(Ok, new UserBLL().CancelAssociation(cancel).returnState.returnCode);

            Assert.Equal(new[] { "o2-" + user }, bll.GetUserOrgList(user, "1").list.Select(o => o.orgId).ToArray());
            // Unlinking the same company a second time fails, because the relation is already
            // gone.
            Assert.NotEqual(Ok, new UserBLL().CancelAssociation(cancel).returnState.returnCode);
        }

        [Fact]
        public void CompanySaveIsReadBackWithItsIndustries()
        {
            string user = LogInNewPerson("abc123");
            string org = "o-" + user;
            // Random codes in 100000..999999, with sub one above, keep industries added by earlier
            // runs from matching; for example 345678 and 345679.
            int industry = new Random().Next(100000, 1000000), sub = industry + 1;
            Server.AddCompany(org, "91110000C3", "丙公司");
            Server.Relate(user, org);
            // "000000" is the parent code of a top-level industry; the sub-industry's parent is
            // the first code as a string.
            Server.AddIndustry(industry, "信息技术" + industry, "000000");
            Server.AddIndustry(sub, "软件开发" + industry, industry.ToString());
            NetRequestHelper.getJWT();
            EnterpriseBLL bll = new EnterpriseBLL();
            PostCompanyInfoModel edited = new PostCompanyInfoModel
            {
                TAXPAYERID = "91110000C3", ORGID = org, NSRMC = "丙科技有限公司", LAWPERSONNAME = "王五",
                INDUSTRYCODEFIRST = industry.ToString(), INDUSTRYCODESECOND = sub.ToString(), BUSINESSADDRESS = "北京市", CONTACTMOBILE = "13900000000",
            };

            Assert.Equal(Ok, bll.AddCompanyInfoModel(edited).returnState.returnCode);

            // EnterpriseDetails.Refresh after the save: the top-level industries, the profile, its industry's sub-industries.
            Assert.Contains(bll.GetIndustryCategories("000000"), i => i.industryCategoryID == industry && i.industryCategoryName == "信息技术" + industry);
            CompanyInfoModel back = bll.GetUserOrg("91110000C3", org);
            Assert.Equal("丙科技有限公司", back.orgName);
            Assert.Equal("13900000000", back.mobile);
            Assert.Equal(sub.ToString(), back.industryCodeSecond);
            // Asking for the children of the saved first-level code returns only the sub-industry
            // added above.
            Assert.Equal(new[] { sub }, bll.GetIndustryCategories(back.industryCodeFirst).Select(i => i.industryCategoryID));
        }
    }
}
