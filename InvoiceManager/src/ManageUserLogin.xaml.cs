/*
 * Signs a manager-class user in against a remote manager service, using a taxpayer entry picked
 * from a locally stored list and a password. A click or Enter key disables the button and runs
 * login() on a BackgroundWorker, and login() reads the controls on the UI thread through
 * Dispatcher.Invoke. It then sends the credentials, deserializes the reply into tiripPackage and,
 * on the pass code, decrypts the business content with the returned key. Success fills the static
 * UserAndSoftInfo, writes last-login config entries, moves the MQTT subscription and saves the
 * remember/auto-login choices, then calls UpdateLogLabel on the main window by reflection. The
 * LoadtaxInfo overloads refill the combo box, and taxpayer entries without a registration are sent
 * to the enterprise registration dialog through btnAddUser_Click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.MainApp.UserRegPage;
using System.ComponentModel;
using DALMEVIA.VALMENO.BLL.Controls;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// ManageUserLogin.xaml 的交互逻辑
    /// </summary>
    public partial class ManageUserLogin : UserControl
    {

        /// <summary>
        /// Host grid whose children are replaced by the forgot-password page; only the Grid
        /// constructor assigns it.
        /// </summary>
        private Grid _grid;
        /// <summary>
        /// Credentials given to the auto-login constructor; login() uses them instead of the combo
        /// box and password box when _autoLogin is true.
        /// </summary>
        private string _password;
        private string _taxId;
        /// <summary>
        /// Set to true only by the three-argument constructor, which switches login() to the stored
        /// _taxId, _password and _orgid and skips the input checks.
        /// </summary>
        private bool _autoLogin = false;
        private string _orgid;
        /// <summary>
        /// Used by cbTaxID_SelectionChanged to look up saved login data; the LoadtaxInfo overloads
        /// create their own local LoginBLL.
        /// </summary>
        DALMEVIA.VALMENO.BLL.Common.LoginBLL bll = new DALMEVIA.VALMENO.BLL.Common.LoginBLL();
        private EnterpriseBLL enterBll = new EnterpriseBLL();
        private BackgroundWorker bgMeet;
        /// <summary>
        /// Event args of the latest login trigger. The auto-login path passes null, and login()
        /// then skips saving the local tax info and last-login record.
        /// </summary>
        private RoutedEventArgs logine = null;

        public ManageUserLogin( Grid grid)
        {
            InitializeComponent();
            _grid = grid;
        }

        /// <summary>
        /// Auto-login constructor: stores the credentials and subscribes to the main window's
        /// autoLogin event. The window is resolved from ServiceManager as IMainForm and cast to
        /// MainWindow, and the cast throws if the registered service is another type.
        /// </summary>
        public ManageUserLogin(string taxID, string password,string orgid)
        {
            InitializeComponent();
            _password = password;
            _taxId = taxID;
            _orgid = orgid;
            _autoLogin = true;
            MainWindow mw = (MainWindow)DALMEVIA.VALMENO.Framework.ServiceManager.Instance.GetService(typeof(DALMEVIA.VALMENO.Framework.IMainForm));
            mw.autoLogin += new AutoLogin(Mw_autoLogin);
        }

        private void Mw_autoLogin()
        {
            // Null sender and args make logine null, so a successful auto-login does not rewrite
            // the saved last-login record.
            this.btnLogin_Click(null, null);
        }
        /// <summary>
        /// 用户登录处理
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            
            // The button stays disabled until bgMeet_RunWorkerCompleted enables it again, so a
            // second login cannot start while a worker is running.
            this.btnLogin.IsEnabled = false;
            logine = e;
            // Each trigger builds a fresh worker and attaches handlers to it, so no worker
            // instance ever gets the same handler twice.
            bgMeet = new BackgroundWorker();
            bgMeet.WorkerReportsProgress = true;
            bgMeet.DoWork += new DoWorkEventHandler(bgMeet_DoWork);
            bgMeet.ProgressChanged += new ProgressChangedEventHandler(bgMeet_ProgressChanged);
            bgMeet.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(bgMeet_RunWorkerCompleted);
            bgMeet.RunWorkerAsync();

        }

        void bgMeet_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The UI update is marshalled through the Dispatcher because the button may only be
            // touched on the UI thread.
            this.Dispatcher.Invoke(new Action(delegate
            {
               this.btnLogin.Content = "正在匹配数据库..";
            }));
        }

        void bgMeet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after every login() exit, including its early returns, so the button is always
            // enabled again and its text restored.
            this.Dispatcher.Invoke(new Action(delegate
            {
                this.btnLogin.IsEnabled = true;
                this.btnLogin.Content = "登录";
                // e.Error holds any exception that escaped login() on the worker thread.
                // Validation failures and service errors return normally and are reported inside
                // login() instead.
                if (e.Error != null)
                {
                    MessageBoxHelper.Show("登录失败：" + e.Error.Message, MessageBoxType.Info, MessageBoxButton.OK, 347, 187);
                }
            }));
        }
        void bgMeet_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a pool thread; Dispatcher.Invoke blocks it until the UI thread has
            // changed the button text.
            this.Dispatcher.Invoke(new Action(delegate
            {
                this.btnLogin.Content = "获取最新的登录信息...";
            }));
            login();

        }
        /// <summary>
        /// Validates input on the UI thread, calls the manager login service, then either records
        /// the session or shows the service's message. It returns early, with no exception, on
        /// validation failure, unregistered enterprise, an undeserializable reply or a failed
        /// check.
        /// </summary>
        private void login() {
            string orgid = string.Empty;
            CompanyInfoModel dataInfo = null;
            string taxid = "";
            // The static user type and name are set to Manager before any check, so they change
            // even when the login then fails.
            UserAndSoftInfo.userType = ((int)EnumType.VatUserClass.Manager).ToString();
            string username = EnumType.VatUserClass.Manager.ToDescription();
            UserAndSoftInfo.userName = username;
            string userName = username;
            string taxID = string.Empty;
            string pwd = string.Empty;
            // Cleared inside the UI-thread block to stop the login. A return there only leaves the
            // delegate, and Invoke is synchronous, so the check after the block sees the final
            // value.
            bool iscounty = true;
            this.Dispatcher.Invoke(new Action(() =>
            {
                // With an entry selected, its local registration record is loaded. An empty
                // userName means the enterprise is not registered, so the registration dialog
                // opens and the login stops. dataInfo is reused later as the company info.
                if (cbTaxID.SelectedValue != null)
                {
                    taxid = ((TaxDiscInfo)cbTaxID.SelectedValue).TaxID;
                    orgid = ((TaxDiscInfo)cbTaxID.SelectedValue).Orgid;
                    dataInfo = enterBll.GetUserOrg(taxid);
                    if (dataInfo != null)
                    {
                        if (string.IsNullOrEmpty(dataInfo.userName))
                        {
                            MessageBoxHelper.Show("您的税控盘["+taxid+"]未做企业注册，请先完成企业注册！",
                                    MessageBoxType.Info, MessageBoxButton.OK, 347, 187);

                            // e is null here, so the dialog is prefilled with the selected TaxID.
                            // ShowDialog blocks inside this Invoke until the dialog closes.
                            this.btnAddUser_Click(null, null);
                            iscounty = false;
                            return;
                        }
                    }
                }

                if (_autoLogin)
                {
                    orgid = _orgid;
                    taxID = _taxId;
                    pwd = _password;
                }
                else
                {
                    // Manual path: the taxpayer text and the password must both be non-empty. The
                    // values are then copied into UserAndSoftInfo, and passWord is later written
                    // by SaveLastLogin.
                    if (string.IsNullOrEmpty(this.cbTaxID.Text))
                    {
                        MessageBoxHelper.Show("请选择税号", MessageBoxType.Info, MessageBoxButton.OK, 347, 187);
                        iscounty = false;
                        return;
                    }
                    else if (string.IsNullOrEmpty(this.userPD.Password))
                    {
                        MessageBoxHelper.Show("密码不能为空", MessageBoxType.Info, MessageBoxButton.OK, 347, 187);
                        iscounty = false;
                        return;
                    }
                    else
                    {                        
                        taxID = ((TaxDiscInfo)this.cbTaxID.SelectedValue).TaxID;
                        DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.taxpayer_No = taxID;
                        
                        orgid = ((TaxDiscInfo)this.cbTaxID.SelectedValue).Orgid;
                        DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.orgID = orgid;
                        pwd = this.userPD.Password;
                        DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.passWord = pwd;
                    }
                }
            }));
            if (!iscounty)
            {
                return;
            }
            
                string ip = NetWorkHelper.GetAddressIP();
                string url = GlobalManager.instance.GetServerUrl(GlobalManager.Config_ManagerServiceKey);
                LoginBLL loginBLL = new LoginBLL();
                string key = "";
                // Sends the fixed manager user name, password, tax ID, orgid, the configured
                // service URL and the local IP. key receives the AES key that decrypts the reply's
                // business content.
                string retrunSt = loginBLL.ChekedLoginForManager(userName, pwd, taxID, orgid, url, ip, out key);
                tiripPackage tirip = DALMEVIA.VALMENO.Framework.XmlHelper.DESerializer<tiripPackage>(retrunSt);
                // A reply that does not deserialize is reported as a connection problem, with the
                // raw reply appended to the message.
                if (tirip == null)
                {
                    Dispatcher.Invoke(new Action(delegate
                    {
                        MessageBoxHelper.Show("税控系统无法链接，请检查该企业是否已在网上办税系统里进行登记！" + retrunSt,
                                MessageBoxType.Info, MessageBoxButton.OK, 347, 187);
                    }));
                    return;
                }
                // The return code is compared as a string with the integer value of CheckPass; any
                // other code counts as a failed login.
                if (tirip.returnState.returnCode == ((int)EnumType.LoginValidateState.CheckPass).ToString()) //returnCode ==  "7000" 验证通过
                {
                    //删除之前保存的订阅
                    string perOrgid = GlobalManager.instance.GetLastUserInfoConfig(GlobalManager.Config_LastLoginUserAreaKey);
                    // The topic dropped here is the value stored under the last-login area key.
                    // That same key is overwritten with the new area further down, so the next
                    // login unsubscribes from this login's area.
                    if (!string.IsNullOrEmpty(perOrgid))
                    {
                        string[] subMess = { perOrgid };
                        MqttClientUtil.GetInstance().Unsubscribe(subMess);
                    }
                    // The key is lowercased before AES decryption, and the decrypted XML is
                    // deserialized into the manager login model.
                    string decryXml = DALMEVIA.VALMENO.Framework.EncryptHelper.AESDecrypt(tirip.businessContent, key.ToLower());
                    RetrunModelManagerLogin login = DALMEVIA.VALMENO.Framework.XmlHelper.DESerializer<RetrunModelManagerLogin>(decryXml);



                    //订阅Topic
                    if (MqttClientUtil.GetInstance().MqttConnect())
                    {
                        if (login != null)
                        {
                            // Subscribes to USERID followed by "/#", the MQTT multi-level
                            // wildcard. For a user ID "U1" the filter is "U1/#", which matches
                            // every topic under "U1/".
                            string topic = login.USERID;
                            string[] mess = { topic + "/#" };
                            MqttClientUtil.GetInstance().MsgSub(mess);
                            List<ScoreRuleConfig> scoreList = CommonBLL.GetScoreRuleConfig();
                        }

                    }

                    // The version of the Manager sub-software is stored as CLIENTVERSION in the
                    // session info.
                    subSoftInfo subSoft = DALMEVIA.VALMENO.BLL.Common.SystemBLL.Instance().GetSubSoftInfoByName(EnumType.VatUserClass.Manager.ToString());
                    string version = subSoft.subVersion;//注册时上送的版本号
                    //判断ORGID是否为空，如果为空则采用企业基本信息的默认值
                    if (string.IsNullOrEmpty(login.ORGID) && dataInfo != null)
                    {
                        login.ORGID = dataInfo.orgId;
                    }
                    UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo()
                    {
                        ORGID = login.ORGID,
                        USER_ID = login.USERID,
                        USER_NAME = login.USER_NAME,
                        USERYZ_BZ = login.USERYZ_BZ,
                        REALNAME = "",
                        MOBILE = "",
                        EMAIL = "",
                        TAXPAYERID = login.TAXPAYERID,
                        isIndividualUser = false,
                        EXPERIENCE = login.EXPERIENCE,
                        CLIENTVERSION = version

                    };
                    // The record already loaded for the selected entry is reused when the service
                    // returns the same taxpayer ID; otherwise the record for the returned ID is
                    // fetched.
                    if (taxid.Equals(login.TAXPAYERID))
                    {
                        UserAndSoftInfo.companyInfo = dataInfo;
                    }
                    else
                    {
                        UserAndSoftInfo.companyInfo = enterBll.GetUserOrg(UserAndSoftInfo.loginReturnInfo.TAXPAYERID);
                    }
                    UserAndSoftInfo.taxpayer_No = login.TAXPAYERID;
                    UserAndSoftInfo.orgID = login.ORGID;
                    //记录下最后登录的地域，方便地域开关控制时使用，如果orgid不为空就用企业的地域，否则用登录人员的地域
                    string lastUserArea = "";
                    // Area choice: with an orgID and a company record, the company's area code is
                    // stored; otherwise the area code of the login info is stored.
                    if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID) && UserAndSoftInfo.companyInfo != null)
                    {
                        lastUserArea = UserAndSoftInfo.companyInfo.areaCode;
                    }
                    else
                    {
                        lastUserArea = UserAndSoftInfo.loginReturnInfo.AREACODE;
                    }
                    // These keys persist the last login's area, user, taxpayer, name, org and
                    // type; the area key is read back at the next login for the MQTT unsubscribe.
                    GlobalManager.instance.SetLastUserInfoConfig(GlobalManager.Config_LastLoginUserAreaKey, lastUserArea);
                    GlobalManager.instance.SetLastUserInfoConfig(GlobalManager.Config_LastLoginUserIDKey, UserAndSoftInfo.loginReturnInfo.USER_ID);
                    GlobalManager.instance.SetLastUserInfoConfig(GlobalManager.Config_LastLoginUserTaxIDKey, UserAndSoftInfo.loginReturnInfo.TAXPAYERID);
                    GlobalManager.instance.SetLastUserInfoConfig(GlobalManager.Config_LastLoginUserNameKey, UserAndSoftInfo.loginReturnInfo.USER_NAME);
                    GlobalManager.instance.SetLastUserInfoConfig(GlobalManager.Config_LastLoginOrgIDKey, UserAndSoftInfo.loginReturnInfo.ORGID);
                    GlobalManager.instance.SetLastUserInfoConfig(GlobalManager.Config_LastLoginTypeKey, UserAndSoftInfo.userType);

                    ///判断为记住密码时，登陆成功后保存新的密码，取消时，清除以前保存的密码
                    if (logine != null)
                    {
                        //获取orgname
                        string orgName = "";
                        if (dataInfo != null)
                            orgName = dataInfo.orgName;
                        //直接保存到税控盘信息表中
                        int count = loginBLL.UpdateLocalTaxInfo(login.ORGID, login.TAXPAYERID, orgName);
                        string isRememberPwd = string.Empty;
                        // The remember checkbox is read on the UI thread because this code runs on
                        // the worker.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            isRememberPwd = cb_managerRem.IsChecked == true ? EnumType.YesNoState.Yes.ToString() : EnumType.YesNoState.No.ToString();
                        }));
                        // The auto-login flag comes from SystemSettingBLL, which the auto-login
                        // checkbox handlers set and persist.
                        string isAutoLogin = SystemSettingBLL.Instance().AutoLogin ? EnumType.YesNoState.Yes.ToString() : EnumType.YesNoState.No.ToString();
                        //记录最近一次登陆的信息
                        loginBLL.SaveLastLogin(DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.taxpayer_No,
                            DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.userName,
                            isAutoLogin,
                        isRememberPwd,
                            DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.passWord,
                            SystemSettingBLL.Instance().AutoLogin == true ? (int)EnumType.YesNoState.Yes : (int)EnumType.YesNoState.No,
                            (int)ClientLoginType.PCClient, login.ORGID);

                    }

                }
                else  //登陆失败
                {
                 
                    Dispatcher.Invoke(new Action(delegate
                    {
                        // On a failed check the service's own return message is shown, and the
                        // session info set so far is left as it is.
                        MessageBoxHelper.Show(tirip.returnState.returnMessage, MessageBoxType.Info, MessageBoxButton.OK, 347, 187);
                    }));
                    return;
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    Window mw = Application.Current.MainWindow;
                    // UpdateLogLabel is looked up by name on the runtime type of the application's
                    // main window and invoked with no arguments. GetMethod returns null if no
                    // public method has that name.
                    System.Reflection.MethodInfo methodinfo = mw.GetType().GetMethod("UpdateLogLabel");
                    methodinfo.Invoke(mw, null);
                }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadtaxInfo();
        }

        /// <summary>
        /// Reloads the taxpayer list, clears the checkboxes and password, then selects the entry of
        /// the last manager login. For that entry it restores the saved auto-login and remember
        /// flags and the password. An entry with an empty Orgid opens the registration dialog
        /// instead. If there is no last-login record, the first entry is selected.
        /// </summary>
        public void LoadtaxInfo()
        {
            this.cbTaxID.ItemsSource = null;
            DALMEVIA.VALMENO.BLL.Common.LoginBLL bll = new DALMEVIA.VALMENO.BLL.Common.LoginBLL();
            List<TaxDiscInfo> list = bll.GetTaxInfosList();
            // With an empty list the fields are reset and the method returns, so no selection is
            // made.
            if (list.Count > 0)
            {
                this.cbTaxID.ItemsSource = list;
                this.cbTaxID.Items.Refresh();
                this.cb_autoLogin.IsChecked = false;
                this.cb_managerRem.IsChecked = false;
                this.userPD.Password = string.Empty;
            }
            else
            {
                this.cb_autoLogin.IsChecked = false;
                this.cb_managerRem.IsChecked = false;
                this.userPD.Password = string.Empty;
                return;
            }
            var info = bll.GetLastLoginInfo_Manager();
            if (info != null)
            {
                // Keeps only the entries whose TaxID equals the last login's taxpayer ID; no match
                // leaves the current selection untouched.
                list = list.Where(o => o.TaxID.Equals(info.FTaxpayerID)).ToList();
                if (list.Count > 0)
                {
                    if (string.IsNullOrEmpty(list[0].Orgid))
                    {
                        this.cbTaxID.Text = list[0].TaxID;
                        btnAddUser_Click(null, null);
                        return;
                    }
                    else
                    {
                        cbTaxID.SelectedValue = list[0];
                        if (info.FIsAutoLogin == EnumType.YesNoState.Yes.ToString())
                        {
                            this.cb_autoLogin.IsChecked = true;
                        }
                        else
                        {
                            this.cb_autoLogin.IsChecked = false;
                        }

                        if (info.FIsRememberPwd == EnumType.YesNoState.Yes.ToString())
                        {
                            this.cb_managerRem.IsChecked = true;
                            userPD.Password = info.FPassword;
                        }
                        else
                        {
                            userPD.Password = string.Empty;
                            this.cb_managerRem.IsChecked = false;
                        }
                    }
                }

            }
            else
            {
                this.cbTaxID.SelectedIndex = 0;
            }

            Thread task = new Thread(IsCompanyInfo);
        }
        /// <summary>
        /// 是否登记企业基本信息
        /// </summary>
        private void IsCompanyInfo() {
            this.Dispatcher.Invoke(new Action(() =>
            {
                //查询一下该税号在该软件系统下是否注册企业基本信息
                CompanyInfoModel dataInfo = enterBll.GetUserOrg(this.cbTaxID.SelectedValue.ToString());
                if (dataInfo != null)
                {
                    if (string.IsNullOrEmpty(dataInfo.userName))
                    {                        
                        btnAddUser_Click(null, null);
                    }
                }
                else
                {
                    btnAddUser_Click(null, null);
                }
            }));
        }



        /// <summary>
        /// Refills the list and selects the entry whose TaxID equals nsrsbh, showing its TaxName.
        /// It falls back to the first entry, and returns early on an empty list. Called after
        /// registration and deletion.
        /// </summary>
        public void LoadtaxInfo(string nsrsbh)
        {

            this.cbTaxID.ItemsSource = null;
            DALMEVIA.VALMENO.BLL.Common.LoginBLL bll = new DALMEVIA.VALMENO.BLL.Common.LoginBLL();
            List<TaxDiscInfo> list = bll.GetTaxInfosList();
            if (list.Count > 0)
            {
                this.cbTaxID.ItemsSource = list;
                this.cbTaxID.Items.Refresh();
                this.cb_autoLogin.IsChecked = false;
                this.cb_managerRem.IsChecked = false;
                this.userPD.Password = string.Empty;
            }
            else
            {
                this.cb_autoLogin.IsChecked = false;
                this.cb_managerRem.IsChecked = false;
                this.userPD.Password = string.Empty;
                return;
            }
            list = list.Where(o => o.TaxID.Equals(nsrsbh)).ToList();
            if (list.Count > 0)
            {
                this.cbTaxID.SelectedValue = list[0];
                this.cbTaxID.Text = list[0].TaxName;
            }
            else
            {
                this.cbTaxID.SelectedIndex = 0;
            }
        }




        /// <summary>
        /// Hosts EnterpriseReg in a 540x460 BaseForm. The prefilled taxpayer number depends on the
        /// caller: a code call (e null) with a selection uses the selected TaxID; a real button
        /// click with a selection passes an empty string; with no selection, the typed combo text
        /// is used.
        /// </summary>
        private void btnAddUser_Click(object sender, RoutedEventArgs e)
        {
            BaseForm form = new BaseForm();
            form.Width = 540;
            form.Height = 460;
            form.lbltitle.Text = "登记企业基本信息";
            form.Title = "登记企业基本信息";
            string nsrsbh = "";
            if (cbTaxID.SelectedValue != null)
            {
                if (e == null)
                {
                    nsrsbh = ((TaxDiscInfo)cbTaxID.SelectedValue).TaxID;
                }
            }
            else
            {
                nsrsbh = cbTaxID.Text;
            }
            EnterpriseReg er = new EnterpriseReg(form, nsrsbh, false);
            form.gdMain.Children.Add(er);
            string taxpayer = er.tbNsrsbh.Text;
            form.ShowDialog();

            // On a true dialog result, the list is reloaded and the number entered in the dialog
            // is selected.
            if (form.DialogResult.Value)
            {
                this.LoadtaxInfo(er.tbNsrsbh.Text);
            }
        }

        private void cbTaxID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so the selection change does not bubble to parent handlers.
            e.Handled = true;
            if (cbTaxID.SelectedValue != null)
            {
                // The fields are reset first, so a taxpayer without saved data shows an empty
                // password and cleared checkboxes.
                this.userPD.Password = string.Empty;
                this.cb_managerRem.IsChecked = false;
                this.cb_autoLogin.IsChecked = false;
                string nsrsbh = ((TaxDiscInfo)cbTaxID.SelectedValue).TaxID;
                string orgid = ((TaxDiscInfo)cbTaxID.SelectedValue).Orgid;
                var loginInfo = bll.GeMangerLoginInfo(nsrsbh);
                if (loginInfo != null)
                {
                    if (loginInfo.FIsRememberPwd == EnumType.YesNoState.Yes.ToString())
                    {
                        this.cb_managerRem.IsChecked = true;
                        userPD.Password = loginInfo.FPassword;
                    }
                    else
                    {
                        this.cb_managerRem.IsChecked = false;
                        userPD.Password = string.Empty;
                    }
                    // A saved auto-login also forces the remember checkbox and the saved password,
                    // whatever the remember flag says.
                    if (loginInfo.FIsAutoLogin == EnumType.YesNoState.Yes.ToString())
                    {
                        this.cb_managerRem.IsChecked = true;
                        userPD.Password = loginInfo.FPassword;
                        this.cb_autoLogin.IsChecked = true;

                    }
                    else
                    {
                        this.cb_autoLogin.IsChecked = false;
                    }
                }
                Thread task = new Thread(IsCompanyInfo);
            }

        }

        /// <summary>
        /// Turning auto-login on also checks remember-password and saves the setting right away.
        /// </summary>
        private void cb_autoLogin_Checked(object sender, RoutedEventArgs e)
        {
            this.cb_managerRem.IsChecked = true;
            SystemSettingBLL.Instance().AutoLogin = true;
            SystemSettingBLL.Instance().SaveSetting();
        }

        private void cb_autoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            SystemSettingBLL.Instance().AutoLogin = false;
            SystemSettingBLL.Instance().SaveSetting();
        }

        private void btnDeltaxInfo_Click(object sender, RoutedEventArgs e)
        {
            // The deletion runs only if the user confirms.
            if (MessageBoxHelper.Show("你确定要删除该纳税人信息吗？", MessageBoxType.Info, MessageBoxButton.YesNo,
                                347, 187) == false)
                return;

            List<TaxDiscInfo> infos = this.cbTaxID.ItemsSource as List<TaxDiscInfo>;

            Button obj = sender as Button;
            //...删除指定的用户...
            DALMEVIA.VALMENO.BLL.Common.UserBLL userBLL = new DALMEVIA.VALMENO.BLL.Common.UserBLL();
            // The clicked button's Tag holds the taxpayer ID. Only if the admin user is deleted
            // are its last-login and sub-software records removed too.
            if (userBLL.DeleteAdminUser(obj.Tag.ToString()))
            {
                //删除登陆信息
                userBLL.DeleteLastLoginInfo(obj.Tag.ToString());
                userBLL.DeleteSubSoftInfoInfo(obj.Tag.ToString());
                MessageBoxHelper.Show("该纳税人信息删除成功！", MessageBoxType.Success, MessageBoxButton.OK,
                                          347, 187);
                //刷新一下明细
                string taxID = ((TaxDiscInfo)this.cbTaxID.SelectedValue).TaxID;
                // Reloads the list and reselects by the TaxID of the current selection; if that
                // entry no longer exists, the first entry is selected.
                LoadtaxInfo(taxID);
            }
        }

        private void lblForgotPwd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ManageForgotPassword forgotpwd = new ManageForgotPassword();
            // Replaces everything in the host grid with the forgot-password page.
            _grid.Children.Clear();
            _grid.Children.Add(forgotpwd);
        }

        private void userPD_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter starts a login only when NetWorkHelper reports an internet connection.
                // KeyEventArgs is non-null, so the last-login record is saved as for a click.
                if (!NetWorkHelper.IsConnectedInternet())
                {
                    return;
                }
                btnLogin_Click(sender, e);
            }
        }

        private void cb_Rempassword_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking remember-password also clears auto-login, the reverse of
            // cb_autoLogin_Checked, which sets remember when auto-login is turned on.
            this.cb_autoLogin.IsChecked = false;

        }
    }
}
