// Stand-in for the platform server: the lottery calls of the feedback plug-in (017: getLotteryWinList,
// getLotterySetAward, getLotteryResult) and the points call the client makes after a draw
// (getScoreRecordListUrl). The rule and the prizes are what the caller sets (LotterySettings,
// LotteryAwards); each user starts with the rule's number of draws; a draw picks a prize at random,
// adds its points to the user's score and records the win.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        /// <summary>The lottery rule as the client reads it (LotteryRule); lotteryNumber is each user's draws.</summary>
        public class LotteryRuleData
        {
            public string lotteryArrowPic, lotteryBottomPic, lotteryRule;
            public int lotteryNumber, lotteryScore, isEnable = 1;
            public DateTime lotteryStartDate, lotteryEndDate;
        }

        public class LotteryAward
        {
            public string id, awardName;
            public int awardScore;
        }

        public class LotteryWin
        {
            public string winUserid, mail, mobile, winName;
            public DateTime winDate;
        }

        class LotteryUser
        {
            public int DrawsLeft, Points, Experience;
            public List<LotteryWin> Wins = new List<LotteryWin>();
            public List<object> ScoreRecords = new List<object>();
        }

        /// <summary>The lottery's rule; null means no lottery is set up.</summary>
        public LotteryRuleData LotterySettings { get; set; }
        public List<LotteryAward> LotteryAwards { get; } = new List<LotteryAward>();
        readonly Dictionary<string, LotteryUser> _lotteryUsers = new Dictionary<string, LotteryUser>();
        readonly List<LotteryWin> _lotteryWins = new List<LotteryWin>();
        readonly Random _lotteryRandom = new Random();

        LotteryUser LotteryUserOf(string userId)
        {
            if (!_lotteryUsers.TryGetValue(userId ?? "", out LotteryUser u))
            {
                u = new LotteryUser { DrawsLeft = LotterySettings == null ? 0 : LotterySettings.lotteryNumber };
                _lotteryUsers[userId ?? ""] = u;
            }
            return u;
        }

        [Call("getLotteryWinList")]
        Reply LotteryWinList(Call call)
        {
            lock (_lotteryUsers)
                return Reply.Json(new { SUCCESS = "SUCCESS", data = _lotteryWins.OrderByDescending(w => w.winDate).ToList() });
        }

        [Call("getLotterySetAward")]
        Reply LotterySetAward(Call call)
        {
            lock (_lotteryUsers)
            {
                if (LotterySettings == null)
                    return Reply.Json(new { ERROR = "没有抽奖活动" });
                LotteryUser u = LotteryUserOf(call.Value("userId"));
                LotteryRuleData r = LotterySettings;
                return Reply.Json(new
                {
                    SUCCESS = "SUCCESS",
                    LotterySet = new { r.lotteryArrowPic, r.lotteryBottomPic, r.lotteryRule, lotteryNumber = u.DrawsLeft, r.lotteryScore, r.isEnable, r.lotteryStartDate, r.lotteryEndDate },
                    lotteryWinList = u.Wins,
                    lotteryAwardList = LotteryAwards,
                });
            }
        }

        [Call("getLotteryResult")]
        Reply LotteryResult(Call call)
        {
            string userId = call.Value("userId");
            lock (_lotteryUsers)
            {
                LotteryUser u = LotteryUserOf(userId);
                if (LotterySettings == null || LotterySettings.isEnable == 0 || LotteryAwards.Count == 0)
                    return Reply.Json(new { ERROR = "抽奖活动已下架", lotteryCan = u.DrawsLeft });
                if (u.DrawsLeft <= 0)
                    return Reply.Json(new { ERROR = "没有抽奖次数", lotteryCan = 0, lotteryWinList = u.Wins });
                LotteryAward award = LotteryAwards[_lotteryRandom.Next(LotteryAwards.Count)];
                u.DrawsLeft--;
                u.Points += award.awardScore;
                LotteryWin win = new LotteryWin { winUserid = userId, mobile = userId, winName = award.awardName, winDate = DateTime.Now };
                u.Wins.Insert(0, win);
                _lotteryWins.Add(win);
                u.ScoreRecords.Insert(0, new { userId, scoreEvent = "抽奖得到 " + award.awardName, scoreValue = award.awardScore.ToString(), scoreType = "1", createDate = win.winDate.ToString("yyyy-MM-dd HH:mm:ss") });
                return Reply.Json(new { SUCCESS = "SUCCESS", awardName = award.awardName, lotteryCan = u.DrawsLeft, lotteryWinList = u.Wins });
            }
        }

        /// <summary>The user's points and their records (UserIntegralReturnModel).</summary>
        [Call("getScoreRecordListUrl")]
        Reply ScoreRecordList(Call call)
        {
            lock (_lotteryUsers)
            {
                LotteryUser u = LotteryUserOf(call.Value("userId"));
                return Reply.Json(new
                {
                    type = "SUCCESS",
                    message = "",
                    data = new { experience = u.Experience.ToString(), personalIntegral = u.Points.ToString(), scoreRuleConfig = new object[0], scoreRecord = u.ScoreRecords },
                });
            }
        }
    }
}
