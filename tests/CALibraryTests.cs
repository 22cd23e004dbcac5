using System;
using System.Reflection;
using System.Runtime.Serialization;
using DALMEVIA.CALibrary;
using XTXAppCOMLib;
using Xunit;

namespace Tests
{
    // 003: CAHelper's constructor creates the CA COM object by CLSID, which aborts Mono; the tests hand it the
    // library object instead (stubs/XTXAppCOMLib with no key, or a key the test describes). UrlEncode is not run:
    // under Mono, System.Web's HttpUtility swaps the process's configuration for a web one, hiding tests/app.config.
    public class CALibraryTests
    {
        private class Key : XTXAppClass, XTXApp
        {
            public string Users = "", Start = "", End = "";
            string XTXApp.SOF_GetUserList() { return Users; }
            string XTXApp.SOF_GetCertInfo(string strCert, short type) { return type == 11 ? Start : End; }
        }

        private static CAHelper With(XTXApp app)
        {
            var helper = (CAHelper)FormatterServices.GetUninitializedObject(typeof(CAHelper));
            typeof(CAHelper).GetField("_xtxApp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(helper, app);
            return helper;
        }

        private static string Day(int days)
        {
            return DateTime.Now.AddDays(days).ToString("yyyyMMdd") + "000000";
        }

        [Fact]
        public void CertificateIdAndHolderComeFromTheKeysUserList()
        {
            Assert.Equal("请插入CA证书▓402", With(new XTXAppClass()).GetCertInfo());
            var key = new Key { Users = "91110000TEST0001/Test Co||0123456789&&&" }; // taxpayer id/holder||certificate id
            Assert.Equal("0123456789", With(key).GetCertID());
            Assert.Equal("▓91110000TEST0001", With(key).GetCertInfo());
            key.Users = "Test Co||0123456789&&&";
            Assert.Equal("获取纳税人信息失败▓400", With(key).GetCertInfo());
        }

        [Fact]
        public void CertificateIsValidFromItsStartUntil45DaysAfterItsEnd()
        {
            var key = new Key { Start = Day(-400), End = Day(10) };
            Assert.True(With(key).CheckValid("cert"));
            key.End = Day(-44);
            Assert.True(With(key).CheckValid("cert"));
            key.End = Day(-45);
            Assert.False(With(key).CheckValid("cert"));
            key.Start = Day(1);
            key.End = Day(300);
            Assert.False(With(key).CheckValid("cert"));
        }

        [Fact]
        public void LoginPageFieldsAreReadFromTheHiddenInputs()
        {
            var login = new ETaxLoginHelper();
            string page = "<form>\n<input name=\"lt\" value=\"LT-1-abc\"/>\n<input name=\"execution\" value=\"e1s1\"/></form>";
            Assert.Equal("LT-1-abc", login.GetInput(page, "lt"));
            Assert.Equal("e1s1", login.GetInput(page, "execution"));
        }
    }
}
