/*
 * Shows a company's profile in a WPF user control and lets a non-individual user switch it into an
 * edit mode and save it back. Refresh loads the top-level industry list and the profile through
 * EnterpriseBLL, fills the view-mode labels and stores the profile in UserAndSoftInfo.companyInfo,
 * while LoadEnterprise and loadGrouplist restore the saved area and tax-bureau selections. The
 * edit button toggles on its caption: the first click binds the area and bureau lists, shows the
 * combos and unlocks the text boxes, and the second click validates, posts the postData snapshot
 * and, on return code "00000000", refreshes and locks the form again. The area, bureau and
 * industry combos cascade through their SelectionChanged handlers, each loading the next level's
 * list. Label Tag values carry the chosen tax type, tax office and area code into postData.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Library;


namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// EnterpriseDetails.xaml 的交互逻辑
    /// </summary>
    public partial class EnterpriseDetails : UserControl
    {
        /// <summary>
        /// Taxpayer id passed to GetUserOrg on every Refresh and posted as TAXPAYERID; it is set
        /// once in the constructor.
        /// </summary>
        private string _taxpayerId;

        /// <summary>
        /// Organisation id used with the taxpayer id to look up the profile, and posted as ORGID.
        /// </summary>
        private string _orgId;

        private EnterpriseBLL bll = new EnterpriseBLL();

        /// <summary>
        /// Profile from the last Refresh; it is null until GetUserOrg returns one, so the edit
        /// branch checks it before each use.
        /// </summary>
        private CompanyInfoModel data;

        /// <summary>
        /// Top-level industry categories, fetched with the parent code "000000"; they are bound to
        /// the first industry combo only when the list is non-empty.
        /// </summary>
        List<IndustryCategory> _fatherIndustries;
        public EnterpriseDetails(string taxpayerId, string orgId)
        {
            InitializeComponent();
            _taxpayerId = taxpayerId;
            _orgId = orgId;
            // Individual users get both the edit and the rename button hidden; Hidden still
            // reserves their layout space.
            if (UserAndSoftInfo.loginReturnInfo.isIndividualUser)
            {
                btnEdit.Visibility = Visibility.Hidden;
                btnUpdata.Visibility = Visibility.Hidden;
            }
            else
            {
                btnEdit.Visibility = Visibility.Visible;
                btnUpdata.Visibility = Visibility.Visible;
            }
            // Runs after InitializeComponent so every named control exists before Refresh fills
            // it.
            Refresh();
        }
        /// <summary>
        /// Reloads everything from the service and rewrites the view-mode labels; it runs at
        /// construction, after a successful save and after a successful rename. Exceptions thrown
        /// inside the try are logged and not rethrown, so the form can be left partly filled.
        /// </summary>
        public void Refresh()
        {
            _fatherIndustries =  bll.GetIndustryCategories("000000");
            try
            {
                if (_fatherIndustries.Count > 0)
                    cbindustryCate.ItemsSource = _fatherIndustries;
                // A null profile returns early, leaving data null while the labels and
                // UserAndSoftInfo.companyInfo keep their previous values.
                data = bll.GetUserOrg(_taxpayerId, _orgId);
                if (data == null)
                    return;
                // Binding the grid fills its data-bound fields; LoadEnterprise then restores the
                // area and bureau selections before the labels below are written.
                grid.DataContext = data;
                LoadEnterprise(data);
                if (data != null)
                {
                    // Stores the profile in the static UserAndSoftInfo so code outside this
                    // control can read the latest copy.
                    UserAndSoftInfo.companyInfo = data;
                    this.lblEnterpriseName.Text = data.orgName;
                    this.lblbusinessAddress.Text = data.businessAddress;
                    this.lblcontactAddress.Text = data.contactAddress;
                    lblmail.Text = data.mail;
                    if (!(string.IsNullOrEmpty(data.industryCodeFirst)))
                    {
                        // Setting the first-level value runs CbindustryCate_SelectionChanged when
                        // the selection changes, which binds the second-level list; the explicit
                        // load below binds it again and then selects the saved second-level code.
                        this.cbindustryCate.SelectedValue = data.industryCodeFirst;
                        this.lblindustryCate.Text = this.cbindustryCate.Text;
                        var industryCategories = bll.GetIndustryCategories(data.industryCodeFirst);
                        if (industryCategories.Count > 0)
                        {
                            this.cbindustryCateSecond.ItemsSource = industryCategories;
                            this.cbindustryCateSecond.SelectedValue = data.industryCodeSecond;
                            this.lblindustryCateSecond.Text = this.cbindustryCateSecond.Text;

                        }
                    }
                    else
                    {
                        // No saved industry: both combos are set to -1 and both captions are
                        // blanked.
                        cbindustryCate.SelectedValue = -1;
                        this.lblindustryCate.Text = "";
                        cbindustryCateSecond.SelectedValue = -1;
                        this.lblindustryCateSecond.Text = "";
                    }
                    // The tax type list is rebound on every Refresh, with TaxTypeName shown and
                    // TypeID as the value; the saved orgType is selected only when the profile has
                    // an orgId.
                    cbtaxType.ItemsSource = TaxType.GetTaxType();
                    this.cbtaxType.DisplayMemberPath = "TaxTypeName";
                    this.cbtaxType.SelectedValuePath = "TypeID";
                    if (!string.IsNullOrEmpty(data.orgId))
                    {
                        cbtaxType.SelectedValue = data.orgType;
                    }
                    // orgType "1" and "2" pick the two taxpayer-type captions; any other value
                    // leaves the caption as it was.
                    if (data.orgType == "1")
                    {
                        lblorgName.Text = "一般纳税人";
                        lblorgName.Tag = "1";
                    }
                    else if (data.orgType == "2")
                    {
                        lblorgName.Text = "小规模纳税人";
                        lblorgName.Tag = "2";
                    }
                    // The label shows the first grouplist entry, the tax office level, and keeps
                    // its id in Tag for postData.
                    if (data.grouplist != null && data.grouplist.Count > 0)
                    {
                        lblGroupName.Text = data.grouplist[0].groupName;
                        lblGroupName.Tag = data.grouplist[0].groupId;
                    }
                    // Tag ends up holding the raw orgType whatever its value; postData later
                    // replaces it with the tax type combo's value.
                    lblorgName.Tag = data.orgType;
                    // The saved area code stays in this Tag until a save replaces it with the
                    // chosen city area.
                    lblAreacode.Tag = data.areaCode;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("刷新企业信息错误", ex);
            }
        }

        /// <summary>
        /// Builds the request from whatever the text boxes and combos show at the moment, so it
        /// reflects unsaved edits; both the save branch and the rename dialog use it. It first
        /// overwrites lblorgName.Tag with the tax type combo's value, so ORGTYPE follows the combo,
        /// and with no selection the Tag becomes null and ORGTYPE keeps the model's default.
        /// </summary>
        private PostCompanyInfoModel postData()
        {
            lblorgName.Tag = cbtaxType.SelectedValue;
            // Industry codes become "" when nothing is selected; IP and CLIENTVERSION come from
            // the local machine and the login reply, not from the form.
            PostCompanyInfoModel postCompanyInfoModel = new PostCompanyInfoModel()
            {
                TAXPAYERID = _taxpayerId,
                ORGID = _orgId,
                NSRMC = lblEnterpriseName.Text,
                LAWPERSONNAME = lbllawPersonName.Text,
                INDUSTRYCODEFIRST = cbindustryCate.SelectedValue == null ? "" : cbindustryCate.SelectedValue.ToString(),
                INDUSTRYCODESECOND = cbindustryCateSecond.SelectedValue == null ? "" : cbindustryCateSecond.SelectedValue.ToString(),
                BUSINESSADDRESS = lblbusinessAddress.Text,
                POSTALCODE = lblpostalCode.Text,
                CONTACTNAME = lblcontactName.Text,
                CONTACTPHONE = lblcontactPhone.Text,
                CONTACTMOBILE = lblPhoneNumber.Text,
                EMAIL = lblmail.Text.ToString(),
                FAX = lblfax.Text,
                CONTACTADDRESS = lblcontactAddress.Text,
                IP = NetWorkHelper.GetAddressIP(),
                CLIENTVERSION = UserAndSoftInfo.loginReturnInfo.CLIENTVERSION

            };
            if (lblorgName.Tag != null)
            {
                postCompanyInfoModel.ORGTYPE = lblorgName.Tag.ToString();
            }
            // GROUPID and AREACODE fall back to "" when their Tag is null; after a save they hold
            // the chosen tax office id, possibly "", and the city area code.
            if (lblGroupName.Tag != null)
            {
                postCompanyInfoModel.GROUPID = (lblGroupName.Tag.ToString());
            }
            else
            {
                postCompanyInfoModel.GROUPID = ("");
            }
            if (lblAreacode.Tag != null)
            {
                postCompanyInfoModel.AREACODE = (lblAreacode.Tag.ToString());
            }
            else
            {
                postCompanyInfoModel.AREACODE = ("");
            }
            return postCompanyInfoModel;
        }

        /// <summary>
        /// One button serves both modes and is switched by its caption: "编辑" enters edit mode and
        /// "保存" saves. Each branch sets the other caption only when it completes, so an early
        /// return leaves the button in its current mode.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (btnEdit.Content.Equals("编辑"))
            {
                lblAreacode.Visibility = Visibility.Hidden;
                cbAreaCode.Visibility = Visibility.Visible;
                cbAreaCode1.Visibility = Visibility.Visible;

                lblGroupName.Visibility = Visibility.Hidden;
                cbprovince.Visibility = Visibility.Visible;
                // Placeholder captions shown until the lists are bound and an item is chosen.
                cbprovince.Text = "省税务局";
                cbcity.Visibility = Visibility.Visible;
                cbcity.Text = "地市税务局";
                cbTaxOffice.Visibility = Visibility.Visible;
                cbTaxOffice.Text = "税务所";

                #region 加载省地区列表
                cbAreaCode.Text = "请选择地区";
                cbAreaCode1.Text = "请选择地区";
                //加载省
                AreaInfoResult areaInfoResult = CommonBLL.GetAreaInfo("");
                if (areaInfoResult.ERROR.Equals("1"))
                {
                    List<AreaInfo> sddata = areaInfoResult.List;
                    cbAreaCode.ItemsSource = sddata;
                    cbAreaCode.DisplayMemberPath = "areaName";
                    cbAreaCode.SelectedValuePath = "areaCode";
                    // Finds the saved area in the profile's areaList and selects its parent.
                    // Example: areaCode "A1" with an entry {areaCode "A1", pAreaCode "A0"} selects
                    // "A0" in the province combo, while a parent of "000000" falls back to the
                    // first province. Changing this selection runs cbAreaCode_SelectionChanged,
                    // which binds the city and bureau lists.
                    var areaInfos = data == null ? new List<AreaInfo>() : data.areaList.Where(o => o.areaCode.Equals(data.areaCode)).ToList();
                    if (areaInfos.Count > 0)
                    {
                        cbAreaCode.SelectedIndex = 0;
                        cbAreaCode.SelectedValue = areaInfos[0].pAreaCode;
                        if (areaInfos[0].pAreaCode.Equals("000000"))
                        {
                            cbAreaCode.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        cbAreaCode.SelectedIndex = 0;
                    }
                }

                // Binds the city areas and the province bureaus for the selected province
                // directly, as the SelectionChanged handler does, then selects the saved city
                // area.
                if (cbAreaCode.SelectedValue != null)
                {

                    //加载市
                    string code = cbAreaCode.SelectedValue.ToString();
                    AreaInfoResult shiResult = CommonBLL.GetAreaInfo(code);
                    if (shiResult == null)
                    {
                        // Returning here skips unlocking the fields and the caption change, so the
                        // button still reads "编辑".
                        return;
                    }
                    if (shiResult.ERROR.Equals("1"))
                    {
                        List<AreaInfo> shiSDdata = shiResult.List;
                        cbAreaCode1.ItemsSource = shiSDdata;
                        cbAreaCode1.DisplayMemberPath = "areaName";
                        cbAreaCode1.SelectedValuePath = "areaCode";
                    }
                    else
                    {
                        cbAreaCode1.Text = "请选择地区";
                        cbAreaCode1.ItemsSource = null;
                    }
                    // Null when no profile is loaded, which clears the city selection.
                    cbAreaCode1.SelectedValue = data == null ? null : data.areaCode;
                    TaxInfoResult provinceList = CommonBLL.GetProvince("", code);
                    if (provinceList.ERROR.Equals("1"))
                    {
                        //省税务局
                        List<TaxInfo> taxInfors = provinceList.List;
                        cbprovince.ItemsSource = taxInfors;
                        cbprovince.DisplayMemberPath = "groupName";
                        cbprovince.SelectedValuePath = "groupId";
                    }
                }
                #endregion
                // Restores the saved province bureau, city bureau and tax office now that the
                // province bureau list is bound.
                if (data != null) loadGrouplist(data);
                lblorgName.Visibility = Visibility.Hidden;
                cbtaxType.Visibility = Visibility.Visible;
                // Reloads these four text boxes from the loaded profile before they become
                // editable.
                if (data != null)
                {
                    this.lblEnterpriseName.Text = data.orgName;
                    this.lblbusinessAddress.Text = data.businessAddress;
                    this.lblcontactAddress.Text = data.contactAddress;
                    lblmail.Text = data.mail;
                }
                cbindustryCate.Visibility = Visibility.Visible;
                // The second-level industry combo starts with the label's caption as its text.
                this.cbindustryCateSecond.Text = this.lblindustryCateSecond.Text;
                cbindustryCateSecond.Visibility = Visibility.Visible;
                lblindustryCate.Visibility = Visibility.Hidden;
                // Each editable field is unlocked through both IsReadOnly and IsEnabled; the save
                // branch reverses the same list.
                lbllawPersonName.IsReadOnly = false;
                lbllawPersonName.IsEnabled = true;
                this.lblbusinessAddress.IsReadOnly = false;
                this.lblbusinessAddress.IsEnabled = true;
                this.lblcontactName.IsReadOnly = false;
                this.lblcontactName.IsEnabled = true;
                this.lblfax.IsReadOnly = false;
                this.lblfax.IsEnabled = true;

                this.lbllawPersonName.IsReadOnly = false;
                this.lbllawPersonName.IsEnabled = true;
                this.lblmail.IsReadOnly = false;
                this.lblmail.IsEnabled = true;
                this.lblpostalCode.IsReadOnly = false;
                this.lblpostalCode.IsEnabled = true;
                this.lblcontactPhone.IsReadOnly = false;
                this.lblcontactPhone.IsEnabled = true;
                this.lblPhoneNumber.IsReadOnly = false;
                this.lblPhoneNumber.IsEnabled = true;
                this.lblcontactAddress.IsReadOnly = false;
                this.lblcontactAddress.IsEnabled = true;
                btnEdit.Content = "保存";
            }
            else if (btnEdit.Content.Equals("保存"))
            {
                // Province area, city area and tax type are required; the tax office is optional
                // and posts as an empty GROUPID when none is chosen.
                string areaCode = "";
                if (cbAreaCode.SelectedValue == null)
                {
                    MessageBoxHelper.Show("请选择省地区", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                if (cbAreaCode1.SelectedValue == null)
                {
                    MessageBoxHelper.Show("请选择市地区", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                areaCode = cbAreaCode1.SelectedValue.ToString();
                string provinceid = string.Empty;
                if (cbTaxOffice.SelectedValue != null)
                {
                    provinceid = cbTaxOffice.SelectedValue.ToString();
                }
                else
                {
                    this.lblGroupName.Tag = "";
                }
                if (cbtaxType.SelectedValue == null)
                {
                    MessageBoxHelper.Show("请选择企业登记类型！", "提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                // postData reads AREACODE and GROUPID from these Tags, so they must be set before
                // it runs.
                lblAreacode.Tag = areaCode;
                lblGroupName.Tag = (provinceid);

                var returnInfo = bll.AddCompanyInfoModel(postData());
                // Only return code "00000000" counts as success; any other code shows the
                // service's message and keeps edit mode so the input can be corrected.
                if (returnInfo.returnState.returnCode.Equals("00000000"))
                {
                    // Refresh runs first so the labels show the saved profile before the combos
                    // are hidden.
                    Refresh();
                    lblAreacode.Visibility = Visibility.Visible;
                    cbAreaCode.Visibility = Visibility.Hidden;
                    cbAreaCode1.Visibility = Visibility.Hidden;

                    lblGroupName.Visibility = Visibility.Visible;
                    cbprovince.Visibility = Visibility.Hidden;
                    cbcity.Visibility = Visibility.Hidden;
                    cbTaxOffice.Visibility = Visibility.Hidden;

                    // Copies the chosen captions into the view-mode labels.
                    if (!(string.IsNullOrEmpty(cbindustryCate.Text)))
                    {
                        lblindustryCate.Text = cbindustryCate.Text;
                    }
                    else
                    {
                        lblindustryCate.Text = "";
                    }
                    lblorgName.Text = cbtaxType.Text;
                    lblorgName.Visibility = Visibility.Visible;
                    cbtaxType.Visibility = Visibility.Hidden;
                    cbindustryCate.Visibility = Visibility.Hidden;
                    lblindustryCate.Visibility = Visibility.Visible;
                    cbindustryCateSecond.Visibility = Visibility.Hidden;
                    lblindustryCateSecond.Visibility = Visibility.Visible;

                    lbllawPersonName.IsReadOnly = true;
                    lbllawPersonName.IsEnabled = false;
                    this.lblbusinessAddress.IsReadOnly = true;
                    this.lblbusinessAddress.IsEnabled = false;
                    this.lblcontactName.IsReadOnly = true;
                    this.lblcontactName.IsEnabled = false;
                    this.lblfax.IsReadOnly = true;
                    this.lblfax.IsEnabled = false;

                    this.lbllawPersonName.IsReadOnly = true;
                    this.lbllawPersonName.IsEnabled = false;
                    this.lblmail.IsReadOnly = true;
                    this.lblmail.IsEnabled = false;
                    this.lblpostalCode.IsReadOnly = true;
                    this.lblpostalCode.IsEnabled = false;
                    this.lblcontactPhone.IsReadOnly = true;
                    this.lblcontactPhone.IsEnabled = false;
                    this.lblPhoneNumber.IsReadOnly = true;
                    this.lblPhoneNumber.IsEnabled = false;
                    this.lblcontactAddress.IsReadOnly = true;
                    this.lblcontactAddress.IsEnabled = false;

                    btnEdit.Content = "编辑";
                    MessageBoxHelper.Show(returnInfo.returnState.returnMessage, "提示", MessageBoxButton.OK, 347, 187);
                }
                else
                {
                    MessageBoxHelper.Show(returnInfo.returnState.returnMessage, "提示", MessageBoxButton.OK, 347, 187);
                }
            }
        }

        /// <summary>
        /// Cascades a province area choice: binds the city areas under it and the province bureaus
        /// for it, and clears the city bureau and tax office lists so no lower-level choice from
        /// the previous province remains.
        /// </summary>
        private void cbAreaCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbAreaCode.SelectedValue == null)
            {
                return;
            }
            string code = "";
            // With a SelectedValuePath in effect SelectedValue is the areaCode string; otherwise
            // it is the AreaInfo item itself, so the code is read from that item.
            if (cbAreaCode.SelectedValue.GetType().Name != "String")
            {
                code = ((AreaInfo)cbAreaCode.SelectedValue).areaCode;
            }
            else
            {
                code = cbAreaCode.SelectedValue.ToString();
            }
            AreaInfoResult shiResult = CommonBLL.GetAreaInfo(code);
            if (shiResult == null)
            {
                return;
            }
            if (shiResult.ERROR.Equals("1"))
            {
                List<AreaInfo> shiSDdata = shiResult.List;
                cbAreaCode1.ItemsSource = shiSDdata;
                cbAreaCode1.DisplayMemberPath = "areaName";
                cbAreaCode1.SelectedValuePath = "areaCode";
                cbAreaCode1.Text = "请选择地区";
            }
            else
            {
                cbAreaCode1.Text = "请选择地区";
                cbAreaCode1.ItemsSource = null;
            }
            //根据省加载国地税数据
            TaxInfoResult provinceList = CommonBLL.GetProvince("", code);
            // A null result leaves all three bureau combos as they were.
            if (provinceList == null)
            {
                return;
            }

            if (provinceList.ERROR.Equals("1"))
            {
                //省税务局
                List<TaxInfo> taxInfors = provinceList.List;
                cbprovince.ItemsSource = taxInfors;
                cbprovince.DisplayMemberPath = "groupName";
                cbprovince.SelectedValuePath = "groupId";
                cbprovince.Text = "请选择";
                cbcity.Text = "请选择";
                cbcity.ItemsSource = null;
                cbTaxOffice.Text = "请选择";
                cbTaxOffice.ItemsSource = null;
            }
            else
            {
                // When the bureau lookup fails only the province bureau combo is reset; the city
                // bureau and tax office lists keep their items.
                cbprovince.Text = "省税务局";
                cbprovince.ItemsSource = null;
            }
        }

        /// <summary>
        /// Choosing a city area loads nothing; cbAreaCode1 is read only when saving.
        /// </summary>
        private void cbAreaCode1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Loads the city bureaus under the chosen province bureau; the tax office list is left
        /// untouched.
        /// </summary>
        private void cbprovince_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbprovince.SelectedValue == null)
            {
                return;
            }
            TaxInfoResult provinceList = CommonBLL.GetProvince(cbprovince.SelectedValue.ToString(), "");
            if (provinceList == null)
            {
                return;
            }
            if (provinceList.ERROR.Equals("1"))
            {
                //地市
                List<TaxInfo> taxInfors = provinceList.List;
                cbcity.ItemsSource = taxInfors;
                cbcity.DisplayMemberPath = "groupName";
                cbcity.SelectedValuePath = "groupId";
                cbcity.Text = "请选择";


            }
            else
            {
                cbcity.Text = "地市税务局";
                cbcity.ItemsSource = null;
            }
            
        }


        /// <summary>
        /// Loads the tax offices under the chosen city bureau; the list binds only when ERROR is
        /// "1".
        /// </summary>
        private void cbcity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbcity.SelectedValue == null)
            {
                return;
            }
            TaxInfoResult provinceList = CommonBLL.GetProvince(cbcity.SelectedValue.ToString(), "");
            if (provinceList == null)
            {
                return;
            }

            if (provinceList.ERROR.Equals("1"))
            {
                //税务所
                List<TaxInfo> taxInfors = provinceList.List;
                cbTaxOffice.ItemsSource = taxInfors;
                cbTaxOffice.DisplayMemberPath = "groupName";
                cbTaxOffice.SelectedValuePath = "groupId";
                cbTaxOffice.Text = "请选择";


            }
            else
            {
                cbTaxOffice.Text = "税务所";
                cbTaxOffice.ItemsSource = null;
            }

        }


        /// <summary>
        /// Restores the saved area and tax-office selections. grouplist is read as [2] province
        /// bureau, [1] city bureau, [0] tax office. The office list is loaded only when at least
        /// two levels exist, and the city list only when three exist. Calling this with a profile
        /// whose areaList is null throws, and Refresh logs the exception.
        /// </summary>
        public void LoadEnterprise(CompanyInfoModel dataInfo)
        {
            if (dataInfo != null)
            {
                #region 加载地区省列表
                // Selects the parent of the saved area in the province combo and the saved area
                // itself in the city combo, with the same "000000" fallback as the edit branch.
                var sddata = dataInfo.areaList.Where(o => o.areaCode.Equals(dataInfo.areaCode)).ToList();
                if (sddata.Count > 0)
                {
                    cbAreaCode.SelectedIndex = 0;
                    cbAreaCode.SelectedValue = sddata[0].pAreaCode;
                    if (sddata[0].pAreaCode.Equals("000000"))
                    {
                        cbAreaCode.SelectedIndex = 0;
                    }
                }
                else
                {
                    cbAreaCode.SelectedIndex = 0;
                }
                cbAreaCode1.SelectedValue = dataInfo.areaCode;


                // provinceCode takes the combo's value when the saved id matched an item and the
                // raw id otherwise, so the city bureau list is fetched either way; its first item
                // is preselected before the saved city bureau is applied below.
                if (dataInfo.grouplist != null && dataInfo.grouplist.Count > 2)
                {
                    cbprovince.SelectedValue = dataInfo.grouplist[2].groupId;
                    string provinceCode = dataInfo.grouplist[2].groupId;
                    if (cbprovince.SelectedValue != null)
                    {
                        provinceCode = cbprovince.SelectedValue.ToString();
                    }
                    var provinceList = CommonBLL.GetProvince(provinceCode, "");
                    // A null lookup returns from the whole method, skipping the lower levels and
                    // the tax type selection.
                    if (provinceList == null)
                    {
                        return;
                    }
                    if (provinceList.ERROR.Equals("1"))
                    {
                        List<TaxInfo> taxInfors = provinceList.List;
                        cbcity.ItemsSource = taxInfors;
                        cbcity.DisplayMemberPath = "groupName";
                        cbcity.SelectedValuePath = "groupId";
                        cbcity.SelectedIndex = 0;
                    }
                }
                // With exactly two entries the city bureau is selected from whatever list cbcity
                // already holds, because only the three-entry case binds it here.
                if (dataInfo.grouplist != null && dataInfo.grouplist.Count > 1)
                {
                    cbcity.SelectedValue = dataInfo.grouplist[1].groupId;
                    string provinceCode = dataInfo.grouplist[1].groupId;
                    if (cbcity.SelectedValue != null)
                    {
                        provinceCode = cbcity.SelectedValue.ToString();
                    }
                    var provinceList = CommonBLL.GetProvince(provinceCode, "");
                    if (provinceList == null)
                    {
                        return;
                    }
                    if (provinceList.ERROR.Equals("1"))
                    {
                        List<TaxInfo> taxInfors = provinceList.List;
                        cbTaxOffice.ItemsSource = taxInfors;
                        cbTaxOffice.DisplayMemberPath = "groupName";
                        cbTaxOffice.SelectedValuePath = "groupId";
                    }
                    cbTaxOffice.SelectedValue = dataInfo.grouplist[0].groupId;
                }
                // Tax type is selected last; during Refresh the tax type list is rebound after
                // this call and the selection is applied again there.
                cbtaxType.SelectedValue = dataInfo.orgType;
                #endregion
            }
        }

        /// <summary>
        /// 修改企业信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdata_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current form snapshot to the rename dialog; on a true dialog result the
            // main window and this control are both refreshed.
            ModifyEnterpriseName names = new ModifyEnterpriseName(postData());
            bool result = (bool)names.ShowDialog();
            if (result)
            {
                Window win = Application.Current.MainWindow;
                // Found by name through reflection: the main window's type needs a public
                // parameterless RefreshUserInfo method, otherwise GetMethod returns null and
                // Invoke throws.
                win.GetType().GetMethod("RefreshUserInfo").Invoke(win, null);
                this.Refresh();
            }
        }

        /// <summary>
        /// Cascades a first-level industry choice into the second-level list; an empty result keeps
        /// the previous second-level items.
        /// </summary>
        private void CbindustryCate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbindustryCate.SelectedValue != null)
            {
                // This writes into the loaded profile, if one was loaded, so a later Refresh
                // overwrites the change unless it was saved.
                string industryCode = cbindustryCate.SelectedValue.ToString();
                if (data != null) data.industryCodeFirst = industryCode;
                this.lblindustryCate.Text = this.cbindustryCate.Text;
                var industryCategories = bll.GetIndustryCategories(industryCode);
                if (industryCategories.Count > 0)
                {
                    this.cbindustryCateSecond.ItemsSource = industryCategories;
                }
            }
        }

        /// <summary>
        /// Bureau-restore half of LoadEnterprise, used by the edit branch after it binds the
        /// province bureau list; it does not check dataInfo for null, so the caller does. Example
        /// with grouplist [O, C, P]: P is selected, which also runs cbprovince_SelectionChanged;
        /// the children of P are bound with the first preselected; C is then selected and the
        /// children of C fill the office list, where O is selected.
        /// </summary>
        void loadGrouplist(CompanyInfoModel dataInfo)
        {
            if (dataInfo.grouplist != null && dataInfo.grouplist.Count > 2)
            {
                cbprovince.SelectedValue = dataInfo.grouplist[2].groupId;
                string provinceCode = dataInfo.grouplist[2].groupId;
                if (cbprovince.SelectedValue != null)
                {
                    provinceCode = cbprovince.SelectedValue.ToString();
                }
                var provinceList = CommonBLL.GetProvince(provinceCode, "");
                if (provinceList == null)
                {
                    // A null lookup returns before the lower level and the tax type are restored.
                    return;
                }
                if (provinceList.ERROR.Equals("1"))
                {
                    List<TaxInfo> taxInfors = provinceList.List;
                    cbcity.ItemsSource = taxInfors;
                    cbcity.DisplayMemberPath = "groupName";
                    cbcity.SelectedValuePath = "groupId";
                    cbcity.SelectedIndex = 0;
                }
            }
            if (dataInfo.grouplist != null && dataInfo.grouplist.Count > 1)
            {
                cbcity.SelectedValue = dataInfo.grouplist[1].groupId;
                string provinceCode = dataInfo.grouplist[1].groupId;
                if (cbcity.SelectedValue != null)
                {
                    provinceCode = cbcity.SelectedValue.ToString();
                }
                var provinceList = CommonBLL.GetProvince(provinceCode, "");
                if (provinceList == null)
                {
                    // A null lookup returns before the tax office and the tax type are selected.
                    return;
                }
                if (provinceList.ERROR.Equals("1"))
                {
                    List<TaxInfo> taxInfors = provinceList.List;
                    cbTaxOffice.ItemsSource = taxInfors;
                    cbTaxOffice.DisplayMemberPath = "groupName";
                    cbTaxOffice.SelectedValuePath = "groupId";
                }
                cbTaxOffice.SelectedValue = dataInfo.grouplist[0].groupId;
            }
            cbtaxType.SelectedValue = dataInfo.orgType;
        }
    }
}
