/*
 * Lets the user change the phone number or email address on their account, proving ownership with
 * a verification code. The constructor fixes the mode from the type argument (1 phone, 0 email),
 * and both buttons validate the text box for that mode before calling the business layer. Sending
 * a code disables the send button and starts a one-second timer; timer_Elapsed counts the shared
 * count field down on the UI through the dispatcher and restores the button when it runs out.
 * Confirming sends the code and account to the server, and on success closes the parent window
 * with DialogResult true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework.ClassLib;
using System.Timers;
using DALMEVIA.VALMENO.BLL.Model;
using System.Runtime.CompilerServices;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// CheckoutVerificationCode.xaml 的交互逻辑
    /// </summary>
    public partial class CheckoutVerificationCode : UserControl
    {
        /// <summary>
        /// Parent dialog; it is closed with DialogResult true after a successful update in
        /// btnok_Click.
        /// </summary>
        private BaseForm _win; //父窗口
        private int _type;// 0邮箱，1手机号
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, which is
        /// why timer_Elapsed changes controls only inside Dispatcher.Invoke.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>
        /// Seconds left in the countdown; timer_Elapsed decrements it once per tick and resets it
        /// to 60 only when the countdown ends.
        /// </summary>
        private int count = 60;//总共60秒

        #region 界面文字
        private string MobilePhone = "手机号：";
        private string Mail = "邮箱：";
        private string Send = "发送验证码";
        private string Second = "秒";
        /// <summary>
        /// Shown as soon as a code is sent; the first tick then shows the same 60 seconds text,
        /// because count starts at 60.
        /// </summary>
        private string Waiting_to60s = "60秒";
        private string Update_success = "修改成功";
        private string Please_input_the_mobile_phone_number = "请输入手机号";
        private string Mobile_phone_number_is_illegal = "手机号不合法";
        private string Please_type_in_the_mail_address = "请输入邮箱地址";
        private string The_email_address_is_illegal = "邮箱地址不合法";
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bf"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CheckoutVerificationCode(Window bf, string account, int type)
        {
            
            
            InitializeComponent();
            // The cast throws InvalidCastException if the owning window is not a BaseForm.
            _win = (BaseForm)bf;
            tbContent.Text = account;
            _type = type;
            
            // Any type other than 0 or 1 leaves the label and button text as declared in XAML, and
            // both click handlers then skip format validation.
            if (type == 1)
            {
                lblname.Content = this.MobilePhone;
                btnSendCode.Content = this.Send;
            }
            else if (type == 0)
            {
                lblname.Content = this.Mail;
                btnSendCode.Content = this.Send;
            }
        }

        /// <summary>
        /// 发送验证码按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnSendCode_Click(object sender, RoutedEventArgs e)
        {  
            //判断手机号或邮箱是否符合格式
            if (_type == 1)
            {
                if (string.IsNullOrEmpty(tbContent.Text))
                {

                    MessageBoxHelper.Show(this.Please_input_the_mobile_phone_number, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    // Puts the caret at the start with nothing selected, so the user can retype
                    // the value.
                    tbContent.Select(0, 0);
                    return;
                }
                //验证手机号是否符合规范
                string sysSet= LoginBLL.GetSysParamValue(EnumConfigInfo.MobilePartten.ToString());
                // The check also takes the system parameter stored under the MobilePartten key,
                // which is looked up again on every click.
                if (!CheckInPutHelper.IsTell(tbContent.Text, sysSet))
                {

                    MessageBoxHelper.Show(this.Mobile_phone_number_is_illegal, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    tbContent.Select(0, 0);
                    return;
                }
            }
            else if (_type == 0)
            {
                if (string.IsNullOrEmpty(tbContent.Text))
                {

                    MessageBoxHelper.Show(this.Please_type_in_the_mail_address, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    tbContent.Select(0, 0);
                    return;
                }
                if (!CheckInPutHelper.IsEmaile(tbContent.Text))
                {

                    MessageBoxHelper.Show(this.The_email_address_is_illegal, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    tbContent.Select(0, 0);
                    return;
                }
            }

            //验证手机号或邮箱是否允许变更
            string ispersonal = CommonBLL.FindIsPersonal(tbContent.Text, _type);
            // The server answers with the literal text "true" when the account may be used; any
            // other text is an error message shown to the user unchanged.
            if (!ispersonal.Equals("true"))
            {

                MessageBoxHelper.Show(ispersonal, "提示", MessageBoxButton.OK, 347, 187);
                return;
            }

            //发送验证码
            string msg = CommonBLL.GetVerificationCode(tbContent.Text, _type);
            // Same convention as above: "true" means the code was sent, anything else is the error
            // to display.
            if (!msg.Equals("true"))
            {

                MessageBoxHelper.Show(msg, "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            MessageBoxHelper.Show(msg, "提示", MessageBoxButton.OK, 347, 187);


            //验证码倒计时器触发
            btnSendCode.IsEnabled = false;
            btnSendCode.Content = this.Waiting_to60s;

            
            timer.Enabled = true;
            timer.Interval = 1 * 1000;
            timer.AutoReset = true;//true 指定Elapsed事件始终执行，false指定Elapsed事件只执行一次
            // Removing the handler before adding it keeps a single subscription, so sending again
            // after a countdown does not make timer_Elapsed run twice per tick.
            timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();
        }

   

        /// <summary>
        /// 计数器触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Trace: count starts at 60, so ticks show 60, 59 … 0 seconds (61 ticks) and leave
            // count at -1. The next tick stops the timer, resets count and re-enables the button,
            // about 62 seconds after sending.
            if (count < 0)
            {
                timer.Stop();
                count = 60;
                // Dispatcher.Invoke is synchronous, so the timer thread waits here until the UI
                // thread has run the action.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    btnSendCode.IsEnabled = true;                    
                }));

                if (_type == 1)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        btnSendCode.Content = this.Send;                        
                    }));
                }
                else if (_type == 0)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        btnSendCode.Content = this.Send;                       
                    }));
                }
            }
            else
            {                
                this.Dispatcher.Invoke(new Action(() =>
                {
                    btnSendCode.IsEnabled = false;                    
                }));
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Because Invoke waits, the label shows count before the decrement below takes
                    // effect.
                    btnSendCode.Content = count.ToString() + this.Second;                   
                }));
                count--;
            }
        }

        /// <summary>
        /// 确认修改按钮  验证码根据后台是否判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            //判断手机号或邮箱是否符合格式
            if (_type == 1)
            {
                // Validation is repeated here because the user can edit the text box after the
                // code was sent.
                if (string.IsNullOrEmpty(tbContent.Text))
                {

                    MessageBoxHelper.Show(this.Please_input_the_mobile_phone_number, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    tbContent.Select(0, 0);
                    return;
                }
                //验证手机号是否符合规范
                string sysSet = LoginBLL.GetSysParamValue(EnumConfigInfo.MobilePartten.ToString());
                if (!CheckInPutHelper.IsTell(tbContent.Text, sysSet))
                {

                    MessageBoxHelper.Show(this.Mobile_phone_number_is_illegal, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    tbContent.Select(0, 0);
                    return;
                }
            }
            else if (_type == 0)
            {
                if (string.IsNullOrEmpty(tbContent.Text))
                {

                    MessageBoxHelper.Show(this.Please_type_in_the_mail_address, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    tbContent.Select(0, 0);
                    return;
                }
                if (!CheckInPutHelper.IsEmaile(tbContent.Text))
                {

                    MessageBoxHelper.Show(this.The_email_address_is_illegal, "提示", MessageBoxButton.OK, 347, 187);
                    tbContent.Focus();
                    tbContent.Select(0, 0);
                    return;
                }
            }

            // The entered code is checked by the server call, not in this control; the logged-in
            // user name identifies whose account changes.
            string msg = CommonBLL.UpdateMobileAndMail(tbContent.Text, _type, tbVerificationCode.Text, UserAndSoftInfo.loginReturnInfo.USER_NAME);
            // Success is recognised only when the returned text equals Update_success. Any other
            // text is shown as an error, and the dialog stays open for another try.
            if (msg.Equals(this.Update_success))
            {
                MessageBoxHelper.Show(msg, "提示", MessageBoxButton.OK, 347, 187);
                // WPF allows setting DialogResult only on a window opened with ShowDialog; the
                // caller then sees true from that call.
                _win.DialogResult = true;
                _win.Close();
            }
            else
            {
                MessageBoxHelper.Show(msg, "提示", MessageBoxButton.OK, 347, 187);
            }
        }


    }
}
