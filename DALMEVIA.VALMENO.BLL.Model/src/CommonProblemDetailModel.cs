using System;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Response for one FAQ entry. The entry itself is in data and the status is a string.
    /// </summary>
    public class CommonProblemDetailModel
    {
        public string  SUCCESS { get; set; }

        public string ERROR { get; set; }

        public  ProblemDetail data { get; set; }

    }
    /// <summary>
    /// The dates here are DateTime, so the incoming values must parse as dates. The FAQ list items
    /// keep them as strings.
    /// </summary>
    public class ProblemDetail
    {
        /// <summary>
        /// 问题Id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 问题标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 问题内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 问题点击量
        /// </summary>
        public int clickAmount { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime updateDate { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string operators { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime publishDate { get; set; }
    }
}
