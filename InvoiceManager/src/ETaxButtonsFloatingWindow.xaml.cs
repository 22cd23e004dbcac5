/*
 * Shows a row of buttons, built from a JSON description, in a floating window that drives the main
 * window's embedded browser. Each button either posts a product-open message or navigates the
 * browser to a URL. The constructor hooks the plugin browser's frame-load events and then builds
 * one grid column and one button per entry. Selecting a button marked for delay disables every
 * button and records the button and the URL to wait for. When a frame that contains that URL
 * finishes loading, a background task sleeps for the button's delayTime and re-enables the buttons
 * through the dispatcher. A separate toggle animates the window between its full width and a
 * narrow tab.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using DALMEVIA.VALMENO.Framework;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// ETaxButtonsFloatingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ETaxButtonsFloatingWindow : Window
    {
        public System.Threading.Timer userinfoTimer = null;

        private TaskFactory _taskFactory = new TaskFactory();

        /// <summary>
        /// Parsed button description, kept after InitButtons so that SetButtonStyle can look up the
        /// selected entry's type, delay settings and URL by title.
        /// </summary>
        private Buttons _btns = null;
        /// <summary>
        /// Buttons in the order of the JSON entries; the button at index i is placed in column i +
        /// 1 of gridMain.
        /// </summary>
        private List<Button> _allbuttons = new List<Button>();
        /// <summary>
        /// 打开应用程序模块
        /// </summary>
        private const string btnTypeOpenApp = "1";
        /// <summary>
        ///跳转URl
        /// </summary>
        private const string btnTypeJumpToUrl = "2";

        /// <summary>
        /// 按钮可用
        /// </summary>
        private bool _isButtonEnable = true;


        /// <summary>
        /// Entry whose delayTime is waited out after the awaited page loads; it is set together
        /// with _lastUrl whenever a delay is armed.
        /// </summary>
        private ETaxButton _lastBtn;
        /// <summary>
        /// Substring that a loaded frame's URL must contain before the locked buttons are
        /// re-enabled; while it is null, no load can unlock them.
        /// </summary>
        private String _lastUrl;


        /// <summary>
        /// Expanded width recorded once on load, used as the target width when the window expands
        /// again.
        /// </summary>
        private double _width;

        /// <summary>
        /// Width of the collapse toggle; a collapsed window keeps exactly this width plus one.
        /// </summary>
        private double btnCollapseWidth = 20;
        private bool _isCollapsed = false;
        /// <summary>
        /// Blocks a second toggle while an animation runs; Db2_Completed clears it.
        /// </summary>
        private bool _isAimation = false;
        /// <summary>
        /// If the main window's plugin is not a PluginEntry, no frame-load handlers are attached,
        /// and only a later SetButtonStyle call re-enables locked buttons.
        /// </summary>
        public ETaxButtonsFloatingWindow(string buttonsinfo, string selectedbtnTile)
        {
            InitializeComponent();
            MainWindow mainWindow = (System.Windows.Application.Current.MainWindow as MainWindow);
            DALMEVIA.VALMENO.Plugin.PluginEntry pluginEntry = mainWindow._eRevPlugin as DALMEVIA.VALMENO.Plugin.PluginEntry;
            if (pluginEntry != null)
            {
                pluginEntry.MainUI.browser.browser.FrameLoadStart += Browser_FrameLoadStart;
                pluginEntry.MainUI.browser.browser.FrameLoadEnd += Browser_FrameLoadEnd;
            }


            InitButtons(buttonsinfo, selectedbtnTile);

        }

        void Browser_FrameLoadStart(object sender, CefSharp.FrameLoadStartEventArgs e)
        {
        }

        void Browser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            if (!_isButtonEnable)
            {
                if (_lastUrl != null && e.Url.Contains(_lastUrl))
                {
                    _taskFactory.StartNew(() =>
                    {
                        Thread.Sleep(_lastBtn.delayTime);
                        SetBtnEnable();
                    });

                }

            }
        }

        /// <summary>
        /// Dispatcher.Invoke is needed because the delay task calls this method from a worker
        /// thread. The flag is set inside the same UI-thread action, after every button is enabled.
        /// Any exception from the invoke is swallowed.
        /// </summary>
        private void SetBtnEnable()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (_allbuttons != null && _allbuttons.Count > 0)
                    {
                        for (int i = 0; i < _allbuttons.Count; i++)
                        {
                            _allbuttons[i].IsEnabled = true;
                        }
                    }
                    _isButtonEnable = true;
                }));
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The window width is the sum of the button widths, plus one per button, plus the toggle
        /// width, plus one. For example, widths 80 and 100 give 180 + 2 + 20 + 1 = 203. The height
        /// comes from the first entry plus two. The star columns are proportional to each width +
        /// 1. When the JSON yields no entries, nothing is built and the window keeps its XAML size.
        /// </summary>
        private void InitButtons(string buttonsinfo, string selectedbtnTile)
        {
            _btns = JsonConvert.DeserializeObject<Buttons>(buttonsinfo);
            if (_btns != null && _btns.buttons != null && _btns.buttons.Count > 0)
            {
                Width = _btns.buttons.Sum(t => t.width) + _btns.buttons.Count + btnCollapseWidth + 1;
                Height = _btns.buttons[0].height + 2;
                BtnCollapse.Height = _btns.buttons[0].height;

                for (int i = 0; i < _btns.buttons.Count; i++)
                {
                    gridMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(_btns.buttons[i].width + 1, GridUnitType.Star) });
                }

                for (int i = 0; i < _btns.buttons.Count; i++)
                {
                    var btn = new Button();
                    btn.VerticalAlignment = VerticalAlignment.Center;
                    btn.HorizontalAlignment = HorizontalAlignment.Center;
                    btn.Width = _btns.buttons[i].width;
                    btn.Height = _btns.buttons[i].height;
                    btn.Content = _btns.buttons[i].btnTitle;
                    btn.Tag = _btns.buttons[i];
                    btn.Style = System.Windows.Application.Current.Resources["ETaxButton"] as Style;
                    btn.Click += new RoutedEventHandler(Btn_Click);
                    gridMain.Children.Add(btn);
                    Grid.SetRow(btn, 0);
                    Grid.SetColumn(btn, i + 1);

                    _allbuttons.Add(btn);
                }

                // The whole JSON is passed so that its targetUrl, not the button's own urlVal,
                // becomes the URL awaited for the initial selection.
                SetButtonStyle(selectedbtnTile, buttonsinfo);
            }
        }

        /// <summary>
        /// Every call first re-enables all buttons, which releases any pending lock. Then, if the
        /// title matches an entry that is not of the open-app type, the matching button gets the
        /// swapped brush pair and every other button gets the default pair. When the entry's
        /// needDelay is "1", all buttons are disabled again and the wait is armed.
        /// </summary>
        public void SetButtonStyle(string selectebtntitle, string urlInfos = null)
        {

            if (_allbuttons != null && _allbuttons.Count > 0)
            {
                SetBtnEnable();
            }

            // A null title only releases the lock and leaves the colours unchanged.
            if (selectebtntitle == null || _allbuttons.Count == 0)
            {
                return;
            }

            var eTaxButton = _btns.buttons.FirstOrDefault(t => t.btnTitle == selectebtntitle);

            // Selecting an open-app entry, or an unknown title, changes no colours and arms no
            // wait.
            if (eTaxButton == null || eTaxButton.btnType == btnTypeOpenApp)
            {
                return;
            }
            foreach (var btn in _allbuttons)
            {
                // Matching is by Content, which InitButtons set from btnTitle, so buttons with
                // duplicate titles are all highlighted.
                if (btn.Content.Equals(selectebtntitle) && (btn.Tag as ETaxButton).btnType != btnTypeOpenApp)
                {
                    btn.Background = new SolidColorBrush() { Color = Color.FromRgb(255, 255, 255) }; ;
                    btn.Foreground = new SolidColorBrush() { Color = Color.FromRgb(2, 154, 227) }; ;
                    // The flag is already true here, because SetBtnEnable ran synchronously
                    // through Dispatcher.Invoke at the start of this method.
                    if (_isButtonEnable && eTaxButton.needDelay == "1")
                    {

                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (_allbuttons != null && _allbuttons.Count > 0)
                            {
                                for (int i = 0; i < _allbuttons.Count; i++)
                                {
                                    _allbuttons[i].IsEnabled = false;
                                }
                            }
                        }));
                        _isButtonEnable = false;
                        _lastBtn = eTaxButton;
                        if (!string.IsNullOrEmpty(urlInfos))
                        {
                            try
                            {
                                // The extra JSON is read as another Buttons object, and only its
                                // targetUrl is used; if parsing fails, the previous _lastUrl stays
                                // in place.
                                Buttons btnsinfos = JsonConvert.DeserializeObject<Buttons>(urlInfos);
                                _lastUrl = btnsinfos.targetUrl;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            _lastUrl = eTaxButton.urlVal;
                        }
                    }
                }
                else
                {
                    btn.Background = new SolidColorBrush() { Color = Color.FromRgb(2, 154, 227) }; ;
                    btn.Foreground = new SolidColorBrush() { Color = Color.FromRgb(255, 255, 255) }; ;
                }

            }

        }

        /// <summary>
        /// The click restyles first, without urlInfos, so a delayed jump waits for its own urlVal.
        /// For the open-app type, the productId goes into the message through JsonConvert.ToString,
        /// which quotes and escapes it. For the jump type, the plugin's RunJS is invoked by
        /// reflection with a single string argument that assigns self.location.href.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            SetButtonStyle(btn.Content.ToString());

            if (btn != null)
            {
                var eTaxButton = btn.Tag as ETaxButton;
                MainWindow mainWindow = (System.Windows.Application.Current.MainWindow as MainWindow);
                if (eTaxButton != null)
                {
                    switch (eTaxButton.btnType)
                    {
                        case btnTypeOpenApp:   //打开应用
                            if (mainWindow != null)
                            {
                                mainWindow.PostH5Message("{\"type\":\"PRODUCT\",\"content\":{\"opeType\":\"openbyclient\",\"result\":{\"productId\":" + JsonConvert.ToString(eTaxButton.productId ?? string.Empty) + "}}}", "window.location.origin");
                            }
                            break;
                        case btnTypeJumpToUrl:
                            if (mainWindow != null)
                            {

                                ReflectionService.ReflectInvokeMethod(mainWindow._eRevPlugin, "RunJS", new Type[] { "1".GetType() }, new string[] { "self.location.href=" + JsonConvert.ToString(eTaxButton.urlVal ?? string.Empty) });

                            }
                            break;
                        default:
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Left moves by the same amount as the width changes, so the right edge stays fixed. For
        /// example, with Left 1000 and width 203, collapsing gives width 21 and Left 1000 + 203 −
        /// 21 = 1182. Expanding then gives Left 1182 − 203 + 21 = 1000. The right edge is 1203 in
        /// both states.
        /// </summary>
        private void BtnCollapse_Click(object sender, RoutedEventArgs e)
        {
            if (_isAimation)
            {
                return;
            }
            _isAimation = true;
            if (_isCollapsed)
            { 
                //展开
                DoubleAnimation db1 = new DoubleAnimation();
                db1.To = _width; //最终可见宽度
                db1.Duration = TimeSpan.FromSeconds(0.5);    //可见宽度到最终宽度需要运动的时间,这里是0.5秒
                db1.AutoReverse = false;    //不反转
                db1.RepeatBehavior = new RepeatBehavior(1);  //只加载1次
                DoubleAnimation db2 = new DoubleAnimation();
                db2.To = Left - _width+ btnCollapseWidth + 1;//展开后递减显示区域left值
                db2.Duration = TimeSpan.FromSeconds(0.5);    
                db2.AutoReverse = false;    
                db2.RepeatBehavior = new RepeatBehavior(1);
                db2.Completed += Db2_Completed;
                this.BeginAnimation(WidthProperty, db1); //开始加载db1动画
                this.BeginAnimation(LeftProperty, db2);
                //还原状态
                _isCollapsed = false;
            }
            else
            {
                //缩放
                _isCollapsed = true;
                DoubleAnimation db1 = new DoubleAnimation();
                db1.To = (btnCollapseWidth + 1);//最终可见宽度
                db1.Duration = TimeSpan.FromSeconds(0.5);    
                db1.AutoReverse = false;    
                db1.RepeatBehavior = new RepeatBehavior(1);  
                DoubleAnimation db2 = new DoubleAnimation();
                db2.To = Left +Width- (btnCollapseWidth + 1);//缩放后递增显示区域left值
                db2.Duration = TimeSpan.FromSeconds(0.5);    
                db2.AutoReverse = false;    
                db2.RepeatBehavior = new RepeatBehavior(1);
                db2.Completed += Db2_Completed;
                this.BeginAnimation(WidthProperty, db1); 
                this.BeginAnimation(LeftProperty, db2);
            
            }
        }

        /// <summary>
        /// Only the Left animation reports completion, and both animations last 0.5 s. Once
        /// removed, an animation no longer holds the property, so later assignments take effect.
        /// The animated values are read first and then written back as local values.
        /// </summary>
        private void Db2_Completed(object sender, EventArgs e)
        {
            _isAimation = false;
            if (_isCollapsed)
            {
                BtnCollapse.Content = "<";
            }
            else
            {
                BtnCollapse.Content = ">";
            }

            double finalLeft = Left;
            double finalWidth = Width;
            this.BeginAnimation(LeftProperty, null);
            this.BeginAnimation(WidthProperty, null);
            Left = finalLeft;
            Width = finalWidth;
        }

        /// <summary>
        /// The width is read after layout, so it includes the size that InitButtons set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _width = ActualWidth;
        }
    }

    public class ETaxButton
    {
        /// <summary>
        /// 1跳转到应用 2.打开url
        /// </summary>
        public string btnType { get; set; }
        public string btnTitle { get; set; }
        public string urlCode { get; set; }
        /// <summary>
        /// 按钮宽度
        /// </summary>
        public int width { get; set; }
        /// <summary>
        /// 按钮高度
        /// </summary>
        public int height { get; set; }
        /// <summary>
        /// 按钮连接地址
        /// </summary>
        public string urlVal { get; set; }
        /// <summary>
        /// 待打开的产品id
        /// </summary>
        public string productId { get; set; }
        /// <summary>
        /// 延时时长
        /// </summary>
        public int delayTime { get; set; }

        /// <summary>
        /// 是否需要延时
        /// </summary>
        public string needDelay { get; set; }
    }

    public class Buttons
    {
        public List<ETaxButton> buttons { get; set; }
        public string targetUrl { get; set; }
    }
}
