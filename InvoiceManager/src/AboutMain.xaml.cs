using log4net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// AboutMain.xaml 的交互逻辑
    /// </summary>
    public partial class AboutMain : UserControl
    {

        public AboutMain()
        {
            InitializeComponent();
            // The lookup runs only once here, so the labels are not refreshed while the panel
            // stays open.
            subSoftInfo model = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager");
            subVersion.Text = "V" + model.subVersion;
            string lastFacilitatorName = GlobalManager.instance.GetLastUserInfoConfig("facilitatorName");
            lblcopyrght.Text = lastFacilitatorName;
        }

    }
}
