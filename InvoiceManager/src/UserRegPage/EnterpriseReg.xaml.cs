/*
 * Runs a four-step panel that registers an enterprise by taxpayer ID, or links it to a personal
 * user, and shows a success step at the end. Step one takes the ID, typed or read from a tax disk
 * device, and looks the company up. A company that already has a user finishes at once; any other
 * company goes to step two, where cascading area, tax group and type combo boxes are filled. Step
 * two then either finishes or moves to a password step, depending on the isadmin flag set in step
 * one. Finishing posts data through CommonBLL or UserBLL and keeps a local admin record by
 * deleting the old one and then adding a new one. The constructor used decides how the panel
 * closes: a BaseForm window is closed and the main window's Init method is invoked, while a grid
 * host just swaps two grids.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDiskOperationLibrary;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;

#endregion

namespace DALMEVIA.VALMENO.MainApp.UserRegPage
{
    /// <summary>
    ///     企业用户注册或者关联账号
    /// </summary>
    public partial class EnterpriseReg
    {
        #region 变量定义

        private readonly EnterpriseBLL enterpriseBLL;
        private readonly UserBLL ubll;

        /// <summary>
        /// Set only by the window constructor. The grid constructor leaves it as the instance
        /// created here.
        /// </summary>
        private BaseForm _win = new BaseForm();
        /// <summary>
        /// When true, the tax ID and name boxes are locked and the finishing steps call
        /// AddAssociation instead of Register.
        /// </summary>
        private bool _isAssociatedEnterprise;
        /// <summary>
        /// Personal user ID from the grid constructor. AssociatedEnterpriseData replaces it with
        /// the logged-in USER_ID whenever a login exists.
        /// </summary>
        private string _userid;
        /// <summary>
        /// False for a window host and true for a grid host. It decides whether finishing closes
        /// _win or hides _gdRelation and shows _gd2.
        /// </summary>
        private bool isgrReg;
        /// <summary>
        /// Grid shown again when a grid-hosted panel finishes or cancels.
        /// </summary>
        private Grid _gd2 = new Grid();
        /// <summary>
        /// Grid collapsed when a grid-hosted panel finishes or cancels.
        /// </summary>
        private Grid _gdRelation = new Grid();
        /// <summary>
        /// Set in btnFirstNext_Click: true when the looked-up company already has a userName, false
        /// when it has none. btnSecondNext_Click reads it to choose between finishing and the
        /// password step.
        /// </summary>
        private bool isadmin;

        #endregion

        #region 构造函数

        /// <summary>
        /// Window-hosted form. The given taxid is placed in the tax ID box before the combo boxes
        /// are loaded.
        /// </summary>
        public EnterpriseReg(Window win, string taxid, bool isAssociatedEnterprise)
        {
            InitializeComponent();
            enterpriseBLL = new EnterpriseBLL();
            ubll = new UserBLL();
            isgrReg = false;
            tbNsrsbh.Text = taxid;
            // The cast throws if win is not a BaseForm.
            _win = (BaseForm) win;
            _isAssociatedEnterprise = isAssociatedEnterprise;
            // In association mode the ID and name are fixed, so both boxes are locked.
            if (_isAssociatedEnterprise)
            {
                tbNsrsbh.IsEnabled = false;
                tbNsrsbh.IsReadOnly = true;
                tbtaxName.IsEnabled = false;
                tbtaxName.IsReadOnly = true;
            }
            // Fills the type, city and province combo boxes with their first entries.
            LoadDropDownBox();
        }

        /// <summary>
        /// Grid-hosted form. No tax ID is prefilled here, and the cancel button is shown only in
        /// association mode.
        /// </summary>
        public EnterpriseReg(bool isAssociatedEnterprise, string userid, Grid gd2, Grid gdRelation)
        {
            InitializeComponent();
            enterpriseBLL = new EnterpriseBLL();
            ubll = new UserBLL();
            _userid = userid;
            _gd2 = gd2;
            _gdRelation = gdRelation;
            isgrReg = true;
            _isAssociatedEnterprise = isAssociatedEnterprise;
            if (_isAssociatedEnterprise)
            {
                tbNsrsbh.IsEnabled = false;
                tbNsrsbh.IsReadOnly = true;
                tbtaxName.IsEnabled = false;
                tbtaxName.IsReadOnly = true;
            }
            if (isAssociatedEnterprise)
            {
                btncanCel.Visibility = Visibility.Visible;
            }
            else
            {
                btncanCel.Visibility = Visibility.Collapsed;
            }
            LoadDropDownBox();
        }

        #endregion

        #region 企业重新关联或者注册

        /// <summary>
        ///     获取凭证税号和纳税人识别名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btntax_Click(object sender, RoutedEventArgs e)
        {
            // A device type of 0 means no tax disk was found, so only a message is shown. Each
            // positive type selects its own fixed cipher string, passed to every later device
            // call.
            var taxChoiceType = TaxDiskOperationHelper.GetTaxDiskType();
            var cipher = "";
            if (taxChoiceType == 0)
            {
                MessageBoxHelper.ShowNoCenter("请先插入税控盘!", "提示", true, MessageBoxButton.OK, 370, 220);
            }
            else {
                if (taxChoiceType == 1)
                {
                    cipher = "202020";
                }
                else if (taxChoiceType == 2)
                {
                    cipher = "88888888";
                }
                else if (taxChoiceType == 3)
                {
                    cipher = "56195745";
                }
                else if (taxChoiceType == 4)
                {
                    // Type 4 opens the device with an empty cipher. Any other unlisted type also
                    // leaves the cipher empty and continues.
                    cipher = "";
                }
                else if (taxChoiceType == -2)
                {
                    // -2 means certificate media is missing. The method returns before any device
                    // is opened.
                    MessageBoxHelper.Show("请先插入证书介质!", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                //标准密码连接设备测试
                var openDevice = TaxDiskOperationHelper.Cryp(cipher);
                // Code 0 means the device opened. A failed DriveCheck triggers the driver install
                // instead of reading data.
                if (openDevice.code == 0)
                {
                    var drive = TaxDiskOperationHelper.DriveCheck(cipher);
                    if (drive.code != 0)
                    {
                        DriveCheckHelper.DriveInstallation(null, 0);
                    }
                    else
                    {
                        var errorMessage = "";
                        // GetTaxDiskInfo reports failure through errorMessage, so an empty message
                        // means success. A null info with no message leaves both boxes unchanged.
                        var taxDiskInfo = TaxDiskOperationHelper.GetTaxDiskInfo(ref errorMessage, cipher);
                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            if (taxDiskInfo != null)
                            {
                                // Values read from the disk are locked so they cannot be edited
                                // before lookup.
                                tbNsrsbh.Text = taxDiskInfo.TaxpayerId;
                                tbtaxName.Text = taxDiskInfo.OrgName;
                                tbtaxName.IsEnabled = false;
                                tbtaxName.IsReadOnly = true;
                                tbNsrsbh.IsEnabled = false;
                                tbNsrsbh.IsReadOnly = true;
                            }
                        }
                        else
                        {
                            MessageBoxHelper.Show(errorMessage + ",企业用户请插入企业证书!", "提示", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                    }
                }
                else if (openDevice.code == 187)
                {
                    // Codes 187 and 185 are both handled by the driver install. Any other nonzero
                    // code shows the device's own msgData.
                    DriveCheckHelper.DriveInstallation(null, 0);
                }
                else if (openDevice.code == 185)
                {
                    DriveCheckHelper.DriveInstallation(null, 0);
                }
                else
                {
                    MessageBoxHelper.Show(openDevice.msgData, "提示", MessageBoxButton.OK, 347, 187);
                }
                // Runs on every path that did not return above.
                TaxDiskOperationHelper.CloseDevice();
            }
        }

        /// <summary>
        ///     企业注册步骤1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbNsrsbh_MouseLeave(object sender, MouseEventArgs e)
        {
            // Runs on mouse leave, mouse enter, Return and Tab. A found company fills and locks
            // the name. The name box is disabled in both branches, so the name can only come from
            // a lookup or the tax disk.
            var companyModel = enterpriseBLL.GetUserOrg(tbNsrsbh.Text);
            if (companyModel != null)
            {
                tbtaxName.IsEnabled = false;
                tbtaxName.IsReadOnly = true;
                tbtaxName.Text = companyModel.orgName;
            }
            else if (tbNsrsbh.IsEnabled)
            {
                // Only an editable ID box clears the name on a miss. A locked box (association or
                // disk read) keeps the prefilled name.
                tbtaxName.IsEnabled = false;
                tbtaxName.IsReadOnly = true;
                tbtaxName.Text = "";
            }
        }


        /// <summary>
        ///     地市
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbAreaCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null while the list is being replaced, so the handler does nothing
            // then.
            if (cbAreaCode.SelectedValue == null) return;
            var pcode = cbAreaCode.SelectedValue.ToString();
            // GetAreaInfo with a city code returns its districts. ERROR "1" means success; on
            // failure the district list is emptied and shows the placeholder text.
            var result = CommonBLL.GetAreaInfo(pcode);
            if (result.ERROR.Equals("1"))
            {
                var list = result.List;
                cbAreaCode1.ItemsSource = list;
                cbAreaCode1.DisplayMemberPath = "areaName";
                cbAreaCode1.SelectedValuePath = "areaCode";
            }
            else
            {
                cbAreaCode1.Text = "请选择";

                cbAreaCode1.ItemsSource = null;
            }

            // Here the area code goes in the second argument of GetProvince. Province, city and
            // tax office lookups put a group ID in the first argument instead.
            var taxinfoResult = CommonBLL.GetProvince("", pcode);
            if (taxinfoResult.ERROR.Equals("1"))
            {
                var list = taxinfoResult.List;
                cbprovince.ItemsSource = list;
                cbprovince.DisplayMemberPath = "groupName";
                cbprovince.SelectedValuePath = "groupId";
            }
            else
            {
                cbprovince.Text = "请选择";

                cbprovince.ItemsSource = null;
            }
        }


        /// <summary>
        ///     加载列表
        /// </summary>
        public void LoadArea()
        {
            // Same work as cbAreaCode_SelectionChanged, but callable directly. LoadEnterprise
            // calls it after setting the city so the district and province lists match that city.
            if (cbAreaCode.SelectedValue == null) return;
            var pcode = cbAreaCode.SelectedValue.ToString();
            var result = CommonBLL.GetAreaInfo(pcode);
            if (result.ERROR.Equals("1"))
            {
                var list = result.List;
                cbAreaCode1.ItemsSource = list;
                cbAreaCode1.DisplayMemberPath = "areaName";
                cbAreaCode1.SelectedValuePath = "areaCode";
            }
            else
            {
                cbAreaCode1.Text = "请选择";
                cbAreaCode1.ItemsSource = null;
            }

            var taxinfoResult = CommonBLL.GetProvince("", pcode);
            if (taxinfoResult.ERROR.Equals("1"))
            {
                var list = taxinfoResult.List;
                cbprovince.ItemsSource = list;
                cbprovince.DisplayMemberPath = "groupName";
                cbprovince.SelectedValuePath = "groupId";
            }
            else
            {
                cbprovince.Text = "请选择";

                cbprovince.ItemsSource = null;
            }
        }

        private void cbAreaCode1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        /// <summary>
        ///     省级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbprovince_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fills the city list from the chosen province's group ID; on failure the list is
            // cleared.
            if (cbprovince.SelectedValue == null) return;
            var parentCode = cbprovince.SelectedValue.ToString();
            var taxinfoResult = CommonBLL.GetProvince(parentCode, "");
            if (taxinfoResult.ERROR.Equals("1"))
            {
                var list = taxinfoResult.List;
                cbcity.ItemsSource = list;
                cbcity.DisplayMemberPath = "groupName";
                cbcity.SelectedValuePath = "groupId";
            }
            else
            {
                cbcity.Text = "请选择";
                cbcity.ItemsSource = null;
            }
        }


        /// <summary>
        ///     市级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbcity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Last link in the chain: the chosen city group's children fill the tax office list.
            if (cbcity.SelectedValue == null) return;
            var parentCode = cbcity.SelectedValue.ToString();
            var taxinfoResult = CommonBLL.GetProvince(parentCode, "");
            if (taxinfoResult.ERROR.Equals("1"))
            {
                var list = taxinfoResult.List;
                cbTaxOffice.ItemsSource = list;
                cbTaxOffice.DisplayMemberPath = "groupName";
                cbTaxOffice.SelectedValuePath = "groupId";
            }
            else
            {
                cbTaxOffice.Text = "请选择";
                cbTaxOffice.ItemsSource = null;
            }
        }

        /// <summary>
        ///     下一步：查询企业信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFirstNext_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box is rejected here; whitespace passes to the lookup.
            if (string.IsNullOrEmpty(tbNsrsbh.Text))
            {
                MessageBoxHelper.Show("请输入纳税人识别号!", "提示", MessageBoxButton.OK, 347, 187);
            }
            else
            {
                var errorMessage = "";
                // NewGetUserOrg returns null when nothing is found and may put a reason in
                // errorMessage.
                var companyModel = enterpriseBLL.NewGetUserOrg(tbNsrsbh.Text, out errorMessage);
                // Only an editable ID box stops on a miss. With a locked box, a null result falls
                // through to the blank step-two form below.
                if (tbNsrsbh.IsEnabled)
                {
                    if (companyModel != null)
                    {
                        tbtaxName.Text = companyModel.orgName;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            MessageBoxHelper.Show(errorMessage, "提示", MessageBoxButton.OK, 347, 187);
                        }
                        else
                        {
                            // A miss with no error text is reported as a missing tax disk.
                            MessageBoxHelper.ShowNoCenter("请先插入税控盘!", "提示", true, MessageBoxButton.OK, 370, 220);
                        }
                        return;
                    }
                }
                if (companyModel != null)
                {
                    // A yxbz equal to RETRUN_EXIST shows the server's message and keeps the user
                    // on step one.
                    if (companyModel.yxbz.Equals(ReturnStatus.RETRUN_EXIST))
                    {
                        MessageBoxHelper.Show(companyModel.message, "提示", MessageBoxButton.OK, 347, 187);
                    }
                    else if (!string.IsNullOrEmpty(companyModel.userName))
                    {
                        // An existing userName means the company already has a user, so steps two
                        // and three are skipped and the panel goes straight to step four.
                        isadmin = true;
                        // data() builds the record from the current form; only ORGID is replaced
                        // with the company's.
                        var msg1 = data();
                        msg1.ORGID = companyModel.orgId;
                        // The local admin record is replaced: if one exists it is deleted, then
                        // added again. If the delete fails, no add happens and the old record
                        // stays. With no record, a failed add is followed by a delete to remove
                        // any partial entry.
                        if (ubll.IsAdminUserInfoByorgid(msg1.ORGID, companyModel.orgName))
                        {
                            if (ubll.DeleteAdminUserOrgid(msg1.ORGID, companyModel.orgName))
                            {
                                ubll.AddAdminUserInfo(msg1);
                            }
                        }
                        else
                        {
                            if (!ubll.AddAdminUserInfo(msg1))
                            {
                                ubll.DeleteAdminUserOrgid(msg1.ORGID, companyModel.orgName);
                            }
                        }
                        if (_isAssociatedEnterprise)
                        {
                            // Association is built from the company model, not the form. A failed
                            // AddAssociation shows the server message and stays on step one.
                            var association = AssociatedEnterpriseData(companyModel);
                            var msg = ubll.AddAssociation(association);
                            if (!msg.returnState.returnCode.Equals(ReturnState.SUCCESS))
                            {
                                MessageBoxHelper.Show(msg.returnState.returnMessage, "提示", MessageBoxButton.OK, 347, 187);
                                return;
                            }
                            lblSuccess.Text = "已关联该企业";
                        }
                        else
                        {
                            lblSuccess.Text = "该企业已注册";
                        }
                        gdSecondStep.Visibility = Visibility.Collapsed;
                        gdFirstStep.Visibility = Visibility.Collapsed;
                        gdThirdStep.Visibility = Visibility.Collapsed;
                        // Only a window host has the close control that is hidden here.
                        if (!isgrReg)
                        {
                            _win.x.Visibility = Visibility.Collapsed;
                        }
                        gdFourthSteps.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        isadmin = false;
                        // A company with no user yet goes to step two with its stored city,
                        // district, groups and type preselected.
                        LoadEnterprise(companyModel);
                        lblqy.Text = "请确认企业信息";
                        gdSecondStep.Visibility = Visibility.Visible;
                        gdFirstStep.Visibility = Visibility.Collapsed;
                        gdThirdStep.Visibility = Visibility.Collapsed;
                        gdFourthSteps.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // An unknown company opens step two with the default combo selections for the
                    // user to fill in.
                    lblqy.Text = "请填写企业信息";
                    gdSecondStep.Visibility = Visibility.Visible;
                    gdFirstStep.Visibility = Visibility.Collapsed;
                    gdThirdStep.Visibility = Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        ///     配置各个下拉框
        /// </summary>
        /// <param name="dataInfo"></param>
        public void LoadEnterprise(CompanyInfoModel dataInfo)
        {
            // A null model does nothing, which is the case when AssociatedEnterpriseData is called
            // with null.
            if (dataInfo != null)
            {
                cbtaxType.IsEnabled = true;
                cbAreaCode.IsEnabled = true;
                cbprovince.IsEnabled = true;
                cbcity.IsEnabled = true;
                cbTaxOffice.IsEnabled = true;
                cbAreaCode1.IsEnabled = true;

                // orgId is kept on the ID box's Tag; AssociatedEnterpriseData(null) reads it back
                // as ORGID.
                tbNsrsbh.Tag = dataInfo.orgId;
                // All lists are reloaded first so the company's values are applied to fresh items.
                LoadDropDownBox();

                // areaList entries whose areaCode matches the company's give the parent city code
                // (pAreaCode). The city combo is then set to that code, and LoadArea refreshes the
                // district and province lists.
                var list = dataInfo.areaList.Where(o => o.areaCode.Equals(dataInfo.areaCode)).ToList();
                if (list.Count > 0)
                {
                    cbAreaCode.SelectedIndex = 0;
                    cbAreaCode.SelectedValue = list[0].pAreaCode;
                    LoadArea();
                    // When the parent code equals this literal, the city selection is put back to
                    // the first entry.
                    if (list[0].pAreaCode.Equals("510000000000"))
                    {
                        cbAreaCode.SelectedIndex = 0;
                    }
                }
                else
                {
                    cbAreaCode.SelectedIndex = 0;
                }
                // Selects the company's district. If the code is not in the list, nothing is
                // selected.
                cbAreaCode1.SelectedValue = dataInfo.areaCode;

                // grouplist is read as tax office at index 0, city at 1 and province at 2.
                // Example: three entries [office, city, province] select the province from [2],
                // load its cities, select [1], load that city's offices, and select [0]. With only
                // two entries, no province is set and the city list is not reloaded here.
                if (dataInfo.grouplist != null && dataInfo.grouplist.Count > 2)
                {
                    cbprovince.SelectedValue = dataInfo.grouplist[2].groupId;
                    var parentCode = dataInfo.grouplist[2].groupId;
                    // If setting SelectedValue found no match, SelectedValue stays null and the
                    // raw groupId is used as the parent.
                    if (cbprovince.SelectedValue != null)
                    {
                        parentCode = cbprovince.SelectedValue.ToString();
                    }
                    var taxinfoResult = CommonBLL.GetProvince(parentCode, "");
                    if (taxinfoResult.ERROR.Equals("1"))
                    {
                        var list2 = taxinfoResult.List;
                        cbcity.ItemsSource = list2;
                        cbcity.DisplayMemberPath = "groupName";
                        cbcity.SelectedValuePath = "groupId";
                        cbcity.SelectedIndex = 0;
                    }
                }
                if (dataInfo.grouplist != null && dataInfo.grouplist.Count > 1)
                {
                    var count = dataInfo.grouplist.Count - 1;
                    cbcity.SelectedValue = dataInfo.grouplist[1].groupId;

                    // Same fallback as for the province: the raw groupId is used when the city
                    // selection did not match.
                    var parentCode = dataInfo.grouplist[1].groupId;
                    if (cbcity.SelectedValue != null)
                    {
                        parentCode = cbcity.SelectedValue.ToString();
                    }
                    var taxinfoResult2 = CommonBLL.GetProvince(parentCode, "");
                    if (taxinfoResult2.ERROR.Equals("1"))
                    {
                        var list2 = taxinfoResult2.List;
                        cbTaxOffice.ItemsSource = list2;
                        cbTaxOffice.DisplayMemberPath = "groupName";
                        cbTaxOffice.SelectedValuePath = "groupId";
                    }
                    // Set even when the office list failed to load; then no item matches.
                    cbTaxOffice.SelectedValue = dataInfo.grouplist[0].groupId;

                }

                // The tax type is selected from the company's orgType.
                cbtaxType.SelectedValue = dataInfo.orgType;
            }
        }

        /// <summary>
        ///     数据处理
        /// </summary>
        /// <param name="companyInfo"></param>
        /// <returns></returns>
        private EnterpriseAssociation AssociatedEnterpriseData(CompanyInfoModel companyInfo)
        {
            var msg1 = new EnterpriseAssociation();
            // A logged-in user takes priority over the ID passed to the grid constructor.
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                _userid = UserAndSoftInfo.loginReturnInfo.USER_ID;
            }
            if (companyInfo != null)
            {
                // With a company model, the type, area, group and ORGID come from the model.
                // PASSWORD is not set on this path.
                msg1.PERSONALID = _userid;
                msg1.NSRSBH = tbNsrsbh.Text;
                msg1.ORGNAME = tbtaxName.Text;
                msg1.ORG_TYPE = companyInfo.orgType;
                msg1.AREACODE = companyInfo.areaCode;
                // GROUPID takes the last grouplist entry (index Count - 1). An empty or missing
                // list sends "".
                if (companyInfo.grouplist != null && companyInfo.grouplist.Count > 0)
                {
                    var count = companyInfo.grouplist.Count - 1;
                    msg1.GROUPID = companyInfo.grouplist[count].groupId;
                }
                else
                {
                    msg1.GROUPID = "";
                }
                msg1.IP = NetWorkHelper.GetAddressIP();
                msg1.ORGID = companyInfo.orgId;
            }
            else
            {
                // With no model, everything comes from the form: the admin password, the city
                // combo as AREACODE and the tax office as GROUPID. ORGID is set only if
                // LoadEnterprise stored one in the Tag.
                msg1.PERSONALID = _userid;
                msg1.PASSWORD = pbAdminPwd.Password;
                msg1.NSRSBH = tbNsrsbh.Text;
                msg1.ORGNAME = tbtaxName.Text;
                msg1.ORG_TYPE = cbtaxType.SelectedValue != null ? cbtaxType.SelectedValue.ToString() : "";
                msg1.AREACODE = cbAreaCode.SelectedValue != null ? cbAreaCode.SelectedValue.ToString() : "";
                msg1.GROUPID = cbTaxOffice.SelectedValue != null ? cbTaxOffice.SelectedValue.ToString() : "";
                msg1.IP = NetWorkHelper.GetAddressIP();
                if (tbNsrsbh.Tag != null)
                {
                    msg1.ORGID = tbNsrsbh.Tag.ToString();
                }
            }
            // With a model this reloads and reselects the combos from it; with null it does
            // nothing.
            LoadEnterprise(companyInfo);
            return msg1;
        }

        /// <summary>
        ///     数据处理
        /// </summary>
        /// <returns></returns>
        private UserRegInfo data()
        {
            var msg1 = new UserRegInfo();
            // The enterprise account is always registered under the fixed user name "admin".
            msg1.USERNAME = "admin";
            msg1.ADMINPWD = string.IsNullOrEmpty(pbAdminPwd.Password) ? "" : pbAdminPwd.Password;
            msg1.TAXPAYERID = tbNsrsbh.Text;
            msg1.ORGNAME = tbtaxName.Text;
            msg1.IP = NetWorkHelper.GetAddressIP();
            msg1.POSITION = "";
            // AREACODE is the district (cbAreaCode1), whereas AssociatedEnterpriseData sends the
            // city combo's value.
            msg1.AREACODE = cbAreaCode1.SelectedValue != null ? cbAreaCode1.SelectedValue.ToString() : "";
            msg1.GROUPID = cbTaxOffice.SelectedValue != null ? cbTaxOffice.SelectedValue.ToString() : "";
            msg1.ORG_TYPE = cbtaxType.SelectedValue != null ? cbtaxType.SelectedValue.ToString() : "";
            // CLIENTVERSION is the subVersion of the sub-software record looked up by name.
            var model = SystemBLL.Instance().GetSubSoftInfoByName(SoftName.ELEMENTSOFTWARE);
            var Client_Version = model.subVersion;
            msg1.CLIENTVERSION = Client_Version;
            return msg1;
        }

        /// <summary>
        ///     上一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSecondPre_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the ID step; the combo selections are kept.
            gdSecondStep.Visibility = Visibility.Collapsed;
            gdFirstStep.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     建立注册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSecondNext_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order: city, then district, then type. The tax office is not
            // required.
            if (cbAreaCode.SelectedValue == null)
            {
                MessageBoxHelper.Show("请选择注册地市!", "提示", MessageBoxButton.OK, 347, 187);
            }
            else if (cbAreaCode1.SelectedValue == null)
            {
                MessageBoxHelper.Show("请选择注册区县!", "提示", MessageBoxButton.OK, 347, 187);
            }
            else if (cbtaxType.SelectedValue == null)
            {
                MessageBoxHelper.Show("请选择类型!", "提示", MessageBoxButton.OK, 347, 187);
            }
            else
            {
                // isadmin comes from the last btnFirstNext_Click.
                if (isadmin)
                {
                    if (_isAssociatedEnterprise)
                    {
                        // Association uses form values, including the Tag's ORGID; on failure the
                        // user stays on step two.
                        var msg1 = AssociatedEnterpriseData(null);
                        var msg = ubll.AddAssociation(msg1);
                        if (!msg.returnState.returnCode.Equals(ReturnState.SUCCESS))
                        {
                            MessageBoxHelper.Show(msg.returnState.returnMessage, "提示", MessageBoxButton.OK, 347, 187);
                            return;
                        }
                        lblSuccess.Text = "已建立企税机构关联";
                        gdSecondStep.Visibility = Visibility.Collapsed;
                        gdFirstStep.Visibility = Visibility.Collapsed;
                        gdThirdStep.Visibility = Visibility.Collapsed;
                        gdFourthSteps.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UserAndSoftInfo.userName = "admin";
                        // RETRUN_EXIST is passed so that Register treats a server reply with this
                        // message as already registered.
                        var isGrRegister = ReturnStatus.RETRUN_EXIST;
                        Register(isGrRegister);
                    }
                }
                else
                {
                    // Without isadmin, the admin password step (step three) comes next.
                    gdThirdStep.Visibility = Visibility.Visible;
                    gdFourthSteps.Visibility = Visibility.Collapsed;
                }
                // Reached by every branch except the failed association, which returned above.
                gdSecondStep.Visibility = Visibility.Collapsed;
                gdFirstStep.Visibility = Visibility.Collapsed;
            }
        }




        /// <summary>
        ///     取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btncanCel_Click(object sender, RoutedEventArgs e)
        {
            // Association without a login returns to the grid host's other grid. Every other case
            // closes the dialog window.
            if (_isAssociatedEnterprise && UserAndSoftInfo.loginReturnInfo == null)
            {
                gdFourthSteps.Visibility = Visibility.Collapsed;
                _gdRelation.Visibility = Visibility.Collapsed;
                _gd2.Visibility = Visibility.Visible;
            }
            else
            {
                // Setting DialogResult works only on a window opened with ShowDialog. The main
                // window is then told to reinitialise before _win is closed.
                _win.DialogResult = false;
                var window = Application.Current.MainWindow;
                // GetMethod with only a name finds a public method named Init; Invoke with null
                // arguments requires it to take no parameters.
                var closed = window.GetType().GetMethod("Init");
                closed.Invoke(window, null);
                _win.Close();
            }
        }

        #endregion

        #region 设置管理员密码

        /// <summary>
        ///     提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The password must first pass PasswordHelper.isPwd and then match the confirmation
            // box exactly.
            if (!PasswordHelper.isPwd(pbAdminPwd.Password))
            {
                MessageBoxHelper.Show("管理员密码不符合要求，请重新输入！", "提示", MessageBoxButton.OK, 347, 187);
            }
            else if (!pbAdminPwd.Password.Equals(pbAdminPwd1.Password))
            {
                MessageBoxHelper.Show("两次密码输入不一致，请重新输入！", "提示", MessageBoxButton.OK, 347, 187);
            }
            else if (_isAssociatedEnterprise)
            {
                // Association sends the form data with the new admin password. On failure the user
                // stays on step three.
                var msg1 = AssociatedEnterpriseData(null);
                var msg = ubll.AddAssociation(msg1);
                if (!msg.returnState.returnCode.Equals(ReturnState.SUCCESS))
                {
                    MessageBoxHelper.Show(msg.returnState.returnMessage, "提示", MessageBoxButton.OK, 347, 187);
                }
                else
                {
                    lblSuccess.Text = "已建立企税机构关联";
                    gdSecondStep.Visibility = Visibility.Collapsed;
                    gdFirstStep.Visibility = Visibility.Collapsed;
                    gdThirdStep.Visibility = Visibility.Collapsed;
                    gdFourthSteps.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Non-association registration always goes through Register under the "admin" user
                // name.
                UserAndSoftInfo.userName = "admin";
                var isGrRegister = ReturnStatus.RETRUN_EXIST;
                Register(isGrRegister);
            }
        }

        /// <summary>
        ///     上一步按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnpre3_Click(object sender, RoutedEventArgs e)
        {
            // Back from the password step to step two; entered data is kept.
            gdFirstStep.Visibility = Visibility.Collapsed;
            gdSecondStep.Visibility = Visibility.Visible;
            gdThirdStep.Visibility = Visibility.Collapsed;
            gdFourthSteps.Visibility = Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Finish button on step four. A window host sets DialogResult true, closes, and then
        /// invokes Init; a grid host swaps its two grids.
        /// </summary>
        private void btnOk1_Click(object sender, RoutedEventArgs e)
        {
            if (!isgrReg)
            {
                _win.DialogResult = true;
                _win.Close();
                var window = Application.Current.MainWindow;
                var closed = window.GetType().GetMethod("Init");
                closed.Invoke(window, null);
            }
            else
            {
                gdFourthSteps.Visibility = Visibility.Collapsed;
                _gdRelation.Visibility = Visibility.Collapsed;
                _gd2.Visibility = Visibility.Visible;
            }
        }

        private void tbNsrsbh_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the first change in the event is checked. If it added text and the whole text
            // no longer matches the allowed pattern, the added characters are removed at their
            // offset. Example: typing "!" into "91" gives "91!", which fails the check, so the
            // text goes back to "91".
            var tb = sender as TextBox;
            var text = new TextChange[e.Changes.Count];
            if (e.Changes.Count > 0)
            {
                e.Changes.CopyTo(text, 0);
                var offset = text[0].Offset;
                if (text[0].AddedLength > 0)
                {
                    if (!IsDigitOrNumber(tb.Text))
                    {
                        tb.Text = tb.Text.Remove(offset, text[0].AddedLength);
                        tb.Select(offset, 0);
                    }
                }
            }
            // Every change ends with the text upper-cased and the caret at the end. Example: "91a"
            // becomes "91A".
            tb.Text = tb.Text.ToUpper();
            tb.Select(tb.Text.Length, 0);
        }

        /// <summary>
        ///     匹配字母和数字可以兼容
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsDigitOrNumber(string str)
        {
            // The whole string must match, and "+" needs at least one character, so an empty
            // string fails. The class includes ASCII letters, digits, space and a set of
            // full-width punctuation.
            if (System.Text.RegularExpressions.Regex.IsMatch(str, @"^[·…<=>~@#￥%&-()——，。、；‘：“《》？{}【】 A-Za-z0-9]+$")) return true;
            return false;
        }

        private  void tbNsrsbh_MouseEnter(object sender, MouseEventArgs e)
        {
            // The lookup handler ignores sender and e, so passing null is enough.
            tbNsrsbh_MouseLeave(null, null);
        }
        private void tbNsrsbh_KeyDown(object sender, KeyEventArgs e)
        {
            // Return or Tab runs the same company lookup as leaving the box with the mouse.
            if (e.Key == Key.Return||e.Key==Key.Tab)
            {
                tbNsrsbh_MouseLeave(null, null);
            }
        }

        #region 公共方法

        /// <summary>
        ///     下拉框列表加载
        /// </summary>
        private void LoadDropDownBox()
        {
            //填充税号类型
            cbtaxType.ItemsSource = TaxType.GetTaxType();
            cbtaxType.DisplayMemberPath = "TaxTypeName";
            cbtaxType.SelectedValuePath = "TypeID";
            cbtaxType.SelectedIndex = 0;
            // An empty parent code asks for the top-level city list. ERROR "1" means success. On
            // failure cbAreaCode keeps no items and the province list is not loaded.
            var result = CommonBLL.GetAreaInfo("");
            if (result.ERROR.Equals("1"))
            {
                var list = result.List;
                cbAreaCode.ItemsSource = list;
                cbAreaCode.DisplayMemberPath = "areaName";
                cbAreaCode.SelectedValuePath = "areaCode";
                cbAreaCode.SelectedIndex = 0;
            }
            var parentCode = "";
            // Provinces are loaded only when a city was selected above, using the same argument
            // order as cbAreaCode_SelectionChanged.
            if (cbAreaCode.SelectedValue != null)
            {
                parentCode = cbAreaCode.SelectedValue.ToString();
                var taxinfoResult = CommonBLL.GetProvince("", parentCode);
                if (taxinfoResult.ERROR.Equals("1"))
                {
                    var list = taxinfoResult.List;
                    cbprovince.ItemsSource = list;
                    cbprovince.DisplayMemberPath = "groupName";
                    cbprovince.SelectedValuePath = "groupId";
                }
            }
        }

        /// <summary>
        ///     注册企业用户
        /// </summary>
        /// <param name="isGrRegister"></param>
        private void Register(string isGrRegister)
        {
            // The request is built from the current form, including the admin password.
            var msg1 = data();
            //实体类转成实体类
            var xmlMsg = XmlHelper.Serializer(msg1);
            var hashkey = "";

            // PostData fills hashkey by reference. Lower-cased, it is the AES key for decrypting
            // businessContent into a ManageUserRegInfo, whose ORGID replaces the request's.
            var msg = CommonBLL.PostData(xmlMsg, TiripTypeOperation.REGISTER, ref hashkey);
            // A null response is reported as platform maintenance and nothing changes.
            if (msg != null)
            {
                if (msg.businessContent != null)
                {
                    var createuserInfo = XmlHelper.DESerializer<ManageUserRegInfo>(EncryptHelper.AESDecrypt(msg.businessContent, hashkey.ToLower()));
                    msg1.ORGID = createuserInfo.ORGID;
                }
                if (msg.returnState.returnCode.Equals(ReturnState.SUCCESS))
                {
                    // On success the local admin record is replaced the same way as in
                    // btnFirstNext_Click, and step four is shown.
                    if (ubll.IsAdminUserInfoByorgid(msg1.ORGID, msg1.ORGNAME))
                    {
                        if (ubll.DeleteAdminUserOrgid(msg1.ORGID, msg1.ORGNAME))
                        {
                            ubll.AddAdminUserInfo(msg1);
                        }
                    }
                    else
                    {
                        if (!ubll.AddAdminUserInfo(msg1))
                        {
                            ubll.DeleteAdminUserOrgid(msg1.ORGID, msg1.ORGNAME);
                        }
                    }
                    gdSecondStep.Visibility = Visibility.Collapsed;
                    gdFirstStep.Visibility = Visibility.Collapsed;
                    gdThirdStep.Visibility = Visibility.Collapsed;
                    _win.x.Visibility = Visibility.Collapsed;
                    gdFourthSteps.Visibility = Visibility.Visible;
                }
                else if (msg.returnState.returnMessage.Equals(isGrRegister))
                {
                    if (ubll.IsAdminUserInfoByorgid(msg1.ORGID, msg1.ORGNAME))
                    {
                        if (ubll.DeleteAdminUserOrgid(msg1.ORGID, msg1.ORGNAME))
                        {
                            ubll.AddAdminUserInfo(msg1);
                        }
                    }
                    else
                    {
                        if (!ubll.AddAdminUserInfo(msg1))
                        {
                            ubll.DeleteAdminUserOrgid(msg1.ORGID, msg1.ORGNAME);
                        }
                    }
                    gdSecondStep.Visibility = Visibility.Collapsed;
                    gdFirstStep.Visibility = Visibility.Collapsed;
                    gdThirdStep.Visibility = Visibility.Collapsed;
                    if (!isgrReg){
                        _win.x.Visibility = Visibility.Collapsed;
                    }
                    gdFourthSteps.Visibility = Visibility.Visible;
                }
                else
                {
                    // Any other reply shows the server's message and leaves the steps as they are.
                    MessageBoxHelper.Show(msg.returnState.returnMessage, "提示", MessageBoxButton.OK, 347, 187);
                }
            }
            else
            {
                MessageBoxHelper.Show("企税城市平台正在维护升级中。", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }

        }

        #endregion
    }
}
