/*
 * Runs a prize wheel. The constructor loads the lottery rule, the prize list and the user's win
 * log, shows them, and checks that the wheel background and arrow images on disk match the names
 * the server gives, downloading them when they differ. Clicking the arrow asks the server for a
 * result, finds that prize's position in the prize list and spins the background to it. When the
 * animation completes, the remaining count, the win log and the user's points are refreshed and
 * the prize is announced. A timer scrolls the other users' win list every three seconds, and the
 * arrow's IsEnabled flag keeps a second draw from starting while one is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Timers;
using System.Net;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Common.Controls;
using System.IO;
using System.Windows.Threading;
using System.Diagnostics;


namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// PanelChoujiang.xaml 的交互逻辑
    /// </summary>
    public partial class PanelChoujiang : UserControl
    {
        #region 变量

        /// <summary>
        /// 转盘上一次停止角度
        /// </summary>
        private double _lastRotate = 0;

        /// <summary>
        /// 抽奖结果id
        /// </summary>
        private int _idxJiang = 3;

        /// <summary>
        /// 我的抽奖记录
        /// </summary>
        private List<LotteryWinMode> _lstMyLotteryLog = null;

        /// <summary>
        /// 其他抽奖记录
        /// </summary>
        private List<LotteryWinMode> _lstOtherLotteryLog = null;

        /// <summary>
        /// 抽奖规则
        /// </summary>
        private LotteryRule _lotteryRule = null;

        /// <summary>
        /// 奖品列表
        /// </summary>
        private List<LotteryGrade> _lstGrade = null;

        /// <summary>
        /// 抽奖次数
        /// </summary>
        private int _yuLotteryNum = 0;

        /// <summary>
        /// 当前抽奖都的奖品
        /// </summary>
        private string _curGradeName = "";
        #endregion

        public PanelChoujiang()
        {
            InitializeComponent();

            // The images are cleared here and set again only after the background and arrow files
            // have been checked, or replaced by the error image.
            backgroundImage.Source = null;
            imgArrow.Source = null;

            //读取用户抽奖记录
            var lotteryWinModel = LotteryBLL.GetLotterySetAward();
            if (lotteryWinModel != null)
            {
                this._lotteryRule = lotteryWinModel.LotterySet;
                _lstMyLotteryLog = lotteryWinModel.lotteryWinList;
                _lstGrade = lotteryWinModel.lotteryAwardList;
                // The remaining draw count starts from the rule's lotteryNumber, or 0 when there
                // is no rule.
                _yuLotteryNum = _lotteryRule != null ? _lotteryRule.lotteryNumber : 0;
                //设置最近我的抽奖记录
                listboxMyLogMin.ItemsSource = _lstMyLotteryLog;
                //更多记录
                dataGrid1.ItemsSource = _lstMyLotteryLog;

                tbCishu.Text = _yuLotteryNum.ToString();

                // A disabled activity shows 0 draws while _yuLotteryNum keeps the server count;
                // the click handler checks isEnable before it looks at the count.
                if (_lotteryRule != null)
                    if (_lotteryRule.isEnable == 0)
                        tbCishu.Text = "0";

                // A missing rule or an empty prize list shows the error image with no arrow, so
                // the wheel cannot be clicked.
                if (_lotteryRule == null
                    || _lstGrade == null || _lstGrade.Count == 0)
                {
                    ChoujiangError();
                }
                else
                {
                    try
                    {
                        tbRuleDes.Text = _lotteryRule.lotteryRule;
                        tbStartDate.Text = _lotteryRule.lotteryStartDate.ToString("yyyy.MM.dd");
                        tbEndDate.Text = _lotteryRule.lotteryEndDate.ToString("yyyy.MM.dd");

                        //背景及箭头的图片
                        //如果本地有图片比较名字，名字相同就不下载，名字不同就先下载在比较
                        var localArrBk = GetLocalChoujiangImageID();
                        //后台bk
                        string bkid = System.IO.Path.GetFileNameWithoutExtension(_lotteryRule.lotteryBottomPic);
                        // The server picture's file name without extension is compared with the
                        // name stored in config.txt; for example, a URL ending in /a1.png gives
                        // "a1". The file is downloaded again only when there is no stored name or
                        // it differs, and it is saved as blj.png whatever the server calls it.
                        if (localArrBk == null || localArrBk.Item1.Trim() != bkid)
                        {
                            //不同时才下载
                            DownLoadImage(_lotteryRule.lotteryBottomPic, AppDomain.CurrentDomain.BaseDirectory
                                + "\\plugin\\Images\\144_raduku_mryy\\blj.png");
                        }

                        //后台arrow
                        string arrowid = System.IO.Path.GetFileNameWithoutExtension(_lotteryRule.lotteryArrowPic);
                        if (localArrBk == null || localArrBk.Item2.Trim() != arrowid)
                        {
                            //不同时才下载
                            DownLoadImage(_lotteryRule.lotteryArrowPic, AppDomain.CurrentDomain.BaseDirectory
                                + "\\plugin\\Images\\144_raduku_mryy\\mryy.png");
                        }

                        //设置
                        SetLocalChoujiangImageID(bkid, arrowid);

                        //重新设置
                        backgroundImage.Source = GetLotteryBk();
                        imgArrow.Source = GetLotteryArrow();
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the dates, downloads or image loading falls back to the
                        // error image.
                        LogHelper.ErrorLog("设置抽奖图片出错！", ex);

                        ChoujiangError();
                    }
                }
            }

            //初始化其他人抽奖记录
            InitOtherLog();
        }

        /// <summary>
        /// 初始化其他人抽奖记录
        /// </summary>
        private void InitOtherLog()
        {
            _lstOtherLotteryLog = LotteryBLL.GetLotteryWinList();
            listboxOtherLog.ItemsSource = _lstOtherLotteryLog;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler has to
            // marshal the scroll step to the UI thread.
            Timer timer = new Timer();
            timer.Interval = 3000;
            timer.Elapsed += timer_Elapsed;
            timer.Enabled = true;
        }

        /// <summary>
        /// 抽奖错误，响应异常
        /// </summary>
        private void ChoujiangError()
        {
            // A pack URI that points to an image compiled into the plugin assembly.
            var path = new Uri("/DALMEVIA.VALMENO.Plugin.My366;component/Images/cjerror.png", UriKind.RelativeOrAbsolute);
            var img = new BitmapImage(path);

            backgroundImage.Source = img;
            imgArrow.Source = null;
        }

        /// <summary>
        /// 下载抽奖图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filepath"></param>
        private void DownLoadImage(string url, string filepath)
        {
            //单位字节
            int bufferSize = 1024 * 10;
            // FileMode.Create creates or truncates the target, so a shorter new image fully
            // replaces the old one. The response is copied in 10 KB chunks until Read returns 0,
            // and exceptions reach the constructor's catch.
            using (FileStream fs = new FileStream(filepath, FileMode.Create))
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using (Stream stream = request.GetResponse().GetResponseStream())
                {
                    byte[] bytes = new byte[bufferSize];
                    int osize = 0;
                    osize = stream.Read(bytes, 0, bufferSize);
                    while (osize > 0)
                    {
                        fs.Write(bytes, 0, osize);
                        osize = stream.Read(bytes, 0, bufferSize);
                    }
                }
            }
        }

        /// <summary>
        /// Loads an image from an absolute URL. It returns null for a malformed URI, for a frame
        /// without metadata, or for any other exception, logging the failures.
        /// </summary>
        public ImageSource GetUrlImage(string productIconUrl)
        {
            try
            {
                BitmapFrame source = BitmapFrame.Create(new Uri(productIconUrl, UriKind.Absolute));
                if (source == null || source.Metadata == null) return null;
                else return source;
            }
            catch (System.UriFormatException e)
            {
                LogHelper.WriteLog("UriFormatException，路径不有效！");
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(PanelChoujiang).ToString() + "当前图片信息有误！！", ex);
                return null;
            }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Debug.Print("开始滚动");
            // Invoke blocks the timer thread until myFangfa has run on the UI thread.
            this.Dispatcher.Invoke(new Action(myFangfa));
        }


        /// <summary>
        /// 点击抽奖箭头
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void plybtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The arrow is disabled before any check, so clicks during a request or a spin are
            // ignored. Each early exit below turns it back on, and after a spin the animation's
            // Completed handler does.
            imgArrow.IsEnabled = false;

            if (_lotteryRule.isEnable == 0)
            {
                MessageBoxHelper.Show("抽奖活动已下架！", "提示", MessageBoxButton.OK, 347, 187);
                imgArrow.IsEnabled = true;
                return;
            }

            if (_yuLotteryNum == 0)
            {
                MessageBoxHelper.Show("没有抽奖次数，不能抽奖！", "提示", MessageBoxButton.OK, 347, 187);
                imgArrow.IsEnabled = true;
                return;
            }

            // If the result is null, the arrow is re-enabled.
            var mdl = LotteryBLL.GetLotteryResult();
            if (mdl != null)
            {
                // The new count, log and prize name are stored now but shown only when the spin
                // ends, so the result is not revealed early.
                _yuLotteryNum = mdl.lotteryCan;
                _lstMyLotteryLog = mdl.lotteryWinList;
                _curGradeName = mdl.awardName;

                // The wheel position is the prize's index in the award list, matched by name. With
                // no match there is no spin, and the arrow is re-enabled.
                _idxJiang = _lstGrade.FindIndex(ele => ele.awardName == mdl.awardName);
                // The target angle is 3600 - 60 × index: ten full turns, then 60° back for each
                // position. For example, index 2 gives 3480°, which rests at 240°.
                if (_idxJiang > -1)
                    RotateAnimation(backgroundImage, 3600 - 60 * _idxJiang);
                else
                    imgArrow.IsEnabled = true;
            }
            else
            {
                imgArrow.IsEnabled = true;
            }
        }
        /// <summary>
        /// 旋转动画
        /// </summary>
        /// <param name="uIelement">物件，对象</param>
        /// <param name="rotateNumber">转动的度数</param>
        private void RotateAnimation(UIElement uIelement, double rotateNumber)
        {
            // Each spin gets a new RotateTransform, pivoting on the center of the element.
            RotateTransform rotateTransform1 = new RotateTransform();
            uIelement.RenderTransform = rotateTransform1;
            uIelement.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

            // The animation starts from _lastRotate, the previous end angle with whole turns
            // removed, so the wheel starts where it visually stopped. It lasts 4 s, speeds up over
            // the first 20% and slows down over the last 30%.
            var dbAnimation = new DoubleAnimation(_lastRotate, rotateNumber, new Duration(TimeSpan.FromSeconds(4.0)));
            dbAnimation.AccelerationRatio = 0.2;//设置加速度
            dbAnimation.DecelerationRatio = 0.3;//设置减速度
            dbAnimation.Completed += new EventHandler(dbAnimation_Completed);

            rotateTransform1.BeginAnimation(RotateTransform.AngleProperty, dbAnimation);

            // Whole turns are dropped for the next start; for example, 3480 % 360 = 240.
            _lastRotate = rotateNumber % 360;
        }

        private void dbAnimation_Completed(object sender, EventArgs e)
        {
            // The count and both log views are updated here, after the wheel has stopped.
            tbCishu.Text = this._yuLotteryNum.ToString();

            //设置最近我的抽奖记录
            listboxMyLogMin.ItemsSource = _lstMyLotteryLog;
            //更多记录
            dataGrid1.ItemsSource = _lstMyLotteryLog;

            //获取user的积分信息
            if (UserAndSoftInfo.loginReturnInfo == null) return;

            // Points and experience are copied only when the reply type is "SUCCESS". The main
            // form, found through the service manager, is then asked to redraw the user info.
            var m = UserBLL.GetScoreRecordList();
            if (m != null)
            {
                if (m.type.Equals("SUCCESS"))
                {
                    UserAndSoftInfo.loginReturnInfo.PERSONALEXPERIENCE = m.data.personalIntegral;
                    UserAndSoftInfo.loginReturnInfo.EXPERIENCE = m.data.experience;
                }
            }

            //更新内容
            var service = ServiceManager.Instance.GetService(typeof(IMainForm));
            if (service != null)
            {
                var mainform = service as IMainForm;
                if (mainform != null)
                {
                    mainform.RefreshUserInfo();
                }
            }

            // The message names the prize taken from the server result, not from the wheel
            // position.
            MessageBoxHelper.Show(string.Format("恭喜抽中{0}"
                , this._curGradeName), "提示", MessageBoxButton.OK, 347, 187);

            imgArrow.IsEnabled = true;
        }

        /// <summary>
        /// 查看更多我的抽奖记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoreMyLog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swaps the wheel grid for the full log grid; ButtonBack_Click swaps them back.
            this.gridChoujiang.Visibility = System.Windows.Visibility.Hidden;
            this.gridCJLog.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// “看更多”返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            this.gridChoujiang.Visibility = System.Windows.Visibility.Visible;
            this.gridCJLog.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// 获取抽奖背景
        /// </summary>
        /// <returns></returns>
        public static ImageSource GetLotteryBk()
        {
            // Loads the fixed blj.png written by the download step; it returns null and logs if
            // the file is missing or cannot be decoded.
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory
                                   + "\\plugin\\Images\\144_raduku_mryy\\blj.png";

                if (System.IO.File.Exists(path))
                {
                    return BitmapFrame.Create(new Uri(path,
                                                                UriKind.Absolute));
                }
                else
                {
                    LogHelper.WriteLog(typeof(PanelChoujiang).ToString() + "抽奖背景图片不存在！");
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(PanelChoujiang).ToString() + "抽奖背景图片不存在！", ex);
                return null;
            }
        }

        /// <summary>
        /// 获取抽奖箭头
        /// </summary>
        /// <returns></returns>
        public static ImageSource GetLotteryArrow()
        {
            // Same as GetLotteryBk, but for the arrow file mryy.png.
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory
                                   + "\\plugin\\Images\\144_raduku_mryy\\mryy.png";

                if (System.IO.File.Exists(path))
                {
                    return BitmapFrame.Create(new Uri(path,
                                                                UriKind.Absolute));
                }
                else
                {
                    LogHelper.WriteLog(typeof(PanelChoujiang).ToString() + "抽奖箭头图片不存在！");
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(PanelChoujiang).ToString() + "抽奖箭头图片不存在！", ex);
                return null;
            }
        }
        /// <summary>
        /// 获取本地抽奖的背景及箭头id
        /// (背景图片名字，箭头图片名字)
        /// </summary>
        /// <returns></returns>
        private Tuple<string, string> GetLocalChoujiangImageID()
        {
            // Path.Combine with a single element returns it unchanged, so the path is the plain
            // concatenation.
            string FileName = System.IO.Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory
                                       + "\\plugin\\Images\\144_raduku_mryy\\config.txt" });

            if (!System.IO.File.Exists(FileName)) return null;
            using (StreamReader sr = new StreamReader(FileName))
            {
                // Only the first line is read, in the form "bk|arrow". For example, "a1|b2" gives
                // ("a1", "b2"), while an empty line, a missing file or "a1" alone gives null.
                string s = sr.ReadLine();
                if (string.IsNullOrEmpty(s)) return null;
                //字符串格式 bkpic|arrowpic
                var arrs = s.Split(new char[] { '|' });
                if (arrs.Length != 2) return null;

                return new Tuple<string, string>(arrs[0], arrs[1]);
            }
        }

        /// <summary>
        /// 插入本地图片信息
        /// </summary>
        /// <param name="bkid">抽奖背景图片名字</param>
        /// <param name="arid">箭头图片名字</param>
        private void SetLocalChoujiangImageID(string bkid, string arid)
        {
            string FileName = System.IO.Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory
                                       + "\\plugin\\Images\\144_raduku_mryy\\config.txt" });

            // StreamWriter replaces any existing file content with the single line.
            using (StreamWriter sw = new StreamWriter(FileName))
            {
                sw.WriteLine(string.Format("{0}|{1}", bkid, arid));
            }
        }

        /// <summary>
        /// Position in the other users' win list that the next timer tick scrolls to.
        /// </summary>
        private int idx = 0;

        private void myFangfa()
        {
            // idx moves on by 3 before any checks, and once it reaches Count - 1 it is reset to 0
            // without scrolling. With 10 entries, ticks scroll to 3 and 6, then 9 resets to 0 and
            // the next tick scrolls to 3 again. With fewer than 5 entries it never scrolls.
            idx = idx + 3;
            if (_lstOtherLotteryLog == null || _lstOtherLotteryLog.Count <= 0) return;

            if (idx >= _lstOtherLotteryLog.Count - 1)
            {
                idx = 0;
                return;
            }

            listboxOtherLog.ScrollIntoView(_lstOtherLotteryLog[idx]);
        }
    }
}
