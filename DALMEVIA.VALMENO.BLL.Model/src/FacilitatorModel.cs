/*
 * Plain data record for one operator product entry: area, contact details, service and postal
 * address, and operator name, plus integer height and width used to size a popup dialog. It holds
 * no logic.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Every member is a string except the two dialog dimensions, which are 0 when not set.
    /// </summary>
    public class FacilitatorModel
    {
        //运营商产品表ID
        public string id { get; set; }
        //服务类型
        public string facilitatorProductId { get; set; }
        //地区代码
        public string areaCode { get; set; }
        //地区名称
        public string areaName { get; set; }
        //邮箱
        public string email { get; set; }
        //电话
        public string phone { get; set; }
        //服务地址
        public string serviceUrl { get; set; }
        //地址
        public string address { get; set; }
        //运营商企业名称
        public string facilitatorName { get; set; }
        //联系人
        public string contact { get; set; }

        /// <summary>
        /// 弹窗对话框高度
        /// </summary>
        public int  windowHeigth { get; set; }
        /// <summary>
        /// 弹窗对话框宽度
        /// </summary>
        public int  windowWidth { get; set; }
    }
}
