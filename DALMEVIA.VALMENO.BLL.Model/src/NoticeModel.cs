namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 消息model
    /// </summary>
    public class NoticeModel
    {
        /// <summary>
        /// 流水号 
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 标题 
        /// </summary>
        public string TITLE { get; set; }
        /// <summary>
        /// 概要
        /// </summary>
        public string CONTENT { get; set; }
        /// <summary>
        /// 强制弹出
        /// </summary>
        public string ISFORCE { get; set; }
        /// <summary>
        /// 有效标志
        /// </summary>
        public string YXBZ { get; set; }
        /// <summary>
        /// 区域编码
        /// </summary>
        public string AREA_CODE { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CREATE_PERSON { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CREATE_DATE { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string UPDATE_DATE { get; set; }
        /// <summary>
        /// 生效时间
        /// </summary>
        public string EFFECTIVE_DATE { get; set; }
        /// <summary>
        /// 更新人
        /// </summary>
        public string UPDATE_PERSON { get; set; }
        /// <summary>
        /// 是否读取
        /// </summary>
        public bool ISREAD { get; set; }
        /// <summary>
        /// 消息类型 1：发布 2：交易 3：会话 4：投诉
        /// </summary>
        public int INFOTYPE { get; set; }
        /// <summary>
        /// 客户标识
        /// </summary>
        public string TAXID { get; set; }
        /// <summary>
        /// 是否有更新 0：否 1：是
        /// </summary>
        public string UPDATE_STATE { get; set; }

        /// <summary>
        /// 阅读标识
        /// 1:已阅读 0：未阅读
        /// </summary>
        public string ReadNotice { get; set; }

        /// <summary>
        /// 消息概要
        /// </summary>
        public string SUMMARY { get; set; }

        /// <summary>
        /// 是否显示
        /// 1:显示 0：不显示
        /// </summary>
        public string ISSHOW { get; set; }

        /// <summary>
        /// 弹出类型
        /// </summary>
        public string popupType { get; set; } 

        /// <summary>
        /// 弹窗标题
        /// </summary>
        public string windowTitle { get; set; }

        /// <summary>
        /// 弹窗地址
        /// </summary>
        public string windowUrl { get; set; }

        /// <summary>
        /// 弹窗打开方式
        /// </summary>
        public string windowWay { get; set; }

        /// <summary>
        /// 摘要（HTML）
        /// </summary>
        public string summaryHtml { get; set; }
    }
}
