// Stand-in for Cryp_Ctl.CryptCtl, the tax-disk COM control (a device driver component that cannot
// be had here). It implements 006's _CryptCtl plus the members the project calls, and answers as
// the control does when no tax disk is plugged in: every device call fails with ErrCode/ErrMsg set.
namespace Cryp_Ctl
{
    public class CryptCtl : _CryptCtl
    {
        private const int NoDeviceCode = -1;
        private const string NoDeviceMessage = "未检测到税盘设备";

        public string strResult { get; set; } = "";

        public int ErrCode { get; set; }

        public string ErrMsg { get; set; } = "";

        private void NoDevice()
        {
            strResult = "";
            ErrCode = NoDeviceCode;
            ErrMsg = NoDeviceMessage;
        }

        public void OpenDevice(string strProvider = "", string strContainer = "", int nProvType = 0, string Passwd = "")
        {
            NoDevice();
        }

        public void OpenDeviceEx(string Passwd)
        {
            NoDevice();
        }

        public void CloseDevice()
        {
            NoDevice();
        }

        public void GetCertInfo(string strCert, int certInfoNo)
        {
            NoDevice();
        }

        /// <summary>0: no device is open.</summary>
        public int IsDeviceOpened()
        {
            return 0;
        }

        public int GetDeviceStatus()
        {
            NoDevice();
            return ErrCode;
        }

        public void ClientHello(int flag)
        {
            NoDevice();
        }

        public void ClientAuth(string serverPacket)
        {
            NoDevice();
        }
    }
}
