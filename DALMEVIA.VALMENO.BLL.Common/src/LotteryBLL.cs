/*
 * Fetches lottery data from server endpoints looked up by key through GlobalManager and turns the
 * JSON replies into model objects with Json.NET. The win-list call pads its result by repeating
 * the batch it fetched. The award-setting and result calls send the logged-in user's ID and a user
 * type, both taken from UserAndSoftInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 抽奖具体接口功能实现
    /// </summary>
    public class LotteryBLL
    {
        /// <summary>
        /// 获取抽奖中奖名单接口
        /// </summary>
        /// <returns></returns>
        public static List<LotteryWinMode> GetLotteryWinList()
        {
            string listStr = NetRequestHelper.GetNetRequest(GlobalManager.instance.GetServerUrl("getLotteryWinList"));
            LotteryWinListReturnModel LsitWin = JsonConvert.DeserializeObject<LotteryWinListReturnModel>(listStr);
            if ((null != LsitWin)&&(null!=LsitWin.data))
            {
                List<LotteryWinMode> dataList = LsitWin.data;
                // Each pass re-parses the same reply and appends a fresh copy, so the list grows
                // one whole batch at a time until it holds at least 500 entries. For example, 120
                // entries become 240, 360, 480, then 600, and the loop stops. An empty list skips
                // the loop and is returned as is.
                while (dataList.Count > 0 && dataList.Count<500)
                {
                    LotteryWinListReturnModel repeatedWinList = JsonConvert.DeserializeObject<LotteryWinListReturnModel>(listStr);
                    dataList.AddRange(repeatedWinList.data);
                }
                return dataList;
            }
            return null;
        }

        /// <summary>
        /// 获取抽奖设置奖项
        /// </summary>
        /// <returns></returns>
        public static LotterySetAwardReturnModel GetLotterySetAward()
        {
            // userType is sent as 0 for an individual user and 1 otherwise.
            string listStr = NetRequestHelper.GetNetRequest(string.Format("{0}?userId={1}&userType={2}", GlobalManager.instance.GetServerUrl("getLotterySetAward"), UserAndSoftInfo.loginReturnInfo.USER_ID, UserAndSoftInfo.loginReturnInfo.isIndividualUser ? 0 : 1));
            return JsonConvert.DeserializeObject<LotterySetAwardReturnModel>(listStr);
        }
        public static LotteryResultReturnModel GetLotteryResult()
        {
            string listStr = NetRequestHelper.GetNetRequest(string.Format("{0}?userId={1}&userType={2}", GlobalManager.instance.GetServerUrl("getLotteryResult"), UserAndSoftInfo.loginReturnInfo.USER_ID, UserAndSoftInfo.loginReturnInfo.isIndividualUser ? 0 : 1));
            return JsonConvert.DeserializeObject<LotteryResultReturnModel>(listStr);
        }
    }
}
