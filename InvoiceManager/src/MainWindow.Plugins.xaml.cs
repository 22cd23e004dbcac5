using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Shapes;
using DALMEVIA.VALMENO.Framework;
using System.IO;
using DALMEVIA.VALMENO.BLL.Model;
using System.Collections.Generic;
using DALMEVIA.VALMENO.BLL.Common;
using System.Threading;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.BLL;
using DALMEVIA.VALMENO.Common.Controls;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.Plugin;
using CefSharp.WinForms;
using veltelix;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IMainForm
    {

        #region 首页按需加载

        /// <summary>
        /// 首页后台线程：获取当前区域编码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadData_DoWork(object sender, DoWorkEventArgs e)
        {

            System.Threading.Thread.Sleep(2000);



            string currenAreaCode = "";
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                {
                    currenAreaCode = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    currenAreaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }

            }
            else
            {
                currenAreaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
                if (string.IsNullOrEmpty(currenAreaCode))
                {
                    currenAreaCode = "";
                }
            }


        }

        #endregion

        #region 后台采集

        /// <summary>
        /// 发票采集工作线程
        /// </summary>
        /// <param name="sender">调用者对象</param>
        /// <param name="e">工作线程参数</param>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker waits two seconds before starting collection; afterwards the work runs on
            // the BackgroundWorker thread, not the UI thread.
            System.Threading.Thread.Sleep(2000);

            //后台线程继续自动采集
            InformationAcquisition();
        }

        #endregion

        #region 信息采集IDC版增加，采集逻辑调整
        /// <summary>
        /// 信息采集
        /// </summary>
        private void InformationAcquisition()
        {
            LoginBLL loginBLL = new LoginBLL();

            // Any exception from starting the collector is logged and swallowed, so the background
            // worker always completes without an error result.
            try
            {
                veltelix.IDC.Instance.Start();   
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("发票采集", ex);
            }
        }

        #endregion

        private void DKDLUpdate()
        {
        }

        /// <summary>
        /// 打开主界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GuideSkip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gdGuide.Visibility = Visibility.Collapsed;
            gdMain.Visibility = Visibility.Visible;

            DKDLUpdate();
        }

        /// <summary>
        /// 显示新手引导下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GuideNext_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The index is 1-based and advances before the lookup, so a click while image 1 is
            // shown tries to load 2.png next.
            _guideImgIdx++;

            string exePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(@"Resource\Guide\{0}.png", _guideImgIdx));
            // The existence check uses the physical path under the application base directory,
            // while the image itself is loaded through the equivalent siteoforigin pack URI; a
            // missing file is how the end of the guide is detected.
            if (File.Exists(exePath))
            {
                string imgPath = string.Format(@"pack://siteoforigin:,,,/Resource\Guide\{0}.png", _guideImgIdx);
                imgGuide.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgPath));

                string imgIKnowPath = @"pack://siteoforigin:,,,/Resource\Guide\iknow.png";
                imgIKnow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgIKnowPath));

                // Config entries are 0-based while image numbers are 1-based: image 2 reads
                // GuidImageConfigs[1], so the config list needs at least as many entries as there
                // are guide images or this indexer throws.
                GuideImageConfig gigConfig = GlobalManager.instance.GuideConfig.GuidImageConfigs[_guideImgIdx - 1];
                imgIKnow.Margin = new Thickness(gigConfig.NextButtonLeft, gigConfig.NextButtonTop, 0, 0);
                tbGuideSkip.Margin = new Thickness(gigConfig.SkipButtonLeft, gigConfig.SkipButtonTop, 0, 0);
                imgGuideShowNext.Margin = new Thickness(gigConfig.CheckBoxLeft, gigConfig.CheckBoxTop, 0, 0);
            }
            else
            {

                // Past the last image the guide closes exactly as the skip handler does.
                gdGuide.Visibility = Visibility.Collapsed;
                gdMain.Visibility = Visibility.Visible;

                DKDLUpdate();
            }
        }
        /// <summary>
        /// 下次是否显示新手引导
        /// </summary>
        private void GuideShowNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the persisted setting and swaps the checkbox image to match; the setting is
            // saved immediately on each click, not when the guide closes.
            if (SystemSettingBLL.Instance().IsShowGuide)
            {
                string imgNo = @"pack://siteoforigin:,,,/Resource\Guide\ck_y.png";
                this.imgGuideShowNext.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgNo));
                SystemSettingBLL.Instance().IsShowGuide = false;
                SystemSettingBLL.Instance().SaveSetting();
            }
            else
            {

                string imgYes = @"pack://siteoforigin:,,,/Resource\Guide\ck_n.png";
                this.imgGuideShowNext.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgYes));
                SystemSettingBLL.Instance().IsShowGuide = true;
                SystemSettingBLL.Instance().SaveSetting();
            }


        }
        private void Operational_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the tab selection first means no plugin tab stays highlighted while the
            // guide is shown.
            tabtopPanl.SelectedIndex = -1;
            ShowGuide();
        }

        #region 加载离线导航

        /// <summary>
        /// 切换插件;
        /// </summary>
        /// <param name="pluginName"></param>
        /// <param name="param"></param>
        public void SwitchPlugin(string pluginName, object param = null)
        {
            // Unknown names and null entries are ignored silently, so callers can pass any plugin
            // name without checking first.
            if (_plugins.ContainsKey(pluginName))
            {
                var plugin = _plugins[pluginName];
                if (plugin != null)
                {
                    SwitchPlugin(plugin, param);
                }
            }
        }

        /// <summary>
        /// 根据类型返回UI
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public UserControl ActivePlugin(string pluginName)
        {
            // Unlike SwitchPlugin(string), this uses the dictionary indexer, so an unknown name
            // throws KeyNotFoundException; only a name mapped to null returns null.
            var plugin = _plugins[pluginName];
            return plugin?.PluginMainForm;
        }

        /// <summary>
        /// 加载本地插件
        /// </summary>
        private void LoadLocalPlugins()
        {
            // Offline counterpart of LoadPlugins: it builds plugins and tabs only from the locally
            // saved navigation list and points most plugins at the bundled offline page.
            noInternetLabel.Visibility = Visibility.Collapsed;

            if (_plugins == null)
                _plugins = new Dictionary<string, IPlugin>();

            //防止内存泄漏 先清理浏览器
            if (_plugins.Count > 0)
            {
                // CloseBrowser is invoked by reflection with exceptions swallowed, so plugins
                // without that method, or whose browser fails to close, do not stop the reload.
                foreach (var p in _plugins.Keys)
                {
                    var plugin = _plugins[p];
                    try
                    {
                        ReflectionService.ReflectInvokeMethod(plugin, "CloseBrowser", System.Type.EmptyTypes, null);
                    }
                    catch
                    {
                    }
                }
            }
            _plugins.Clear();


            //修改读取目录;
            _pluginModels = SystemHelper.readNavList("");
            // With no cached list, the method returns with an empty plugin dictionary and leaves
            // the existing tabs in place.
            if (_pluginModels == null)
            {
                return;
            }
            //Srart Sorting.
            //Update Order
            _pluginModels.Sort((x, y) =>
            {
                int value = x.pluginIndex - y.pluginIndex;
                return value;
            });

            //初始化插件
            for (int i = 0; i < _pluginModels.Count; i++)
            {
                var plugin = _pluginModels[i];
                // Every plugin defaults to the shared CEF browser plugin class; in this offline
                // path only pluginType 0 supplies its own assembly and class names.
                var strDll = "DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin";
                var strClass = "DALMEVIA.VALMENO.Plugin.PluginEntry";

                // The register entry never becomes a plugin or a tab; only its URL is kept for
                // Register().
                if (plugin.pluginName == RegisterPluginName)
                {
                    _regiterUrl = plugin.pluginUrl;
                }
                else
                {

                    if (plugin.pluginType == 0)
                    {
                        strDll = plugin.pluginDll;
                        strClass = plugin.pluginClass;
                    }

                    if (!string.IsNullOrEmpty(strDll) && !string.IsNullOrEmpty(strClass))
                    {
                        object objPlugin = AssemblyHelper.GetClassAssembly(strDll, strClass, "IPlugin");
                        IPlugin thisPlugin = objPlugin as IPlugin;
                        if (thisPlugin != null)
                        {
                            thisPlugin.PluginName = plugin.pluginName;
                            // Any isNeedLogin value other than "0", including null, means the
                            // plugin requires login; the name checks below then override this for
                            // specific plugins.
                            thisPlugin.IsNeedLogin = plugin.isNeedLogin == "0" ? false : true;
                            thisPlugin.IsOpenUrl = false;
                            //for offline mode
                            thisPlugin.IsOfflineMode = true;

                            if (plugin.pluginName == "CEFMainPage")
                            {
                                _mainPagePlugin = thisPlugin;
                                thisPlugin.IsNeedLogin = false;
                            }
                            if (plugin.pluginName == "CEFAppCenter")
                            {
                                _appCenterPlugin = thisPlugin;
                            }

                            if (plugin.pluginName == "UserCenter")
                            {
                                thisPlugin.IsNeedLogin = true;
                            }

                            if (plugin.pluginName == "ServiceCenter")
                            {

                                thisPlugin.IsNeedLogin = true;

                                _serviceCenterPlugin = thisPlugin;
                            }

                            if (plugin.pluginName == "ERevenue")
                            {
                                _eRevPlugin = thisPlugin;
                            }

                            if (plugin.pluginName == LoginPluginName)
                            {
                                _loginPlugin = thisPlugin;
                                _isLoginShown = false;
                                thisPlugin.IsNeedLogin = false;
                            }


                            thisPlugin.PluginMainMenuTitle = plugin.pluginTitle;

                            // Dictionary.Add throws on a duplicate pluginName, so the navigation
                            // list must have unique names.
                            _plugins.Add(plugin.pluginName, thisPlugin);

                            // Types 1 and 3 both open the bundled offline index.html; type 2 keeps
                            // its remote URL and is opened externally instead of in a tab, because
                            // the click handler checks IsOpenUrl.
                            if (plugin.pluginType == 1)
                            {
                                //离线打开离线插件
                                thisPlugin.Url = AppDomain.CurrentDomain.BaseDirectory + "Resource/offline/index.html";
                            }
                            else if (plugin.pluginType == 2)
                            {
                                thisPlugin.Url = plugin.pluginUrl;
                                thisPlugin.IsOpenUrl = true;
                            }
                            else if (plugin.pluginType == 3)
                            {
                                thisPlugin.Url = AppDomain.CurrentDomain.BaseDirectory + "Resource/offline/index.html";
                            }
                        }
                    }
                }
            }

            // Old tabs are disposed before removal so that their resources are released on every
            // reload.
            foreach (var item in tabtopPanl.Items)
            {
                ((MainTabItem)item).Dispose();
            }
            tabtopPanl.Items.Clear();

            if (tabtopPanl.Items.Count == 0)
            {
                int hi = 0;
                foreach (PluginModel plugin in _pluginModels)
                {
                    // Register and login entries get no tab; login is reached only through
                    // Login().
                    if (plugin.pluginName == RegisterPluginName || plugin.pluginName == LoginPluginName)
                    {
                        continue;
                    }
                    MainTabItem tabitem = new MainTabItem();
                    tabitem.Header = plugin.pluginTitle;
                    tabitem.Cursor = System.Windows.Input.Cursors.Hand;
                    tabitem.Height = 54;
                    tabitem.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    tabitem.Width = GetWidth(plugin.pluginTitle.Length);
                    tabitem.Style = (Style)this.FindResource("navBarStyle");
                    tabitem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(tabitem_PreviewMouseLeftButtonDown);

                    // The Tag carries the plugin name that the click handler uses as the
                    // dictionary key, and TabIndex counts only the tabs actually added, so it
                    // equals each tab's position in Items.
                    tabitem.Tag = plugin.pluginName;
                    tabitem.TabIndex = hi;
                    hi++;
                    tabtopPanl.Items.Add(tabitem);
                }
            }
            navBarWidth = this.Left;

            Console.WriteLine("切换了！9");
            // Going through -1 guarantees a selection change even when LastTabIndex equals the
            // previous index, so the selection handler runs again for the rebuilt tabs.
            tabtopPanl.SelectedIndex = -1;
            Console.WriteLine("切换了！10");
            tabtopPanl.SelectedIndex = LastTabIndex;
        }

        #endregion



        private void LoadPlugins()
        {
            // Online version of plugin loading, used when connected; it prefers the server
            // navigation list and falls back to the local cache.
            noInternetLabel.Visibility = Visibility.Hidden;

            if (_plugins == null)
                _plugins = new Dictionary<string, IPlugin>();

            //为解决账号切换后无法释放问题，需先保存原来的插件列表
            if (_plugins.Count > 0)
            {
                // The previous plugin instances are kept in _pluginsold so that DestroyBrowser can
                // close their browsers after a login; clearing the dictionary alone would leave
                // them open.
                _pluginsold = _plugins.Values.ToList();
            }
            _plugins.Clear();

            // Without a connection the method returns with an empty dictionary and leaves the old
            // tabs untouched.
            if (!SystemHelper.IsConnectedInternet())
            {
                return;
            }


            var currenAreaCode = "";
            // Area code priority: an Assessor user uses the last stored user config, then the
            // company's area, then the login response's area, and finally the global areaCode.
            if (UserAndSoftInfo.userType == UserType.Assessor.ToString())
            {
                currenAreaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
            }
            else if (UserAndSoftInfo.companyInfo != null)
            {
                currenAreaCode = UserAndSoftInfo.companyInfo.areaCode;
            }
            else if (UserAndSoftInfo.loginReturnInfo != null)
            {
                currenAreaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
            }
            else {
                currenAreaCode = UserAndSoftInfo.areaCode;
            }


            var apiUrl = GlobalManager.instance.get143APIUrl("getNavList");
            var timestamp = SystemHelper.GetTimestamp();
            // The signed payload is a JSON string of areaCode and clientVersion, so the returned
            // navigation depends on both the region and the installed main app version.
            var sign = SystemHelper.getSign("{\"areaCode\":\"" + currenAreaCode + "\",\"clientVersion\":\"" + AppBLL.GetMainAppVersionNew() + "\"}");
            string content = NetRequestHelper.SendAutoJsonRequest(apiUrl, sign, 10000);
            // "402" and "网络连接异常" are sentinel strings returned by the request helper instead of
            // JSON, so they are tested before deserialising.
            if (content == "402")
            {
                // Each 402 refreshes the JWT, logs out a logged-in user, and recurses with one
                // fewer retry; with the counter at 10 the first retry logs attempt 11 - 10 = 1,
                // and at 0 the cached list is used instead.
                if (_navRetryCount > 0)
                {
                    LogHelper.ErrorLog("导航栏获取失败，重试第" + (11 - _navRetryCount) + "次");
                    NetRequestHelper.getJWT("");
                    if (UserAndSoftInfo.loginReturnInfo != null && !string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.USER_NAME))
                    {
                        SetToUnLogin(true);
                    }
                    _navRetryCount--;   //递归失败一次，失败次数递减;
                    LoadPlugins();
                    return;
                }
                else
                {
                    //如果连那么多次都无法获取到，就读取本地存储的插件列表;
                    _pluginModels = SystemHelper.readNavList("");
                }
            }
            else if (content == "网络连接异常")
            {
                _pluginModels = SystemHelper.readNavList("");
            }
            else
            {
                try
                {
                    var pluginResult = JsonConvert.DeserializeObject<PluginRspModel>(content);
                    if (pluginResult != null)
                    {
                        if (pluginResult.status == "200")
                        {
                            // Only a status "200" response resets the retry budget to 10; a
                            // successful response with an empty data list keeps whatever
                            // _pluginModels already held and does not overwrite the cache.
                            _navRetryCount = 10;
                            if (pluginResult.data.Count > 0)
                            {

                                _pluginModels = pluginResult.data;
                                SystemHelper.saveNavList(_pluginModels, "");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure is reported in a dialog but not rethrown, so control still
                    // reaches the cache fallback below.
                    MessageBoxHelper.Show("getNavList:" + ex.Message, "提示",
                        MessageBoxButton.OK, 347, 187);
                }
            }

            // This covers the remaining failure paths, such as a non-200 status or a null result,
            // by falling back to the locally saved list.
            if (_pluginModels == null)
            {
                _pluginModels = SystemHelper.readNavList("");
            }

            if (_pluginModels == null)
            {
                MessageBoxHelper.Show("导航信息出错，请与服务商联系getNavList:" + content, "提示",
                    MessageBoxButton.OK, 347, 187);
                return;
            }
            // Ascending pluginIndex order, which also decides the tab order below.
            _pluginModels.Sort((x, y) =>
            {
                int value = x.pluginIndex - y.pluginIndex;
                return value;
            });



            //初始化插件
            for (int i = 0; i < _pluginModels.Count; i++)
            {
                var plugin = _pluginModels[i];
                InitPlugins(plugin);
            }

            foreach (var item in tabtopPanl.Items)
            {
                ((MainTabItem)item).Dispose();
            }
            tabtopPanl.Items.Clear();

            // The tab-building steps mirror LoadLocalPlugins: register and login are skipped, and
            // TabIndex equals each tab's position, as the click handler expects.
            if (tabtopPanl.Items.Count == 0)
            {
                int hi = 0;
                foreach (PluginModel plugin in _pluginModels)
                {
                    if (plugin.pluginName == RegisterPluginName || plugin.pluginName == LoginPluginName)
                    {
                        continue;
                    }
                    MainTabItem tabitem = new MainTabItem();
                    tabitem.Header = plugin.pluginTitle;
                    tabitem.Cursor = System.Windows.Input.Cursors.Hand;
                    tabitem.Height = 54;
                    tabitem.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    tabitem.Width = GetWidth(plugin.pluginTitle.Length);
                    tabitem.Style = (Style)this.FindResource("navBarStyle");
                    tabitem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(tabitem_PreviewMouseLeftButtonDown);

                    tabitem.Tag = plugin.pluginName;
                    tabitem.TabIndex = hi;
                    hi++;
                    tabtopPanl.Items.Add(tabitem);
                }
            }

            navBarWidth = this.Left;
        }

        private void InitPlugins(PluginModel plugin)
        {

            // As in the offline path, the register entry only supplies the URL used by Register()
            // and gets no plugin object.
            if (plugin.pluginName == RegisterPluginName)
            {
                _regiterUrl = plugin.pluginUrl;
                return;
            }

            var strDll = "DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin";
            var strClass = "DALMEVIA.VALMENO.Plugin.PluginEntry";

            // Online, only type 3 plugins other than ERevenue load their own assembly and class;
            // every other plugin, ERevenue included, uses the shared CEF browser plugin.
            if (plugin.pluginType == 3 && plugin.pluginName != "ERevenue")
            {
                strDll = plugin.pluginDll;
                strClass = plugin.pluginClass;
            }
            // Missing assembly or class names, or a created object that does not implement
            // IPlugin, skip the entry silently, so it gets no dictionary entry and its tab does
            // nothing when clicked.
            if (string.IsNullOrEmpty(strDll) || string.IsNullOrEmpty(strClass))
            {
                return;
            }
            object objPlugin = AssemblyHelper.GetClassAssembly(strDll, strClass, "IPlugin");
            IPlugin thisPlugin = objPlugin as IPlugin;
            if (thisPlugin == null)
            {
                return;
            }

            thisPlugin.PluginName = plugin.pluginName;
            thisPlugin.IsNeedLogin = plugin.isNeedLogin == "0" ? false : true;
            thisPlugin.IsOpenUrl = false;
            // The main page resets _isMainPageLoaded, which blocks tab clicks until its browser's
            // FrameLoadEnd fires, and checks the forced-refresh setting before that load
            // completes.
            if (plugin.pluginName == "CEFMainPage")
            {
                _mainPagePlugin = thisPlugin;
                thisPlugin.IsNeedLogin = false;
                thisPlugin.Url = plugin.pluginUrl;
                _isMainPageLoaded = false;

                InitIsForceRefresh();
                PluginEntry pp = _mainPagePlugin as PluginEntry;
                if (pp != null)
                {
                    // The handler is attached only when the plugin is a PluginEntry; for any other
                    // plugin type _isMainPageLoaded is never set to true by that handler.
                    pp.MainUI.browser.browser.FrameLoadEnd += MainPageBrowser_FrameLoadEnd;
                }
            }
            if (plugin.pluginName == "CEFAppCenter")
            {
                _appCenterPlugin = thisPlugin;
            }

            if (plugin.pluginName == "UserCenter")
            {
                thisPlugin.IsNeedLogin = true;
            }

            if (plugin.pluginName == "ServiceCenter")
            {

                thisPlugin.IsNeedLogin = true;

                _serviceCenterPlugin = thisPlugin;
            }

            if (plugin.pluginName == "ERevenue")
            {
                _eRevPlugin = thisPlugin;
            }

            if (plugin.pluginName == LoginPluginName)
            {
                _loginPlugin = thisPlugin;
                _isLoginShown = false;
                thisPlugin.IsNeedLogin = false;
            }

            // Types 1, 2 and 3 all take the server URL, and only type 2 is marked to open
            // externally; other types keep whatever Url the plugin had, apart from the main page,
            // which set it above.
            if (plugin.pluginType == 1)
            {
                thisPlugin.Url = plugin.pluginUrl;
            }
            else if (plugin.pluginType == 2)
            {
                thisPlugin.Url = plugin.pluginUrl;
                thisPlugin.IsOpenUrl = true;
            }
            else if (plugin.pluginType == 3)
            {
                thisPlugin.Url = plugin.pluginUrl;
            }

            thisPlugin.PluginMainMenuTitle = plugin.pluginTitle;

            // Add throws on a duplicate pluginName, which is why the force-refresh path removes
            // the main page entry before calling this again.
            _plugins.Add(plugin.pluginName, thisPlugin);
        }


        /// <summary>
        /// 预查询强制刷新配置是否打开
        /// </summary>
        private void InitIsForceRefresh()
        {
            //强制重载
            _isForceRefresh = false;

            try
            {

                // The table is created on demand, so older local databases without it still work.
                DALMEVIA.DAL.IDAL dalSqlite = GlobalManager.instance.GetLocalDAL();

                // 为保证数据完全 新增数据库升级功能
                DataSet dsQueryTable = dalSqlite.Query(string.Format("select * from sqlite_master where type='table' and name='{0}'", "sys_forcerefresh"));
                // An empty sqlite_master result means the table is missing; it is then created
                // with a single row where flag 0 and interval 0 turn forced refresh off.
                if (dsQueryTable != null && dsQueryTable.Tables.Count > 0)
                {
                    if (dsQueryTable.Tables[0].Rows.Count == 0)
                    {
                        dalSqlite.ExecuteNonQuery(string.Format(@"CREATE TABLE sys_forcerefresh (
                                                                        ForceRefreshFlag     INTEGER,
                                                                        ForceRefreshInterval INTEGER,
                                                                        LastOpenTime         DATETIME
                                                                        )"));
                        // 插入默认的强制重载时间
                        dalSqlite.ExecuteNonQuery(string.Format("insert into sys_forcerefresh(ForceRefreshFlag,ForceRefreshInterval,LastOpenTime) values({0},{1},datetime('now','localtime'))", 0, 0));
                    }
                    else
                    {
                        //判断上次重开时间
                        dsQueryTable = dalSqlite.Query(string.Format("select * from sys_forcerefresh"));
                        // The dataset was read before the update below, so the check uses the
                        // previous open time, not the one just written.
                        if (dsQueryTable.Tables[0].Rows.Count > 0)
                        {
                            //在第一次进入时更新重开时间
                            dalSqlite.ExecuteNonQuery(string.Format("update sys_forcerefresh set LastOpenTime='{0}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

                            //先验证是否需要强制重载
                            string flag = dsQueryTable.Tables[0].Rows[0]["ForceRefreshFlag"].ToString();
                            // Only flag "1" enables the check. Example: interval 30 with a
                            // previous open 45 minutes ago gives 45 > 30, so the main page is
                            // rebuilt once after its first load.
                            if (flag == "1")
                            {

                                string interval = dsQueryTable.Tables[0].Rows[0]["ForceRefreshInterval"].ToString();
                                string lastopentime = dsQueryTable.Tables[0].Rows[0]["LastOpenTime"].ToString();
                                //_isInit防止重复强制重载一直卡在这里，没法退出
                                if ((DateTime.Now - Convert.ToDateTime(lastopentime)).TotalMinutes > int.Parse(interval) && !_isInit)
                                {
                                    _isForceRefresh = true;
                                    _isInit = true;
                                }
                            }
                            else
                            {
                                _isForceRefresh = false;
                            }
                        }
                        else
                        {
                            // A table that exists without rows gets the default row, so the next
                            // start has a time to compare against.
                            dalSqlite.ExecuteNonQuery(string.Format("insert into sys_forcerefresh(ForceRefreshFlag,ForceRefreshInterval,LastOpenTime) values({0},{1},datetime('now','localtime'))", 0, 0));
                        }

                    }
                }
                _isInit = true;
            }
            catch (Exception ex)
            {
                // Errors are only logged; _isForceRefresh keeps the false it was given at the
                // start, so a database problem simply disables forced refresh.
                LogHelper.ErrorLog("InitIsForceRefresh 异常", ex);
            }
        }

        /// <summary>
        /// 写入调试日志
        /// </summary>
        public static void Write(string Msg)
        {
            string path;
            DateTime CurTime = DateTime.Now;
            try
            {
                // Appends to a per-day file under Logxx in the application directory, for example
                // Logxx\20240101.txt, creating the folder when it is missing.
                path = AppDomain.CurrentDomain.BaseDirectory + "\\Logxx";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                path = path + "\\" + CurTime.ToString("yyyyMMdd") + ".txt";
                StreamWriter strFile = new StreamWriter(path, true);
                // The time prefix is written directly before the message with no separator.
                strFile.WriteLine(CurTime.ToString("HH:mm:ss") + Msg);
                strFile.Close();
            }
            catch (Exception ex)
            {
                // Logging failures are swallowed so that debug writes can never break the caller.
                string str = ex.Message.ToString();

            }

        }

        private void MainPageBrowser_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            // FrameLoadEnd fires for every frame and navigation; only loads whose URL contains the
            // main page URL are handled here.
            if (e.Url.Contains(_mainPagePlugin.Url))
            {
                // The flag is cleared first so that the rebuilt page's own load event takes the
                // normal branch instead of rebuilding again.
                if (_isForceRefresh)
                {
                    _isForceRefresh = false;
                    // CefSharp raises this event off the WPF dispatcher thread, so the plugin
                    // dictionary and UI are updated through Dispatcher.Invoke.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The old instance is parked in _oldMainPage and its dictionary entry
                        // removed so that InitPlugins can add a fresh main page plugin under the
                        // same name without a duplicate-key error.
                        _oldMainPage = _mainPagePlugin;
                        _plugins.Remove(_mainPagePlugin.PluginName);
                        this.InitPlugins(_pluginModels.First(t => t.pluginName == "CEFMainPage"));

                        SwitchPlugin(_mainPagePlugin);
                        // The old browser is closed only when login had recorded a tab to return
                        // to; DestroyMainPageBrowser waits on its own thread so this handler is
                        // not blocked.
                        if (!string.IsNullOrEmpty(GlobalManager.instance.SwitchtabFromPluginParam))
                        {
                            Thread thread = new Thread(() =>
                            {
                                DestroyMainPageBrowser();
                            });
                            thread.Start();
                        }

                    }));
                }
                else
                {

                    // This one-second wait runs on the CEF event thread before the UI is unlocked.
                    Thread.Sleep(1000);

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Setting this flag is what re-enables tab clicks in
                        // tabitem_PreviewMouseLeftButtonDown.
                        _isMainPageLoaded = true;

                        PluginEntry pp = _mainPagePlugin as PluginEntry;
                        if (pp != null)
                        {
                            // Unsubscribing makes later navigations inside the main page skip this
                            // handler.
                            pp.MainUI.browser.browser.FrameLoadEnd -= MainPageBrowser_FrameLoadEnd;
                        }

                        // A pending _lastSelectedIndex takes precedence and is consumed once by
                        // resetting it to -1; otherwise the last stored tab index is restored.
                        if (_lastSelectedIndex > -1)
                        {
                            tabtopPanl.SelectedIndex = _lastSelectedIndex;
                            _lastSelectedIndex = -1;
                        }
                        else
                        {
                            tabtopPanl.SelectedIndex = LastTabIndex;
                        }

                    }));
                }

            }


        }

        /// <summary>
        /// 销毁主页浏览器
        /// </summary>
        private void DestroyMainPageBrowser()
        {
            // The three-second delay runs on the calling background thread, giving the new main
            // page time to take over before the old browser is closed on the dispatcher.
            System.Threading.Thread.Sleep(3000);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_oldMainPage != null)
                {
                    _oldMainPage.CloseBrowser();
                    _oldMainPage = null;
                }

            }));
        }


        /// <summary>
        /// 根据标题长度计算导航项宽度
        /// </summary>
        /// <param name="titleLength"></param>
        /// <returns></returns>
        private double GetWidth(int titleLength)
        {
            // Width grows linearly with the title's character count: a four-character title gives
            // 15 * 4 + 30 = 90, or 14 * 4 + 25 = 81 when the window is 1000 wide or narrower.
            double colum = 30;
            double width = 15;
            if (this.Width <= 1000)
            {
                colum = 25;
                width = 14;
            }
            return width * titleLength + colum;
        }
        /// <summary>
        /// The handler always marks the event handled, which suppresses the TabControl's own click
        /// selection so that only the selection set here, or none, takes effect.
        /// </summary>
        public void tabitem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks are swallowed until the main page browser finishes its first load.
            if (!_isMainPageLoaded)
            {
                e.Handled = true;
                return;
            }
            TabItem tab = (TabItem)sender;
            if (tab != null && tab.Header != null)
            {
                UserBLL.UpdateUserActionNew(tab.Header.ToString(), string.Format("访问{0}", tab.Header.ToString()), "", "", "按钮");
            }

            var tag = tab.Tag.ToString();
            IPlugin plugin;
            // Tabs whose plugin failed to initialise are not in the dictionary, so clicking them
            // does nothing.
            if (!_plugins.TryGetValue(tag, out plugin) || plugin == null)
            {
                e.Handled = true;
                return;
            }
            var isNeedLogin = plugin.IsNeedLogin;
            // External-link plugins open in the browser and leave the current tab selection
            // unchanged.
            if (plugin.IsOpenUrl)
            {
                OpenLinkWithDALMEVIABrowser(plugin.Url);
                Console.WriteLine("切换了！13");
                e.Handled = true;
                return;
            }
            else
            {
                // Selecting by TabIndex works because TabIndex was assigned as the tab's position
                // when the tabs were built.
                tabtopPanl.SelectedIndex = tab.TabIndex;
            }
            e.Handled = true;
        }

        private void SwitchPlugin(IPlugin plg, object param = null)
        {
            if (plg != null)
            {
                // A login-only external plugin does nothing here, and an internal one redirects to
                // Login() when either the login info or the user name is missing.
                if (plg.IsNeedLogin)
                {
                    if (plg.IsOpenUrl)
                    {
                        return;
                    }
                    if ((UserAndSoftInfo.loginReturnInfo == null || UserAndSoftInfo.userName == null))
                    {
                        Login();
                        return;
                    }
                }

                // All four content hosts are emptied before the plugin form goes into the
                // full-region container, so only one plugin UI is attached at a time.
                pluginMainUIPanel.Children.Clear();
                gdcenter.Children.Clear();
                gridFullRegionContainer.Children.Clear();
                grdRightUIContainer.Children.Clear();

                gdcenter.Visibility = System.Windows.Visibility.Collapsed;
                dpcenter.Visibility = System.Windows.Visibility.Collapsed;
                gridFullRegionContainer.Visibility = Visibility.Visible;
                gridFullRegionContainer.Children.Add(plg.PluginMainForm);
                plg.PluginMainFormShow(param);

                // The ETax buttons are toggled only when that feature is enabled, and they are
                // visible only while the ERevenue plugin is active.
                if (_isShowETaxButtons)
                {
                    if (plg == _eRevPlugin)
                    {
                        SetETaxButtonsVisible();
                    }
                    else
                    {
                        SetETaxButtonsUnvisible();
                    }
                }

            }
        }

        public void Login()
        {
            // The header of the tab that triggered login is remembered; SuccessLogin and the main
            // page load handler treat a non-empty value as a signal to close replaced browsers.
            if (tabtopPanl.SelectedIndex >= 0)
            {
                TabItem tab = (TabItem)tabtopPanl.SelectedItem;
                GlobalManager.instance.SwitchtabFromPluginParam = tab.Header.ToString();
            }
            Console.WriteLine("切换了！15");
            tabtopPanl.SelectedIndex = -1;
            // The login plugin has IsNeedLogin forced to false during initialisation, so this call
            // cannot route back into Login().
            SwitchPlugin(_loginPlugin);
            PluginLoadUrl("login");
            _isLoginShown = true;
        }

        private void Register(int isshouye = 0)
        {
            // Before the login page has been shown, the login plugin's URL is switched to the
            // register URL and reloaded through reflection; after that the opeType message alone
            // changes the page.
            if (!_isLoginShown)
            {
                _loginPlugin.Url = _regiterUrl;
                ReflectionService.ReflectInvokeMethod(_loginPlugin, "ReloadLoadUrl", System.Type.EmptyTypes, null);
            }

            SwitchPlugin(_loginPlugin);
            PluginLoadUrl("personalRegister");
            _isLoginShown = true;
        }

        /// <summary>
        /// Timestamp and type of the last message sent by PluginLoadUrl, used to drop repeated
        /// requests.
        /// </summary>
        private DateTime? _lastRunJumpJsTime;
        private string _lastOpentType = "";

        private void PluginLoadUrl(string opentype)
        {
            // Repeated calls with the same type within 1000 ms are dropped: "login" at 0 ms and
            // again at 400 ms sends once, but "personalRegister" at 400 ms is still sent. Dropped
            // calls do not move the timestamp.
            if (_lastRunJumpJsTime != null)
            {
                double TimeSpan = (DateTime.Now - (DateTime)_lastRunJumpJsTime).TotalMilliseconds;
                if (TimeSpan < 1000 && _lastOpentType == opentype)
                {
                    return;
                }
            }
            _lastRunJumpJsTime = DateTime.Now;
            _lastOpentType = opentype;
            // The message body is a JavaScript-style object literal with unquoted keys, not strict
            // JSON.
            PostH5Message("{type:\"user\",content: {opeType:\"" + opentype + "\"}}", "window.location.origin");
        }

        /// <summary>
        /// 登录后续业务
        /// </summary>
        public void SuccessLogin(string from = "")
        {
            // 登录或切换企业后重新加载当前企业的应用数据（我的应用、升级信息、授权）
            AppBLLNew.AppDataInit();
            // App data is reloaded before Init and before the UI refresh, which then read the
            // newly logged-in company's data.
            Init();
            miSysSet.IsEnabled = true;
            // The Contains check keeps repeated logins from adding the same menu item twice.
            if (!mitems.Items.Contains(mExt))
            {
                mitems.Items.Add(mExt);
            }

            RefreshUserInfo();

            // Requires loginReturnInfo to be set; individual users get popup type "2" and all
            // others get "3".
            if (UserAndSoftInfo.loginReturnInfo.isIndividualUser)
            {
                GetPopupWindow("2");
            }
            else
            {
                GetPopupWindow("3");
            }
            this.InitCopyright();
            MessageSub();

            // When login was started from a tab, the browsers of the plugins replaced by the last
            // LoadPlugins are closed after a delay on a background thread.
            if (!string.IsNullOrEmpty(GlobalManager.instance.SwitchtabFromPluginParam))
            {
                Thread thread = new Thread(() =>
                {
                    DestroyBrowser();
                });
                thread.Start();
            }



        }

        /// <summary>
        /// 初始化服务商版权
        /// </summary>
        private void InitCopyright()
        {
            string error;
            // Facilitator "0" is queried; when none is returned, the label and the stored config
            // both fall back to _copyRight, so the next start shows the same text.
            FacilitatorModel fm = AppBLL.GetAppFacilitator("0", out error);
            if (fm != null)
            {
                lblcopyrght.Text = "©Copyright 2017-2020 " + fm.facilitatorName + " 版权所有";
                GlobalManager.instance.SetLastUserInfoConfig("facilitatorName", "©Copyright 2017-2020 " + fm.facilitatorName + " 版权所有");
            }
            else //默认显示
            {
                lblcopyrght.Text = _copyRight;
                GlobalManager.instance.SetLastUserInfoConfig("facilitatorName", _copyRight);
            }

        }

        /// <summary>
        /// 登录成功后的消息订阅
        /// </summary>
        private void MessageSub()
        {
            // mqLock serialises subscription attempts; returning early for no connection still
            // releases the lock.
            lock (mqLock)
            {

                try
                {

                    if (!NetWorkHelper.IsConnectedInternet())
                    {
                        return;
                    }
                    // Subscriptions happen only after a successful MQTT connect, and they cover a
                    // score topic and a personal topic named from the user ID.
                    if (MqttClientUtil.GetInstance().MqttConnect())
                    {
                        if (UserAndSoftInfo.loginReturnInfo != null)
                        {
                            string userID = UserAndSoftInfo.loginReturnInfo.USER_ID;
                            string orgID = UserAndSoftInfo.loginReturnInfo.ORGID;
                            //订阅用户接收的消息
                            string[] topics = new string[] {
                 userID+"_score"
                 };
                            MqttClientUtil.GetInstance().MsgSub(topics);

                            //订阅用户自身消息
                            string[] topics2 = new string[] {
                                 userID
                                 };
                            MqttClientUtil.GetInstance().MsgSub(topics2);

                            if (UserAndSoftInfo.loginReturnInfo.isIndividualUser && string.IsNullOrEmpty(orgID))
                            {
                                string[] topicsOrg = new string[] {
                                userID+orgID
                                 };
                                MqttClientUtil.GetInstance().MsgSub(topicsOrg);
                            }

                            //订阅区域消息
                            string currenAreaCode = "";
                            // The area topic uses the company's area code only when both orgID and
                            // companyInfo are set; otherwise it uses the login response's area
                            // code.
                            if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID) && UserAndSoftInfo.companyInfo != null)
                            {
                                currenAreaCode = UserAndSoftInfo.companyInfo.areaCode;
                            }
                            else
                            {
                                currenAreaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                            }
                            string[] topicsArea = new string[] {
                                 currenAreaCode
                                 };
                            MqttClientUtil.GetInstance().MsgSub(topicsArea);

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Subscription failures are logged only and do not affect the completed login.
                    LogHelper.ErrorLog("登录成功消息订阅出错", ex);
                }

            }
        }


        /// <summary>
        /// 销毁浏览器
        /// </summary>
        private void DestroyBrowser()
        {
            // The three-second wait runs on the background thread; closing happens on the
            // dispatcher, and the list is cleared so the same browsers are not closed twice.
            System.Threading.Thread.Sleep(3000);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_pluginsold != null)
                {
                    foreach (IPlugin plugin in _pluginsold)
                    {
                        plugin.CloseBrowser();
                    }
                    _pluginsold = null;
                }

            }));
        }
    }
}
