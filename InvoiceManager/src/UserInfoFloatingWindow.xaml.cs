/*
 * Floating user-info window whose click handlers are empty. When the mouse leaves, a one-shot
 * timer waits one second, and if the pointer has not come back, a custom WM_GETFOCUSWINDOW message
 * is sent through SystemHelper.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Plugin;
using System.Windows.Media.Animation;
using System.Threading;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// UserInfoFloatingWindow.xaml 的交互逻辑
    /// </summary>

    public partial class UserInfoFloatingWindow : Window
    {
        public System.Threading.Timer userinfoTimer=null;
        public UserInfoFloatingWindow()
        {
            InitializeComponent();
        }

        //头像
        private void btnUserCenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
        }

        //消息
        private void xiaoxi_mousedown(object sender, MouseButtonEventArgs e)
        {
          
        }

        //换登录
        private void txtLogin_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        //切换用户
        private void btnqhUser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // Each leave creates a new timer and replaces the field. A period of Infinite makes it
            // fire only once, after 1000 ms. The state string is passed to the callback but not
            // read.
            userinfoTimer = new System.Threading.Timer(new TimerCallback(userInfoCloseCallBack), "Processing timer event", 1000, Timeout.Infinite);
        }

        /// <summary>
        /// The timer calls back on a worker thread, so IsMouseOver is read inside a dispatcher
        /// action.
        /// </summary>
        private void userInfoCloseCallBack(object state)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsMouseOver)
                {
                    SystemHelper.SendCustomMessage(MessageType.WM_GETFOCUSWINDOW, "", 0);
                }
            }));
        }
    }

}
