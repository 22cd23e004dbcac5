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
        private readonly IDAL dal = GlobalManager.instance.GetLocalDAL();

        [Fact]
        public void ShippedDatabaseOpensWithTheGivenConnectionStringAndHoldsTheSettingsRow()
        {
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
                ok.Add("insert into UserAction(OrgID, ClientID, Num, Flag) values(@OrgID, 'c1', 1, '0')" + Guid.NewGuid(), new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                ok.Add("update UserAction set Num = Num + 1 where OrgID = @OrgID" + Guid.NewGuid(), new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                dal.ExecuteSqlTran(ok);
                DataSet ds = dal.Query("select Num from UserAction where OrgID = @OrgID", new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                Assert.Equal(2, (int)ds.Tables[0].Rows[0]["Num"]);

                var failing = new Dictionary<string, IDataParameter[]>();
                failing.Add("update UserAction set Num = 10 where OrgID = @OrgID" + Guid.NewGuid(), new IDataParameter[] { new SQLiteParameter("@OrgID", org) });
                failing.Add("insert into NoSuchTable values(1)" + Guid.NewGuid(), null);
                Assert.ThrowsAny<Exception>(() => dal.ExecuteSqlTran(failing));
                Assert.Equal(2, (int)dal.ExecuteDataRow("select Num from UserAction where OrgID = '" + org + "'")["Num"]);
            }
            finally
            {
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
            DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.currentAccessJWT = null;
            Assert.NotNull(ConfiguredPlatformServer.Instance);
            string res = NetRequestHelper.getJWT();
            Assert.NotEqual("网络连接异常", res);
            Assert.False(string.IsNullOrEmpty(DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.currentAccessJWT));
        }
    }
}
