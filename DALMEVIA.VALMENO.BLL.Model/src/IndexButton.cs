using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 首页按钮
    /// </summary>
    public class IndexButton
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string id;

        /// <summary>
        /// 按钮类型(字典)
        /// </summary>
        public string btnType;

        /// <summary>
        /// 按钮名称
        /// </summary>
        public string btnName;

        /// <summary>
        /// 按钮序号
        /// </summary>
        public int sindex;

        /// <summary>
        /// 按钮图片
        /// </summary>
        public string picUrl;

        /// <summary>
        /// 按钮图片_icon
        /// </summary>
        public string pic2Urls;

        /// <summary>
        /// 是否显示(字典)
        /// </summary>
        public string showSign;

        /// <summary>
        /// 跳转方式(字典)
        /// </summary>
        public string jumpType;

        /// <summary>
        /// 跳转地址
        /// </summary>
        public string jumpUrl;

        /// <summary>
        /// 管理入口标识
        /// </summary>
        public string setSign;

        /// <summary>
        /// 区域代码
        /// </summary>
        public string areaCode;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createTime;

        /// <summary>
        /// 父级Id
        /// </summary>
        public string pid;

        public string openType;

        public string openUrl;

        private ImageBrush _picBtn;
        private ImageBrush _pic2Btn;

        /// <summary>
        /// 按钮图片（picUrl）
        /// </summary>
        public ImageBrush picBtn
        {
            get
            {
                if (_picBtn == null && !string.IsNullOrEmpty(picUrl))
                {
                    _picBtn = new ImageBrush(new BitmapImage(new Uri(picUrl, UriKind.Absolute)));
                }
                return _picBtn;
            }
        }

        /// <summary>
        /// 鼠标悬停时的按钮图片（pic2Urls）
        /// </summary>
        public ImageBrush pic2Btn
        {
            get
            {
                if (_pic2Btn == null && !string.IsNullOrEmpty(pic2Urls))
                {
                    _pic2Btn = new ImageBrush(new BitmapImage(new Uri(pic2Urls, UriKind.Absolute)));
                }
                return _pic2Btn;
            }
        }
    }
}
