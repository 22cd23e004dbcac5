/*
 * Switches the main window between its logged-in and logged-out states, and also sizes the window,
 * pages the top tab strip, reads tax-device information and injects script into an embedded
 * browser. For a login, SetToLogin keeps the decrypted JSON in _decStr and either calls ApplyLogin
 * directly or first runs a logout on the UI thread and then starts a 30 ms one-shot timer. When
 * that timer fires, ApplyLogin runs on the dispatcher. ApplyLogin fills the static UserAndSoftInfo
 * fields, saves last-user settings and ends in SuccessLogin. ApplyLogout reverses this: it resets
 * the header UI, drops the MQTT topics, closes browser windows, can fall back to guest tokens, and
 * clears the user statics last. The _isNeedLogOut flag connects the two paths.
 */
namespace DALMEVIA.VALMENO.MainApp
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using DALMEVIA.VALMENO.BLL.Common;
    using DALMEVIA.VALMENO.BLL.Model;
    using DALMEVIA.VALMENO.BLL.Update;
    using DALMEVIA.VALMENO.Common.Controls;
    using DALMEVIA.VALMENO.Common.Library;
    using DALMEVIA.VALMENO.Framework;
    using DALMEVIA.VALMENO.MainApp.Notice;
    using System.Reflection;
    using TaxDiskOperationLibrary;

    using SocketLibrary;
    using System.Windows.Threading;

    using System.Windows.Interop;
    using Microsoft.Win32;

    using Image = System.Windows.Controls.Image;
    using MessageBox = System.Windows.MessageBox;
    using Point = System.Windows.Point;
    using Timer = System.Timers.Timer;
    using System.Security.Cryptography;
    using veltelix;
    using System.Net.Sockets;
    using System.Windows.Resources;
    using System.Windows.Media.Animation;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using CefSharp;
    using System.Net.NetworkInformation;

    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class MainWindow : Window, IMainForm
    {
        /// <summary>
        /// Sizes and centres the window from the given screen width and height, then lays out the
        /// four header strips to fill it. The first matching branch wins. A 1280x720 screen already
        /// passes the second test (1366x768), so it gets 1200x700.
        /// </summary>
        private void setWindowSize(double Width, double Height)
        {
            // Header strips are reset to fixed widths and offsets on every call: logo 116, nav 542
            // at 116, login 185 at 672, menu 145 at 858. Because of this, the recalculation below
            // always starts from the same baseline.
            logoConver.Width = 116;

            navConver.Width = 542;
            navConver.Margin = new Thickness(116, 0, 0, 0);
            loginConver.Width = 185;
            loginConver.Margin = new Thickness(672, 0, 0, 0);
            menuConver.Width = 145;
            menuConver.Margin = new Thickness(858, 0, 0, 0);
            //指定窗口大小
            if (Width <= 1024 && Height <= 768)
            {
                this.Width = 1000;
                this.Height = 700;
            }
            else if (Width <= 1366 && Height <= 768)
            {
                this.Width = 1200;
                this.Height = 700;
            } 
            else if (Width <= 1280 && Height <= 720)
            {
                this.Width = 1200;
                this.Height = 675;
            }
            else if (Width <= 1280 && Height <= 1024)
            {
                this.Width = 1200;
                this.Height = 700;
            }
            else if (Width <= 1440 && Height <= 900)
            {
                this.Width = 1200;
                this.Height = 850;
            }
            else if (Width <= 1600 && Height <= 900)
            {
                this.Width = 1200;
                this.Height = 850;
            }
            else if (Width <= 1920 && Height <= 1080)
            {
                this.Width = 1200;
                this.Height = 850;
            }
            else
            {
                this.Width = 1200;
                this.Height = 850;
            }

            // Keeps more than 50 px of screen around the window. For a 1024x768 screen the branch
            // above gives 1000x700. Since 1024-1000=24 is at most 50, the width becomes 974. The
            // height gap is 68, so the height stays 700.
            if ((Width - this.Width) <= 50)
            {
                this.Width = Width - 50;
            }
            if ((Height - this.Height) <= 50)
            {
                this.Height = Height - 50;
            }
            // Centres horizontally. Vertically it subtracts 40 before halving, so the window sits
            // 20 px above centre. For 1024x768 this gives Left=(1024-974)/2=25 and
            // Top=(768-700-40)/2=14.
            this.Left = (Width - this.Width) / 2;
            this.Top = (Height - this.Height-40) / 2;
            // The bd2 element is kept at the same size as the window.
            bd2.Width = this.Width;
            bd2.Height = this.Height;

            // The test uses the screen-width parameter, not the window width. The nav strip takes
            // whatever the other strips and 40 px leave. The login strip then grows to start where
            // the nav ends, and the menu follows it. For a 1200 window:
            // nav=1200-116-185-145-40=714. The login width grows by 116+714-672=158 to 343, at
            // offset 830. The menu moves to 1173.
            if (Width >= 1000)
            {
                this.navConver.Width = this.Width - logoConver.Width - loginConver.Width - menuConver.Width - 40;
                this.loginConver.Width += this.navConver.Margin.Left + this.navConver.Width - loginConver.Margin.Left;
                this.loginConver.Margin = new Thickness(this.navConver.Margin.Left + navConver.Width, 0, 0, 0);
                this.menuConver.Margin = new Thickness(loginConver.Margin.Left + loginConver.Width, 0, 0, 0);
                this.menuConver.Width = this.menuConver.Width + 1000;
            }
        }
        
        /// <summary>
        /// Opens a URL in the browser plugin, loading that plugin by reflection on the first call
        /// and caching it in _jumpToUrlPlugin. If the assembly or class cannot be created as an
        /// IPlugin, the method returns without navigating, and the next call tries to load it
        /// again.
        /// </summary>
        public void JumpToPage(string url)
        {
            if (null == _jumpToUrlPlugin)
            {
                string currassemblyname = "DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin";
                string currclassname = "DALMEVIA.VALMENO.Plugin.PluginEntry";
                object currObj = AssemblyHelper.GetClassAssembly(currassemblyname, currclassname, "IPlugin");
                _jumpToUrlPlugin = currObj as IPlugin;
                if (null == _jumpToUrlPlugin)
                {
                    return;
                }
                // These properties, including Url, are set only when the plugin is first created.
                // Later calls only pass the new address to LoadUrl.
                _jumpToUrlPlugin.PluginName = "";
                _jumpToUrlPlugin.IsOpenUrl = false;
                _jumpToUrlPlugin.IsNeedLogin = false;
                _jumpToUrlPlugin.Url = url;
            }

            // LoadUrl is looked up and invoked by reflection on every call. SwitchPlugin then
            // brings the plugin's view forward.
            System.Reflection.MethodInfo methodInfo = _jumpToUrlPlugin.GetType().GetMethod("LoadUrl");
            methodInfo.Invoke(_jumpToUrlPlugin, new object[] { url });
            SwitchPlugin(_jumpToUrlPlugin, null);
        }

        #region 设置登陆JWT
        /// <summary>
        /// 设置登陆JWT
        /// </summary>
        public void SetJWT(string modelJson = "")
        {
            // A JSON string that deserializes to null leaves every token unchanged. Any non-null
            // model becomes the current token pair. Only userType "2" is also stored as the guest
            // token and persisted through SystemHelper.saveJWT, which SetCurrentUserToGest later
            // reads back.
            DALMEVIA.VALMENO.BLL.Model.JWTDataModel jWTDataModel = JsonConvert.DeserializeObject<DALMEVIA.VALMENO.BLL.Model.JWTDataModel>(modelJson);
            if (jWTDataModel == null)
            {
                return;
            }
            if (jWTDataModel.userType == "2")
            {
                UserAndSoftInfo.guestJWTInfo = jWTDataModel;
                UserAndSoftInfo.guestJWTInfo.accessToken = jWTDataModel.accessToken;
                UserAndSoftInfo.guestJWTInfo.refreshToken = jWTDataModel.refreshToken;
				SystemHelper.saveJWT(UserAndSoftInfo.guestJWTInfo);
            }
            SetCurrentJWT(jWTDataModel.accessToken, jWTDataModel.refreshToken);

        }
        /// <summary>
        /// Holds the token pair that the rest of the application reads as the active session. Both
        /// login and guest paths write it.
        /// </summary>
        private void SetCurrentJWT(string accessToken,string refreshToken)
        {
            UserAndSoftInfo.currentAccessJWT = accessToken;
            UserAndSoftInfo.currentRefreshJWT = refreshToken;
        }
        #endregion

        #region 设置H5界面为登陆状态
        /// <summary>
        /// 设置登陆及退出
        /// 设置H5界面为登陆状态
        /// </summary>
        public void SetToLogin(string decStr,string isNeedLogout)
        {
            // _decStr must be set before ApplyLogin runs, because ApplyLogin takes its input only
            // from this field. With isNeedLogout equal to "1", the current session is torn down
            // first. Any other value applies the login at once on the calling thread.
            Log.WriteLog("调用SetToLogin    " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            _decStr = decStr ;
            _lastSelectedIndex = LastTabIndex;
            if (isNeedLogout == "1")
            {
                // This flag tells ApplyLogout that a re-login follows. Logout then skips the H5
                // and server notifications and does not switch to guest tokens.
                _isNeedLogOut = true;
                // Dispatcher.Invoke blocks until the logout has run on the UI thread, so the timer
                // below starts only after the header and session state are reset.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    SetToUnLogin(false);
                }));

                // A System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler
                // must marshal ApplyLogin back onto the dispatcher.
                _timer = new System.Timers.Timer();
                _timer.Interval = 30;
                _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
                _timer.Start();
                return;
            }

            ApplyLogin();
        }

        /// <summary>
        /// Starts the same 30 ms one-shot timer as the logout branch of SetToLogin, with a
        /// dispatcher-operation completion signature.
        /// </summary>
        private void Dispacher_Completed(object sender, EventArgs e)
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 30;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
            _timer.Start();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is disabled and disposed on its first tick. Its default AutoReset would
            // otherwise raise Elapsed every 30 ms and apply the login repeatedly.
            _timer.Enabled = false;
            _timer.Dispose();
            this.Dispatcher.Invoke(new Action(delegate
            {
                ApplyLogin();
            }));
        }

        /// <summary>
        /// Builds the logged-in session from _decStr. The outer catch covers parsing and field
        /// mapping: if either fails, the error is logged and SuccessLogin is not called. Once the
        /// session fields are set, the inner finally calls SuccessLogin even if saving the login
        /// records throws.
        /// </summary>
        private void ApplyLogin()
        {
            try
            {
                // A null or malformed _decStr makes deserialization fail or return null. The next
                // line then throws, and the outer catch handles it.
                perLoginRspDataModel model = JsonConvert.DeserializeObject<perLoginRspDataModel>(_decStr);

                _lstconfigButtons = model.configButtons;
                _lstnoticeButtons = model.noticeButtons;

                //平台服务客户端
                subSoftInfo subSoftInfo = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager");
                // The version of the named sub-software entry is recorded as the client version in
                // the login info.
                string clientVersion = subSoftInfo.subVersion;
                //登录信息
                LoginSuccessInfo loginInfo = new LoginSuccessInfo();
                loginInfo.ORGID = model.orgId;
                loginInfo.USER_ID = model.userId;
                loginInfo.USER_NAME = model.userName;
                loginInfo.USERYZ_BZ = "Y";
                // usertype "1" (marked as administrator below) gets blank contact fields and is
                // not an individual user. Any other type is treated as individual, and its display
                // name, contact and profile fields are copied in.
                if (model.usertype == "1")
                {
                    loginInfo.REALNAME = "";
                    loginInfo.MOBILE = "";
                    loginInfo.EMAIL = "";
                    loginInfo.isIndividualUser = false;
                }
                else
                {
                    loginInfo.REALNAME = model.userShowName;
                    loginInfo.MOBILE = model.mobile;
                    loginInfo.EMAIL = model.mail;
                    loginInfo.isIndividualUser = true;
                    loginInfo.PERSONALEXPERIENCE = model.personalExperience;
                    loginInfo.POSITION = model.position;
                }
                loginInfo.TAXPAYERID = model.nsrsbh;
                loginInfo.EXPERIENCE = model.experience;
                loginInfo.CLIENTVERSION = clientVersion;
                // int.Parse throws on a missing or non-numeric usertype. That aborts the login
                // through the outer catch before any shared state is published.
                loginInfo.userType = int.Parse(model.usertype);
                loginInfo.deviceId = SystemHelper.GetDeviceID();
                loginInfo.operateSystem = SystemHelper.GetSystemVersion();
                loginInfo.AREACODE = model.areaCode;
                loginInfo.orgUserId = model.orgUserId;
                loginInfo.sex = model.sex;

                // Publishes the session into static UserAndSoftInfo fields read elsewhere.
                // companyInfo is built only when orgID is non-empty, and is set to null otherwise.
                // The area-code choice and UnSubMessage both depend on that rule.
                UserAndSoftInfo.loginReturnInfo = loginInfo;
                UserAndSoftInfo.userType = model.usertype;
                UserAndSoftInfo.taxpayer_No = loginInfo.TAXPAYERID;
                UserAndSoftInfo.orgID = loginInfo.ORGID;
                UserAndSoftInfo.userName = loginInfo.USER_NAME;
               
                if (string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                {
                    UserAndSoftInfo.companyInfo = null;
                }
                else
                   {
                    UserAndSoftInfo.companyInfo = new CompanyInfoModel();
                    UserAndSoftInfo.companyInfo.nsrsbh = model.nsrsbh;
                    UserAndSoftInfo.companyInfo.areaCode = model.orgareaCode;
                    UserAndSoftInfo.companyInfo.orgName = model.orgName;
                    UserAndSoftInfo.companyInfo.orgId = model.orgId;
                }
				// The login tokens replace any guest tokens as the current pair.
				SetCurrentJWT(model.accessToken,model.refreshToken);

                // The area code comes from the company when an organisation is present, and from
                // the user otherwise. Together with the other keys below it is saved as last-user
                // config. SetCurrentUserToGest reads "AreaCode" back after a logout.
                string areaCode = "";
                if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                {
                    areaCode = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }
                GlobalManager.instance.SetLastUserInfoConfig("AreaCode", areaCode);
                GlobalManager.instance.SetLastUserInfoConfig("userId", UserAndSoftInfo.loginReturnInfo.USER_ID);
                GlobalManager.instance.SetLastUserInfoConfig("nsrsbh", UserAndSoftInfo.loginReturnInfo.TAXPAYERID);
                GlobalManager.instance.SetLastUserInfoConfig("userName", UserAndSoftInfo.loginReturnInfo.USER_NAME);
                GlobalManager.instance.SetLastUserInfoConfig("orgid", UserAndSoftInfo.loginReturnInfo.ORGID);
                GlobalManager.instance.SetLastUserInfoConfig("userType", UserAndSoftInfo.userType);

                try
                {
                    DALMEVIA.VALMENO.BLL.Common.LoginBLL loginBLL = new DALMEVIA.VALMENO.BLL.Common.LoginBLL();
                    string orgId = "";
                    // Local tax info is updated only for logins that carry an organisation. For
                    // other logins orgId stays empty in the saved record.
                    if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                    {
                        orgId = UserAndSoftInfo.orgID;
                        string orgName = "";
                        if (UserAndSoftInfo.companyInfo != null)
                        {
                            orgName = UserAndSoftInfo.companyInfo.orgName;
                        }
                        int ret = loginBLL.UpdateLocalTaxInfo(UserAndSoftInfo.orgID, UserAndSoftInfo.taxpayer_No, orgName);
                    }

                    // The only difference between the two saved records is the seventh argument: 1
                    // for usertype "1" and 0 for everyone else.
                    if (model.usertype == "1")//管理员
                    {
                        loginBLL.SaveLastLogin(UserAndSoftInfo.taxpayer_No, UserAndSoftInfo.userName, "0", "0", "", 0, 1, orgId);
                    }
                    else
                    {
                        loginBLL.SaveLastLogin(UserAndSoftInfo.taxpayer_No, UserAndSoftInfo.userName, "0", "0", "", 0, 0, orgId);

                    }
                    loginBLL.SaveLastLoginInfo(UserAndSoftInfo.loginReturnInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("保存登录信息", ex);
                }
                finally
                {
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        SuccessLogin();
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("登录成功设置异常", ex);
            }
        }

        /// <summary>
        /// Drops the MQTT topics subscribed for the current user and disconnects. It does nothing
        /// when there is no login info. An individual user with an organisation has three topics:
        /// user id, user id concatenated with org id, and area code. Everyone else has two: user id
        /// and area code.
        /// </summary>
        private void UnSubMessage()
        {
            if (UserAndSoftInfo.loginReturnInfo != null)
            {

                string userid = UserAndSoftInfo.loginReturnInfo.USER_ID;
                string orgid = UserAndSoftInfo.loginReturnInfo.ORGID;
                string areacode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                // The area code is chosen by the same rule as in ApplyLogin, so the topic names
                // match those built at login. This replaces the value read just above in both
                // branches.
                if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                {
                    areacode = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    areacode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }
                if (UserAndSoftInfo.loginReturnInfo.isIndividualUser && !string.IsNullOrEmpty(orgid))
                {
                    string[] subUnsubStr = { userid, userid + orgid, areacode };
                    //取消订阅消息
                    MqttClientUtil.GetInstance().Unsubscribe(subUnsubStr);
                    MqttClientUtil.GetInstance().Disconnect();
                }
                else
                {
                    string[] subUnsubStr = { userid, areacode };
                    //取消订阅消息
                    MqttClientUtil.GetInstance().Unsubscribe(subUnsubStr);
                    MqttClientUtil.GetInstance().Disconnect();
                }
            }

        }
        #endregion

        /// <summary>
        /// Pass false when already on the UI thread, as SetToLogin does inside its own
        /// Dispatcher.Invoke. The default true marshals the logout synchronously through the
        /// dispatcher.
        /// </summary>
        private void SetToUnLogin(bool isNeedBegininvoke = true)
        {
            if (isNeedBegininvoke)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    ApplyLogout();
                }));
            }
            else
            {
                ApplyLogout();
            }
        }

        /// <summary>
        /// Tears down the logged-in state. The order matters: the MQTT unsubscribe steps read
        /// UserAndSoftInfo.loginReturnInfo, so the user statics are cleared only near the end. The
        /// home page and zero counters are shown last.
        /// </summary>
        private void ApplyLogout()
        {
            Activate();
            UnSubMessage();
            isUserinfoShown = false;
            userinfoFloatingWindow.Hide();
            // Removes the mExt menu item, collapses the logged-in header and shows the 144 px
            // login area again.
            mitems.Items.Remove(mExt);
            loginedGrid.Width = 1;
            loginedGrid.Visibility = Visibility.Collapsed;
            loginGrid.Width = 144;
            loginGrid.Visibility = Visibility.Visible;
            clearPopupWindows();
            if (browserList.Count > 0)
            {
                foreach (string key in browserList.Keys)
                {
                    CloseCEFWindow(key);
                }
            }
            if (isUserinfoShown)
            {
                userinfoFloatingWindow.Hide();
                isUserinfoShown = false;
            }
            

            // Repeats the same topic unsubscribe and disconnect whenever the MQTT client still
            // reports a connection, using the same topic rules as UnSubMessage.
            if (MqttClientUtil.GetInstance().IsConnect())
            {
                if (UserAndSoftInfo.loginReturnInfo != null)
                {
                    string userid = UserAndSoftInfo.loginReturnInfo.USER_ID;
                    string orgid = UserAndSoftInfo.loginReturnInfo.ORGID;
                    string areacode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                    if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                    {
                        areacode = UserAndSoftInfo.companyInfo.areaCode;
                    }
                    else
                    {
                        areacode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                    }
                    if (UserAndSoftInfo.loginReturnInfo.isIndividualUser && !string.IsNullOrEmpty(orgid))
                    {
                        string[] subUnsubStr = { userid, userid + orgid, areacode };
                        //取消订阅消息
                        MqttClientUtil.GetInstance().Unsubscribe(subUnsubStr);
                        MqttClientUtil.GetInstance().Disconnect();
                    }
                    else
                    {
                        string[] subUnsubStr = { userid, areacode };
                        //取消订阅消息
                        MqttClientUtil.GetInstance().Unsubscribe(subUnsubStr);
                        MqttClientUtil.GetInstance().Disconnect();
                    }
                }

            }
            // Stops and releases _timerUserExp when it has been created.
            if (_timerUserExp != null)
            {
                _timerUserExp.Stop();
                _timerUserExp.Dispose();
            }

            gdcenter.Visibility = Visibility.Collapsed;
            dpcenter.Visibility = Visibility.Visible;
            miSysSet.IsEnabled = false;
            CloseETaxButtons();
            // After a logout that precedes a re-login, only the flag is reset, so the next
            // ordinary logout takes the full path. An ordinary logout notifies the H5 page, calls
            // the server logout URL with a 10 s timeout and then restores guest tokens.
            if (_isNeedLogOut)
            {
                _isNeedLogOut = false;
            }
            else
            {
                PostH5Message("{ type: \"user\",content: {opeType: \"logout\"}}", "window.location.origin");
                string url = GlobalManager.instance.get143APIUrl("logout");
                string returnval = DALMEVIA.VALMENO.Framework.NetRequestHelper.SendAutoJsonRequest(url, SystemHelper.getSign(""), 10 * 1000);

                // The request helper returns this fixed text on a connection failure. It is only
                // logged, and the logout continues either way.
                if (returnval == "网络连接异常")
                {
                    LogHelper.WriteLog("退出登录网络连接异常");
                }
                #region 恢复成游客身份
                SetCurrentUserToGest();
                #endregion
            }

            // All open apps are closed, and the user statics are cleared only after every step
            // above has read them.
            AppOpenClose.CloseAllApp();

            UserAndSoftInfo.companyInfo = null;
            UserAndSoftInfo.loginReturnInfo = null;
            UserAndSoftInfo.userName = null;
            UserAndSoftInfo.orgID = null;
            JumpToPluginFromH5("首页");
            SetUnReadMessageCout("0", "0", "0");
        }
        /// <summary>
        /// Updates the three unread-count badges synchronously on the UI thread. A count above zero
        /// shows its badge with the number. Zero or a negative value hides the badge, keeping its
        /// layout space, and writes "0". For example ("3","0","-1") shows 3 on the first badge and
        /// hides the other two. Non-numeric input makes int.Parse throw inside the dispatcher call.
        /// </summary>
        public void SetUnReadMessageCout(string zhongyaotongzhiCountPara, string daibanCountPara, string xiaoxiCountPara)
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                int zhongyaotongzhiCount = int.Parse(zhongyaotongzhiCountPara);
                int daibanCount = int.Parse(daibanCountPara);
                int xiaoxiCount = int.Parse(xiaoxiCountPara);

                if (zhongyaotongzhiCount > 0)
                {
                    userinfoFloatingWindow.bdzhongyaotongzhi.Visibility = Visibility.Visible;
                    userinfoFloatingWindow.tb_zhongyaotongzhi.Text = zhongyaotongzhiCount.ToString();
                }
                else
                {
                    userinfoFloatingWindow.bdzhongyaotongzhi.Visibility = Visibility.Hidden;
                    userinfoFloatingWindow.tb_zhongyaotongzhi.Text = "0";
                }

                if (daibanCount > 0)
                {
                    userinfoFloatingWindow.bddaiban.Visibility = Visibility.Visible;
                    userinfoFloatingWindow.tb_daiban.Text = daibanCount.ToString();
                }
                else
                {
                    userinfoFloatingWindow.bddaiban.Visibility = Visibility.Hidden;
                    userinfoFloatingWindow.tb_daiban.Text = "0";
                }

                if (xiaoxiCount > 0)
                {
                    userinfoFloatingWindow.bdxiaoxi.Visibility = Visibility.Visible;
                    userinfoFloatingWindow.tb_xiaoxi.Text = xiaoxiCount.ToString();
                }
                else
                {
                    userinfoFloatingWindow.bdxiaoxi.Visibility = Visibility.Hidden;
                    userinfoFloatingWindow.tb_xiaoxi.Text = "0";
                }
            }));
        
        }

        private void SetCurrentUserToGest()
        {
            // Prefers the guest token saved on disk. When there is none, it fetches one with
            // getJWT and saves the result before checking it. If both give null, the error is
            // logged and the method returns, leaving the current tokens and user type unchanged.
            DALMEVIA.VALMENO.BLL.Model.JWTDataModel jWTDataModel = SystemHelper.readJWT();
            if (jWTDataModel == null) {
                jWTDataModel = getJWT();
                SystemHelper.saveJWT(jWTDataModel);
            }
            string accessToken = "";
            string refreshToken = "";
            if (jWTDataModel != null)
            {
                accessToken = jWTDataModel.accessToken;
                refreshToken = jWTDataModel.refreshToken;
            }
            else
            {
                LogHelper.ErrorLog("获取游客jwt出错，值为null", null);
                return;
            }

            // The guest token becomes the current pair, the user type is set to guest, and the
            // area code is restored from the last-user config saved at login.
            UserAndSoftInfo.guestJWTInfo = jWTDataModel;
            UserAndSoftInfo.currentAccessJWT = accessToken;
            UserAndSoftInfo.currentRefreshJWT = refreshToken;
            UserAndSoftInfo.guestJWTInfo.accessToken = accessToken;
            UserAndSoftInfo.guestJWTInfo.refreshToken= refreshToken;
            UserAndSoftInfo.userType = "2"; //游客
            UserAndSoftInfo.areaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
        }
        /// <summary>
        /// Copies the editable profile fields onto the logged-in info only when both the parsed
        /// model and a login exist. RefreshUserInfo runs in every case.
        /// </summary>
        private void UpdateUserInfo(string modelJson = "")
        {
            UserInfo userInfo = JsonConvert.DeserializeObject<UserInfo>(modelJson);
            if (userInfo != null && UserAndSoftInfo.loginReturnInfo != null)
            {
                UserAndSoftInfo.loginReturnInfo.EMAIL = userInfo.email;
                UserAndSoftInfo.loginReturnInfo.REALNAME = userInfo.realname;
                UserAndSoftInfo.loginReturnInfo.POSITION = userInfo.position;
                UserAndSoftInfo.loginReturnInfo.AREACODE = userInfo.areaCode;
                UserAndSoftInfo.loginReturnInfo.MOBILE = userInfo.mobile;
                UserAndSoftInfo.loginReturnInfo.sex = userInfo.sex;
            }

            RefreshUserInfo();
        }

        /// <summary>
        /// Reads the inserted tax device and returns its info as JSON. It returns an empty string,
        /// after a prompt, when the device type is 0 or -2. Otherwise it always returns JSON: a
        /// serialized empty TaxDiskInfo when any later step fails or the taxpayer id check rejects
        /// the device, and on success the serialized info prefixed with "▓". Callers can tell the
        /// two apart by that prefix.
        /// </summary>
        public string GetTaxInfo(string isCheckNashuiren)
        {
            int taxDiskType = TaxDiskOperationHelper.GetTaxDiskType();
            string dllname = "";

            TaxDiskInfo taxDiskInfo = null;

            // The device type selects the provider name passed to every helper call below. Type 4,
            // and any value not listed here, passes an empty name.
            if (taxDiskType == 0)
            {
                DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.ShowNoCenter("系统读取税控设备信息失败，可能的原因：\r\n1. 未插入税控设备；\r\n2. 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。\r\n", "提示", true, MessageBoxButton.OK, 370, 220);
                return "";
            }
            else if (taxDiskType == 1)
            {
                dllname = "Aisino Cryptographic Service Provider V1.0";
            }
            else if (taxDiskType == 2)
            {
                dllname = "NISEC CSP V1.0";
            }
            else if (taxDiskType == 3)
            {
                dllname = "Watchdata CSP v4.0";
            }
            else if (taxDiskType == 4)
            {
                dllname = "";
            }
            else if (taxDiskType == -2)
            {
                DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。", "提示", MessageBoxButton.OK, 347, 187);
                return "";
            }

            // Cryp code 0 proceeds to the driver check. Codes 187 and 185 both open the driver
            // installation helper. Any other code shows the helper's message.
            MessageInfo cryp = TaxDiskOperationHelper.Cryp(dllname);
            if (cryp.code == 0)
            {
                MessageInfo driveCheck = TaxDiskOperationHelper.DriveCheck(dllname);
                if (driveCheck.code != 0)
                {
                    DriveCheckHelper.DriveInstallation(null, 0);
                }
                else
                {
                    string msgData = "";
                    taxDiskInfo = TaxDiskOperationHelper.GetTaxDiskInfo(ref msgData, dllname);
       
                    // An empty msgData means the read succeeded. Only then, and only when
                    // isCheckNashuiren is "1" and a company is logged in, is the device's taxpayer
                    // id compared with the company's.
                    if (string.IsNullOrEmpty(msgData))
                    {
                        if (taxDiskInfo != null && isCheckNashuiren == "1")
                        {
                            //检查登录用户的识别号是否一致
                            if (UserAndSoftInfo.companyInfo != null && !UserAndSoftInfo.companyInfo.nsrsbh.Equals(taxDiskInfo.TaxpayerId))
                            {
                                DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show("纳税人识别号不一致！", "提示", MessageBoxButton.OK, 347, 187);
                                taxDiskInfo = null;

                            }
                        }
                    }
                    else
                    {
                        DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(msgData + "可能的原因： 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。", "提示", MessageBoxButton.OK, 347, 187);
                    }
                }
            }
            else if (cryp.code == 187)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
            }
            else if (cryp.code == 185)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
            }
            else
            {
                DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.Show(cryp.msgData, "提示", MessageBoxButton.OK, 347, 187);
            }
            // The device is closed on every path that gets past the type checks, whether or not
            // the read succeeded.
            TaxDiskOperationHelper.CloseDevice();
            if (taxDiskInfo == null)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(new TaxDiskInfo());
            }
            return "▓" + Newtonsoft.Json.JsonConvert.SerializeObject(taxDiskInfo);
        }

        /// <summary>
        /// Scrolls the tab strip one step left. _dicOffset holds the step widths keyed from 0, and
        /// _OffsetCount counts the steps already taken to the right. The count is first clamped to
        /// the table size, because ScrollViewer_ScrollChanged can rebuild a shorter table. The last
        /// step is then undone.
        /// </summary>
        private void btnleft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_OffsetCount > _dicOffset.Count)
            {
                _OffsetCount = _dicOffset.Count;
            }
            if (_OffsetCount > 0)
            {
                ScrollViewer sv = tabtopPanl.Template.FindName("scrollviewer", tabtopPanl) as ScrollViewer;
                double offsetx = sv.HorizontalOffset;
                Point previous = new Point(offsetx - _dicOffset[--_OffsetCount], 0);
                // The target offset is built in the tab control's coordinates and converted into
                // the scroll viewer's coordinates before scrolling.
                Point truecoord = tabtopPanl.TransformToVisual(sv).Transform(previous);
                sv.ScrollToHorizontalOffset(truecoord.X);
            }
        }

        /// <summary>
        /// Scrolls one step right using the width stored at the current count, then advances the
        /// count. It stops once every step in the table has been taken.
        /// </summary>
        private void btnright_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_OffsetCount < _dicOffset.Count)
            {
                ScrollViewer sv2 = tabtopPanl.Template.FindName("scrollviewer", tabtopPanl) as ScrollViewer;
                double offsetx = sv2.HorizontalOffset;
                Point previous = new Point(offsetx + _dicOffset[_OffsetCount++], 0);
                Point truecoord = tabtopPanl.TransformToVisual(sv2).Transform(previous);
                sv2.ScrollToHorizontalOffset(truecoord.X);
            }
        }
        /// <summary>
        /// Rebuilds the step table whenever the strip scrolls or resizes. The first tab that
        /// overflows the visible width gets a step equal to the overflow, and each later tab gets
        /// its own width. Example: a 500 px panel with five 200 px tabs gives running sums 600, 800
        /// and 1000, so the steps are 100, 200 and 200. When nothing is scrollable, the table stays
        /// empty.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = tabtopPanl.Template.FindName("scrollviewer", tabtopPanl) as ScrollViewer;
            _dicOffset.Clear();
            double tempWidth = 0;
            for (int i = 0; i < tabtopPanl.Items.Count; i++)
            {
                if (sv.ScrollableWidth > 0)
                {
                    MainTabItem item = tabtopPanl.Items[i] as MainTabItem;
                    tempWidth += item.ActualWidth;
                    if (tabtopPanl.ActualWidth < tempWidth)
                    {
                        if (_dicOffset.Count > 0)
                        {
                            _dicOffset.Add(_dicOffset.Count, item.ActualWidth);
                        }
                        else
                        {
                            _dicOffset.Add(_dicOffset.Count, tempWidth - tabtopPanl.ActualWidth);
                        }
                    }
                }
            }
            // The arrow columns are 20 px wide and their buttons visible only while the strip can
            // scroll. Otherwise both columns collapse to 0 and the buttons are hidden.
            if (sv.ScrollableWidth == 0)
            {
                col_btnLeft.Width = new GridLength(0);
                col_btnRight.Width = new GridLength(0);
                btnleft.Visibility = Visibility.Hidden;
                btnright.Visibility = Visibility.Hidden;
            }
            else
            {
                col_btnLeft.Width = new GridLength(20);
                col_btnRight.Width = new GridLength(20);
                btnleft.Visibility = Visibility.Visible;
                btnright.Visibility = Visibility.Visible;
            }
            // Sums the declared Width of the first 6 tabs, or 7 when the window is 1200 wide or
            // more, if the strip scrolls, and of every tab otherwise. The gap between the panel's
            // actual width and that sum is added to col_topRight. For example, 700 actual, 600
            // summed and a 50 column gives 150. The adjustment builds on the column's current
            // width each time the handler runs.
            double topScrollHeight = 0;
            if (sv.ScrollableWidth > 0)
            {
                if (tabtopPanl.Items.Count > 0)
                {
                    //获取一下页面上可以显示的菜单下标
                    int maxCurrentViewCout = 6;
                    if (this.Width < 1200)
                    {
                        maxCurrentViewCout = 6;
                    }
                    else
                    {
                        maxCurrentViewCout = 7;
                    }

                    for (int i = 0; i < tabtopPanl.Items.Count; i++)
                    {
                        if (i < maxCurrentViewCout)
                        {
                            if (tabtopPanl.Items[i] is MainTabItem)
                            {
                                MainTabItem item = tabtopPanl.Items[i] as MainTabItem;
                                topScrollHeight += item.Width;
                            }
                        }
                    }

                    if (tabtopPanl.ActualWidth != topScrollHeight)
                    {
                        double temp = tabtopPanl.ActualWidth - topScrollHeight + col_topRight.Width.Value;
                        col_topRight.Width = new GridLength(temp, GridUnitType.Pixel);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tabtopPanl.Items.Count; i++)
                {
                    if (tabtopPanl.Items[i] is MainTabItem)
                    {
                        MainTabItem item = tabtopPanl.Items[i] as MainTabItem;
                        topScrollHeight += item.Width;
                    }
                }
                double temp2 = tabtopPanl.ActualWidth - topScrollHeight + col_topRight.Width.Value;
                col_topRight.Width = new GridLength(temp2, GridUnitType.Pixel);
            }
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Whenever a frame finishes loading at an address that does not contain the plugin's
            // own URL, the injection script is run again.
            if (!e.Url.Contains(_eRevPlugin.Url))
            {
                RunHideJs();
            }
        }

        private void RunHideJs()
        {
            // Runs the script stored under "etaxInjectJs" through the plugin's RunJS(string)
            // method, called by reflection. It does nothing when the plugin, the dictionary or
            // that key is missing.
            if (_eRevPlugin != null && UserAndSoftInfo.dictForH5 != null && UserAndSoftInfo.dictForH5.ContainsKey("etaxInjectJs"))
            {
                Type[] paramTypes = new Type[] { typeof(string) };
                object[] paramValues = new object[] { UserAndSoftInfo.dictForH5["etaxInjectJs"] };
                ReflectionService.ReflectInvokeMethod(_eRevPlugin, "RunJS", paramTypes, paramValues);
            }
        }

        private void Browser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            // Address changes trigger the same injection as frame loads, so the script runs both
            // on navigation and on each completed frame away from the plugin's own URL.
            if (!e.Address.Contains(_eRevPlugin.Url))
            {
                RunHideJs();
            }
        }
    }
}
