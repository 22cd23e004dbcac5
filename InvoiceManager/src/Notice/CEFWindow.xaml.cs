/*
 * Hosts one embedded browser page as a pop-up window. SetWindowData must run first: it records the
 * pop-up model, sizes and places the window, and creates the browser with this window's ID and the
 * serialized pop-up JSON. AddWindowData and SetVisible act on the window afterwards. AddWindowData
 * hands new data to the open page both through setWindowInfo and as a posted message.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.CEFLibrary;

namespace DALMEVIA.VALMENO.MainApp.Notice
{
    /// <summary>
    /// 承载H5弹窗（公告、消息、广告）的浏览器窗口。openLocation："1" 居中（遮罩之上），"0" 右下角。
    /// 页面用窗口ID（WM_CLOSECEFWINDOW / WM_SETCEFWINDOWHEADER）关闭窗口或设置标题栏。
    /// </summary>
    public partial class CEFWindow : Window
    {
        /// <summary>
        /// 窗口ID
        /// </summary>
        public string _windowID = Guid.NewGuid().ToString("N");
        /// <summary>
        /// 弹窗类型（popJson.popwindowType）
        /// </summary>
        public string windowType;
        /// <summary>
        /// 打开位置
        /// </summary>
        public string openLocation;
        /// <summary>
        /// 当前显示的弹窗数据
        /// </summary>
        public popupWindowModel currentModel;
        /// <summary>
        /// 浏览器
        /// </summary>
        public CefBrowser browser;

        public CEFWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置弹窗数据：窗口大小、位置，并打开页面
        /// </summary>
        public void SetWindowData(popupWindowModel model)
        {
            currentModel = model;
            openLocation = model.openLocation;
            // A null popJson leaves windowType null rather than failing.
            windowType = model.popJson != null ? model.popJson.popwindowType : null;
            Title = model.title;

            Rect workArea = SystemParameters.WorkArea;
            // Any value other than "1", null included, takes the bottom-right branch.
            if (openLocation == "1")
            {
                // Stored sizes of zero or less leave the XAML size unchanged.
                if (UserAndSoftInfo.CWindowWidth > 0) { Width = UserAndSoftInfo.CWindowWidth; }
                if (UserAndSoftInfo.CWindowH > 0) { Height = UserAndSoftInfo.CWindowH; }
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                if (UserAndSoftInfo.RDWindowWidth > 0) { Width = UserAndSoftInfo.RDWindowWidth; }
                if (UserAndSoftInfo.RDWindowH > 0) { Height = UserAndSoftInfo.RDWindowH; }
                WindowStartupLocation = WindowStartupLocation.Manual;
                // Aligns the window's right and bottom edges with the work area; a 1920x1040 work
                // area and a 400x300 window give Left 1520, Top 740.
                Left = workArea.Right - Width;
                Top = workArea.Bottom - Height;
            }

            browser = new CefBrowser(model.openUrl);
            browser.setWindowID(_windowID);
            browser.setWindowInfo(JsonConvert.SerializeObject(model.popJson));
            // Clearing first means a repeated SetWindowData replaces the old browser instead of
            // stacking a second one.
            gdBrowser.Children.Clear();
            gdBrowser.Children.Add(browser);
        }

        /// <summary>
        /// 同类弹窗已打开时，把新的弹窗数据交给页面
        /// </summary>
        public void AddWindowData(popupWindowModel model)
        {
            // Needs SetWindowData to have run, since browser is used without a null check.
            currentModel = model;
            string windowInfo = JsonConvert.SerializeObject(model.popJson);
            browser.setWindowInfo(windowInfo);
            // The JSON is inserted into the script as an object literal and posted only to the
            // page's own origin.
            browser.RunJS("window.postMessage(" + windowInfo + ",window.location.origin)");
        }

        /// <summary>
        /// 设置标题栏是否显示（isShow："1" 显示，"0" 不显示）及标题
        /// </summary>
        public void SetVisible(string caption, string isShow)
        {
            tbCaption.Text = caption;
            Title = caption;
            gdHeader.Visibility = isShow == "1" ? Visibility.Visible : Visibility.Collapsed;
        }

        private void gdHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
