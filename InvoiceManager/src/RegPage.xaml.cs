/*
 * Drives the account-registration page, where the user signs up with a phone number or an email
 * address (_type 1 or 2). A verification code is requested first through
 * tbsendVerificationCode_PreviewMouseDown, which starts a one-second countdown timer.
 * btnNext_Click checks each field in turn and then calls Register. Register builds a UserRegInfo
 * through data(), posts it and keeps the returned user id in userid, which btnRelation_Click later
 * hands to EnterpriseReg. The rest of the flow is done by switching the Visibility of the page's
 * grids (gd, gd1, gd2, gdRelation) and of the two grids passed in by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework.ClassLib;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Controls;
using System.Timers;
using DALMEVIA.VALMENO.MainApp.UserRegPage;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// RegPage.xaml 的交互逻辑
    /// </summary>
    public partial class RegPage : UserControl
    {
        /// <summary>
        /// Grid supplied by the caller; btnpre_Click makes it visible again when leaving this page.
        /// </summary>
        private Grid _gd1;
        /// <summary>
        /// Grid supplied by the caller; btnpre_Click hides it, since it is expected to hold this
        /// page.
        /// </summary>
        private Grid _gd2;
        /// <summary>
        /// Registration mode: 1 is phone and 2 is email. It decides the labels, the validation rule
        /// and whether MOBILE or EMAIL is filled in. Any other value leaves those branches
        /// unmatched.
        /// </summary>
        private int _type;
        /// <summary>
        /// When this is 1, btnBack_Click returns to the main window's first tab; any other value
        /// reopens the login view.
        /// </summary>
        private int _isShouye;
        UserBLL ubll = new UserBLL();
        EnterpriseBLL enterpriseBLL = new EnterpriseBLL();
        /// <summary>
        /// Filled by Register from the server reply and passed to EnterpriseReg. It stays empty if
        /// the reply carried no business content.
        /// </summary>
        private string userid = "";
        /// <summary>
        /// Countdown timer that disables the send-code button after a code is sent. Its Elapsed
        /// event is raised off the UI thread, which is why timer_Elapsed marshals every control
        /// update through the Dispatcher.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Seconds still shown on the send-code button. timer_Elapsed decrements it and resets it
        /// to 60 when the countdown ends.
        /// </summary>
        private int count = 60;
        /// <param name="type">1表示是手机注册,2表示是邮箱注册</param>
        /// <param name="isShouye">1是首页登录,0不是</param>
        public RegPage(Grid gd1, Grid gd2, int type, int isShouye)
        {
            InitializeComponent();

            string path = AppDomain.CurrentDomain.BaseDirectory + "TaxLocation.ini";
            string seat = DALMEVIA.VALMENO.Framework.ClassLib.OperateIniFile.Read("TaxLocation", "SeatNo", path);
            _gd1 = gd1;
            _gd2 = gd2;
            _type = type;
            _isShouye = isShouye;
            // Adapts the account label to the mode. The Tag holds the hint text that the
            // verification box shows while it is empty.
            if (_type == 1)
            {
                lblTelNum.Content = "手机号";
                tbVerificationCode.Tag = "输入验证码";
            }
            else if (_type == 2)
            {
                lblTelNum.Content = "邮箱号";
                tbVerificationCode.Tag = "输入验证码";
            }

            // The post list is bound so that SelectedValue is the postId; data() sends that value
            // as POSITION.
            cbpost.ItemsSource = Post.GetPost();
            cbpost.DisplayMemberPath = "postName";
            cbpost.SelectedValuePath = "postId";

            // An empty code requests the top-level areas. Preselecting index 0 changes the
            // selection, and cbAreaCode_SelectionChanged reacts to that by loading the sub-areas
            // into cbAreaCode1.
            AreaInfoResult res = CommonBLL.GetAreaInfo("");
            if (res.ERROR.Equals(ConstUtil.GLOBAL_SUCCEED))
            {
                List<AreaInfo> list_al = res.List;
                cbAreaCode.ItemsSource = list_al;
                cbAreaCode.DisplayMemberPath = "AREANAME";
                cbAreaCode.SelectedValuePath = "AREACODE";
                cbAreaCode.SelectedIndex = 0;
            }
        }

        #region 第一步首页专用
        /// <summary>
        /// 下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // ismobile uses 1 for phone and 0 for email. The same flag is passed to the server
            // checks.
            int ismobile = 1;
            if (_type == 1)
            {
                ismobile = 1;
            }
            else if (_type == 2)
            {
                ismobile = 0;
            }

            // The checks are nested, so only the first failing check reports a message. This one
            // only tests that the account is not empty; its format was already checked when the
            // code was sent.
            if (string.IsNullOrEmpty(tblTellNum.Text))
            {
                if (_type == 1)
                {
                    lbltelMessge.Text = "请填写手机号";
                }
                else if (_type == 2)
                {
                    lbltelMessge.Text = "请填写邮箱号";
                }
                tblTellNum.Focus();
                tblTellNum.Select(0, 0);
            }
            else
            {
                lbltelMessge.Text = "";
                // Text equal to the hint string counts as no code entered.
                if (string.IsNullOrEmpty(tbVerificationCode.Text) || tbVerificationCode.Text.Equals("输入验证码"))
                {
                    lbltelMessge.Text = "请填写验证码";
                }
                else
                {
                    //----检验手机号或者邮箱号是否已经注册
                    string res1 = CommonBLL.FindIsPersonal(tblTellNum.Text, ismobile);
                    if (!res1.Equals(ConstUtil.CHECK_SUCCESS))
                    {
                        MessageBoxHelper.Show(res1, ConstUtil.SYS_PROMPT, MessageBoxButton.OK);
                    }
                    else
                    {
                        //检验验证码是否正确
                        string res = CommonBLL.CheckVerificationCode(tblTellNum.Text, ismobile, tbVerificationCode.Text);
                        if (!res.Equals("8"))
                        {
                            MessageBoxHelper.Show(res, ConstUtil.SYS_PROMPT, MessageBoxButton.OK);
                        }
                        else
                        {
                            #region 验证密码格式
                            if (string.IsNullOrEmpty(pbPwd.Password))
                            {
                                lblpwd.Text = "请填写密码！";
                                pbPwd.Focus();
                            }
                            else
                            {
                                lblpwd.Text = "";
                                if (string.IsNullOrEmpty(pbpassword1.Password))
                                {
                                    lblpwd1.Text = "请确认密码！";
                                    pbpassword1.Focus();
                                }
                                else
                                {
                                    lblpwd1.Text = "";
                                    // Both boxes must match exactly. On a mismatch, only the
                                    // confirm label shows the error and the first label is
                                    // cleared.
                                    if (!pbPwd.Password.Equals(pbpassword1.Password))
                                    {
                                        lblpwd1.Text = "两次输入密码不一致！";
                                        pbpassword1.Focus();
                                        lblpwd.Text = "";
                                    }
                                    else
                                    {
                                        lblpwd.Text = "";
                                        lblpwd1.Text = "";

                                        // The format check runs only after the two entries match.
                                        // It returns early and puts the full rule text in the
                                        // tooltip.
                                        if (!PasswordHelper.isPwd(pbPwd.Password))
                                        {
                                            lblpwd.Text = "密码不规范";
                                            lblpwd.ToolTip = "密码不规范：密码长度必须为6位以上，且必须包含数字、大小写字母或者特殊符号，不能包含空格";
                                            return;
                                        }

                                        if (string.IsNullOrEmpty(tbUname.Text.Trim()))
                                        {
                                            lblMessge.Text = "请填写姓名";
                                            tbUname.Focus();
                                            tbUname.Select(0, 0);
                                        }
                                        else
                                        {
                                            lblMessge.Text = "";
                                            if (cbpost.SelectedValue == null)
                                            {
                                                lblmessge1.Text = "请选择职务";
                                                cbpost.Focus();
                                            }
                                            else
                                            {
                                                lblmessge1.Text = "";
                                                string str = ConstUtil.GLOBAL_SUCCEED;
                                                // Stores the phone or email as the current user name
                                                // before registering, whether or not Register then
                                                // succeeds.
                                                UserAndSoftInfo.userName = tblTellNum.Text;
                                                // ConstUtil.GLOBAL_SUCCEED is passed through
                                                // unchanged as the ISPERSONAL role flag.
                                                this.Register(str);
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
        }
        #endregion

        #region 注册下返回
        /// <summary>
        /// 上一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPreviousStep_Click(object sender, RoutedEventArgs e)
        {
            // Goes back from the post-registration panel (gd1) to the form panel (gd).
            this.gd.Visibility = Visibility.Visible;
            this.gd1.Visibility = Visibility.Hidden;
        }
        #endregion

        #region 验证码功能
        /// <summary>
        /// 点击验证码文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbVerificationCode_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //防止晃动
            tbVerificationCode.Focus();//强制触发获得焦点事件
            // Marking the press handled stops it from going any further, so the first click only
            // moves focus into the box.
            e.Handled = true;//标记该事件已经处理过，不再需要其他引用处理
        }
        /// <summary>
        /// 倒计时时间到后的执行事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick shows the current count and then decrements it. Starting from 60, the
            // button reads 60, 59 … 0 over 61 ticks. The tick that finds -1 stops the timer,
            // resets count to 60 and restores the button.
            if (count < 0)
            {
                timer.Stop();
                count = 60;
                // Controls belong to the UI thread, so each change is invoked through the
                // Dispatcher.
                this.Dispatcher.Invoke(new Action(delegate { btnSendVerificationCode.IsEnabled = true; }));
                if (_type == 1)
                {
                    this.Dispatcher.Invoke(new Action(delegate { btnSendVerificationCode.Text = "发送验证码"; }));
                }
                else if (_type == 2)
                {
                    this.Dispatcher.Invoke(new Action(delegate { btnSendVerificationCode.Text = "发送验证码"; }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate { btnSendVerificationCode.IsEnabled = false; }));
                this.Dispatcher.Invoke(new Action(delegate { btnSendVerificationCode.Text = count + "秒重新发送"; }));
                count--;
            }
        }
        /// <summary>
        /// 验证码失去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbVerificationCode_LostFocus(object sender, RoutedEventArgs e)
        {
            // The focus-forcing handler is attached again once the box loses focus. GotFocus
            // detaches it, so while the box has focus, mouse presses reach it normally.
            tbVerificationCode.PreviewMouseDown += new MouseButtonEventHandler(tbVerificationCode_PreviewMouseDown);
        }
        /// <summary>
        /// 验证码获得焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbVerificationCode_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the hint as soon as the box is focused.
            tbVerificationCode.Tag = "";
            tbVerificationCode.PreviewMouseDown -= new MouseButtonEventHandler(tbVerificationCode_PreviewMouseDown);
        }
        /// <summary>
        /// 验证码鼠标移开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbVerificationCode_MouseLeave(object sender, MouseEventArgs e)
        {
            // The hint comes back on mouse leave only if nothing was typed.
            if (string.IsNullOrEmpty(tbVerificationCode.Text))
            {
                if (_type == 1)
                {
                    tbVerificationCode.Tag = "输入验证码";
                }
                else if (_type == 2)
                {
                    tbVerificationCode.Tag = "输入验证码";
                }
            }

        }
        /// <summary>
        /// 验证码鼠标移入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbVerificationCode_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hides the hint while the pointer is over an empty box.
            if (string.IsNullOrEmpty(tbVerificationCode.Text))
            {
                tbVerificationCode.Tag = "";
            }
        }
        #endregion

        #region 租户注册下的改变
        /// <summary>
        /// Restores the caller's grids, leaving this registration page.
        /// </summary>
        private void btnpre_Click(object sender, RoutedEventArgs e)
        {
            _gd1.Visibility = Visibility.Visible;
            _gd2.Visibility = Visibility.Hidden;
        }
        #endregion

        private void btnGOLogin_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the application's main window is a MainWindow. Login(false) here, while
            // btnBack_Click uses Login(true).
            MainWindow mw = (MainWindow)Application.Current.MainWindow;
            mw.Login(false);
        }

        /// <summary>
        /// Sends a verification code. The account is validated against the mode first: for phones,
        /// IsTell also receives the IS_SEND_CAPTCHA system parameter; for emails, IsEmaile is used.
        /// Each failure focuses the account box and returns before any server call.
        /// </summary>
        private void tbsendVerificationCode_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            int ismobile = 1;

            if (_type == 1)
            {
                string isSend = LoginBLL.GetSysParamValue("IS_SEND_CAPTCHA");
                if (string.IsNullOrEmpty(tblTellNum.Text))
                {
                    lbltelMessge.Text = "请填写手机号";
                    tblTellNum.Focus();
                    tblTellNum.Select(0, 0);
                    return;
                }
                else if (!CheckInPutHelper.IsTell(tblTellNum.Text, isSend))
                {
                    lbltelMessge.Text = "手机号格式不正确";
                    tblTellNum.Focus();
                    tblTellNum.Select(0, 0);
                    return;
                }
                else
                {
                    lbltelMessge.Text = "";
                }
                ismobile = 1;
            }
            else if (_type == 2)
            {
                if (string.IsNullOrEmpty(tblTellNum.Text))
                {
                    lbltelMessge.Text = "请填写邮箱号";
                    tblTellNum.Focus();
                    tblTellNum.Select(0, 0);
                    return;
                }
                else if (!CheckInPutHelper.IsEmaile(tblTellNum.Text))
                {
                    lbltelMessge.Text = "邮箱号格式不正确";
                    tblTellNum.Focus();
                    tblTellNum.Select(0, 0);
                    return;
                }
                else
                {
                    lbltelMessge.Text = "";
                }
                ismobile = 0;
            }

            //----检验手机号或者邮箱号是否已经注册
            string res = CommonBLL.FindIsPersonal(tblTellNum.Text, ismobile);
            if (!res.Equals(ConstUtil.CHECK_SUCCESS))
            {
                MessageBoxHelper.Show(res, ConstUtil.SYS_PROMPT, MessageBoxButton.OK);
            }
            else
            {
                //----发送验证码接口
                string res1 = CommonBLL.GetVerificationCode(tblTellNum.Text, ismobile);
                // Success is recognised only by this exact reply text. The reply is shown in both
                // cases, but only success starts the countdown.
                if (!res1.Equals("已成功发送！请注意查收！"))
                {
                    MessageBoxHelper.Show(res1, ConstUtil.SYS_PROMPT, MessageBoxButton.OK);
                }
                else
                {
                    MessageBoxHelper.Show(res1, ConstUtil.SYS_PROMPT, MessageBoxButton.OK);
                    btnSendVerificationCode.IsEnabled = false;
                    // The button is disabled here straight away, because the first timer tick
                    // comes only after one second.
                    btnSendVerificationCode.Text = "60秒重新发送";
                    timer.Enabled = true;
                    timer.Interval = 1000;
                    timer.AutoReset = true;
                    // Removing the handler before adding it keeps exactly one subscription,
                    // however many codes are sent during the page's life.
                    timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
                    timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                    timer.Start();
                }
            }
        }

        #region 租户注册代码
        /// <summary>
        /// Hides every step panel and hosts an EnterpriseReg in gdRelation, passing the user id and
        /// the gd2 and gdRelation grids. A new instance is added on every click.
        /// </summary>
        private void btnRelation_Click(object sender, RoutedEventArgs e)
        {
            this.gd.Visibility = Visibility.Hidden;
            this.gd1.Visibility = Visibility.Hidden;
            this.gd2.Visibility = Visibility.Hidden;
            this.gdRelation.Visibility = Visibility.Visible;
            EnterpriseReg enterpriseReg = new EnterpriseReg(true, userid, gd2, gdRelation);
            this.gdRelation.Children.Add(enterpriseReg);
        }
        #endregion

        #region 暂不关联企业代码
        /// <summary>
        /// Skips linking an enterprise and shows the gd2 panel.
        /// </summary>
        private void btnNoRelation_Click(object sender, RoutedEventArgs e)
        {
            this.gd.Visibility = Visibility.Hidden;
            this.gd1.Visibility = Visibility.Hidden;
            this.gd2.Visibility = Visibility.Visible;
        }
        #endregion

        #region 地区
        private void cbAreaCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection can be null while the list is being replaced; there is nothing to load
            // then.
            if (cbAreaCode.SelectedValue == null)
                return;

            // Loads the sub-areas of the chosen area. If the lookup fails, the second box is left
            // empty, and data() then sends an empty AREACODE.
            string area = cbAreaCode.SelectedValue.ToString();
            AreaInfoResult res = CommonBLL.GetAreaInfo(area);
            if (res.ERROR.Equals(ConstUtil.GLOBAL_SUCCEED))
            {
                List<AreaInfo> list_al = res.List;
                cbAreaCode1.ItemsSource = list_al;
                cbAreaCode1.DisplayMemberPath = "AREANAME";
                cbAreaCode1.SelectedValuePath = "AREACODE";
                cbAreaCode1.SelectedIndex = 0;
            }
            else
            {
                cbAreaCode1.ItemsSource = null;
            }
        }
        #endregion

        #region 注册方法
        /// <summary>
        /// isGrRegister "1" 表示角色是“个人”，"2"表示是“纳税人”
        /// </summary>
        /// <param name="isGrRegister"></param>
        private void Register(string isGrRegister)
        {
            // The form is serialized to XML and posted under the USER_REGISTER method. PostData
            // fills aes through ref; that key, lower-cased, decrypts the reply body.
            UserRegInfo dataObject = data(isGrRegister);
            string dataContent = XmlHelper.Serializer(dataObject);
            string method = ConstUtil.USER_REGISTER;
            string aes = "";
            tiripPackage res = CommonBLL.PostData(dataContent, method, ref aes);
            // A null package is treated as a service failure. A non-success return code shows the
            // server's own message.
            if (res != null)
            {
                if (res.returnState.returnCode.Equals(ConstUtil.SERVICE_CODE_SUCCESS))
                {
                    if (res.businessContent != null)
                    {
                        // The decrypted body is XML describing the new user; only its USER_ID is
                        // kept.
                        string content = EncryptHelper.AESDecrypt(res.businessContent, aes.ToLower());
                        ManageUserRegInfo manageUserRegInfo = XmlHelper.DESerializer<ManageUserRegInfo>(content);
                        userid = manageUserRegInfo.USER_ID;
                    }
                    // After a successful registration the flow moves to gd1, even when no body was
                    // returned.
                    this.gd.Visibility = Visibility.Hidden;
                    this.gd1.Visibility = Visibility.Visible;
                    this.gd2.Visibility = Visibility.Hidden;
                }
                else
                {
                    MessageBoxHelper.Show(res.returnState.returnMessage, ConstUtil.SYS_PROMPT, MessageBoxButton.OK);
                }
            }
            else
            {
                MessageBoxHelper.Show(ConstUtil.SERVICE_MESSAGE_ERROR, ConstUtil.SYS_PROMPT, MessageBoxButton.OK);
            }
        }
        #endregion

        #region 注册调用的方法
        /// <summary>
        /// Copies the form into a UserRegInfo. The client version comes from the sub-software entry
        /// named ASSISTANT_SOFT, and the IP from NetWorkHelper. The password is taken from pbPwd as
        /// it is, while the name is trimmed.
        /// </summary>
        private UserRegInfo data(string ispersonal)
        {
            subSoftInfo info = SystemBLL.Instance().GetSubSoftInfoByName(ConstUtil.ASSISTANT_SOFT);
            string version = info.subVersion;

            UserRegInfo regData = new UserRegInfo()
            {
                USERPWD = pbPwd.Password,
                CAPTCHA = tbVerificationCode.Text,
                POSITION = cbpost.SelectedValue != null ? cbpost.SelectedValue.ToString() : "",
                REALNAME = tbUname.Text.Trim(),
                TAXPAYERID = "",
                ISPERSONAL = ispersonal,
                IP = NetWorkHelper.GetAddressIP(),
                AREACODE = cbAreaCode1.SelectedValue != null ? cbAreaCode1.SelectedValue.ToString() : "",
                CLIENTVERSION = version,
            };
            // SEX is "1" for rbsex and "0" for rbsex1. If neither button is checked, SEX stays
            // unset.
            if (rbsex.IsChecked.Value)
            {
                regData.SEX = "1";
            }
            if (rbsex1.IsChecked.Value)
            {
                regData.SEX = "0";
            }
            // REGTYPE follows the same 1/0 mapping as ismobile. Only the matching contact field is
            // set; the other one is left unset.
            if (_type == 1)
            {
                regData.REGTYPE = "1";
                regData.MOBILE = tblTellNum.Text;
            }
            else if (_type == 2)
            {
                regData.REGTYPE = "0";
                regData.EMAIL = tblTellNum.Text;
            }
            return regData;
        }
        #endregion

        /// <summary>
        /// The way back depends on where the page was opened from: index 0 of the main tab control
        /// when _isShouye is 1, otherwise the login view.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (_isShouye == 1)
            {
                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                mw.tabtopPanl.SelectedIndex = 0;
            }
            else
            {
                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                mw.Login(true);
            }
        }
    }
}
