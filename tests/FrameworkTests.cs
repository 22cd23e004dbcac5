/*
 * Exercises the framework layer the BLL builds on: the local SQLite access object from
 * GlobalManager, transactions, the 143 channel's token request, request signing, the last-user
 * settings store, input rules and plug-in creation by reflection. Database tests tag their rows
 * with a GUID and delete them in finally. The signing test recomputes the expected MD5 itself, so
 * it checks the order and filtering of the signed parameters and not only that a sign is present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.Framework;
using Xunit;

namespace Tests
{
    /// <summary>009 Framework: the local database as the BLL uses it.</summary>
    public class FrameworkDalTests
    {
        /// <summary>
        /// Each test instance takes the local data-access object from the GlobalManager singleton,
        /// and both tests below run their SQL through it.
        /// </summary>
        private readonly IDAL dal = GlobalManager.instance.GetLocalDAL();

        [Fact]
        public void ShippedDatabaseOpensWithTheGivenConnectionStringAndHoldsTheSettingsRow()
        {
            // sys_config is read without a filter, so ExecuteDataRow gives its first row. A query
            // with no match gives null instead of throwing, as the T_OrgApp lookup shows.
            DataRow dr = dal.ExecuteDataRow("select * from sys_config");
            Assert.NotNull(dr);
            Assert.Equal("CW_YB", dr["RelationTax"].ToString());
            Assert.Null(dal.ExecuteDataRow("select * from T_OrgApp where AppID = @AppID", new IDataParameter[] { new SQLiteParameter("@AppID", "no-such-app") }));
        }

        [Fact]
        public void GuidSuffixedTransactionRunsInOrderAndRollsBackOnError()
        {
            string org = "org-" + Guid.NewGuid();
            try
            {
                var ok = new Dictionary<string, IDataParameter[]>();
                // ExecuteSqlTran takes a dictionary keyed by SQL text, so each key gets a GUID
                // appended to keep keys distinct. The test expects the suffixed statements to run
                // in insertion order: Num 1 from the insert plus 1 from the update gives 2.
                ok.Add("insert into UserAction(OrgID, ClientID, Num, Flag) values(@OrgID, 'c1', 1, '0')" + Guid.NewGuid(), new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                ok.Add("update UserAction set Num = Num + 1 where OrgID = @OrgID" + Guid.NewGuid(), new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                dal.ExecuteSqlTran(ok);
                DataSet ds = dal.Query("select Num from UserAction where OrgID = @OrgID", new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                Assert.Equal(2, (int)ds.Tables[0].Rows[0]["Num"]);

                var failing = new Dictionary<string, IDataParameter[]>();
                failing.Add("update UserAction set Num = 10 where OrgID = @OrgID" + Guid.NewGuid(), new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                // The second statement names a missing table, so the batch throws. The update to
                // 10 that ran before it must be rolled back, which leaves Num at 2.
                failing.Add("insert into NoSuchTable values(1)" + Guid.NewGuid(), null);
                Assert.ThrowsAny<Exception>(() => dal.ExecuteSqlTran(failing));
                Assert.Equal(2, (int)dal.ExecuteDataRow("select Num from UserAction where OrgID = '" + org + "'")["Num"]);
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so the GUID-tagged row does not stay
                // in the shared database.
                dal.ExecuteNonQuery("delete from UserAction where OrgID = @OrgID", new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
            }
        }
    }
}

namespace Tests
{
    /// <summary>009 Framework: the 143 channel through the settings of app.config.</summary>
    public class FrameworkServerTests
    {
        [Fact]
        public void GetJwtSignsTheRequestAndKeepsTheTokensTheServerIssues()
        {
            // The held access token is cleared first, so the non-empty check below can only pass
            // if getJWT stored a new one.
            DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.currentAccessJWT = null;
            Assert.NotNull(ConfiguredPlatformServer.Instance);
            string res = NetRequestHelper.getJWT();
            // The reply must differ from the string that SendAutoJsonRequest gives for an
            // unreachable address in MainAppNavListTests.
            Assert.NotEqual("网络连接异常", res);
            Assert.False(string.IsNullOrEmpty(DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.currentAccessJWT));
        }
    }
}

namespace Tests
{
    /// <summary>009 Framework: request signing, the last-user settings file and the input rules.</summary>
    public class FrameworkHelperTests
    {
        /// <summary>
        /// Rebuilds the expected signature from the UTF-8 bytes, MD5 and BitConverter hex with the
        /// dashes removed. BitConverter writes uppercase hex.
        /// </summary>
        private static string Md5Upper(string s)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s))).Replace("-", "");
            }
        }

        [Fact]
        public void GetSignHashesTheTimestampAndTheSortedNonNullParameters()
        {
            // The input has keys b, a and c, with c null, and the expected hash text is
            // 'timestamp=<ts>&a=1&b=2'. So getSign puts the timestamp first, sorts the rest by key
            // and drops nulls, while the signed JSON still holds the original fields.
            var signed = Newtonsoft.Json.Linq.JObject.Parse(SystemHelper.getSign("{\"b\":\"2\",\"a\":\"1\",\"c\":null}"));
            string ts = (string)signed["timestamp"];
            Assert.Equal(13, ts.Length);
            Assert.Equal(Md5Upper("timestamp=" + ts + "&a=1&b=2"), (string)signed["sign"]);
            Assert.Equal("1", (string)signed["a"]);

            // With no argument, only the timestamp is hashed.
            var bare = Newtonsoft.Json.Linq.JObject.Parse(SystemHelper.getSign());
            Assert.Equal(Md5Upper("timestamp=" + (string)bare["timestamp"]), (string)bare["sign"]);
        }

        [Fact]
        public void LastUserSettingsAreWrittenToAndReadFromLastInfoXml()
        {
            string key = "k" + Guid.NewGuid().ToString("N");
            // Writing the same key twice overwrites rather than adds. The read gives the second
            // value both by key alone and under the parent node lastUinfo.
            GlobalManager.instance.SetLastUserInfoConfig(key, "first");
            GlobalManager.instance.SetLastUserInfoConfig(key, "second");
            Assert.Equal("second", GlobalManager.instance.GetLastUserInfoConfig(key));
            Assert.Equal("second", GlobalManager.instance.GetLastUserInfoConfig("lastUinfo", key));
            // An unknown key reads back as empty, not null.
            Assert.Equal("", GlobalManager.instance.GetLastUserInfoConfig("k" + Guid.NewGuid().ToString("N")));

            string child = "c" + Guid.NewGuid().ToString("N");
            // The three-argument form writes a child node under key, and the two-argument read
            // finds it by parent and child name.
            GlobalManager.instance.SetLastUserInfoConfig(key, child, "v");
            Assert.Equal("v", GlobalManager.instance.GetLastUserInfoConfig(key, child));
        }

        [Theory]
        [InlineData("abc123", true)]
        [InlineData("abcdef", false)]
        [InlineData("123456", false)]
        [InlineData("a1b2c", false)]
        public void PasswordNeedsSixCharactersWithALetterAndADigit(string pwd, bool ok)
        {
            // Six characters mixing letters and digits pass. Letters only, digits only, or only
            // five characters fail.
            Assert.Equal(ok, PasswordHelper.isPwd(pwd));
        }

        [Theory]
        [InlineData(" user.name@mail.example.com ", true)]
        [InlineData("user@example", false)]
        [InlineData("user@example.toolong", false)]
        public void EmailRule(string mail, bool ok)
        {
            // Surrounding spaces are accepted. A domain without a dot is refused, and so is a last
            // label of seven letters.
            Assert.Equal(ok, DALMEVIA.VALMENO.Framework.ClassLib.CheckInPutHelper.IsEmaile(mail));
        }

        [Fact]
        public void PluginIsCreatedOnlyWhenItsClassImplementsTheNamedInterface()
        {
            // The first argument names the assembly, and an object is created only when the class
            // implements the interface named last. EventAggregator implements IEventAggregator, so
            // an instance comes back.
            object ok = AssemblyHelper.GetClassAssembly("Microsoft.Practices.Prism.PubSubEvents", "Microsoft.Practices.Prism.PubSubEvents.EventAggregator", "IEventAggregator");
            Assert.IsType<Microsoft.Practices.Prism.PubSubEvents.EventAggregator>(ok);
            // The call with a .dll name and IPlugin gives null, and so does an unknown assembly.
            // Failure shows up as null rather than as an exception.
            Assert.Null(AssemblyHelper.GetClassAssembly("Microsoft.Practices.Prism.PubSubEvents.dll", "Microsoft.Practices.Prism.PubSubEvents.EventAggregator", "IPlugin"));
            Assert.Null(AssemblyHelper.GetClassAssembly("NoSuchPlugin", "X", "IPlugin"));
        }
    }
}
