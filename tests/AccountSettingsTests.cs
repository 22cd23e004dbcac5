using System;
using System.Linq;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.MainApp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 007 main app's account and settings screens (the experience timer and the points page, the change of a mobile,
    /// the company registration, the settings' tax-disk and invoice-upload tabs) through the calls they
    /// make, against the platform stand-in tests/app.config points the client at.
    /// </summary>
    public class AccountSettingsTests
    {
        static PlatformServer.PlatformServer Server
        {
            get { return ConfiguredPlatformServer.Instance; }
        }

        public AccountSettingsTests()
        {
            // The stand-in runs before a test's first call.
            Assert.NotNull(Server);
        }

        [Fact]
        public void ExperienceGrowsForTheLoggedInPersonAndThePointsPageShowsIt()
        {
            string mobile = MainAppAccountTests.NewMobile();
            NetRequestHelper.getJWT();
            tiripPackage reply;
            MainAppAccountTests.Register(mobile, "abc123", out reply);
            LoginSuccessInfo saved = UserAndSoftInfo.loginReturnInfo;
            try
            {
                UserAndSoftInfo.loginReturnInfo = MainAppAccountTests.LogIn(mobile, "abc123", out reply);
                // MainWindow.ShowMainPanel takes the user's own token pair.
                NetRequestHelper.getJWT(UserAndSoftInfo.loginReturnInfo.USER_ID);
                // MainWindow's experience timer: the server adds and answers the experience.
                Assert.Equal(1, LoginBLL.AddUserExpToServer(1));
                Assert.Equal(2, LoginBLL.AddUserExpToServer(1));

                // 005 IntegralQuery(1) fills the page only on a "SUCCESS" reply.
                UserIntegralReturnModel points = UserBLL.GetScoreRecordList();
                Assert.Equal("SUCCESS", points.type);
                Assert.Equal("2", points.data.experience);

                // A token nobody logged in with gets no experience.
                NetRequestHelper.getJWT();
                Assert.Equal(-1, LoginBLL.AddUserExpToServer(1));
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = saved;
            }
        }

        [Fact]
        public void MobileIsChangedWithTheCodeSentToItAndOnlyToAFreeNumber()
        {
            string mobile = MainAppAccountTests.NewMobile(), other = "137" + mobile.Substring(3), fresh = "136" + mobile.Substring(3);
            NetRequestHelper.getJWT();
            tiripPackage reply;
            MainAppAccountTests.Register(mobile, "abc123", out reply);
            MainAppAccountTests.Register(other, "abc123", out reply);

            // CheckoutVerificationCode: "true" lets the number be taken and the code be sent.
            Assert.NotEqual("true", CommonBLL.FindIsPersonal(other, 1));
            Assert.Equal("true", CommonBLL.FindIsPersonal(fresh, 1));
            Assert.Equal("true", CommonBLL.GetVerificationCode(fresh, 1));
            Assert.NotEqual("修改成功", CommonBLL.UpdateMobileAndMail(fresh, 1, "x", mobile));
            Assert.Equal("修改成功", CommonBLL.UpdateMobileAndMail(fresh, 1, Server.SentCode(fresh), mobile));

            // PersonInformation reads the profile again.
            Assert.Equal(fresh, new UserBLL().GetUserInfo("", mobile, "", "0").MOBILE);
            Assert.NotEqual("true", CommonBLL.FindIsPersonal(fresh, 1));
        }

        [Fact]
        public void CompanyIsRegisteredWithItsAdministratorAndAPersonIsLinkedToIt()
        {
            string nsrsbh = "9137" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper(), user = "u" + nsrsbh;
            Server.AddPerson(user, "id-" + user, "abc123", "赵六");
            NetRequestHelper.getJWT();
            EnterpriseBLL bll = new EnterpriseBLL();
            string err, key = "", saved = UserAndSoftInfo.userName;
            tiripPackage reply;
            try
            {
                // EnterpriseReg step 1: an unknown tax number is filled in by hand.
                Assert.Null(bll.NewGetUserOrg(nsrsbh, out err));
                Assert.False(string.IsNullOrEmpty(err));

                // Register: data() as the administrator "admin".
                UserAndSoftInfo.userName = "admin";
                UserRegInfo reg = new UserRegInfo { USERNAME = "admin", ADMINPWD = "abc123", TAXPAYERID = nsrsbh, ORGNAME = "戊公司", IP = "127.0.0.1", POSITION = "", AREACODE = "3701", GROUPID = "", ORG_TYPE = "1" };
                reply = CommonBLL.PostData(XmlHelper.Serializer(reg), TiripTypeOperation.REGISTER, ref key);
                Assert.Equal(ReturnState.SUCCESS, reply.returnState.returnCode);
                string orgId = XmlHelper.DESerializer<ManageUserRegInfo>(EncryptHelper.AESDecrypt(reply.businessContent, key.ToLower())).ORGID;
                Assert.Equal(orgId, MainAppAccountTests.ManagerLogIn(nsrsbh, orgId, "abc123", out reply).ORGID);

                // Step 1 again: a valid company with an administrator, so the wizard only links the person.
                CompanyInfoModel company = bll.NewGetUserOrg(nsrsbh, out err);
                Assert.NotEqual(ReturnStatus.RETRUN_EXIST, company.yxbz);
                Assert.Equal(orgId, company.orgId);
                Assert.False(string.IsNullOrEmpty(company.userName));

                EnterpriseAssociation link = new EnterpriseAssociation { PERSONALID = "id-" + user, NSRSBH = nsrsbh, ORGNAME = company.orgName, ORG_TYPE = company.orgType, AREACODE = company.areaCode, GROUPID = "", IP = "127.0.0.1", ORGID = orgId };
                Assert.Equal(ReturnState.SUCCESS, new UserBLL().AddAssociation(link).returnState.returnCode);
                Assert.NotEqual(ReturnState.SUCCESS, new UserBLL().AddAssociation(link).returnState.returnCode);
                Assert.Equal(new[] { orgId }, bll.GetUserOrgList(user, "1").list.Select(o => o.orgId).ToArray());
            }
            finally
            {
                UserAndSoftInfo.userName = saved;
            }
        }

        [Fact]
        public void TaxDiskTabFindsTheTaxNumbersConnectedDisk()
        {
            string disc = "66" + (DateTime.Now.Ticks % 10000000000).ToString("D10"), nsrsbh = "9137" + disc;
            NetRequestHelper.getJWT();
            TaxdiscModel model = new TaxdiscModel { taxpayerId = nsrsbh, discType = "1", certificatePwd = "12345678", discNo = disc, port = "1113" };
            Assert.Equal("200", TaxDiscBLL.Instance().UpLoadTaxDisc(model).status);

            Assert.True(TaxDiscBLL.Instance().GetTaxDiscByDiscId(nsrsbh));
            Assert.False(TaxDiscBLL.Instance().GetTaxDiscByDiscId(nsrsbh + "X"));
        }

        [Fact]
        public void InvoiceUploadTakesItsIntervalAndSwitchFromTheSystemParameters()
        {
            NetRequestHelper.getJWT();
            // 006: the collection's pause in minutes, and the automatic upload on.
            Assert.True(int.Parse(veltelix.IDC.GetSettingValueByKey("UoloadInoiceInfoTime")) > 0);
            Assert.Equal("1", veltelix.IDC.GetSettingValueByKey("UoloadInoiceInfoSwitch"));

            // Unreadable at first, the pause is the default 10 minutes, and the parameter is read again the next time.
            System.Reflection.FieldInfo kept = typeof(veltelix.IDC).GetField("IntervalValue", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            try
            {
                kept.SetValue(null, null);
                Server.SetSystemParam("UoloadInoiceInfoTime", null);
                Assert.Equal(10, veltelix.IDC.GetIntervalValue());
                Server.SetSystemParam("UoloadInoiceInfoTime", "15");
                Assert.Equal(15, veltelix.IDC.GetIntervalValue());
            }
            finally
            {
                Server.SetSystemParam("UoloadInoiceInfoTime", "10");
                kept.SetValue(null, null);
            }
        }
    }
}
