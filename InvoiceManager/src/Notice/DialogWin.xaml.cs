/*
 * Shows a notice pop-up in the bottom-right corner of the work area, with the notice title and its
 * HTML content. Once the window has loaded, one timer raises it to its resting position and a
 * second timer closes it after 10 seconds. It subscribes to three aggregator events and closes
 * itself when a published notice has the same ID as the one it shows. Clicking the title reports
 * the view to a server by HTTP GET. Unless the reply is "NETERR", it then records the notice as
 * read, publishes its ID and type, closes, and opens the detail dialog modally.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework.EventPublish;
using System.Windows.Threading;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Controls;
using log4net;
using System.Reflection.Emit;

namespace DALMEVIA.VALMENO.MainApp.Notice
{
    /// <summary>
    /// DialogWin.xaml 的交互逻辑
    /// </summary>
    public partial class DialogWin : Window
    {
        /// <summary>
        /// Slide timer, whose handler detaches itself after its first tick so the slide happens
        /// only once.
        /// </summary>
        DispatcherTimer _timer = null;//创建DispatcherTimer    
        /// <summary>
        /// Auto-close timer, which fires 10 seconds after the window has loaded.
        /// </summary>
        DispatcherTimer _timerClose = null;
        double df;

        /// <summary>
        /// The Top value at which the window's bottom edge meets the bottom of the work area.
        /// </summary>
        public double EndTop
        {
            get { return df; }
            set { df = value; }
        }
        /// <summary>
        /// The notice being shown; its ID is used by the view report and is matched in every close
        /// handler.
        /// </summary>
        NoticeModel _notModel = null;
        public DialogWin()
        {
            InitializeComponent();
            _timer = new DispatcherTimer();//实例化DispatcherTimer  
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += new EventHandler(timer_Tick);
            _timerClose = new DispatcherTimer();
            _timerClose.Interval = TimeSpan.FromMilliseconds(10000);
            _timerClose.Tick += new EventHandler(_timerClose_Tick);

            // For example, a 1920x1040 work area and a 300x200 window give Left 1620, EndTop 840
            // and a starting Top of 1040, just below the visible area.
            this.Left = SystemParameters.WorkArea.Width - this.Width;
            this.EndTop = SystemParameters.WorkArea.Height - this.Height;
            this.Top = SystemParameters.WorkArea.Height;

            SetSubscribe();
        }
        /// <summary>
        /// 时间到了，关闭通知窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _timerClose_Tick(object sender, EventArgs e)
        {
            // Detaching the handler stops a later tick of the still-running timer from calling
            // Close again on a window that is already closed.
            _timerClose.Tick -= new EventHandler(_timerClose_Tick);
            this.Close();
        }
        public DialogWin(NoticeModel nt)
        {
            InitializeComponent();
            _notModel = nt;
            this.runText.Text = nt.TITLE;
            webBrowser.ScrollBarsEnabled = true;
            // The notice content is loaded into the browser as HTML markup.
            webBrowser.DocumentText = nt.CONTENT;
            _timer = new DispatcherTimer();//实例化DispatcherTimer  
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += new EventHandler(timer_Tick);
            _timerClose = new DispatcherTimer();
            _timerClose.Interval = TimeSpan.FromMilliseconds(10000);
            _timerClose.Tick += new EventHandler(_timerClose_Tick);

            this.Left = SystemParameters.WorkArea.Width - this.Width;
            this.EndTop = SystemParameters.WorkArea.Height - this.Height;
            this.Top = SystemParameters.WorkArea.Height;

            SetSubscribe();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            //判断是否已经滑倒了最底部
            while (this.Top > this.EndTop)
            {
                this.Top -= 5;
            }
            _timer.Tick -= new EventHandler(timer_Tick);
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Both countdowns begin only after the window has loaded, so the 10 seconds are
            // measured from the moment it is shown.
            _timer.Start();
            _timerClose.Start();
        }
        /// <summary>
        /// 订阅
        /// </summary>
        public void SetSubscribe()
        {
            // Each subscription closes this window when its payload carries the same notice ID.
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<PublishFormMainToOtherNotice>().Subscribe(CloseByNoticeModel);
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<PublishNoticeEvent>().Subscribe(CloseByNoticeEntity);
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<PublishNoticeTaxidAndType>().Subscribe(CloseByNoticeDictionary);
        }
        /// <summary>
        /// 发布
        /// </summary>
        public void SetPublish(string str_notice, string type)
        {
            // The payload is a two-item list, with the notice ID at index 0 and the notice type as
            // text at index 1.
            List<string> list = new List<string>();
            list.Add(str_notice);
            list.Add(type);
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<PublishNoticeIDEvent>().Publish(list);
        }
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
           
        }

        private void runText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NoticeControlBll noticeControlBll = new NoticeControlBll();
            string ip = NetWorkHelper.GetAddressIP();
            string posturl = GlobalManager.instance.GetServerUrl("信息查看上报");
            // The query string carries the taxpayer number, user name, notice ID, organisation ID
            // and local IP; a "NETERR" reply leaves the window open and records nothing.
            string ReturnMsg = NetRequestHelper.HttpGet(posturl + "?taxpayer_No=" + UserAndSoftInfo.taxpayer_No + "&USERNAME=" + UserAndSoftInfo.userName + "&INFOID=" + _notModel.ID + "&ORGID=" + UserAndSoftInfo.loginReturnInfo.ORGID + "&IPINFO=" + ip, "");
            if (ReturnMsg == "NETERR")
            { 
            }
            else
            {
                // The steps run in order: the read flag is saved, other listeners are notified,
                // this window closes, and then the detail dialog opens modally.
                noticeControlBll.ReadFlag(_notModel.ID);//保存阅读记录
                SetPublish(_notModel.ID, _notModel.INFOTYPE.ToString());
                Close();
                ShowNotice showNoticeDlg = new ShowNotice(_notModel.ID, _notModel.TITLE);
                showNoticeDlg.ShowDialog();
            }
        }

        private void x_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }

        /// <summary>
        /// 关闭指定公告窗口
        /// </summary>
        /// <param name="model"></param>
        private void CloseByNoticeModel(NoticeModel model)
        {
            // Notices are matched by ID only.
            if (model.ID == _notModel.ID)
                this.Close();
        }
        /// <summary>
        /// 关闭指定公告窗口
        /// </summary>
        /// <param name="model"></param>
        private void CloseByNoticeEntity(NoticeEntity model)
        {
            if (model.ID == _notModel.ID)
                this.Close();
        }

        private void CloseByNoticeDictionary(Dictionary<int, List<NoticeEntity>> dic)
        {
            NoticeControlBll noticeControlBll = new NoticeControlBll();
            Dictionary<int, List<NoticeEntity>>.Enumerator enumerator = dic.GetEnumerator();
            // The loop body runs once, so only the first entry the enumerator yields is scanned;
            // with {1:[A,B], 2:[C]}, only the list from that first key is checked against this
            // notice.
            for (int i = 0; i < 1; i++)
            {

                if (enumerator.MoveNext())
                {
                    int type = enumerator.Current.Key; //获取类型
                    var list = enumerator.Current.Value;//获取类型对应的通知集合
                    foreach (NoticeEntity model in list)
                    {
                        if (model.ID == _notModel.ID)
                            this.Close();
                    }
                }
            }
        }

    }
}
