/*
 * Fetches popup sizes and popup announcements from a remote API, opens them as CEFWindow browser
 * windows, and fills the status bar and the userinfoFloatingWindow panel with the logged-in user's
 * details. GetSysParam writes window sizes and a page URL into static UserAndSoftInfo fields.
 * GetPopupWindow stores one response per openType in the matching "Needed" field, which
 * showPopupWindows reads later, so the fetch for a type must run before the show. Center popups
 * are owned by a shared, half-transparent cover window that OpenFullScreenCover and
 * HideFullScreenCover show and hide. RefreshUserInfo picks images, texts and visibilities by
 * account kind, then calls SetInfoControlPosition to move the panel's controls between grid rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.MainApp.Notice;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainForm
    {
        #region 获取系统参数
        /// <summary>
        /// Loads the server-side "PopupWindowSize" parameter and copies its four size values and
        /// URL into UserAndSoftInfo. If the request fails or the response cannot be parsed, the
        /// earlier values stay as they were.
        /// </summary>
        public void GetSysParam()
        {
            string url = GlobalManager.instance.get143APIUrl("getPsystemValueByKey");
            string areaCode = "";
            if (UserAndSoftInfo.userType == ((int)UserAndSoftInfo.UserType.Auther).ToString())
            {
                areaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
            }
            else if (UserAndSoftInfo.companyInfo != null)
            {
                areaCode = UserAndSoftInfo.companyInfo.areaCode;
            }
            else if (UserAndSoftInfo.loginReturnInfo != null)
            {
                areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
            }
            else
            {
                areaCode = UserAndSoftInfo.areaCode;
            }
            string timestamp = SystemHelper.GetTimestamp();
            // The signed payload names the parameter key and the client version.
            var sign = SystemHelper.getSign("{\"key\":\"PopupWindowSize\",\"clientVersion\":\"" + UserAndSoftInfo.clientversion + "\"}");
            var result = NetRequestHelper.SendAutoJsonRequest(url, sign, 10000);
            // A result equal to this literal text ends the method before any JSON parsing, so no
            // size field is touched.
            if (result == "网络连接异常")
            {
                return;
            }
            else
            {
                try
                {
                    // The parameter arrives as a JSON string inside data.value, so it is
                    // deserialized twice: first the envelope, then the embedded SystemParamInfo.
                    SystemParamsModel res = JsonConvert.DeserializeObject<SystemParamsModel>(result);
                    SystemParamInfo sys = JsonConvert.DeserializeObject<SystemParamInfo>(res.data.value);
                    // Convert.ToInt32 throws if a size field is not numeric; that is caught and
                    // logged below.
                    UserAndSoftInfo.CWindowH =
                        Convert.ToInt32(sys.CWindowH);
                    UserAndSoftInfo.CWindowWidth =
                        Convert.ToInt32(sys.CWindowWidth);
                    UserAndSoftInfo.RDWindowH =
                        Convert.ToInt32(sys.RDWindowH);
                    UserAndSoftInfo.RDWindowWidth =
                        Convert.ToInt32(sys.RDWindowWidth);
                    // The URL is stored without conversion; only the four size fields go through
                    // Convert.ToInt32.
                    UserAndSoftInfo.MiddlePageUrl = sys.URL;
                }
                catch (Exception e)
                {
                    // Any exception from either deserialization step or from a null res.data also
                    // lands here, so callers never see it.
                    LogHelper.ErrorLog("GetSysParam", e);
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取弹窗
        /// </summary>
        /// <param name="openType"></param>
        public void GetPopupWindow(string openType = "0")
        {
            // When automatic popups are switched off, nothing is fetched and no window list is
            // cleared.
            if (!SystemSettingBLL.Instance().AutoPopMsg)
            {
                return;
            }
            // Only the list for the requested type is emptied; the default "0", or any other
            // value, clears none of them. The matching "Needed" field is not reset here, so it
            // keeps its old value until a successful response replaces it.
            switch (openType)
            {
                case "1":
                    _startAppWindows.Clear();
                    break;
                case "2":
                    _indivLoginedWindows.Clear();
                    break;
                case "3":
                    _managerLoginedWindows.Clear();
                    break;
                case "4":
                    _beforeVisitVideoWindows.Clear();
                    break;
            }
            // Area code precedence: an Auther user takes the last saved config value, then
            // companyInfo, then loginReturnInfo, then the stored UserAndSoftInfo.areaCode.
            string url = GlobalManager.instance.get143APIUrl("getPopupWindowCount");
            string areaCode = "";
            if (UserAndSoftInfo.userType == ((int)UserAndSoftInfo.UserType.Auther).ToString())
            {
                areaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
            }
            else if (UserAndSoftInfo.companyInfo != null)
            {
                areaCode = UserAndSoftInfo.companyInfo.areaCode;
            }
            else if (UserAndSoftInfo.loginReturnInfo != null)
            {
                areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
            }
            else
            {
                areaCode = UserAndSoftInfo.areaCode;
            }
            string timestamp = SystemHelper.GetTimestamp();
            // The signed body carries the area code, the requested openType and the client
            // version. These are the only inputs that vary the server's answer from this side.
            var sign =
                SystemHelper.getSign("{\"areaCode\":\"" + areaCode + "\",\"openType\":\"" + openType + "\",\"clientVersion\":\"" + UserAndSoftInfo.clientversion + "\"}");
            var result = NetRequestHelper.SendAutoJsonRequest(url, sign, 10000);
            // A "402" result is treated as a signature failure and gets a bounded retry. Once
            // _popupWindowRetryCount reaches zero, the code falls through to the parsing below.
            if (result == "402")
            {
                
                if (_popupWindowRetryCount > 0)
                {
                    // The attempt number in the log is 11 minus the remaining count. For example,
                    // with 10 retries left the log reads attempt 1, and with 1 left it reads
                    // attempt 10.
                    LogHelper.ErrorLog("获取浮窗错误原因："+result+"，重试第"+(11 - _popupWindowRetryCount)+"次");
                    //签名异常,重试
                    NetRequestHelper.getJWT("");
                    // After requesting a fresh token, the session is switched to the not-logged-in
                    // state before the recursive call repeats the whole method.
                    SetToUnLogin(true);
                    _popupWindowRetryCount--;
                    // The recursion runs the type-specific Clear again and computes the area code
                    // again. The return afterwards keeps this frame from also parsing the "402"
                    // text.
                    GetPopupWindow(openType);
                    return;
                }
            }
            else if (result == "网络连接异常")
            {
                return;
            }
            try
            {
                PopupWindowRspModel res = JsonConvert.DeserializeObject<PopupWindowRspModel>(result);
                // Only a "200" status stores data. Any other status logs the server's message and
                // leaves every "Needed" field unchanged.
                if (res.status == "200")
                {
                    popupNeededModel data = res.data;
                    // The target field is chosen by the openType in the response, not by the
                    // parameter. An unknown value stores nothing.
                    switch (data.openType)
                    {
                        case "1":
                            _startAppWindowNeeded = data;
                            break;
                        case "2":
                            _indivLoginedWindowNeeded = data;
                            break;
                        case "3":
                            _managerLoginedWindowNeeded = data;
                            break;
                        case "4":
                            _beforeVisitVideoWindowNeeded = data;
                            break;
                    }
                }
                else
                {
                    LogHelper.ErrorLog(res.message);
                }

            }
            catch (Exception e)
            {
                LogHelper.ErrorLog("GetPopupWindow", e);
            }
        }

        /// <summary>
        /// Empties all four popup window lists at once. The fetched "Needed" data is left alone, so
        /// showPopupWindows can still use it.
        /// </summary>
        public void clearPopupWindows(){
            _startAppWindows.Clear();
            _indivLoginedWindows.Clear();
            _managerLoginedWindows.Clear();
            _beforeVisitVideoWindows.Clear();
        }

        //显示浮窗
        public void showPopupWindows(string openType)
        {
            // Stays null for an openType outside "1" to "4" or when nothing was fetched for it; in
            // either case the method shows nothing.
            popupNeededModel popupNeeded = null;
            switch (openType)
            {
                case "1":
                    popupNeeded = _startAppWindowNeeded;
                    break;
                case "2":
                    popupNeeded = _indivLoginedWindowNeeded;
                    break;
                case "3":
                    popupNeeded = _managerLoginedWindowNeeded;
                    break;
                case "4":
                    popupNeeded = _beforeVisitVideoWindowNeeded;
                    break;
            }
            if (popupNeeded != null)
            {
                // A positive count opens exactly one window for the location. For example, a
                // centerCount of 3 still produces a single center popup, loaded from the shared
                // url.
                if (popupNeeded.centerCount > 0)
                {
                    popupWindowModel _openPwinfo = new popupWindowModel();
                    _openPwinfo.openLocation = "1";
                    _openPwinfo.openUrl = popupNeeded.url;
                    _openPwinfo.openType = openType;
                    _openPwinfo.popJson = new popJson();
                    // popJson.from is "3" for type 1 and "2" for types 2 and 3. For type 4 it is
                    // left unset.
                    if (openType == "1")
                    {
                        _openPwinfo.popJson.from = "3";
                    }
                    else if (openType == "2" || openType == "3")
                    {
                        _openPwinfo.popJson.from = "2";
                    }

                    _openPwinfo.popJson.openLocation = "1";
                    _openPwinfo.popJson.popwindowType = "1";
                    _openPwinfo.popJson.openType = openType;
                    CEFWindow _openWindow = new CEFWindow();
                    _openWindow.SetWindowData(_openPwinfo);
                    // The window is registered in browserList under its own _windowID before it is
                    // shown.
                    browserList.Add(_openWindow._windowID, _openWindow);

                    // The dimming cover is shown first so it can become the owner. Owned windows
                    // stay above their owner, so the center popup sits on top of the dark layer.
                    OpenFullScreenCover();
                    _openWindow.Owner = _coverWindow;
                    _openWindow.Show();
                }

                // Corner popups are built the same way except that openLocation is "0". They are
                // owned by the main window and kept topmost, with no cover.
                if (popupNeeded.cornerCount > 0)
                {
                    popupWindowModel _openPwinfo = new popupWindowModel();
                    _openPwinfo.openLocation = "0";
                    _openPwinfo.openUrl =popupNeeded.url;
                    _openPwinfo.openType = openType;
                    _openPwinfo.popJson = new popJson();
                    if (openType == "1")
                    {
                        _openPwinfo.popJson.from = "3";
                    }
                    else if (openType == "2" || openType == "3")
                    {
                        _openPwinfo.popJson.from = "2";
                    }

                    _openPwinfo.popJson.openLocation = "0";
                    _openPwinfo.popJson.popwindowType = "1";
                    _openPwinfo.popJson.openType = openType;
                    CEFWindow _openWindow = new CEFWindow();
                    _openWindow.SetWindowData(_openPwinfo);
                    browserList.Add(_openWindow._windowID, _openWindow);

                    _openWindow.Topmost = true;
                    _openWindow.Owner = this;
                    _openWindow.Show();
                }
            }
        }

        #region 处理蒙版弹窗
        /// <summary>
        /// Creates the cover lazily, once. Its Width and Height are copied from the main window at
        /// creation time only, so a later resize of the main window is not reflected in the cover.
        /// </summary>
        private void InitCoverWindow()
        {
            if (_coverWindow == null)
            {
                _coverWindow = new Window();
                _coverWindow.Width = Width;
                _coverWindow.Height = Height;
                _coverWindow.ShowInTaskbar = false;
                _coverWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // WPF requires WindowStyle.None whenever AllowsTransparency is true, and both must
                // be set before the window is first shown.
                _coverWindow.WindowStyle = WindowStyle.None;
                _coverWindow.AllowsTransparency = true;
                // Alpha 128 of 255 makes the cover roughly half-transparent black over the main
                // window.
                _coverWindow.Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
            }
        }


        public void OpenFullScreenCover()
        {
            InitCoverWindow();
            // The flag keeps repeated calls, one per center popup, from showing the cover again or
            // moving it.
            if (!isFullScreenCoverShow)
            {
                // The cover is placed at the main window's top-left corner, matching its size from
                // InitCoverWindow.
                _coverWindow.Owner = this;
                _coverWindow.Left = Left;
                _coverWindow.Top = Top;
                _coverWindow.Show();
                isFullScreenCoverShow = true;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread, so this can be called
        /// from other threads.
        /// </summary>
        public void HideFullScreenCover()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // The cover is hidden only when GetCenterWindowCount reports no remaining center
                // windows. While any remain, it stays visible.
                if (GetCenterWindowCount() == 0)
                {
                    if (_coverWindow != null)
                    {
                        _coverWindow.Hide();
                        isFullScreenCoverShow = false;
                        // Focus returns to the main window once the dimming layer is gone.
                        Activate();
                    }
                }
            }));
        }
        #endregion

        #region 计算文字长度 根据实际长度 绘制状态栏网银登陆长度
        /// <summary>
        /// Lays the TextBlock's text out with its own font settings and current culture to obtain
        /// its rendered size.
        /// </summary>
        private Size MeasureString(TextBlock candidate)
        {
            var formattedText = new FormattedText(
                candidate.Text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(candidate.FontFamily, candidate.FontStyle, candidate.FontWeight, candidate.FontStretch),
                candidate.FontSize,
                System.Windows.Media.Brushes.Black, new NumberSubstitution());

            // Width is capped at 200 while height is kept. For example, text measuring 260 wide is
            // reported as 200.
            return new Size(formattedText.Width >= 200 ? 200 : formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// Sizes loginedGrid to the measured nsrmc text. When isNormal is false, the width of
        /// rcnormal is compared instead of the window's current Width.
        /// </summary>
        public void SetLoginedWidth()
        {
            if (isNormal)
            {
                Size rt = MeasureString(nsrmc);//数据值 

                double a = rt.Width;
                // Above a width of 1000, 60 is added to the text width.
                double b = a + (Width <= 1000 ? 0 : 60);
                // A width of 1000 or less always yields 161. Otherwise, text 150 wide gives b =
                // 210 and a grid of 211; capped text of 200 gives b = 260, clamped to 220, so the
                // grid is 221.
                loginedGrid.Width = (Width <= 1000 ? 160 : b >= 220 ? 220 : b) + 1; //多出1做边框线
            }
            else
            {
                Size rt = MeasureString(nsrmc);//数据值 

                double a = rt.Width;
                double b = a + (rcnormal.Width <= 1000 ? 0 : 60);
                loginedGrid.Width = (rcnormal.Width <= 1000 ? 160 : b >= 220 ? 220 : b) + 1; //多出1做边框线
            }
        }
        #endregion

        #region RefreshUserInfo 确认登录后 刷新用户信息
        /// <summary>
        /// Switches the status bar to the logged-in view and fills the floating panel. It does
        /// nothing when no login result exists. It ends by calling InitUserButtons, so button state
        /// is rebuilt after every refresh.
        /// </summary>
        public void RefreshUserInfo()
        {
            if (UserAndSoftInfo.loginReturnInfo == null) { return; }
            // The three text labels are hidden up front; each branch below shows only those that
            // apply.
            loginGrid.Visibility = System.Windows.Visibility.Hidden;
            loginedGrid.Visibility = System.Windows.Visibility.Visible;
            userinfoFloatingWindow.lblUserName.Visibility = System.Windows.Visibility.Hidden;
            userinfoFloatingWindow.lblOrgName.Visibility = System.Windows.Visibility.Hidden;
            userinfoFloatingWindow.lblsrsbh.Visibility = System.Windows.Visibility.Hidden;

            // The non-individual branch handles organisation and administrator accounts, split by
            // whether companyInfo exists.
            if (!UserAndSoftInfo.loginReturnInfo.isIndividualUser)
            {
                // With company info, the status bar shows orgName when orgId is present, and the
                // login REALNAME otherwise. The loginedGrid width then follows the chosen text.
                if (UserAndSoftInfo.companyInfo != null)  //如果是单位
                {
                    string filename = AppDomain.CurrentDomain.BaseDirectory;
                    filename += "Resource\\system\\经验值.png";
                    BitmapImage bitmapImage = new BitmapImage(new Uri(filename, UriKind.Absolute));
                    userinfoFloatingWindow.imgnsr.Source = bitmapImage;
                    userinfoFloatingWindow.imgnsr.ToolTip = "经验值";

                    #region 设置头像
                    filename = AppDomain.CurrentDomain.BaseDirectory;
                    filename += "Resource\\system\\AdminHead.png";
                    bitmapImage = new BitmapImage(new Uri(filename, UriKind.Absolute));
                    userinfoFloatingWindow.imgHead.Source = bitmapImage;
                    userAvatar.Source = bitmapImage;
                    #endregion
                    if (string.IsNullOrEmpty(UserAndSoftInfo.companyInfo.orgId))
                    {
                        nsrmc.Text = UserAndSoftInfo.loginReturnInfo.REALNAME;
                    }
                    else
                    {
                        nsrmc.Text = UserAndSoftInfo.companyInfo.orgName;
                    }
                    #region 设置控件宽度
                    SetLoginedWidth();
                    #endregion
                }
                else
                {
                    //如果是管理员
                    string filename = AppDomain.CurrentDomain.BaseDirectory;
                    // Without company info, only the points icon and its tooltips are set; nsrmc
                    // and the avatar are not changed in this branch.
                    filename += "Resource\\system\\积分.png";
                    BitmapImage bitmapImage = new BitmapImage(new Uri(filename, UriKind.Absolute));
                    userinfoFloatingWindow.imgjf.Source = bitmapImage;
                    userinfoFloatingWindow.imgjf.ToolTip = "积分";
                    userinfoFloatingWindow.lbljyz.ToolTip = "积分";
                }


                // The layout is applied before the label texts below are filled, so the texts fill
                // controls already placed in their rows.
                SetInfoControlPosition();

                //如果是管理员
                userinfoFloatingWindow.lbljyz.Text = UserAndSoftInfo.loginReturnInfo.EXPERIENCE;
                // REALNAME in the shared login info is replaced with this literal after nsrmc has
                // already taken its value. Later readers of REALNAME see the literal.
                UserAndSoftInfo.loginReturnInfo.REALNAME = "管理用户";

                if (UserAndSoftInfo.companyInfo != null)
                {
                    userinfoFloatingWindow.lblOrgName.Visibility = System.Windows.Visibility.Visible;
                    userinfoFloatingWindow.lblOrgName.Text = UserAndSoftInfo.companyInfo.orgName;
                    userinfoFloatingWindow.lblOrgName.ToolTip = UserAndSoftInfo.companyInfo.orgName;
                    // Names longer than 11 characters are cut to their first 9 plus "....". A
                    // 12-character name shows 9 characters and the dots; names of 10 or 11 stay
                    // whole.
                    if (UserAndSoftInfo.companyInfo.orgName != null &&
                        UserAndSoftInfo.companyInfo.orgName.Length > 11)
                    {
                        userinfoFloatingWindow.lblOrgName.Text =
                            UserAndSoftInfo.companyInfo.orgName.Substring(0, 9) + "....";
                    }
                }
                // The tax ID label is shown here even if SetInfoControlPosition hid it just
                // before.
                userinfoFloatingWindow.lblsrsbh.Visibility = System.Windows.Visibility.Visible;
                userinfoFloatingWindow.lblsrsbh.Text = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                userinfoFloatingWindow.lbljyz.Text = UserAndSoftInfo.loginReturnInfo.EXPERIENCE;
            }
            else  //个人
            {
                //状态栏优先展示姓名
                if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.REALNAME))
                {

                    // For individuals, the status bar falls back to the mobile number when
                    // REALNAME is null or empty.
                    nsrmc.Text = UserAndSoftInfo.loginReturnInfo.MOBILE;
                }
                else
                {

                    nsrmc.Text = UserAndSoftInfo.loginReturnInfo.REALNAME;

                }
                // Width is recalculated right after nsrmc changes, because SetLoginedWidth
                // measures its current text.
                SetLoginedWidth();

                if (UserAndSoftInfo.loginReturnInfo != null)
                {
                    userinfoFloatingWindow.lblsrsbh.Visibility = System.Windows.Visibility.Visible;
                    userinfoFloatingWindow.lblsrsbh.Text = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                    //状态栏显示性别头像
                    string picFullName = AppDomain.CurrentDomain.BaseDirectory;

                    // A null sex or "0" selects one avatar and "1" selects the other. Any other
                    // value leaves both avatar images unchanged.
                    if (UserAndSoftInfo.loginReturnInfo.sex == null || UserAndSoftInfo.loginReturnInfo.sex.Equals("0"))
                    {
                        picFullName += "Resource\\UserCernerImg\\nan.png";
                        BitmapImage bitmapImage = new BitmapImage(new Uri(picFullName, UriKind.Absolute));
                        userinfoFloatingWindow.imgHead.Source = bitmapImage;
                        userAvatar.Source = bitmapImage;
                    }
                    else if (UserAndSoftInfo.loginReturnInfo.sex != null &&
                             UserAndSoftInfo.loginReturnInfo.sex.Equals("1"))
                    {
                        picFullName += "Resource\\UserCernerImg\\nv.png";
                        BitmapImage bitmapImage = new BitmapImage(new Uri(picFullName, UriKind.Absolute));
                        userinfoFloatingWindow.imgHead.Source = bitmapImage;
                        userAvatar.Source = bitmapImage;
                    }
                }

                // An individual linked to a company gets the experience icon and a visible,
                // truncated org name, using the same 11/9 rule as above.
                if (UserAndSoftInfo.companyInfo != null)
                {
                    string filename = AppDomain.CurrentDomain.BaseDirectory;
                    filename += "Resource\\system\\经验值.png";
                    BitmapImage bitmapImage = new BitmapImage(new Uri(filename, UriKind.Absolute));
                    userinfoFloatingWindow.imgnsr.Source = bitmapImage;
                    // The tooltip is cleared on imgnsr and set on imgjf instead.
                    userinfoFloatingWindow.imgnsr.ToolTip = null;
                    userinfoFloatingWindow.imgjf.ToolTip = "经验值";



                    userinfoFloatingWindow.lblOrgName.Visibility = System.Windows.Visibility.Visible;
                    userinfoFloatingWindow.lblOrgName.Text = UserAndSoftInfo.companyInfo.orgName;
                    userinfoFloatingWindow.lblOrgName.ToolTip = UserAndSoftInfo.companyInfo.orgName;
                    if (UserAndSoftInfo.companyInfo.orgName != null &&
                        UserAndSoftInfo.companyInfo.orgName.Length > 11)
                    {
                        userinfoFloatingWindow.lblOrgName.Text =
                            UserAndSoftInfo.companyInfo.orgName.Substring(0, 9) + "....";
                    }
                }
                else
                {
                    // Without a company, the points icon is used, and the org name and tax ID
                    // labels are hidden again. This overrides the Visible set on lblsrsbh a few
                    // lines earlier.
                    string filename = AppDomain.CurrentDomain.BaseDirectory;
                    filename += "Resource\\system\\积分.png";
                    BitmapImage bitmapImage = new BitmapImage(new Uri(filename, UriKind.Absolute));
                    userinfoFloatingWindow.imgjf.Source = bitmapImage;
                    userinfoFloatingWindow.imgjf.ToolTip = "积分";


                    userinfoFloatingWindow.lblOrgName.Visibility = System.Windows.Visibility.Hidden;
                    userinfoFloatingWindow.lblsrsbh.Visibility = System.Windows.Visibility.Hidden;

                }


                // This can move lblUserName, imgjf and lbljyz back into rows 0 and 1 when no orgId
                // is present.
                SetInfoControlPosition();

                //弹出框上 优先显示用户名称


                if (!string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.REALNAME))
                {
                    // The floating panel also prefers the real name, truncated by the same 11/9
                    // rule. The mobile number that is shown otherwise is not truncated.
                    userinfoFloatingWindow.lblUserName.Visibility = System.Windows.Visibility.Visible;
                    userinfoFloatingWindow.lblUserName.Text = UserAndSoftInfo.loginReturnInfo.REALNAME;
                    userinfoFloatingWindow.lblUserName.ToolTip = UserAndSoftInfo.loginReturnInfo.REALNAME;
                    if (UserAndSoftInfo.loginReturnInfo.REALNAME.Length > 11)
                    {

                        userinfoFloatingWindow.lblUserName.Text =
                            UserAndSoftInfo.loginReturnInfo.REALNAME.Substring(0, 9) + "....";
                    }
                }
                else
                {
                    userinfoFloatingWindow.lblUserName.Visibility = System.Windows.Visibility.Visible;
                    userinfoFloatingWindow.lblUserName.Text = UserAndSoftInfo.loginReturnInfo.MOBILE;
                    userinfoFloatingWindow.lblUserName.ToolTip = UserAndSoftInfo.loginReturnInfo.MOBILE;
                }
                // Individuals show PERSONALEXPERIENCE in the value label, while the other branch
                // shows EXPERIENCE.
                userinfoFloatingWindow.lbljyz.Text = UserAndSoftInfo.loginReturnInfo.PERSONALEXPERIENCE;
            }

            InitUserButtons();

        }
        /// <summary>
        /// 根据情况整理状态栏控件位置
        /// </summary>
        private void SetInfoControlPosition()
        {
            //单位不存在
            if (UserAndSoftInfo.companyInfo == null || string.IsNullOrEmpty(UserAndSoftInfo.companyInfo.orgId))
            {
                // No company, or a company without orgId: only the user name (row 0) and the
                // points icon with its value (row 1) remain, and the method returns early.
                userinfoFloatingWindow.lblOrgName.Visibility = System.Windows.Visibility.Hidden;
                userinfoFloatingWindow.lblsrsbh.Visibility = System.Windows.Visibility.Hidden;
                userinfoFloatingWindow.imgnsr.Visibility = System.Windows.Visibility.Hidden;
                userinfoFloatingWindow.imgjf.Visibility = System.Windows.Visibility.Visible;

                userinfoFloatingWindow.lblUserName.SetValue(Grid.RowProperty, 0);
                userinfoFloatingWindow.lblUserName.SetValue(Grid.ColumnProperty, 1);

                userinfoFloatingWindow.imgjf.SetValue(Grid.RowProperty, 1);
                userinfoFloatingWindow.imgjf.SetValue(Grid.ColumnProperty, 0);

                userinfoFloatingWindow.lbljyz.SetValue(Grid.RowProperty, 1);
                userinfoFloatingWindow.lbljyz.SetValue(Grid.ColumnProperty, 1);

                return;
            }

            //单位名称显示在第一行
            userinfoFloatingWindow.lblOrgName.Visibility = System.Windows.Visibility.Visible;
            // From here companyInfo and its orgId are present, and loginReturnInfo must be
            // non-null because its userType is read below.
            if (UserAndSoftInfo.companyInfo.orgName != null &&
                UserAndSoftInfo.companyInfo.orgName.Length > 11)
            {
                userinfoFloatingWindow.lblOrgName.Text =
                    UserAndSoftInfo.companyInfo.orgName.Substring(0, 9) + "....";
            }
            // The tax ID text is taken from the company record, not from the login result.
            userinfoFloatingWindow.lblsrsbh.Text = UserAndSoftInfo.companyInfo.nsrsbh;
            // userType 0 keeps the user name on top and moves the org name to the third row. Other
            // types put the org name first and show the tax ID in row 1.
            if (UserAndSoftInfo.loginReturnInfo.userType == 0)

            {
                userinfoFloatingWindow.lblsrsbh.Visibility = System.Windows.Visibility.Hidden;
                // With the tax ID label hidden, the number is still reachable through the org name
                // tooltip, after a blank line.
                userinfoFloatingWindow.lblOrgName.ToolTip = UserAndSoftInfo.companyInfo.orgName + "\r\n\r\n" +
                                                            UserAndSoftInfo.companyInfo.nsrsbh;
                userinfoFloatingWindow.imgjf.Visibility = System.Windows.Visibility.Visible;
                userinfoFloatingWindow.imgnsr.Visibility = System.Windows.Visibility.Visible;

                userinfoFloatingWindow.lblUserName.SetValue(Grid.RowProperty, 0);
                userinfoFloatingWindow.lblUserName.SetValue(Grid.ColumnProperty, 1);

                userinfoFloatingWindow.imgjf.SetValue(Grid.RowProperty, 1);
                userinfoFloatingWindow.imgjf.SetValue(Grid.ColumnProperty, 0);

                userinfoFloatingWindow.lbljyz.SetValue(Grid.RowProperty, 1);
                userinfoFloatingWindow.lbljyz.SetValue(Grid.ColumnProperty, 1);

                // The org icon and org name share row 2, with the icon in column 0 and the text in
                // column 1.
                userinfoFloatingWindow.imgnsr.SetValue(Grid.RowProperty, 2);
                userinfoFloatingWindow.imgnsr.SetValue(Grid.ColumnProperty, 0);
                userinfoFloatingWindow.lblOrgName.SetValue(Grid.RowProperty, 2);
                userinfoFloatingWindow.lblOrgName.SetValue(Grid.ColumnProperty, 1);
            }
            else
            {
                userinfoFloatingWindow.lblsrsbh.Visibility = System.Windows.Visibility.Visible;
                userinfoFloatingWindow.imgnsr.Visibility = System.Windows.Visibility.Visible;
                // Collapsed, unlike Hidden, removes imgjf from layout entirely, so it takes no
                // space in the grid.
                userinfoFloatingWindow.imgjf.Visibility = System.Windows.Visibility.Collapsed;

                // The org name takes row 0, the tax ID row 1, and the org icon with the value
                // label row 2. In this layout lblUserName keeps whatever row it had before.
                userinfoFloatingWindow.lblOrgName.SetValue(Grid.RowProperty, 0);
                userinfoFloatingWindow.lblOrgName.SetValue(Grid.ColumnProperty, 1);

                userinfoFloatingWindow.lblsrsbh.SetValue(Grid.RowProperty, 1);
                userinfoFloatingWindow.lblsrsbh.SetValue(Grid.ColumnProperty, 1);

                userinfoFloatingWindow.imgnsr.SetValue(Grid.RowProperty, 2);
                userinfoFloatingWindow.imgnsr.SetValue(Grid.ColumnProperty, 0);

                userinfoFloatingWindow.lbljyz.SetValue(Grid.RowProperty, 2);
                userinfoFloatingWindow.lbljyz.SetValue(Grid.ColumnProperty, 1);
            }
        }
        #endregion

        #region 设置事件
        /// <summary>
        /// Wires the floating panel's quit and three message buttons and the status-bar drop-down
        /// to their handlers. Each call adds handlers again, so calling it more than once makes
        /// each click fire them more than once.
        /// </summary>
        private void setEventHandler()
        {
            #region userinfoFloatingWindow点击退出按钮
            // The quit button reuses the login text's mouse-down handler.
            userinfoFloatingWindow.quitButton.MouseLeftButtonDown += txtLogin_PreviewMouseLeftButtonDown;
            #endregion

            #region userinfoFloatingWindow添加事件
            // The message, information and notify buttons share the same three handlers for click,
            // enter and leave.
            userinfoFloatingWindow.messageBtn.MouseLeftButtonDown += xiaoxi_mousedown;
            userinfoFloatingWindow.messageBtn.MouseEnter += imagebutoon_MouseEnter;
            userinfoFloatingWindow.messageBtn.MouseLeave += imagebutoon_MouseLeave;

            userinfoFloatingWindow.informationBtn.MouseLeftButtonDown += xiaoxi_mousedown;
            userinfoFloatingWindow.informationBtn.MouseEnter += imagebutoon_MouseEnter;
            userinfoFloatingWindow.informationBtn.MouseLeave += imagebutoon_MouseLeave;

            userinfoFloatingWindow.notifyBtn.MouseLeftButtonDown += xiaoxi_mousedown;
            userinfoFloatingWindow.notifyBtn.MouseEnter += imagebutoon_MouseEnter;
            userinfoFloatingWindow.notifyBtn.MouseLeave += imagebutoon_MouseLeave; 
            #endregion

            #region 登录状态 下拉按钮 单位管理
            MouseButtonEventHandler nsrDropDownButtonEvent = NsrDropDownButton_MouseLeftButtonDown;
            // Passing true registers the handler for events that are already marked handled, so
            // the drop-down still receives clicks that its child elements consume.
            nsrDropDownButton.AddHandler(UIElement.MouseLeftButtonDownEvent, nsrDropDownButtonEvent, true);
            #endregion


        }
        #endregion
    }
}
