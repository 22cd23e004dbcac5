/*
 * Dialog that changes only the enterprise name in the company info object it is given, then
 * submits the whole object; on success it closes with DialogResult true.
 */
using System.Windows;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 修改企业名称：以企业信息页当前的内容提交，只换名称
    /// </summary>
    public partial class ModifyEnterpriseName : Window
    {
        private PostCompanyInfoModel _info;

        public ModifyEnterpriseName(PostCompanyInfoModel info)
        {
            InitializeComponent();
            _info = info;
            txtName.Text = info.NSRMC;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                lblmsg.Text = "请输入企业名称";
                return;
            }
            // The caller's object is changed in place before submitting, so after a failed submit
            // it still holds the new name.
            _info.NSRMC = txtName.Text.Trim();
            var returnInfo = new EnterpriseBLL().AddCompanyInfoModel(_info);
            // Any code other than "00000000" shows the server's message and keeps the dialog open.
            if (returnInfo.returnState.returnCode.Equals("00000000"))
            {
                this.DialogResult = true;
            }
            else
            {
                lblmsg.Text = returnInfo.returnState.returnMessage;
            }
        }
    }
}
