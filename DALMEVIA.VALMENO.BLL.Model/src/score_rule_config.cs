using System;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 积分规则
    /// </summary>
    public class score_rule_config
    {
        /// <summary>
        /// 规则ID
        /// </summary>
        public string id;
        /// <summary>
        /// 规则名称
        /// </summary>
        public string rule_name;
        /// <summary>
        /// 规则名称 --新编码
        /// </summary>
        public string ruleName;
        /// <summary>
        /// 用户类型(0R01个人用户; 0R02企业用户)
        /// </summary>
        public string user_type;
        /// <summary>
        /// 用户类型(0R01个人用户; 0R02企业用户)--新编码
        /// </summary>
        public string userType;
        /// <summary>
        /// 积分值
        /// </summary>
        public int score;
        /// <summary>
        /// 操作动作
        /// </summary>
        public string action;
        /// <summary>
        /// 规则描述
        /// </summary>
        public string descrition;

        /// <summary>
        /// 规则描述--新编码
        /// </summary>
        public string compute_rule;
        /// <summary>
        /// 规则描述--新编码
        /// </summary>
        public string computeRule;

        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime create_date;
        /// <summary>
        /// 添加时间--新编码
        /// </summary>
        public DateTime createDateStr;
    }
}
