/*
 * Lists the enterprises associated with the logged-in user in a paged DataGrid. From it the user
 * can open an enterprise's details, make one the current enterprise, cancel an association or add
 * a new one. Refresh is the hub: it fetches the list through EnterpriseBLL, reconciles the shared
 * static UserAndSoftInfo session (current ORGID, TAXPAYERID, companyInfo) against it, persists the
 * session through LoginBLL and rebinds the grid. Row hover records rowIndex, which getDataTempCtl
 * uses to locate the controls of the row being clicked or hovered. The host main window is reached
 * only by calling its public methods by name through reflection, and enterprise switches are
 * announced by sending a serialized GetJWTReqModel as a custom message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Plugin.UserCenter;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// EnterpriseList.xaml 的交互逻辑
    /// </summary>
    public partial class EnterpriseList : UserControl
    {
        #region 变量
        private Grid _dgEnterprise = new Grid();
        EnterpriseBLL bll = new EnterpriseBLL();
        LoginBLL loginBll = new DALMEVIA.VALMENO.BLL.Common.LoginBLL();
        /// <summary>
        /// Entries from the latest successful Refresh, unfiltered; btnAdd_Click searches it for a
        /// newly added enterprise.
        /// </summary>
        List<EnterpriseListInfo> userOrgs = null;
        /// <summary>
        /// Owning view; the handlers cast it to PluginMainUI to switch its tab, replace its details
        /// panel or call its Refresh, so it must be a PluginMainUI.
        /// </summary>
        UserControl _main;
        //是否刷新
        private bool doNotRefresh;
        #endregion

        //行下标
        private int rowIndex;

        #region 构造函数
        public EnterpriseList(UserControl main, Grid grid)
        {
            InitializeComponent();
            this._main = main;
            this._dgEnterprise = grid;
            // Set before the first Refresh so this initial load skips the branch that adopts a
            // lone enterprise as current; Refresh clears the flag, so every later call can
            // auto-select.
            this.doNotRefresh = true;
            Refresh();
        }
        #endregion

        #region 事件
        /// <summary>
        /// Opens the details view for the row under the pointer, found through rowIndex rather than
        /// sender, and shows it in PluginMainUI's details panel on tab 1.
        /// </summary>
        private void txtEnterpriseName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!NetWorkHelper.IsConnectedInternet())
            {
                Window main = Application.Current.MainWindow;
                // GetMethod returns null when the main window has no public method of that name,
                // so Invoke would then throw; every reflective call in this class has the same
                // requirement.
                main.GetType().GetMethod("NetworkState").Invoke(main, null);
                return;
            }
            object tb = this.getDataTempCtl(1, "txtEnterpriseName");
            if (tb != null)
            {
                TextBlock txtblock = tb as TextBlock;
                // The row template stores the taxpayer number in Tag and the organization id in
                // Uid; both must be set or ToString throws.
                string nsrsbh = txtblock.Tag.ToString();
                string orgID = txtblock.Uid.ToString();
                EnterpriseDetails detail = new EnterpriseDetails(nsrsbh, orgID);
                PluginMainUI pack = this._main as PluginMainUI;
                pack.dgEnterprise.Children.Clear();
                pack.dgEnterprise.Children.Add(detail);
                pack.tab.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Makes the clicked enterprise the current one: it hands the previous identifiers to
        /// StopMq, validates the enterprise, updates the shared session, requests a new JWT and
        /// reloads the list and user info. The handler never reads e, which lets btnAdd_Click call
        /// it with a TextBlock it built and a null argument.
        /// </summary>
        private void txtViewAssociation_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string nsrsbh = string.Empty;
            string orgId = string.Empty;
            string areaCode = string.Empty;

            Window main = Application.Current.MainWindow;

            if (!NetWorkHelper.IsConnectedInternet())
            {
                main.GetType().GetMethod("NetworkState").Invoke(main, null);
                return;
            }

            // Read before the session changes, so these describe the enterprise being left.
            nsrsbh = UserAndSoftInfo.loginReturnInfo.USER_ID;
            orgId = UserAndSoftInfo.taxpayer_No;
            areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
            if (!string.IsNullOrEmpty(UserAndSoftInfo.taxpayer_No))
            {
                areaCode = UserAndSoftInfo.companyInfo.areaCode;
            }
            else
            {
                areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
            }

            // Example: USER_ID "u1" and taxpayer_No "T9" give {"u1", "u1T9", areaCode}; with no
            // current enterprise the second element is just "u1".
            string[] achieve = new string[] { nsrsbh, nsrsbh + orgId, areaCode };
            // StopMq runs before the validity check below, so it has already run even when the
            // switch is refused.
            main.GetType().GetMethod("StopMq").Invoke(main, new object[] { achieve });

            TextBlock testBlock = (TextBlock)sender;
            string taxpayerNo = testBlock.Tag.ToString();
            string org = testBlock.Uid.ToString();
            CompanyInfoModel company = new EnterpriseBLL().GetUserOrg(taxpayerNo);
            // A company whose yxbz is "0" is refused with its own message and the session is left
            // untouched; a null company passes and is stored as companyInfo.
            if (null != company && company.yxbz.Equals("0"))
            {
                MessageBoxHelper.Show(company.message, "提示", MessageBoxButton.OK, 347, 187);
                return;
            }

            // Session fields are set before refJWT so the request carries the new TAXPAYERID and
            // ORGID; AREACODE is taken unchanged from the login data.
            UserAndSoftInfo.orgID = org;
            UserAndSoftInfo.taxpayer_No = taxpayerNo;
            UserAndSoftInfo.loginReturnInfo.TAXPAYERID = taxpayerNo;//关联的企业
            UserAndSoftInfo.loginReturnInfo.ORGID = org;//关联的企业所在的税局id
            GetJWTReqModel model = new GetJWTReqModel();
            model.eventType = "1";
            model.userType = ((int)mqUserType.person).ToString();
            model.nsrsbh = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
            model.orgId = UserAndSoftInfo.loginReturnInfo.ORGID;
            model.areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;//关联的企业所在的地区编码
            refJWT(model);

            try
            {
                // DataContext is null when the sender was built in btnAdd_Click, so GetExperience
                // logs and yields null; an exception instead leaves EXPERIENCE empty.
                UserAndSoftInfo.loginReturnInfo.EXPERIENCE = GetExperience(testBlock.DataContext as EnterpriseListInfo);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".txtViewAssociation_PreviewMouseLeftButtonDown，异常信息：" + ex.Message, ex);
                UserAndSoftInfo.loginReturnInfo.EXPERIENCE = string.Empty;
            }

            UserAndSoftInfo.companyInfo = company;
            // Refresh finds the ORGID set above, marks that entry as the current row and persists
            // the session.
            Refresh();
            (this._main as PluginMainUI).tab.SelectedIndex = 2;

            main.GetType().GetMethod("SuccessLogin").Invoke(main, new object[] { "用户中心,企业列表" });
            main.GetType().GetMethod("RefreshMessage").Invoke(main, null);
            // Refresh already invoked RefreshUserInfo once; this second call follows SuccessLogin
            // and RefreshMessage.
            main.GetType().GetMethod("RefreshUserInfo").Invoke(main, null);

        }

        /// <summary>
        /// After confirmation, asks the server to drop the clicked enterprise's association and
        /// reloads the list. If the dropped enterprise is still the session's current one, the
        /// session is cleared and saved, and the host view is refreshed with argument 1.
        /// </summary>
        private void txtCancelAssociation_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!NetWorkHelper.IsConnectedInternet())
            {
                Window main = Application.Current.MainWindow;
                main.GetType().GetMethod("NetworkState").Invoke(main, null);
                return;
            }
            string nsrsbh = string.Empty;
            string orgID = string.Empty;


            TextBlock testBlock = (TextBlock)sender;
            nsrsbh = testBlock.Tag.ToString();
            orgID = testBlock.Uid.ToString();

            if (MessageBoxHelper.Show("您确定要取消关联？", "取消关联", MessageBoxButton.OKCancel, 347, 187))
            {
                // This local UserBLL shadows the EnterpriseBLL field of the same name.
                UserBLL bll = new UserBLL();
                CancelAssociation cancel = new CancelAssociation()
                {
                    NSRSBH = nsrsbh,
                    ORGID = orgID,
                    PERSONALID = DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.USER_ID,
                    IP = NetWorkHelper.GetAddressIP(),
                    CLIENTVERSION = DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.CLIENTVERSION
                };
                // Only this exact return code counts as success; any other code ends the handler
                // with no further change.
                if (bll.CancelAssociation(cancel).returnState.returnCode.Equals("00000000"))
                {
                    //取消关联成功之后，更新界面
                    Refresh();

                    //取消关联之后的订阅方法
                    if (page.allNum == 1)
                    {
                        //当关联企业为1时,按以前切换企业方式直接切换
                        GetJWTReqModel model = new GetJWTReqModel();
                        // Checked after Refresh, so the request carries the TAXPAYERID and ORGID
                        // that Refresh left in the session.
                        model.eventType = "1";
                        model.userType = ((int)mqUserType.person).ToString();
                        model.nsrsbh = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                        model.orgId = UserAndSoftInfo.loginReturnInfo.ORGID;
                        model.areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                        refJWT(model);
                    }
                    else
                    {
                        //多个关联企业，切换企业列表
                        GetJWTReqModel model = new GetJWTReqModel();
                        // Only eventType is set here; the other fields keep the model's defaults.
                        model.eventType = "2";
                        refJWT(model);
                    }

                    // Refresh has already run, so when other enterprises remain it has moved ORGID
                    // to the first of them. This comparison holds only when Refresh left ORGID
                    // unchanged, for example when the returned list is empty.
                    if (orgID.Equals(UserAndSoftInfo.loginReturnInfo.ORGID))
                    {
                        UserAndSoftInfo.taxpayer_No = null;
                        UserAndSoftInfo.loginReturnInfo.TAXPAYERID = null;
                        UserAndSoftInfo.loginReturnInfo.ORGID = null;
                        UserAndSoftInfo.orgID = null;
                        UserAndSoftInfo.companyInfo = null;
                        UserAndSoftInfo.loginReturnInfo.orgInfo = null;
                        this.loginBll.SaveLastLoginInfo(UserAndSoftInfo.loginReturnInfo);
                        // SaveLastLogin receives the just-cleared taxpayer_No and orgID, so the
                        // stored last login no longer names an enterprise.
                        loginBll.SaveLastLogin(UserAndSoftInfo.taxpayer_No, UserAndSoftInfo.userName, SystemSettingBLL.Instance().AutoLogin ? "1" : "0", "1", UserAndSoftInfo.passWord, SystemSettingBLL.Instance().AutoLogin ? 1 : 0, 0, UserAndSoftInfo.orgID);
                        //登录个人状态时执行取消关联，则转到次页面.
                        (this._main as PluginMainUI).Refresh(1);
                    }

                    Window main = Application.Current.MainWindow;

                    main.GetType().GetMethod("SuccessLogin").Invoke(main, new object[] { "用户中心,企业列表" });
                }
            }
        }

        /// <summary>
        /// Opens the host's certificate dialog to add an enterprise. On success it reloads the list
        /// and, when the new enterprise can be identified, switches to it through the same path as
        /// a row click.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (!NetWorkHelper.IsConnectedInternet())
            {
                Window main = Application.Current.MainWindow;
                main.GetType().GetMethod("NetworkState").Invoke(main, null);
                return;
            }

            try
            {
                Window main = Application.Current.MainWindow;
                // TaxCertificateShow must return a bool; a false result leaves the list untouched.
                if ((bool)main.GetType().GetMethod("TaxCertificateShow").Invoke(main, new object[] { "添加关联企业", "1" }))
                {
                    Refresh();
                    //判断是否有新添加的关联企业，紧急绑定征管信息判断方法已修改与下面相符，如变动，做相应修改
                    if (UserAndSoftInfo.tempEntReg != null)
                    {
                        // Matches on taxpayer number against the freshly loaded userOrgs; the
                        // first match triggers the switch and returns, skipping the host refresh
                        // below.
                        for (int i = 0; i < userOrgs.Count; i++)
                        {
                            EnterpriseListInfo eListInfo = userOrgs[i];
                            if (UserAndSoftInfo.tempEntReg.TAXPAYERID == eListInfo.nsrsbh)
                            {
                                // A new TextBlock carries the same Tag/Uid layout the row template
                                // uses, which is all the handler reads from its sender apart from
                                // DataContext.
                                TextBlock txtName = new TextBlock();
                                txtName.Tag = UserAndSoftInfo.tempEntReg.TAXPAYERID;
                                txtName.Uid = UserAndSoftInfo.tempEntReg.ORGID;
                                this.txtViewAssociation_PreviewMouseLeftButtonDown(txtName, null);
                                return;
                            }
                        }
                    }
                    GlobalManager.instance.SwitchtabPluginParam = "企业列表";
                    (this._main as PluginMainUI).Refresh(2);

                    if (page.allNum == 1)
                    {
                        //查看新添加的企业情况
                        GetJWTReqModel model = new GetJWTReqModel();
                        // The constructor's Refresh already cleared doNotRefresh, so the Refresh
                        // above made a lone entry current; TAXPAYERID and ORGID therefore name it.
                        model.eventType = "1";
                        model.nsrsbh = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                        model.userType = ((int)mqUserType.person).ToString();
                        model.orgId = UserAndSoftInfo.loginReturnInfo.ORGID;
                        model.areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                        model.userId = UserAndSoftInfo.loginReturnInfo.USER_ID;
                        refJWT(model);
                        //自动添加
                        TextBlock txtName = new TextBlock();
                        txtName.Tag = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                        txtName.Uid = UserAndSoftInfo.loginReturnInfo.ORGID;
                        this.txtViewAssociation_PreviewMouseLeftButtonDown(txtName, null);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception here, including one thrown by a reflective call, is logged and
                // swallowed.
                LogHelper.ErrorLog(ex.ToString(), ex);
            }
        }
        #endregion

        #region 企业名称滑过
        /// <summary>
        /// Locates the hovered row's name and image through rowIndex, so it relies on
        /// Row_MouseEnter having recorded the row under the pointer.
        /// </summary>
        private void txtEnterpriseName_MouseEnter(object sender, MouseEventArgs e)
        {
            object img = this.getDataTempCtl(1, "img");
            if (img != null)
            {
                Image test = img as Image;
                // siteoforigin resolves the file from the application's launch location at run
                // time, so the image must ship alongside the executable.
                BitmapImage src = new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/home_more_hover.png", UriKind.RelativeOrAbsolute));
                test.Source = src;
            }


            object tb = this.getDataTempCtl(1, "txtEnterpriseName");
            if (tb != null)
            {
                TextBlock test = tb as TextBlock;
                test.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#16B0FD"));
            }
        }
        /// <summary>
        /// Restores the image and text color that MouseEnter changed.
        /// </summary>
        private void txtEnterpriseName_MouseLeave(object sender, MouseEventArgs e)
        {
            object img = this.getDataTempCtl(1, "img");
            if (img != null)
            {
                Image test = img as Image;
                BitmapImage src = new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/home_more_normal.png", UriKind.RelativeOrAbsolute));
                test.Source = src;
            }

            object tb = this.getDataTempCtl(1, "txtEnterpriseName");
            if (tb != null)
            {
                TextBlock test = tb as TextBlock;
                test.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#666666"));
            }
        }
        #endregion

        #region 获取GridView行索引
        private void dataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Each row loaded into the grid gets a MouseEnter handler that records its index for
            // getDataTempCtl.
            e.Row.MouseEnter += new MouseEventHandler(Row_MouseEnter);
        }

        private void Row_MouseEnter(object sender, MouseEventArgs e)
        {
            DataGridRow dataGridRow = (DataGridRow)sender;
            // GetIndex gives the row's position among the grid's items, which getDataTempCtl uses
            // to index dataGrid.Items.
            rowIndex = dataGridRow.GetIndex();
        }
        #endregion

        #region 方法

        /// <summary>
        /// 发送消息请求JWT令牌
        /// </summary>
        /// <param name="model">发送消息请求参数的封装</param>
        private void refJWT(GetJWTReqModel model)
        {
            // The model goes out as JSON under MqMain_Refresh_Req; the receiver is reached only
            // through this message.
            SystemHelper.SendCustomMessage(MessageType.MqMain_Refresh_Req, Newtonsoft.Json.JsonConvert.SerializeObject(model), 0);
        }

        /// <summary>
        /// 刷新企业列表
        /// </summary>
        public void Refresh()
        {
            // Requested by USER_NAME with flag "1"; a null result ends the call before the host's
            // user info is refreshed.
            EnterpriseListInfoResult result = this.bll.GetUserOrgList(UserAndSoftInfo.loginReturnInfo.USER_NAME, "1");
            if (null == result) { return; }
            if (null != result.SUCCESS)
            {
                // A non-success status shows the server's error and returns without rebinding,
                // leaving the grid as it was.
                if (!result.SUCCESS.Equals("成功"))
                {
                    MessageBoxHelper.Show(result.ERROR, "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                List<EnterpriseListInfo> list = result.list.ToList<EnterpriseListInfo>();
                this.userOrgs = list;
                if (null != list)
                {
                    // The first call after construction only clears the flag. Later calls with
                    // exactly one entry make that entry current and persist it, so the ORGID check
                    // below then finds it.
                    if (this.doNotRefresh)
                    {
                        this.doNotRefresh = false;
                    }
                    else if (list.Count == 1)
                    {
                        UserAndSoftInfo.loginReturnInfo.ORGID = list[0].orgId;
                        UserAndSoftInfo.loginReturnInfo.TAXPAYERID = list[0].nsrsbh;
                        UserAndSoftInfo.companyInfo = this.bll.GetUserOrg(list[0].nsrsbh);
                        UserAndSoftInfo.loginReturnInfo.orgInfo = UserAndSoftInfo.companyInfo;
                        this.loginBll.SaveLastLoginInfo(UserAndSoftInfo.loginReturnInfo);
                        // This branch does not update taxpayer_No, so SaveLastLogin gets the value
                        // from before this refresh.
                        loginBll.SaveLastLogin(UserAndSoftInfo.taxpayer_No, UserAndSoftInfo.userName, SystemSettingBLL.Instance().AutoLogin ? "1" : "0", "1", UserAndSoftInfo.passWord, SystemSettingBLL.Instance().AutoLogin ? 1 : 0, 0, UserAndSoftInfo.orgID);
                    }
                    // Binding happens only inside this branch, so with no current ORGID the grid
                    // keeps its previous ItemsSource.
                    if (!string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                    {
                        // Example: ORGID "B" over entries A, B, C selects B, marks it as the
                        // current row and reloads its company info; ORGID "Z" matches nothing and
                        // falls back to A.
                        List<EnterpriseListInfo> CurrentEnterpriseList = list.Where(o => o.orgId.Equals(UserAndSoftInfo.loginReturnInfo.ORGID)).ToList();
                        if (CurrentEnterpriseList != null && CurrentEnterpriseList.Count > 0)
                        {
                            // currentEnterprise and currlogin are set to Visibility names so the
                            // current row is displayed differently from the rest.
                            list.Where(o => o.orgId.Equals(UserAndSoftInfo.loginReturnInfo.ORGID)).ToList()[0].currentEnterprise = "Hidden";
                            list.Where(o => o.orgId.Equals(UserAndSoftInfo.loginReturnInfo.ORGID)).ToList()[0].currlogin = "Visible";
                            UserAndSoftInfo.loginReturnInfo.ORGID = CurrentEnterpriseList[0].orgId;
                            UserAndSoftInfo.loginReturnInfo.TAXPAYERID = CurrentEnterpriseList[0].nsrsbh;
                            UserAndSoftInfo.companyInfo = this.bll.GetUserOrg(CurrentEnterpriseList[0].nsrsbh);
                            UserAndSoftInfo.loginReturnInfo.orgInfo = UserAndSoftInfo.companyInfo;
                            this.loginBll.SaveLastLoginInfo(UserAndSoftInfo.loginReturnInfo);
                            loginBll.SaveLastLogin(UserAndSoftInfo.taxpayer_No, UserAndSoftInfo.userName, SystemSettingBLL.Instance().AutoLogin ? "1" : "0", "1", UserAndSoftInfo.passWord, SystemSettingBLL.Instance().AutoLogin ? 1 : 0, 0, UserAndSoftInfo.orgID);
                            // taxpayer_No is updated after SaveLastLogin, so the saved last login
                            // carries the value from before this refresh.
                            UserAndSoftInfo.taxpayer_No = CurrentEnterpriseList[0].nsrsbh;
                        }
                        else if (list.Count > 0)
                        {
                            // The current ORGID is no longer in the list, so the first entry
                            // becomes current; with an empty list nothing changes.
                            UserAndSoftInfo.loginReturnInfo.ORGID = list[0].orgId;
                            UserAndSoftInfo.loginReturnInfo.TAXPAYERID = list[0].nsrsbh;
                            UserAndSoftInfo.companyInfo = this.bll.GetUserOrg(list[0].nsrsbh);
                            UserAndSoftInfo.loginReturnInfo.orgInfo = UserAndSoftInfo.companyInfo;
                            this.loginBll.SaveLastLoginInfo(UserAndSoftInfo.loginReturnInfo);
                            loginBll.SaveLastLogin(UserAndSoftInfo.taxpayer_No, UserAndSoftInfo.userName, SystemSettingBLL.Instance().AutoLogin ? "1" : "0", "1", UserAndSoftInfo.passWord, SystemSettingBLL.Instance().AutoLogin ? 1 : 0, 0, UserAndSoftInfo.orgID);
                            UserAndSoftInfo.taxpayer_No = list[0].nsrsbh;
                        }
                        this.dataGrid.ItemsSource = list;
                    }
                }
                else
                {
                    this.dataGrid.ItemsSource = null;
                }

                // Items.Count reflects whatever ItemsSource holds now, including a previous
                // binding kept when ORGID was empty.
                if (this.dataGrid.Items.Count == 0)
                {
                    this.page.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    //查询时，重置页数
                    if (page._PageIndex == 1)
                    {
                        // Page size is 10; page index 1 redraws from the first page, otherwise the
                        // pager stays on its current page.
                        page.ShowPages<EnterpriseListInfo>(this.dataGrid, list, 10);
                    }//切换页数时，跳转至选择页码
                    else
                    {
                        page.ShowPages_PageNum<EnterpriseListInfo>(this.dataGrid, list, 10, page._PageIndex);
                    }
                }
            }
            else if (result.ERROR.Equals("查询用户企业信息异常"))
            {
                // This specific error text clears the grid, zeroes allNum and hides the pager.
                this.dataGrid.ItemsSource = null;
                if (this.dataGrid.Items.Count == 0) { page.allNum = 0; }
                this.page.Visibility = System.Windows.Visibility.Hidden;
            }

            Window main = Application.Current.MainWindow;
            // Reached for every non-null result except a non-success status, which returns early.
            main.GetType().GetMethod("RefreshUserInfo").Invoke(main, null);
        }

        /// <summary>
        /// Returns the row's experience text, or null after logging when the row is null or the
        /// text is empty.
        /// </summary>
        private string GetExperience(EnterpriseListInfo row)
        {
            try
            {
                if (null != row)
                {
                    string relatedEnterpriseHistory = row.experience;//关联企业履历
                    if (string.IsNullOrEmpty(relatedEnterpriseHistory))
                    {
                        LogHelper.WriteLog(this.GetType().ToString() + ".GetExperience，针对getPersonalOrg接口，服务端返回的json串的experience字段存在错误！");
                        return null;
                    }
                    else
                    {
                        return relatedEnterpriseHistory;
                    }
                }
                else
                {
                    LogHelper.WriteLog(this.GetType().ToString() + ".GetExperience，当前选择的企业对应的数据行所绑定的数据为null");
                    return null;
                }
            }
            catch (Exception)
            {
                // Rethrown unchanged to the caller, which logs it and stores an empty string.
                throw;
            }
        }

        private object getDataTempCtl(int index, string ctlname)
        {
            // The column must be a DataGridTemplateColumn so its CellTemplate can resolve names
            // within the cell's content.
            DataGridTemplateColumn template = this.dataGrid.Columns[index] as DataGridTemplateColumn;
            // GetCellContent returns null when the row's container is not generated, for instance
            // a row scrolled out under virtualization; the method then returns null.
            FrameworkElement element = this.dataGrid.Columns[index].GetCellContent(this.dataGrid.Items[this.rowIndex]);
            if (element != null)
                return template.CellTemplate.FindName(ctlname, element);
            return null;
        }
        #endregion
    }
}
