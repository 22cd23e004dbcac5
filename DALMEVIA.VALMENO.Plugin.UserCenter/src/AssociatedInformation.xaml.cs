/*
 * A user control that shows one organization's taxpayer number and name, and lists its associated
 * personal accounts. The constructor loads both through EnterpriseBLL. The taxpayer and
 * organization ids captured there are shared by both click handlers. Clicking a text block
 * switches the host tab control to its first tab and puts an EnterpriseDetails view into the host
 * grid. The cancel-association handler asks for confirmation and submits the request. On success
 * it reloads the list and tells the main UI to refresh.
 */
#pragma warning disable 1591

namespace DALMEVIA.VALMENO.Plugin {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Input;
    using System.Collections.Generic;
    using DALMEVIA.VALMENO.BLL.Model;
    using DALMEVIA.VALMENO.BLL.Common;
    using DALMEVIA.VALMENO.Common.Controls;
    
    
    /// <summary>
    /// AssociatedInformation
    /// </summary>
    public partial class AssociatedInformation : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        private System.Windows.Controls.Grid _dgEnterprise;
        private string _taxpayerId;
        private string _orgId;
        private System.Windows.Controls.UserControl _main;
        private System.Windows.Controls.TabControl _tab;
        private EnterpriseBLL bll = new EnterpriseBLL();

        public AssociatedInformation(UserControl main, Grid dgEnterprise, string taxpayerId, string orgId,
                                     TabControl tb) {
            InitializeComponent();
            _main = main;
            _dgEnterprise = dgEnterprise;
            _taxpayerId = taxpayerId;
            _orgId = orgId;
            _tab = tb;
            
            // If GetUserOrg returns null, the two labels keep their XAML text, but the personnel
            // list still loads.
            CompanyInfoModel company = bll.GetUserOrg(taxpayerId, orgId);
            if (company != null) {
                lblNsrsbh.Text = company.nsrsbh;
                lblOrgName.Text = company.orgName;
            }

            List<uInfoList> ls = bll.GetOrganizationPersonal(taxpayerId, orgId);

            dataGrid.ItemsSource = ls;
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            _tab.SelectedIndex = 0;
            // Clearing first leaves the new details view as the host grid's only child instead of
            // stacking it on earlier content.
            _dgEnterprise.Children.Clear();

            EnterpriseDetails edt = new EnterpriseDetails(_taxpayerId,_orgId);
            _dgEnterprise.Children.Add(edt);
        }

        private void txtCancelAssociation_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            TextBlock block = ((TextBlock) sender);
            string taxpayerId = _taxpayerId;
            string orgId = _orgId;
            // The person to unlink is read from the clicked block's Uid, so each row's cancel text
            // block must carry that person's id there.
            string uid = block.Uid.ToString();

            if (MessageBoxHelper.Show("您确定要取消关联？", "取消关联", MessageBoxButton.OKCancel, 347, 187)) {
                UserBLL userBll = new UserBLL();
                CancelAssociation ca = new CancelAssociation() {
                    NSRSBH = taxpayerId,
                    ORGID = orgId,
                    PERSONALID = uid
                };
                // Only an exact match of this return code reloads the grid and refreshes the host.
                // Any other code leaves the UI as it was, with no message.
                if (userBll.CancelAssociation(ca).returnState.returnCode.Equals("00000000")) {
                    // Nulling ItemsSource first makes the grid drop its old rows before the
                    // freshly fetched list is bound.
                    dataGrid.ItemsSource = null;
                    List<uInfoList> ls2 = bll.GetOrganizationPersonal(_taxpayerId, _orgId);
                    dataGrid.ItemsSource = ls2;

                    //和主界面交互
                    ((PluginMainUI)_main).Refresh(1);
                }
            }
        }
    }
}

#pragma warning restore 1591
