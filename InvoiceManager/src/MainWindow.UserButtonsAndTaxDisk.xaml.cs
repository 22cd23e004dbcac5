/*
 * Builds the user-center button panel and the notice icons from configured button lists, and
 * reports each click to the embedded H5 page as a JSON "usercenter" message. It also checks the
 * tax device before work starts. That check detects the device type, tests its crypto provider and
 * driver, and compares its taxpayer id with the logged-in user's. It then syncs the disc record
 * and certificate password with the server and starts the local certificate service if needed.
 * Shade helpers share the counter _shadeNum, so overlay show and hide calls must be paired. Tray
 * icon handlers show, hide or close the main window together with any cover windows.
 */
#region 命名空间

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using CefSharp.WinForms;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.MainApp.Notice;
using System.Windows.Interop;
using TaxDiskOperationLibrary;
using System.Security.Cryptography;
using SocketLibrary;
using CefSharp;


#endregion

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : Window,IMainForm
    {
        /// <summary>
        /// Rebuilds the panel from scratch on each call, so stale borders from an earlier call
        /// never remain. Config buttons become hover-aware image borders, and notice buttons are
        /// bound by name to three fixed images.
        /// </summary>
        private void InitUserButtons()
        {

            userinfoFloatingWindow.gdbuttonPanl.Children.Clear();
            if (_lstconfigButtons != null && _lstconfigButtons.Count > 0)
            {
                int i = 1;

                // Sorting and then renumbering sindex turns any server ordering into consecutive
                // slots. For example, sindex values 5, 2, 9 sort to 2, 5, 9 and are renumbered 1,
                // 2, 3.
                _lstconfigButtons = _lstconfigButtons.OrderBy(t => t.sindex).ToList();
                foreach (var item in _lstconfigButtons)
                {
                    item.sindex = i;
                    Border bitem = new Border();
                    bitem.Width = 114;
                    bitem.Height = 30;
                    bitem.Cursor = Cursors.Hand;
                    bitem.BorderThickness = new Thickness(0);
                    // With one or two buttons they sit side by side in one row. With more, slots
                    // 1–4 form a two-by-two grid: the negative top margin lifts the first row and
                    // the second row sits lower. A fifth or later button gets no margin set.
                    if (_lstconfigButtons.Count <= 2)
                    {
                        if (item.sindex == 1)
                        {
                            bitem.Margin = new Thickness(14, 17, 142, 20);
                        }
                        else if (item.sindex == 2)
                        {
                            bitem.Margin = new Thickness(142, 17, 14, 20);
                        }
                    }
                    else
                    {
                        if (item.sindex == 1)
                        {
                            bitem.Margin = new Thickness(14, -5, 142, 42);
                        }
                        else if (item.sindex == 2)
                        {
                            bitem.Margin = new Thickness(142, -5, 14, 42);
                        }
                        else if (item.sindex == 3)
                        {
                            bitem.Margin = new Thickness(14, 30, 142, 7);
                        }
                        else if (item.sindex == 4)
                        {
                            bitem.Margin = new Thickness(142, 30, 14, 7);
                        }
                    }


                    // The hover and click handlers read the IndexButton back from Tag, so the Tag
                    // must be set for them to work.
                    bitem.Tag = item;

                    // picUrl must be an absolute URI, or the Uri constructor throws and the rest
                    // of the panel is not built.
                    BitmapImage bimg = new BitmapImage(new Uri(item.picUrl, UriKind.Absolute));
                    ImageBrush image = new ImageBrush(bimg);
                    bitem.MouseLeftButtonDown += bdbutoon_MouseLeftButtonDown;
                    bitem.MouseEnter += bdbutoon_MouseEnter;
                    bitem.MouseLeave += bdbutoon_MouseLeave;
                    bitem.Background = image;
                    userinfoFloatingWindow.gdbuttonPanl.Children.Add(bitem);
                    i++;
                }
            }
            // Only the three known button names are bound, and any other name is ignored. Each
            // match reuses the button's normal image and stores the button in Tag for
            // xiaoxi_mousedown.
            if (this._lstnoticeButtons != null && this._lstnoticeButtons.Count > 0)
            {
                foreach (var item in this._lstnoticeButtons)
                {
                    switch (item.btnName)
                    {
                        case "重要通知":
                            userinfoFloatingWindow.notifyBtn.Tag = item;
                            userinfoFloatingWindow.notifyBtn.Source = item.picBtn.ImageSource;
                            break;
                        case "待办事项":
                            userinfoFloatingWindow.informationBtn.Tag = item;
                            userinfoFloatingWindow.informationBtn.Source = item.picBtn.ImageSource;
                            break;
                        case "消息":
                            userinfoFloatingWindow.messageBtn.Tag = item;
                            userinfoFloatingWindow.messageBtn.Source = item.picBtn.ImageSource;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the normal image (picBtn) when the pointer leaves. A null image leaves the
        /// current background as it is.
        /// </summary>
        private void bdbutoon_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = sender as System.Windows.Controls.Border;
            if (border != null)
            {
                IndexButton item = (IndexButton)border.Tag;
                if (item != null)
                {
                    if (item.picBtn != null)
                    {
                        border.Background = item.picBtn;
                    }

                }
            }
        }

        /// <summary>
        /// Swaps in the hover image (pic2Btn) on enter. If pic2Btn is null, the background stays
        /// unchanged.
        /// </summary>
        private void bdbutoon_MouseEnter(object sender, MouseEventArgs e)
        {
            var border = sender as System.Windows.Controls.Border;
            if (border != null)
            {
                IndexButton item = (IndexButton)border.Tag;
                if (item != null)
                {
                    if (item.pic2Btn != null)
                    {
                        border.Background = item.pic2Btn;
                    }

                }
            }
        }

        /// <summary>
        /// Image-control counterpart of the border hover handlers, used for the notice icons. It
        /// takes the ImageSource out of the button's brush.
        /// </summary>
        private void imagebutoon_MouseLeave(object sender, MouseEventArgs e)
        {
            var img = sender as Image;
            if (img != null)
            {
                IndexButton item = (IndexButton)img.Tag;
                if (item != null)
                {
                    if (item.picBtn != null)
                    {
                        img.Source = item.picBtn.ImageSource;
                    }

                }
            }
        }

        private void imagebutoon_MouseEnter(object sender, MouseEventArgs e)
        {
            var img = sender as Image;
            if (img != null)
            {
                IndexButton item = (IndexButton)img.Tag;
                if (item != null)
                {
                    if (item.pic2Btn != null)
                    {
                        img.Source = item.pic2Btn.ImageSource;
                    }

                }
            }
        }

        /// <summary>
        /// Assumes the sender is a Border whose Tag holds an IndexButton, as InitUserButtons
        /// arranges.
        /// </summary>
        private void bdbutoon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as System.Windows.Controls.Border;
            IndexButton item = (IndexButton)border.Tag;
            PostIndexButtonClickInfoToH5(item);
        }

        /// <summary>
        /// Marks the event handled even when the image has no IndexButton tag, so the click does
        /// not bubble to parent elements.
        /// </summary>
        private void xiaoxi_mousedown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (img != null)
            {
                var ibtn = img.Tag as IndexButton;
                if (ibtn != null)
                {
                    PostIndexButtonClickInfoToH5(ibtn);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Copies the button's fields into an anonymous object and serializes it with Json.NET. It
        /// then wraps the result as the one element of the options array in a user/usercenter
        /// message sent to the page origin. sindex here is the renumbered position set by
        /// InitUserButtons.
        /// </summary>
        private void PostIndexButtonClickInfoToH5(IndexButton idxButton)
        {
            var content = new
            {
                areaCode = idxButton.areaCode,
                btnName = idxButton.btnName,
                btnType = idxButton.btnType,
                createTime = idxButton.createTime,
                id = idxButton.id,
                openType = idxButton.openType,
                openUrl = idxButton.openUrl,
                pic2Urls = idxButton.pic2Urls,
                picUrl = idxButton.picUrl,
                pid = idxButton.pid,
                setSign = idxButton.setSign,
                showSign = idxButton.showSign,
                sindex = idxButton.sindex,
                jumpUrl = idxButton.jumpUrl,
                jumpType = idxButton.jumpType
            };
            var strCont = JsonConvert.SerializeObject(content);

            PostH5Message("{type:\"user\"," +
                                "content: {" +
                                  "opeType:\"usercenter\"," +
                                  "options:[" + strCont + "]" +
                                "}" +
                            "}", "window.location.origin");
        }

        /// <summary>
        /// Sends a user/logout message to the page. The taginfo argument does not affect the
        /// message.
        /// </summary>
        private void SendClickMessage(string taginfo)
        {
            PostH5Message("{ " +
                    "type: \"user\"," +
                    "content: {" +
                      "opeType: \"logout\"" +
                    "}" +
                 "}", "window.location.origin");
        }

        /// <summary>
        /// Returns true when work may continue. Device type 0 returns true at once, without opening
        /// the device or checking the certificate service. Type -2 warns about several devices and
        /// returns false.
        /// </summary>
        public bool TaxReadInfo()
        {
            bool isSure = true;
            int driveType = TaxDiskOperationHelper.GetTaxDiskType();
            string strProvider = "";
            if (driveType == 0) { //无驱动
                return true;
            }
            else if (driveType == 1) {//航信密码服务组件
                // Each known device type maps to a provider name passed to every later helper
                // call. Type 4, and any type not listed, keeps the empty provider string.
                strProvider = "Aisino Cryptographic Service Provider V1.0";
            } else if (driveType ==2) {//国税证书存储器
                strProvider = "NISEC CSP V1.0";
            } else if(driveType == 3) {//数码vCASTv4.0存储器
                strProvider = "Watchdata CSP v4.0";
            } else if (driveType == 4) {//天波证书密钥存储器
                strProvider = "";
            }else if(driveType == -2) {//接入多个税盘或多个驱动
                MessageBoxHelper.Show("检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。", "提示", MessageBoxButton.OK, 347, 187, null);
                return false;
            }

            // The code from Cryp picks the branch. 0 goes on to the driver and disc checks, 187
            // and 185 start driver installation, 167 counts as success, and any other code shows
            // msgData and fails.
            var msginfo = TaxDiskOperationHelper.Cryp(strProvider);
            if (msginfo.code == 0)
            {
                var diskinfo = TaxDiskOperationHelper.DriveCheck(strProvider, "");
                // A non-zero driver check means the driver is missing. The user is told,
                // installation is started, and the result is false.
                if (diskinfo.code != 0)
                {
                    MessageBoxHelper.Show("税盘驱动未安装", "提示", MessageBoxButton.OK, 347, 187, null);
                    DriveCheckHelper.DriveInstallation(null, 0);
                    isSure = false;
                }
                else
                {
                    isSure = true;
                    string strVer = "";
                    TaxDiskInfo taxInfo = TaxDiskOperationHelper.GetTaxDiskInfo(ref strVer, strProvider,"");
                    // If no info or no taxpayer id can be read, none of the branches below run and
                    // isSure stays true.
                    if (taxInfo!=null&&!string.IsNullOrEmpty(taxInfo.TaxpayerId))
                    {
                        // This fresh record, with an empty password and port 1113, is what the
                        // password dialog edits. It is used whenever no server-stored password can
                        // be verified.
                        TaxdiscModel newdicmodel = new TaxdiscModel() { discNo = taxInfo.discId, taxpayerId = taxInfo.TaxpayerId, discType = driveType.ToString(), ip = "", port = "1113", certificatePwd = "" };
                        // The disc's taxpayer id must equal the logged-in user's taxpayer number.
                        // Otherwise the mismatch dialog below is shown and the check fails.
                        if (taxInfo.TaxpayerId.Equals(DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.taxpayer_No))
                        {
                            //纳税人识别号一致的情况
                            //税盘序列号
                            string errorMsg = "";
                            // Looks up the server's record for this disc. errorMsg tells a real
                            // lookup error apart from the "not found" case handled further down.
                            TaxdiscModel mymodel = DALMEVIA.VALMENO.BLL.Common.TaxDiscBLL.Instance().GetTaxDiscByDiscIdNew(taxInfo.discId, taxInfo.TaxpayerId, out errorMsg);
                            if (mymodel != null)
                            {
                                if (!string.IsNullOrEmpty(mymodel.certificatePwd))
                                {
                                    // Verifies the stored certificate password against the device.
                                    // Logging the result sits in its own try/catch so a logging
                                    // failure cannot break the check.
                                    var testMsg = TaxDiskOperationHelper.CheckPwd(strProvider, mymodel.certificatePwd);
                                    try
                                    {
                                        LogHelper.WriteLogInfo(string.Format("验证税盘密码:location:DALMEVIA.VALMENO.MainApp.MainWindow  2947," + "strProvider:{0},result:{1}", strProvider == null ? string.Empty : strProvider, testMsg.code==0 ? "正确": "错误"));
                                    }
                                    catch (Exception)
                                    { }
                                    if (testMsg.code == 0)
                                    {
                                        //一致情况
                                        isSure = true;
                                        // Status "1" re-uploads the stored record with the current
                                        // local IP. Any status other than "1" or "0" keeps success
                                        // without uploading.
                                        if (mymodel.status.Equals("1"))
                                        {
                                            //再次将税盘信息上报
                                            mymodel.ip = NetWorkHelper.GetAddressIP();
                                            var taxdiscResult = DALMEVIA.VALMENO.BLL.Common.TaxDiscBLL.Instance().UpLoadTaxDisc(mymodel);
                                            if (taxdiscResult.status == "200")
                                            {
                                                //更新成功
                                                isSure = true;
                                            }
                                            else
                                            {
                                                MessageBoxHelper.Show(taxdiscResult.message, "提示", MessageBoxButton.OK, 347, 187, null);
                                                isSure = false;
                                            }
                                        }
                                        else if (mymodel.status.Equals("0"))
                                        {
                                            // For status "0", the record is uploaded only when
                                            // this lookup by taxpayer id returns false. When it
                                            // returns true, success is kept without an upload.
                                            var otherTaxMyModel = DALMEVIA.VALMENO.BLL.Common.TaxDiscBLL.Instance().GetTaxDiscByDiscId(taxInfo.TaxpayerId);
                                            if (!otherTaxMyModel)
                                            {
                                                mymodel.ip = NetWorkHelper.GetAddressIP();
                                                var taxdiscResult = DALMEVIA.VALMENO.BLL.Common.TaxDiscBLL.Instance().UpLoadTaxDisc(mymodel);
                                                if (taxdiscResult.status == "200")
                                                {
                                                    //更新成功
                                                    isSure = true;
                                                }
                                                else
                                                {
                                                    MessageBoxHelper.Show(taxdiscResult.message, "提示", MessageBoxButton.OK, 347, 187, null);
                                                    isSure = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The stored password did not match. The user enters a new
                                        // one, and only a confirmed dialog plus a "200" upload
                                        // status count as success. Cancelling fails.
                                        AddCertificatePwd addCP = new AddCertificatePwd(newdicmodel);
                                        var result = addCP.ShowDialog().Value;
                                        if (result)
                                        {
                                            //如果自定义证书密码有变动，读税盘上报该自定义密码
                                            newdicmodel.certificatePwd = addCP._taxdiscModel.certificatePwd;
                                            newdicmodel.ip = NetWorkHelper.GetAddressIP();
                                            var taxdiscResult = DALMEVIA.VALMENO.BLL.Common.TaxDiscBLL.Instance().UpLoadTaxDisc(newdicmodel);
                                            if (taxdiscResult.status == "200")
                                            {
                                                isSure = true;
                                            }
                                            else
                                            {
                                                MessageBoxHelper.Show(taxdiscResult.message, "提示", MessageBoxButton.OK, 347, 187, null);
                                                isSure = false;
                                            }
                                        }
                                        else
                                        {
                                            isSure = false;
                                        }
                                    }

                                }
                                else
                                {
                                    // The server record has no password, so the same
                                    // enter-and-upload flow is used.
                                    AddCertificatePwd addCP = new AddCertificatePwd(newdicmodel);
                                    var result = addCP.ShowDialog().Value;
                                    if (result)
                                    {
                                        //如果自定义证书密码有变动，读税盘上报该自定义密码
                                        newdicmodel.certificatePwd = addCP._taxdiscModel.certificatePwd;
                                        newdicmodel.ip = NetWorkHelper.GetAddressIP();
                                        var taxdiscResult = DALMEVIA.VALMENO.BLL.Common.TaxDiscBLL.Instance().UpLoadTaxDisc(newdicmodel);
                                        if (taxdiscResult.status == "200")
                                        {
                                            isSure = true;
                                        }
                                        else
                                        {
                                            MessageBoxHelper.Show(taxdiscResult.message, "提示", MessageBoxButton.OK, 347, 187, null);
                                            isSure = false;
                                        }
                                    }
                                    else
                                    {
                                        isSure = false;
                                    }
                                }
                            }
                            else
                            {
                                // Any lookup error other than the not-found message is shown and
                                // returns false at once. That return skips CloseDevice and the
                                // certificate service check.
                                if(!string.IsNullOrEmpty(errorMsg)  && errorMsg.Trim() != "税盘信息不存在")
                                {
                                    MessageBoxHelper.Show(errorMsg, "提示", MessageBoxButton.OK, 347, 187, null);
                                    return false;
                                }
                                //上传新税盘信息到服务器
                                AddCertificatePwd addCP = new AddCertificatePwd(newdicmodel);
                                var result = addCP.ShowDialog().Value;
                                if (result)
                                {
                                    newdicmodel.certificatePwd = addCP._taxdiscModel.certificatePwd;
                                    newdicmodel.ip = NetWorkHelper.GetAddressIP();
                                    var taxdiscResult = DALMEVIA.VALMENO.BLL.Common.TaxDiscBLL.Instance().UpLoadTaxDisc(newdicmodel);
                                    if (taxdiscResult.status == "200")
                                    {
                                        isSure = true;
                                    }
                                    else
                                    {
                                        MessageBoxHelper.Show(taxdiscResult.message, "提示", MessageBoxButton.OK, 347, 187, null);
                                        isSure = false;
                                    }
                                }
                                else
                                {
                                    isSure = false;
                                }

                            }


                        }
                        else
                        {
                            DALMEVIA.VALMENO.Common.Controls.MessageBoxHelper.ShowNoCenter("系统读取税控设备信息失败，可能的原因：\r\n1. 税控设备中信息与您当前纳税人信息不匹配；\r\n2. 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。\r\n "
                                , "提示", true, MessageBoxButton.OK, 370, 220);
                            isSure = false;
                        }
                    }
                }
            }
            else if (msginfo.code == 187)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
                isSure = false;
            }
            else if (msginfo.code == 185)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
                isSure = false;
            }
            else if (msginfo.code == 167)
            {
                isSure = true;
            }
            else
            {
                MessageBoxHelper.Show(msginfo.msgData, "提示", MessageBoxButton.OK, 347, 187, null);
                isSure = false;
            }

            // Reached on every path except the early returns, so the device is closed before the
            // certificate service is checked.
            TaxDiskOperationHelper.CloseDevice();

            if(isSure)
            {
                // The certificate service is checked only after a successful device check. If it
                // is not running, the executable beside the application is launched.
                bool isInstall = DriveCheckHelper.IsServiceStart("CertificateDetectionService");
                if(!isInstall)
                {
                    string currPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CertificateDetectionService.exe";
                    Process.Start(currPath);
                    Cursor = Cursors.No;
                    // Creates an empty marker file in the application folder, then polls until
                    // that file no longer exists. The calling thread is blocked and the cursor
                    // stays "No" for the whole wait.
                    string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "TestTxt.txt";
                    FileStream fs1 = new FileStream(path, FileMode.Create, FileAccess.Write);//创建写入文件
                    fs1.Close();
                    bool isTrue = true;
                    while(isTrue)
                    {
                        if(!File.Exists(path))
                        {
                            isTrue = false;
                        }
                    }
                    Cursor = Cursors.Arrow;
                    var ip = NetWorkHelper.GetAddressIP();
                    // After the wait, a TCP connection to the local IP on port 1113 (the same port
                    // stored in the disc model) must succeed. Otherwise the user is asked to retry
                    // and the result is false.
                    bool flag = ClientSocket.TestConnection(ip, 1113, 5);
                    if (!flag)
                    {
                        MessageBoxHelper.Show("本地证书服务未完全启动，请稍后重试！", "提示", MessageBoxButton.OK, 347, 187, null);
                        isSure = false;
                    }
                }
            }

            return isSure;
        }

        /// <summary>
        /// The page may pass several comma-separated values, and only the first is used as a tab
        /// title. For example, "A,B" opens the tab titled "A".
        /// </summary>
        public void JumpToPluginFromH5(string url)
        {
            string[] urlarry = url.Split(',');

            if (urlarry.Length > 0)
                JumpToPlugin(urlarry[0]);
        }

        /// <summary>
        /// Builds the same usercenter message as a button click, with jumpType "0" and the given
        /// url as jumpUrl.
        /// </summary>
        public void JumpToSubPluginFromH5(string url)
        {
            PostH5Message("{ " +
                                   "\"type\": \"user\"," +
                                   "\"content\":{" +
                                     "\"opeType\":\"usercenter\"," +
                                     "\"options\":[{\"jumpType\":\"0\",\"jumpUrl\":\"" + url + "\"}]" +
                                   "}" +
                            "}", "window.location.origin");
        }

        /// <summary>
        /// Finds the first tab whose Header equals the title and selects it on the UI dispatcher,
        /// using that item's TabIndex as the index. If no header matches, nothing happens.
        /// </summary>
        public void JumpToPlugin(string title)
        {
            if (this.tabtopPanl.Items.Count > 0)
            {
                for (int i = 0; i < this.tabtopPanl.Items.Count; i++)
                {
                    TabItem item = (TabItem)this.tabtopPanl.Items[i];
                    if (item.Header.Equals(title))
                    {

                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            this.tabtopPanl.SelectedIndex = item.TabIndex;
                        }));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Makes the tray icon visible and shows a one-second warning balloon about the server
        /// connection.
        /// </summary>
        public void NetworkState()
        {
            this.notifyIcon.Visible = true;
            this.notifyIcon.ShowBalloonTip(1000, "提示", "服务器连接异常,请您先检查网络状态！", System.Windows.Forms.ToolTipIcon.Warning);
        }

        /// <summary>
        /// Shows the background shade and hides every WebBrowser in the window's visual tree, then
        /// opens the overlay. The counter is raised only while a tab is selected.
        /// </summary>
        public void ShowMainShade()
        {
            this.stpBG.Visibility = Visibility.Visible;
            List<WebBrowser> lwebbrowser = this.GetChildObjects<WebBrowser>(this, typeof(WebBrowser));
            foreach (var browser in lwebbrowser)
            {
                browser.Visibility = Visibility.Hidden;
            }
            OpenOverLay();

            if (tabtopPanl.SelectedIndex != -1)
            {
                _shadeNum++;
            }
        }

        /// <summary>
        /// Walks the visual tree depth-first and keeps going below a match, so nested matches are
        /// found too. The exact-type comparison leaves out subclasses of T.
        /// </summary>
        public List<T> GetChildObjects<T>(DependencyObject obj, Type typename) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T && (((T)child).GetType() == typename))
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetChildObjects<T>(child, typename));
            }
            return childList;
        }

        /// <summary>
        /// Each call lowers the shade counter, clamped at zero. The overlay and shade are closed
        /// only once the counter is zero, so nested ShowMainShade calls need an equal number of
        /// hides.
        /// </summary>
        public void HiddenMainShade()
        {
            _shadeNum--;
            if (_shadeNum <= 0)
            {
                _shadeNum = 0;
            }
            if (_shadeNum == 0)
            {
                try
                {
                    CloseOverLay();
                    //遮罩层关闭
                    this.stpBG.Visibility = Visibility.Collapsed;
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Sends the score string only to the main page plugin, as a getIntegralToHTML event with
        /// code 200.
        /// </summary>
        public void PushScore(string jifenStr)
        {
            List<IPlugin> plugins = new List<IPlugin>();
            plugins.Add(this._mainPagePlugin);
            fireAngularEvent("getIntegralToHTML", "200", "积分消息", jifenStr, plugins);
        }

        /// <summary>
        /// Stops the timer and detaches this handler, so any timer using it fires once and does
        /// nothing else.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            var timer = (System.Windows.Threading.DispatcherTimer)sender;
            timer.Stop();
            timer.Tick -= TimerTick;
        }

        /// <summary>
        /// 加载菜单托盘系统
        /// </summary>
        public void LoadNotify()
        {
            // Creates the tray icon with a startup balloon and an icon file loaded from the
            // application folder. The icon file must exist there or the Icon constructor throws.
            this.notifyIcon = new System.Windows.Forms.NotifyIcon();
            this.notifyIcon.BalloonTipText = "e企简税";  //设置程序启动时显示的文本  
            this.notifyIcon.ShowBalloonTip(2000);//设置程序启动时显示文本的时间  
            this.notifyIcon.Text = "e企简税"; //最小化到托盘时，鼠标点击图标显示的文本  
            string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Invoice.ico";
            this.notifyIcon.Icon = new System.Drawing.Icon(path);//程序图标  
            this.notifyIcon.Visible = true;
            //右键菜单
            System.Windows.Forms.MenuItem open = new System.Windows.Forms.MenuItem("打开证书服务");

            open.Click += new EventHandler(startcerCheckClick);
            System.Windows.Forms.MenuItem show = new System.Windows.Forms.MenuItem("显示");
            show.Click += new EventHandler(Show);
            System.Windows.Forms.MenuItem hide = new System.Windows.Forms.MenuItem("隐藏");
            hide.Click += new EventHandler(Hide);
            System.Windows.Forms.MenuItem exit = new System.Windows.Forms.MenuItem("退出");
            exit.Click += new EventHandler(Close);
            //关联托盘控件
            System.Windows.Forms.MenuItem[] childen = new System.Windows.Forms.MenuItem[] { open, show, hide, exit };
            // The context menu holds four entries: restart the certificate service, show, hide and
            // exit. Exit routes to the Close(object, EventArgs) handler.
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(childen);
            //图表鼠标事件
            this.notifyIcon.MouseDoubleClick += (object sender, System.Windows.Forms.MouseEventArgs e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    Show(sender, e);
            };
        }

        /// <summary>
        /// Kills every running process with the service's name and starts it again with argument
        /// "0". Nothing happens if the executable is missing from the application folder.
        /// </summary>
        private void startcerCheckClick(object sender, EventArgs e)
        {
            string currPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "CertificateDetectionService.exe";
            if (File.Exists(currPath))
            {
                Process[] processes = Process.GetProcessesByName("CertificateDetectionService");
                foreach (Process process in processes)
                {
                    if (process.ProcessName == "CertificateDetectionService")
                    {
                        process.Kill();
                    }
                }
                Process.Start(currPath,"0");
            }
        }

        /// <summary>
        /// Restores the window through its native handle. While the full-screen cover is active, it
        /// also shows each browser window whose model has openLocation "1", plus the cover window,
        /// so they reappear with the main window.
        /// </summary>
        private void Show(object sender, EventArgs e)
        {
            ShowWindowAsync(new WindowInteropHelper(this).Handle, SW_SHOWNOMAL);

            if (isFullScreenCoverShow)
            {
                // ToList takes a snapshot, so showing windows cannot change the sequence being
                // iterated.
                var picurls = browserList.Where(t => t.Value != null && t.Value.currentModel != null && t.Value.currentModel.openLocation == "1").ToList();
                foreach (KeyValuePair<string, DALMEVIA.VALMENO.MainApp.Notice.CEFWindow> item in picurls)
                {
                    item.Value.Show();
                }
                this._coverWindow.Show();
            }

            ShowInTaskbar = true;
            Activate();
        }

        /// <summary>
        /// Mirror of Show: removes the taskbar entry, hides the window natively, and hides the same
        /// cover-related windows.
        /// </summary>
        private void Hide(object sender, EventArgs e)
        {
            ShowInTaskbar = false;//不显示程序图标
            ShowWindowAsync(new WindowInteropHelper(this).Handle, SW_HIDE);


            if (isFullScreenCoverShow)
            {
                var picurls = browserList.Where(t => t.Value != null && t.Value.currentModel != null && t.Value.currentModel.openLocation == "1").ToList();
                foreach (KeyValuePair<string, DALMEVIA.VALMENO.MainApp.Notice.CEFWindow> item in picurls)
                {
                    item.Value.Hide();
                }
                this._coverWindow.Hide();
            }
        }

        /// <summary>
        /// Logs the exit action and removes the exit menu item; any failure there is only logged.
        /// If a window titled with the exit prompt caption already exists, nothing more happens, so
        /// a second exit request does not stack.
        /// </summary>
        private void Close(object sender, EventArgs e)
        {
            try
            {
                UserBLL.UpdateUserActionNew("退出", "退出", "", "", "按钮");
                mitems.Items.Remove(mExt);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("退出上传行为日志", ex);
            }

            IntPtr handle = new IntPtr(0);
            handle = FindWindow(null, "e企简税退出提示");
            if (handle != IntPtr.Zero)
            {
                return;
            }
            else
            {
                // Calls the parameterless Window.Close, not this two-argument handler, so there is
                // no recursion.
                this.Close();
            }
        }
    }
}
