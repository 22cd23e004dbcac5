namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 消息model
    /// </summary>
    public class NoticeEntity
    {
        /// <summary>
        /// 流水
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string TITLE { get; set; }
        /// <summary>
        /// Read-only list label: titles of 12 or more characters keep the first 12 and gain "...",
        /// so "ABCDEFGHIJKLMN" shows as "ABCDEFGHIJKL...". A title of exactly 12 also gets the
        /// suffix. TITLE must be set before reading, since Length is taken on it directly.
        /// </summary>
        public string ShowTITLE { 
            get {
                
                var title = this.TITLE;
                if (title.Length >= 12)
                {
                    title = title.Substring(0, 12) + "...";
                }
                return title;
            } 
        }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string UPDATE_DATE { get; set; }
        /// <summary>
        /// 具体内容
        /// </summary>
        public string CONTENT { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CREATE_PERSON { get; set; }
        /// <summary>
        /// 0：已读 1：未读
        /// </summary>
        public string ISREAD { get; set; }
        
    }
}
