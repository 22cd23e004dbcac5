/*
 * Small network checks for the UI: whether any network is up, which IPv4 address this machine
 * reports for its host name, and a message box for a lost connection.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DALMEVIA.VALMENO.Common.Controls;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 网络帮助类
    /// </summary>
    public static class NetWorkHelper
    {
        /// <summary>
        /// 是否有可用的网络连接
        /// </summary>
        public static bool IsConnectedInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// 本机的 IPv4 地址（证书检测服务在这个地址的 1113 端口监听，客户端也连这个地址）；没有时为 127.0.0.1
        /// </summary>
        public static string GetAddressIP()
        {
            // Takes the first IPv4 address the resolver lists, so with several adapters only one
            // is returned. A host with only IPv6 addresses falls back to loopback.
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName())
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address == null ? IPAddress.Loopback.ToString() : address.ToString();
        }

        /// <summary>
        /// 提示网络未连接
        /// </summary>
        public static void ShowNetDisConnectedTip()
        {
            MessageBoxHelper.Show("网络连接已断开，请检查网络后重试。", "提示");
        }
    }
}
