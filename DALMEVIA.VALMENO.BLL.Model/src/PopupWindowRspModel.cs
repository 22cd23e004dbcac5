/*
 * Models popup data. The response carries a popupNeededModel with counts of centre and corner
 * popups, plus a URL and an open type. popupWindowModel describes one popup and embeds a popJson
 * for extra notice details. popJson uses public fields rather than properties.
 */
using System.Linq;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class popupWindowModel 

        
    {
        public string openUrl { get; set; }//弹窗广告
        public string openLocation { get; set; }//弹窗广告
        public string title { get; set; }//弹窗广告
        public string openType { get; set; }//弹窗广告
        public popJson popJson { get; set; }//弹窗信息
        public string optionParam { get; set; }

    }
    public class popupNeededModel
    {
        /// <summary>
        /// The counts are ints, so 0 is both the default and the value seen when nothing sets them.
        /// </summary>
        public int centerCount { get; set; } 
        public int cornerCount { get; set; } 
        public string url { get; set; } 
        public string openType { get; set; } 
    }

    public class popJson 

    {
        /// <summary>
        /// 小程序消息是否讲话播放  1 语音播放 0 是静默播放
        /// </summary>
        public string popwindowType;
        /// <summary>
        /// from=worktable：工作台展示的
        /// </summary>
        public string from;
        /// <summary>
        /// 工作台：公告ID 消息通知：消息gid
        /// </summary>
        public string noticeId;
        /// <summary>
        /// openType and openLocation exist both here and on popupWindowModel; the two copies are
        /// separate, and nothing here keeps them in step.
        /// </summary>
        public string openType;
        public string openLocation;
        public string mqNotice;

    }


    public class PopupWindowRspModel
    {

        public string status { get; set; }//状态   成功：1 失败：0
        public string message { get; set; }//消息内容  
        public popupNeededModel data { get; set; }//消息内容  
    }
}
