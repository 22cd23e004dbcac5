/*
 * WPF login panel for individual users. It fills in the account, password and taxpayer list from
 * the locally saved last login, and reloads the taxpayer list whenever the account changes. The
 * sign-in runs on a BackgroundWorker along btnLogin_Click → bgMeet_DoWork → login(). login() reads
 * the controls through Dispatcher.Invoke, sends the credentials to the login service and decodes
 * the reply. It then fills the shared UserAndSoftInfo statics and saved user config, switches MQTT
 * subscriptions and asks the main window to show its main panel. A second constructor builds a
 * quick-login instance that keeps its credentials in fields and logs in when the main window
 * raises its autoLogin event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using System.Reflection;
using DALMEVIA.VALMENO.MainApp;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// 个人用户登录
    /// </summary>
    public partial class IndividualUserLogin : UserControl
    {
        /// <summary>
        /// Host grid whose children are replaced by the forgot-password view.
        /// </summary>
        private Grid _gdcenter;
        private Grid _dpcenter;
        /// <summary>
        /// Taxpayer number used by login() when cb_taxID has no selected value.
        /// </summary>
        private String _selectValue;
        private String _account;
        private String _password;
        private String _taxId;
        /// <summary>
        /// Set only by the quick-login constructor. It makes login() skip the empty-field checks
        /// and use _account, _password and _taxId instead of the controls.
        /// </summary>
        private Boolean _autoLogin = false; //本地快捷登录状态
        private LastLoginInfo _lastLoginInfo;
        /// <summary>
        /// Last enterprise list loaded for the account. The prefill code searches it by nsrsbh to
        /// reselect the taxpayer from the last login.
        /// </summary>
        private List<EnterpriseListInfo> data = null;
        /// <summary>
        /// While true, the next tb_account_TextChanged skips its reload and clear logic, so account
        /// text written by LastLoginInfo() does not wipe the password it just restored.
        /// </summary>
        private bool isLoadLastLoginInfo = false;
        private BackgroundWorker bgMeet;
        /// <summary>
        /// Event args of the click or key press that started the current login. It stays null when
        /// Mw_autoLogin starts the login, which makes login() skip the local last-login save.
        /// </summary>
        private RoutedEventArgs logine = null;

        public IndividualUserLogin(Grid gdcenter, Grid dpcenter)
        {
            InitializeComponent();
            
            _gdcenter = gdcenter;
            _dpcenter = dpcenter;
            // Starting from an empty string means the first MouseLeave with any typed account
            // counts as a change and loads its enterprises.
            tel = "";

            // Until the box has focus, a mouse press only focuses it and is marked handled.
            // GotFocus removes this handler and LostFocus adds it back, so presses inside an
            // already focused box reach the text box normally.
            tb_account.PreviewMouseDown += new MouseButtonEventHandler(tb_account_PreviewMouseDown);
            tb_account.GotFocus += new RoutedEventHandler(tb_account_GotFocus);
            tb_account.LostFocus += new RoutedEventHandler(tb_account_LostFocus);
           
        }

        /// <summary>
        /// 初始化个人用户登录信息
        /// </summary>
        private void LastLoginInfo()
        {
            // Reset first, so a user with no remembered password, or with no saved record, starts
            // with an empty password and the remember box cleared.
            this.cb_remember.IsChecked = false;
            this.pb_password.Password = "";
            LoginBLL loginBLL = new LoginBLL();
            LastLoginInfo info = loginBLL.GetLastLoginInfo_Person();
            _lastLoginInfo = info;
            if (info != null)
            {
                // A saved record whose user code is admin is not prefilled here.
                if (!info.FUserCode.Equals("admin")) //不是管理员，直接加载用户信息
                {
                    if (info.FIsAutoLogin == "1")
                    {
                        this.cb_autoLogin.IsChecked = true;
                    }
                    if (info.FIsRememberPwd == "1")
                    {
                        // Raised before tb_account.Text is set, so the TextChanged that follows
                        // does not clear the password restored on the next lines.
                        isLoadLastLoginInfo = true;
                        this.cb_remember.IsChecked = true;
                        this.pb_password.Password = info.FPassword;
                        this.tb_account.Text = info.FUserCode;
                        tb_account.Tag = "";
                        // DoWork is empty, so the worker only makes the completion handler run
                        // after the current code returns. The enterprise lookup itself is then
                        // queued to the dispatcher with BeginInvoke.
                        BackgroundWorker client = new BackgroundWorker();
                        client.DoWork += delegate { };
                        client.RunWorkerCompleted += delegate
                        {
                            Action fun = delegate
                            {
                                //加载纳税人
                                EnterpriseBLL enterpriseBLL = new EnterpriseBLL();

                                // On success the first enterprise is selected, then replaced below
                                // by the one matching the saved taxpayer number if the list holds
                                // it. On a failure reply the error is shown and nothing else
                                // happens.
                                EnterpriseListInfoResult enterpriseListInfoResult = enterpriseBLL.GetUserOrgList(info.FUserCode, "2");

                                //获取是否加载成功
                                if (enterpriseListInfoResult.SUCCESS != null)
                                {
                                    if (enterpriseListInfoResult.SUCCESS.Equals("true"))
                                    {
                                        data = enterpriseListInfoResult.list.ToList();
                                        this.cb_taxID.ItemsSource = data;
                                        this.cb_taxID.SelectedIndex = 0;
                                    }
                                    else
                                    {
                                        MessageBoxHelper.Show(enterpriseListInfoResult.ERROR, "提示", MessageBoxButton.OK, 347, 187);
                                        return;
                                    }
                                }
                                else
                                {
                                    // A reply with no SUCCESS value leaves the combo empty but
                                    // still falls through to the taxpayer match. That match uses
                                    // whatever data already holds and is skipped when data is
                                    // null.
                                    this.cb_taxID.ItemsSource = null;
                                }

                                if (!string.IsNullOrEmpty(info.FTaxpayerID))
                                {
                                    if (data != null)
                                    {
                                        // Example: a saved FTaxpayerID "A" and a list holding
                                        // enterprises "B" then "A" ends with "A" selected instead
                                        // of the index-0 choice "B".
                                        var le = data.Where(p => p.nsrsbh.Equals(info.FTaxpayerID)).ToList();

                                        if (le != null && le.Count > 0)
                                        {
                                            this.cb_taxID.SelectedItem = le[0];
                                        }
                                    }
                                }
                            };
                            this.Dispatcher.BeginInvoke(fun, null);
                        };

                        client.RunWorkerAsync();
                    }
                }
            }
        }

        /// <summary>
        /// 本地快捷登录初始化
        /// </summary>
        /// <param name="str_acctount"></param>
        /// <param name="str_password"></param>
        /// <param name="str_taxID"></param>
        public IndividualUserLogin(String str_acctount,String str_password,String str_taxID)
        {
            // Quick-login instance: values come from the caller instead of the text boxes. Only
            // the PreviewMouseDown focus handler is attached, and no focus handler ever removes
            // it.
            InitializeComponent();
            _account =str_acctount;
            _password = str_password;
            _taxId = str_taxID;
            _autoLogin = true;

            tb_account.PreviewMouseDown += new MouseButtonEventHandler(tb_account_PreviewMouseDown);
            // The main window is fetched from the service registry as IMainForm and cast to
            // MainWindow. Its autoLogin event is what starts the login for this instance.
            MainWindow mw = (MainWindow)ServiceManager.Instance.GetService(typeof(DALMEVIA.VALMENO.Framework.IMainForm));

            mw.autoLogin += new AutoLogin(Mw_autoLogin);
        }

        /// <summary>
        /// 执行本地快捷登录
        /// </summary>
        void Mw_autoLogin()
        {
            // Passing null event args leaves logine null, so the login that follows does not write
            // the local last-login record.
            this.btnLogin_Click(null, null);
        }

        /// <summary>
        /// 点击登录按钮
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until bgMeet_RunWorkerCompleted re-enables it, whether
            // login() succeeded, returned early or threw.
            this.btnLogin.IsEnabled = false;
            logine = e;
            // A new worker is created per call, so each worker has its handlers attached exactly
            // once.
            bgMeet = new BackgroundWorker();
            bgMeet.WorkerReportsProgress = true;
            bgMeet.DoWork += bgMeet_DoWork;
            bgMeet.ProgressChanged += bgMeet_ProgressChanged;
            bgMeet.RunWorkerCompleted += bgMeet_RunWorkerCompleted;
            bgMeet.RunWorkerAsync();
        }

        private void bgMeet_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread through the dispatcher and only changes the button caption.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.btnLogin.Content = "正在登录";
            }), null);
        }

        private void bgMeet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Restores the button on every outcome. Only an exception thrown out of login()
            // reaches e.Error and shows the generic failure message; early returns in login() give
            // their own feedback.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.btnLogin.IsEnabled = true;
                this.btnLogin.Content = "登   录";
                if (e.Error != null)
                {
                    MessageBoxHelper.Show("登录失败!", "提示", MessageBoxButton.OK, 347, 187);
                }
            }), null);

        }

        private void bgMeet_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so the caption change is marshalled to the UI thread
            // before login() starts.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.btnLogin.Content = "正在读卡";
            }), null);
            login();
        }

        /// <summary>
        /// 登录验证
        /// </summary>
        private void login()
        {
            //网络检测
            if (!NetWorkHelper.IsConnectedInternet())
            {
                // With no internet connection, the main window is told to show its network state
                // and the login stops before any validation.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MainWindow mw = (MainWindow)Application.Current.MainWindow;
                    mw.NetworkState();
                }), null);
                return;
            }

            // isyx is written inside the synchronous Invoke and read after it, so the check below
            // sees the validation result. Validation is skipped for quick login because its values
            // are not in the controls.
            bool isyx = true;
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!_autoLogin)
                {
                    if (string.IsNullOrEmpty(tb_account.Text))
                    {
                        MessageBoxHelper.Show("用户名不能为空", "提示", MessageBoxButton.OK, 347, 187);
                        tb_account.Focus();
                        // Selects the whole text, which is empty here, leaving the caret at the
                        // start of the account box.
                        tb_account.Select(0, tb_account.Text.Length);
                        isyx = false;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(pb_password.Password))
                        {
                            MessageBoxHelper.Show("密码不能为空", "提示", MessageBoxButton.OK, 347, 187);
                            pb_password.Focus();
                            isyx = false;
                        }
                    }
                }
            }), null);

            if (!isyx)
            {
                return;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                // userType is set to "0" here and is later saved under LOGIN_COMPANY_ORGType.
                UserAndSoftInfo.userType = 0.ToString();
                if (_autoLogin)
                {
                    UserAndSoftInfo.userName = _account;
                    UserAndSoftInfo.passWord = _password;
                    UserAndSoftInfo.taxpayer_No = _taxId;
                }
                else
                {
                    UserAndSoftInfo.userName = tb_account.Text;
                    UserAndSoftInfo.passWord = pb_password.Password;
                    // SelectedValue is cast to EnterpriseListInfo to take its nsrsbh. With nothing
                    // selected, _selectValue is used instead.
                    UserAndSoftInfo.taxpayer_No = cb_taxID.SelectedValue == null ? _selectValue : (cb_taxID.SelectedValue as EnterpriseListInfo).nsrsbh;
                }
            }), null);

            // The local IP and the login URL are passed to ChekedLogin with the credentials. The
            // out key it returns is needed later to decode the reply in StringConvertXML.
            string localIP = NetWorkHelper.GetAddressIP();
            //根据app.config中的WebServerUrl获取的url的链接是否能连接
            string url =GlobalManager.instance.GetServerUrl(Constants.LoginUrl);

            //登录验证
            LoginBLL loginBLL = new LoginBLL();
            string key = "";
            string returnStr = "";
            // Quick login sends its fields directly; the normal path sends the values just copied
            // into UserAndSoftInfo.
            if (_autoLogin)
                returnStr = loginBLL.ChekedLogin(_account, _password, _taxId, url, localIP, out key);
            else
                returnStr = loginBLL.ChekedLogin(UserAndSoftInfo.userName, UserAndSoftInfo.passWord, UserAndSoftInfo.taxpayer_No, url, localIP, out key);

            // A "0" return is shown as is and nothing else happens. Any other string is treated as
            // an XML reply.
            if (returnStr == "0") //登录异常 
            {
                this.Dispatcher.Invoke(new Action(() =>
               {
                   MessageBoxHelper.Show(returnStr, "提示", MessageBoxButton.OK, 347, 187);
               }), null);
            }
            else
            {
                // The reply must deserialize into a tiripPackage whose returnState.returnCode is
                // "0000". Any other code shows the server's returnMessage, and a reply that does
                // not deserialize shows the generic failure.
                var t = DALMEVIA.VALMENO.Framework.XmlHelper.DESerializer<tiripPackage>(returnStr);

                if (t != null)
                {
                    if (!t.returnState.returnCode.Equals("0000"))
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBoxHelper.Show(t.returnState.returnMessage, "提示", MessageBoxButton.OK, 347, 187);
                        }), null);
                        return;
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("登录失败!", "提示", MessageBoxButton.OK, 347, 187);
                    }), null);
                    return;
                }

                // The area code saved by the previous login names the MQTT topic subscribed then.
                // That topic is unsubscribed before the new login's topic is set up.
                var strLastState = GlobalManager.instance.GetLastUserInfoConfig(Constants.LOGIN_COMPANY_AREACODE); //记录最后登录选中的企业的地区编码
                string[] topic = null;
                if (!string.IsNullOrEmpty(strLastState))
                {
                    topic = new string[] { strLastState };
                    MqttClientUtil.GetInstance().Unsubscribe(topic); //取消已经订阅的企业主题（如果之前登录过），企业切换订阅的时候会延迟
                }

                // Decodes the reply body into the session data, using the key returned by
                // ChekedLogin. A null result is treated as a failed login below.
                LoginSuccessInfo loginReturn = loginBLL.StringConvertXML(returnStr, Constants.LoginReturnDataType_1, key);
               
                //判断Mqtt服务状况
                if (MqttClientUtil.GetInstance().MqttConnect())
                {
                    // Subscribes to USER_ID + "/" + AppLoginTopic only when the MQTT connection
                    // succeeds and the reply was decoded. For USER_ID "42" the topic is "42/"
                    // followed by the constant.
                    if (loginReturn != null)
                    {
                        string sb = loginReturn.USER_ID;
                        topic = new string[] { sb + "/" + Constants.AppLoginTopic };

                        MqttClientUtil.GetInstance().MsgSub(topic);
                        var lsrs = CommonBLL.GetScoreRuleConfig();
                    }
                }

                // Checked after the MQTT step, so a null result still comes after the old
                // area-code topic was unsubscribed.
                if (loginReturn == null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("登录失败!", "提示", MessageBoxButton.OK, 347, 187);
                    }), null);
                    return;
                }

                loginReturn.isIndividualUser = true;

                //获取 ysfpkhdfw 的版本
                var model=SystemBLL.Instance().GetSubSoftInfoByName(Constants.SOFTCODE);//发开专票前要先登录

                // The CLIENTVERSION stored with the session is the version of the sub-software
                // looked up by Constants.SOFTCODE.
                var version = model.subVersion;;

                //将ySfpKhdfw的版本号赋值给 DALMEVIA.VALMENO.BLL.Model.LoginSuccessInfo 的 CLIENTVERSION

                loginReturn.CLIENTVERSION = version;

                // From here the server's values replace what the form entered; the taxpayer number
                // becomes TAXPAYERID from the reply.
                UserAndSoftInfo.loginReturnInfo =loginReturn;
                UserAndSoftInfo.taxpayer_No = loginReturn.TAXPAYERID;
                UserAndSoftInfo.orgID = loginReturn.ORGID;

                //是否在企业信息邦表中含有该企业
                EnterpriseBLL ent = new EnterpriseBLL();
                UserAndSoftInfo.companyInfo = ent.GetUserOrg(UserAndSoftInfo.loginReturnInfo.TAXPAYERID);

                string code = "";
                // With an org id and a matching local company record, the company's areaCode is
                // used; otherwise the reply's AREACODE is used. This code is saved below and is
                // the topic unsubscribed on the next login.
                if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID) && UserAndSoftInfo.companyInfo != null)
                {
                    code = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    code = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }
                
                // The next login reads these saved values back, for example LOGIN_COMPANY_AREACODE
                // at the start of its MQTT step.
                GlobalManager.instance.SetLastUserInfoConfig(Constants.LOGIN_COMPANY_AREACODE, code);
                GlobalManager.instance.SetLastUserInfoConfig(Constants.LOGIN_USERID, UserAndSoftInfo.loginReturnInfo.USER_ID);
                GlobalManager.instance.SetLastUserInfoConfig(Constants.LOGIN_COMPANY_CODE, UserAndSoftInfo.loginReturnInfo.TAXPAYERID);
                GlobalManager.instance.SetLastUserInfoConfig(Constants.LOGIN_COMPANY_NAME, UserAndSoftInfo.loginReturnInfo.USER_NAME);
                GlobalManager.instance.SetLastUserInfoConfig(Constants.LOGIN_COMPANY_ORGID, UserAndSoftInfo.loginReturnInfo.ORGID);
                GlobalManager.instance.SetLastUserInfoConfig(Constants.LOGIN_COMPANY_ORGType, UserAndSoftInfo.userType);

                //当控件为个人开票登陆界面，则执行。
                if (logine!=null)
                {
                    // Skipped for quick login, so only form-started logins update the local tax
                    // info and the last-login record.
                    if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID)) //如果有OrgID，则更新本地用户的纳税人识别号和厂商
                    {
                        string orgName = string.Empty;
                        if (UserAndSoftInfo.companyInfo != null)
                        {
                            orgName = UserAndSoftInfo.companyInfo.orgName;
                        }
                        // Updates the local taxpayer number and org name for this org. orgName
                        // stays empty when no local company record was found.
                        int ret = loginBLL.UpdateLocalTaxInfo(UserAndSoftInfo.orgID, UserAndSoftInfo.taxpayer_No, orgName);
                    }

                    string isRememberPwd = string.Empty;
                    string FIsAutoLogin = string.Empty;

                    this.Dispatcher.Invoke(new Action(() =>
                      {
                          // The checkbox states are read on the UI thread and stored as "1" when
                          // checked and "2" otherwise, matching the "1" tests in the prefill code.
                          isRememberPwd = this.cb_remember.IsChecked == true ? "1" : "2";
                          FIsAutoLogin = this.cb_autoLogin.IsChecked == true ? "1" : "2";
                      }), null);

                    // companyId is the org id, or empty when the reply carried none.
                    string companyId = "";
                    if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                    {
                        companyId = UserAndSoftInfo.orgID; ;
                    }
                    //这里做的是本地快捷登录缓存，缓存的是导出客户端里面账户信息
                    //isRememberPwd为1时密码被缓存，在缓存中修改用户密码将不会被修改
                    loginBLL.SaveLastLogin(UserAndSoftInfo.taxpayer_No, UserAndSoftInfo.userName, FIsAutoLogin, isRememberPwd, UserAndSoftInfo.passWord,
                        SystemSettingBLL.Instance().AutoLogin ? 1 : 0, 0, companyId);
                }  

                // The main window's ShowMainPanel is called through reflection on the UI thread as
                // the last step, so it runs only after all session data and config above are set.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Window mainWindow = Application.Current.MainWindow;
                    MethodInfo methodInfo = mainWindow.GetType().GetMethod("ShowMainPanel");
                    methodInfo.Invoke(mainWindow, null);
                }), null);
            }
        }

        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            //文本框获取焦点执行方法
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                tb.Text = tb.Text;
            }
        }

        private void lblForgotPwd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Replaces whatever the host grid shows with a new ForgotPassword view.
            _gdcenter.Children.Clear();

            ForgotPassword forgotPassword = new ForgotPassword();

            _gdcenter.Children.Add(forgotPassword);
        }


        private void tb_account_Error(object sender, ValidationErrorEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The prefill runs each time the control is loaded, re-reading the last individual
            // login.
            LastLoginInfo();
        }
        /// <summary>
        /// 控制tb_account焦点事件
        /// </summary>
        private void tb_account_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the text box from processing this press, so the
            // first press only gives focus.
            tb_account.Focus();
            e.Handled = true;
        }
        //取消原来设置的事件
        private void tb_account_LostFocus(object sender, RoutedEventArgs e)
        {
            // Re-added when focus leaves, so the next press again only focuses the box.
            tb_account.PreviewMouseDown += new MouseButtonEventHandler(tb_account_PreviewMouseDown);

        }

        private void tb_account_GotFocus(object sender, RoutedEventArgs e)
        {
            // Removed while the box is focused, so presses can position the caret and select text.
            tb_account.PreviewMouseDown -= new MouseButtonEventHandler(tb_account_PreviewMouseDown);
        }
        /// <summary>
        /// Holds the account text that the MouseLeave handler last passed on to loadInfo.
        /// </summary>
        string tel;
        private void tb_account_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            //判断是否改了值
            if (!string.IsNullOrEmpty(tb_account.Text))
            {
                // Example: after "123" was loaded, leaving again with "123" returns here, while
                // changing it to "124" stores "124" and reloads. Empty text always reaches
                // loadInfo, which then clears the form.
                if (tb_account.Text.Equals(tel))
                {
                    return;
                }
                else
                {
                    tel = tb_account.Text;
                }
            }
            loadInfo();
        }

        private void loadInfo()
        {
            // Empty account: clears the taxpayer list, password and remember box and restores the
            // placeholder texts kept in Tag.
            if (string.IsNullOrEmpty(tb_account.Text))
            {
                this.cb_taxID.ItemsSource = null;
                this.pb_password.Password = "";
                this.cb_remember.IsChecked = false;
                this.pb_password.Tag = "密码";
                this.tb_account.Tag = "手机号码";
            }
            else
            {
                //网络不正常的时候不执行
                if (!NetWorkHelper.IsConnectedInternet())
                {
                    return;
                }
                // Cleared before the lookup, so the previous account's list is not shown while the
                // new one loads.
                this.cb_taxID.ItemsSource = null;

                BackgroundWorker client = new BackgroundWorker();
                // The worker has no DoWork, so its completion only defers the lookup, which
                // BeginInvoke then runs on the dispatcher.
                client.RunWorkerCompleted += delegate
                {
                    //因UI变更采用不同的读取方式
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        //加载相关企业信息
                        EnterpriseBLL enterpriseBLL = new EnterpriseBLL();

                        EnterpriseListInfoResult enterpriseListInfoResult = enterpriseBLL.GetUserOrgList(tb_account.Text, "2");
                    
                        //获取是否加载成功
                        if (enterpriseListInfoResult.SUCCESS != null)
                        {
                            if (enterpriseListInfoResult.SUCCESS.Equals("true"))
                            {
                                data = enterpriseListInfoResult.list.ToList();
                                this.cb_taxID.ItemsSource = data;
                                this.cb_taxID.SelectedIndex = 0;
                            }
                            else
                            {
                                MessageBoxHelper.Show(enterpriseListInfoResult.ERROR, "提示", MessageBoxButton.OK, 347, 187);
                                return;
                            }
                        }
                        else
                        {
                            this.cb_taxID.ItemsSource = null;
                            return;
                        }

                        LoginBLL loginBLL = new LoginBLL();
                        // Only reached after the enterprise list loaded, so data was just
                        // assigned. The account's last saved login picks the taxpayer and restores
                        // the password and auto-login boxes.
                        LastLoginInfo info = loginBLL.GetLastLoginInfo(tb_account.Text, "");

                        if (info != null)
                        {
                            var le = data.Where(p => p.nsrsbh.Equals(info.FTaxpayerID)).ToList();
                            if (le.Count > 0)
                                this.cb_taxID.SelectedItem = le[0];
                            if (info.FIsRememberPwd == "1")
                            {
                                this.cb_remember.IsChecked = true;
                                this.pb_password.Password = info.FPassword;
                            }
                            if (info.FIsAutoLogin == "1")
                            {
                                this.cb_autoLogin.IsChecked = true;
                            }
                        }
                    }), null);
                };
                client.RunWorkerAsync();
            }
        }

        private void cb_autoLogin_Checked(object sender, RoutedEventArgs e)
        {
            // Turning on auto login also turns on remember-password. The application-level setting
            // is saved at once, before any login.
            this.cb_remember.IsChecked = true;
            
            //应用设置为自动登录
            SystemSettingBLL.Instance().AutoLogin = true;
            SystemSettingBLL.Instance().SaveSetting();
        }

        private void cb_autoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            // Saved immediately, whether or not a login follows.
            SystemSettingBLL.Instance().AutoLogin = false;

            SystemSettingBLL.Instance().SaveSetting();
        }

        private void tb_account_KeyDown(object sender, KeyEventArgs e)
        {
            //网络不通或连接IIS服务器失败时会异常，需要屏蔽。
            if (!NetWorkHelper.IsConnectedInternet())
            {
                return;
            }
            UIElement source = e.OriginalSource as UIElement;
            // Only Tab triggers this reload. It runs synchronously on the UI thread with the same
            // steps as loadInfo.
            if (e.Key == Key.Tab)
            {
                this.cb_taxID.ItemsSource = null;
                //加载相关企业信息
                EnterpriseBLL enterpriseBLL = new EnterpriseBLL();

                EnterpriseListInfoResult enterpriseListInfoResult = enterpriseBLL.GetUserOrgList(tb_account.Text, "2");
                    
                //获取是否加载成功
                if (enterpriseListInfoResult.SUCCESS != null)
                {
                    if (enterpriseListInfoResult.SUCCESS.Equals("true"))
                    {
                        data = enterpriseListInfoResult.list.ToList();
                        this.cb_taxID.ItemsSource = data;
                        this.cb_taxID.SelectedIndex = 0;
                    }
                    else
                    {
                        MessageBoxHelper.Show(enterpriseListInfoResult.ERROR, "提示", MessageBoxButton.OK, 347, 187);
                        return;
                    }
                }
                else
                {
                    this.cb_taxID.ItemsSource = null;
                    return;
                }

                // Same restore as in loadInfo: the saved taxpayer is reselected if it is in data,
                // and the password and auto-login boxes follow the saved flags.
                LoginBLL loginBLL = new LoginBLL();
                LastLoginInfo info = loginBLL.GetLastLoginInfo(tb_account.Text, "");

                if (info != null)
                {
                    var le = data.Where(p => p.nsrsbh.Equals(info.FTaxpayerID)).ToList();
                    if (le.Count > 0)
                        this.cb_taxID.SelectedItem = le[0];
                    if (info.FIsRememberPwd == "1")
                    {
                        this.cb_remember.IsChecked = true;
                        this.pb_password.Password = info.FPassword;
                    }
                    if (info.FIsAutoLogin == "1")
                    {
                        this.cb_autoLogin.IsChecked = true;
                    }
                }
            }
        }

        private void btnLogin_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return on the button starts the same login as a click, unless there is no internet
            // connection.
            if (e.Key == Key.Return)
            {
                //网络不可用的时候不执行
                if (!NetWorkHelper.IsConnectedInternet())
                {
                    return;
                }
                btnLogin_Click(sender, e);
            }
        }

        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                //网络不通和连接IIS服务器失败时会异常，需要屏蔽。
                if (!NetWorkHelper.IsConnectedInternet())
                {
                    return;
                }
                // Calling the MouseLeave handler first runs the account-change reload when the
                // text differs from the last loaded account, then the login starts.
                tb_account_MouseLeave(null, null);
                btnLogin_Click(sender, e);
            }
        }

        private bool ValidateRules(string txt, string errormsg)
        {
            // Runs txt through a ValidateRules instance that carries errormsg. The error text goes
            // to txtAddressHint, which is cleared on success, and the result is returned as a
            // bool.
            ValidateRules validaterules = new ValidateRules();
            validaterules.ErrorMessage = errormsg;
            ValidationResult result = validaterules.Validate(txt, null);
            if (!result.IsValid)
            {
                txtAddressHint.Text = result.ErrorContent.ToString();
                return false;
            }
            else
            {
                txtAddressHint.Text = "";
                return true;
            }
        }

        private void tb_MouseEnter(object sender, MouseEventArgs e)
        {
            // Tag holds the placeholder text; it is cleared on hover only while the box is empty.
            TextBox tb = (TextBox)sender;
            if (string.IsNullOrEmpty(tb.Text))
            {
                tb.Tag = "";
            }
        }

        private void pwd_MouseEnter(object sender, MouseEventArgs e)
        {
            PasswordBox pb = (PasswordBox)sender;
            if (string.IsNullOrEmpty(pb.Password))
            {
                pb.Tag = "";
            }
        }

        private void pb_password_MouseLeave(object sender, MouseEventArgs e)
        {
            if (string.IsNullOrEmpty(this.pb_password.Password))
            {
                // Restores the password placeholder when the pointer leaves an empty box.
                this.pb_password.Tag = "密码";
            }
        }

        private void tb_account_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Example: typing the eleventh character triggers loadInfo, while any other length
            // clears the taxpayer list, password and remember box. A change made while
            // isLoadLastLoginInfo is true skips both.
            if (!isLoadLastLoginInfo)
            {
                if (this.tb_account.Text.Length == 11)
                {
                    loadInfo();
                }
                else
                {
                    this.cb_taxID.ItemsSource = null;
                    this.pb_password.Password = "";
                    this.cb_remember.IsChecked = false;
                    this.pb_password.Tag = "密码";
                }
            }
            // Reset on every change, so the skip covers only one TextChanged.
            isLoadLastLoginInfo = false;
        }

        private void lbluserReg_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Registration is delegated to the main window, which the cast requires to be a
            // MainWindow.
            MainWindow mainwindow = (MainWindow)Application.Current.MainWindow;
            mainwindow.UserRegister();
        }

        private void cb_Rempassword_Unchecked(object sender, RoutedEventArgs e)
        {
            //个人开票客户端，取消记住密码，连带取消自动登录
            this.cb_autoLogin.IsChecked = false;
        }
    }
}
