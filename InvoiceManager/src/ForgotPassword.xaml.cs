/*
 * Implements a password-recovery control with two tabs: one recovers by phone number and one by
 * email. A send button, picked by its Tag, checks the input and asks CommonBLL whether the contact
 * belongs to the user. It then requests a verification code and starts a 60-second countdown on
 * the button. The Next buttons repeat the checks, verify the entered code and swap the tab's grid
 * content for a ModifyPassword control. The timer, _type and count are shared by both tabs, so
 * only one button counts down at a time. Timer ticks update the buttons through the Dispatcher.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework.ClassLib;
using System.Timers;
using System.Windows.Threading;
using DALMEVIA.VALMENO.Common.Controls;
namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// ForgotPassword.xaml 的交互逻辑
    /// </summary>
    public partial class ForgotPassword : UserControl
    {
        /// <summary>
        /// One timer serves both send buttons, and _type decides which button each tick updates.
        /// Its Elapsed handler runs off the UI thread.
        /// </summary>
        System.Timers.Timer timer = new Timer();
        /// <summary>
        /// Countdown owner: 1 means the phone button and 2 means the email button. It changes only
        /// after a code has been sent successfully.
        /// </summary>
        private int _type = 1;
        /// <summary>
        /// Seconds left in the countdown. Each tick lowers it by one, and it goes back to 60 on
        /// every send and when the countdown ends.
        /// </summary>
        private int count = 60;//设置间隔时间  
        public ForgotPassword()
        {
            InitializeComponent();
       
        }

        /// <summary>
        /// 下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
       
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The handler acts only when the routed source is a Button.
            if (e.Source is Button)
            {
                // The placeholder prompt text counts as an empty entry.
                if (string.IsNullOrEmpty(this.txtTell.Text) || this.txtTell.Text.Equals("请输入手机号码"))
                {
                    lblMsg.Text = "请输入手机号码";
                    return;
                }
                // The "mobile" system parameter is handed to IsTell together with the number.
                string p = LoginBLL.GetSysParamValue("mobile");
                if ( !CheckInPutHelper.IsTell(this.txtTell.Text,p))
                {
                  lblMsg.Text = "手机号码不正确";
                  txtTell.Focus();
                  txtTell.Select(0, 0);
                    return;
                }
                lblMsg.Text = "";
                if (string.IsNullOrEmpty(txtverCode.Text))
                {
                    lblMsg.Text = "请输入验证码";
                    return;
                }
                // Channel code 1 means phone. A result of "0" stops the flow before the code is
                // checked.
                string ss = CommonBLL.FindIsPersonal(this.txtTell.Text,1);
                if (ss.Equals("0"))
                {
                    lblMsg.Text = "输入的手机号不是本人手机";
                    return;
                }
                // A result of "1" means the code is valid. Any other returned string is shown to
                // the user as the message.
                string retMsg = CommonBLL.CheckVerificationCode(this.txtTell.Text, 1, this.txtverCode.Text);
                if (!retMsg.Equals("1"))
                {
                    MessageBoxHelper.Show(retMsg, "系统提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                else
                {
                    // The phone grid's content is replaced by a ModifyPassword control in ByMobile
                    // mode, built with the phone number and no email.
                    gd.Children.Clear();
                    ModifyPassword modify = new ModifyPassword(ModifyPassword.ByMobile, "", txtTell.Text);
                    gd.Children.Add(modify);
                }
                
            }
        }

        //下一步
        private void btnNext1_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source is Button)
            {

                // This mirrors btnNext_Click for the email tab, using channel code 0 and the
                // lblmsg1 label.
                if (string.IsNullOrEmpty(this.txtMaile.Text))
                {
                    lblmsg1.Text = "请输入邮箱地址";
                    return;
                }
                if (!CheckInPutHelper.IsEmaile(this.txtMaile.Text))
                {
                    lblmsg1.Text = "邮箱地址不正确";
                    txtMaile.Focus();
                    txtMaile.Select(0, 0);
                    return;
                }
                lblmsg1.Text = "";
                if (string.IsNullOrEmpty(txtVercode1.Text))
                {
                    lblmsg1.Text = "请输入验证码";
                    return;
                }
                string ss = CommonBLL.FindIsPersonal(this.txtMaile.Text, 0);
                if (ss.Equals("0"))
                {
                    lblmsg1.Text = "输入的手机号不是本人手机";
                    return;
                }
                string retMsg = CommonBLL.CheckVerificationCode(this.txtMaile.Text, 0, this.txtVercode1.Text);
                if (!retMsg.Equals("1"))
                {
                    MessageBoxHelper.Show(retMsg, "系统提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                else
                {
                    gdemail.Children.Clear();
                    // Passes the mode string "btnNext1" with the email address and an empty phone
                    // number.
                    ModifyPassword modify = new ModifyPassword("btnNext1", this.txtMaile.Text, "");
                    gdemail.Children.Add(modify);
                }
            }
        }

        //点击修改方式
        private void itemTell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the phone inputs and puts gdtell back into gd, which undoes the swap to
            // ModifyPassword made by btnNext_Click.
            if (e.Source is TabItem)
            {
                gd.Children.Clear();
                this.txtTell.Text = "";
                this.txtverCode.Text = "";
                txtTell.Focus();
                txtTell.Select(0, 0);
                gd.Children.Add(gdtell);
            }
        }

        //点击邮箱方式
        private void itemmail_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is TabItem)
            {
                // Clears the email inputs and puts gdmail back into gdemail, undoing the swap made
                // by btnNext1_Click.
                this.txtMaile.Text = "";
                this.txtVercode1.Text = "";
                txtMaile.Focus();
                txtMaile.Select(0, 0);
                gdemail.Children.Clear();
                gdemail.Children.Add(gdmail);
            }
        }

        //发送短信
        private void btnSendVerificationCode_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag chooses the channel. "btnNext" gives phone (type 1, newType 1) and
            // "btnNext1" gives email (type 0, newType 2). type is the channel code sent to
            // CommonBLL, and newType marks the countdown owner.
            Button btn = (Button)sender;
            int type = 1;
            int newType = _type;
            string m = this.tab.SelectedItem.ToString();
            string value = "";
            if (btn.Tag.Equals("btnNext"))
            {
               string p = LoginBLL.GetSysParamValue("mobile");
                if (string.IsNullOrEmpty(this.txtTell.Text))
                {
                    lblMsg.Text = "请输入手机号码";
                    txtTell.Focus();
                    txtTell.Select(0, 0);
                    return;
                }
                if (!CheckInPutHelper.IsTell(this.txtTell.Text,p))
                {
                    lblMsg.Text = "手机号码不正确";
                    txtTell.Focus();
                    txtTell.Select(0, 0);
                    return;
                }
                lblMsg.Text = "";
                value = this.txtTell.Text;
                type = 1;
                newType = 1;
            }
            else if (btn.Tag.Equals("btnNext1"))
            {
                if (string.IsNullOrEmpty(this.txtMaile.Text))
                {
                    lblmsg1.Text = "请输入邮箱地址";
                    txtMaile.Focus();
                    txtMaile.Select(0, 0);
                    return;
                }
                if (!CheckInPutHelper.IsEmaile(this.txtMaile.Text))
                {
                    lblmsg1.Text = "邮箱地址不正确";
                    txtMaile.Focus();
                    txtMaile.Select(0, 0);
                    return;
                }
                lblmsg1.Text = "";
                value = this.txtMaile.Text;
                type = 0;
                newType = 2;
            }
            // If the Tag matches neither value, value stays empty and type stays 1.
            string ss = CommonBLL.FindIsPersonal(value, type);
            if (ss.Equals("0"))
            {
                if (type == 1)
                {
                    lblMsg.Text = "输入的手机号不是本人手机";
                }
                else
                {
                    lblmsg1.Text = "输入的手机号不是本人手机";
                }
                return;
            }
          // "2" means the code was sent. Any other result is shown to the user, and the countdown
          // does not start.
          string result =   CommonBLL.GetVerificationCode(value, type);
          if (!result.Equals("2"))
          {
              MessageBoxHelper.Show(result, "系统提示", MessageBoxButton.OK, 347, 187);
              return;
          }
          MessageBoxHelper.Show("2", "系统提示", MessageBoxButton.OK, 347, 187);
          // If the other button is counting down, it is re-enabled and its label restored first,
          // because the shared timer is about to be taken over.
          if (timer.Enabled && _type != newType)
          {
              if (_type == 1)
              {
                  btnSendVerificationCode.IsEnabled = true;
                  btnSendVerificationCode.Content = "发送验证码";
              }
              else if (_type == 2)
              {
                  btnSendVerificationCode1.IsEnabled = true;
                  btnSendVerificationCode1.Content = "获取验证码";
              }
          }
          // Stopping the timer and resetting count makes a resend restart the countdown from 60.
          timer.Stop();
          count = 60;
          _type = newType;
          btn.IsEnabled = false;
          btn.Content = "重新发送";
          timer.Enabled = true;
          timer.Interval = 1000;//执行间隔时间,单位为毫秒  
          timer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)； 
          // Removing the handler before adding it keeps one subscription across repeated sends, so
          // each tick is handled once.
          timer.Elapsed -= new System.Timers.ElapsedEventHandler(timer_Elapsed);
          timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
          timer.Start(); //是否执行System.Timers.Timer.Elapsed事件； 
        }

        /// <summary>
        /// Each control access goes through Dispatcher.Invoke because the timer raises this event
        /// off the UI thread. Example: count 60 shows "60秒" on the first tick and then becomes 59.
        /// The tick that shows "0秒" sets count to -1, and the next tick stops the timer and
        /// restores the button, about 62 seconds after sending.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            //终止计时器
            if (count < 0)
            {
                // Resetting count here lets the next send start from 60 even without the reset in
                // the send handler.
                timer.Stop();
                count = 60;
                if (_type == 1)
                {
                    this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode.IsEnabled = true; }));
                    this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode.Content = "发送验证码"; }));
                }
                else if (_type == 2)
                {
                    this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode1.IsEnabled = true; }));
                    this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode1.Content = "获取验证码"; }));
                }
                return;
            }
            // The button is disabled again on every tick, which keeps it locked even if other code
            // enabled it.
            if (_type == 1)
            {
                this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode.IsEnabled = false; }));
                this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode.Content = count + "秒"; }));
            }
            else if (_type == 2)
            {
                {
                    this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode1.IsEnabled = false; }));
                    this.Dispatcher.Invoke(new Action(() => { btnSendVerificationCode1.Content = count + "秒"; }));
                }
            }
            // The count is lowered after it is displayed, so the label shows the value from before
            // the decrement.
            count--;
        }

        private void btnback_Click(object sender, RoutedEventArgs e)
            
        {
            // Requires the main window's runtime type to have a public method ReLoadMain that
            // takes one string. It is called by reflection with "btnNext".
            Window m = Application.Current.MainWindow;
           System.Reflection.MethodInfo med= m.GetType().GetMethod("ReLoadMain");
           object[] obj = new object[] { "btnNext" };
           med.Invoke(m, obj);
        }
    }
}
