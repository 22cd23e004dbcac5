/*
 * Shared vocabulary for the client's windows and processes. AppState and ResultTypeEnum describe
 * an app's install state and an operation's outcome. COPYDATASTRUCT mirrors the Win32 layout sent
 * with WM_COPYDATA, and MessageType numbers the window messages exchanged between windows. Most
 * custom messages are offsets from WM_USER, so a sender and a receiver only agree while both use
 * these same numbers.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// Normal is the first member, so a default or uninitialised AppState reads as Normal.
    /// </summary>
    public enum AppState
    {
        Normal,
        Working,
        WorkComplete,
    }
    /// <summary>
    /// Field order and types follow the Win32 COPYDATASTRUCT, which lets it be marshaled as the
    /// lParam of a WM_COPYDATA message.
    /// </summary>
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        /// <summary>
        /// Byte length of the data at lpData, set by the sender; for a marshaled string it counts
        /// ANSI bytes, not .NET characters.
        /// </summary>
        public int cbData;
        /// <summary>
        /// Marshaled as a pointer to a null-terminated ANSI string, so characters the system code
        /// page cannot represent do not survive the trip.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
    public enum ResultTypeEnum
    {
        /// <summary>
        /// Error is 0, so default(ResultTypeEnum) and an unset field mean Error, not OK.
        /// </summary>
        Error = 0,
        OK = 1,
        UrlError = 2,
        MD5Error = 3,
        NetError = 4,

    };
    /// <summary>  
    /// 消息类型  
    /// </summary> 
    public enum MessageType {
        WM_KEYDOWN=0x100,
        WM_COPYDATA = 0x004A,
        WM_DISPLAYCHANGE= 0X7E ,
        /// <summary>
        /// WM_USER is 0x0400, so WM_SHOWNOTIFYWINDOW is 0x0401 and WM_USERLOGOUT (WM_USER + 54) is
        /// 0x0436.
        /// </summary>
        WM_USER = 0x0400 + 0,
        WM_SHOWMAINWINDOW = 0x907B,
        WM_SHOWNOTIFYWINDOW = WM_USER + 1,
        WM_SHOWLARGENOTIFYWINDOW = WM_USER + 2,
        WM_OPENLINKWITHSYSTEMBROWSER = WM_USER + 3,
        WM_OPENAPPLICATION = WM_USER + 4,
        WM_OPENLINKWITHZXTBROWSER = WM_USER + 5,
        WM_INSTALLAPP = WM_USER + 6,
        WM_UPGRADEAPP = WM_USER + 7,
        WM_OPENEXE = WM_USER + 8,
        WM_UNINSTALLAPP = WM_USER + 9,
        WM_FLOATINGWINDOWCLICK = WM_USER + 10,
        WM_INSTALLEXECOMPLETE = WM_USER + 11,
        WM_INDIVDUALUSERLOGIN = WM_USER + 12,
        WM_INDIVDUALUSERREG = WM_USER + 13,
        WM_QUITLOGIN = WM_USER + 14,
        WM_JUMPTOPLUGIN = WM_USER + 15,
        WM_SHOWNOTICE = WM_USER + 16,
        WM_REFRESHJWT = WM_USER + 17,
        WM_POSTH5MESSAGE = WM_USER + 18,
        WM_SETWINDOWCONVER = WM_USER + 19,
        WM_UNSETWINDOWCONVER = WM_USER + 20,
        WM_UPDATESCORES = WM_USER + 21,
        WM_JUMPTOLOGIN = WM_USER + 22,
        WM_INDIVDUALUSERLOGINCALLBACK = WM_USER + 23,
        WM_SHOWALERTWINDOW = WM_USER + 24,
        WM_OPENAPPCALLBACK = WM_USER + 25,
        WM_REINIT = WM_USER + 26,
        WM_CLOSEFLOATINGWINDOW = WM_USER + 27,
        WM_CEFLOADCOMPLETE = WM_USER + 28,
        WM_SWITCHTABBACK = WM_USER + 29,
        WM_OPENPRODUCT = WM_USER + 30,
        WM_OPENCMD = WM_USER + 31,

        /// <summary>
        /// Shares WM_USER + 32 with WM_CLOSECEFWINDOW, just as WM_CLOSEWINDOWCORNER shares WM_USER
        /// + 33 with WM_OPENCEFWINDOW, so a receiver sees one number for each pair.
        /// </summary>
        WM_CLOSEWINDOWCENTER= WM_USER + 32,
        WM_CLOSEWINDOWCORNER = WM_USER + 33,
        WM_CLOSE = 0x10,
        WM_CLOSECEFWINDOW = WM_USER + 32,
        WM_OPENCEFWINDOW = WM_USER + 33,
        WM_SHOWFULLSCREENCOVER = WM_USER + 34,
        WM_HIDEFULLSCREENCOVER = WM_USER + 35,
        WM_SETMAXSIZE = WM_USER + 37,
        WM_SETMINSIZE = WM_USER + 38,
        WM_SETNORMALSIZE = WM_USER + 39,

        WM_JUMPTOREGISTER = WM_USER + 40,/*跳转到注册页面*/
        WM_JUMPTOPAGE = WM_USER + 41,/*跳转到当前client的页面*/
        WM_SETLOGINED = WM_USER + 42,/*设置client已登录状态*/
        WM_SETUNLOGIN = WM_USER + 43,/*设置client未登录状态*/
        WM_UPDATEUSERINFO = WM_USER + 44,/*更新个人中心的用户信息*/
        WM_SETJWT = WM_USER + 45,/*设置token给h5窗口*/
        WM_SHOWCLOSE= WM_USER + 46,/*显示关闭按钮*/
        // 主窗体（007）WndProc 处理的消息
        WM_SETCEFWINDOWHEADER = WM_USER + 47,/*设置cef弹窗的标题栏（窗口ID▓是否显示▓标题）*/
        WM_UPDATEAPP = WM_USER + 48,/*安装应用*/
        WM_NOTIFYLOGOUT = WM_USER + 49,/*通知退出登录*/
        WM_CHANGEMAINPAGE = WM_USER + 50,/*切换主界面标签*/
        WM_NEWLOGIN = WM_USER + 51,/*打开登录页*/
        WM_REFLUSHJWT = WM_USER + 52,/*按参数刷新jwt*/
        WM_GETFOCUSWINDOW = WM_USER + 53,/*隐藏个人信息浮窗*/
        WM_USERLOGOUT = WM_USER + 54,/*用户退出登录*/
        // 004、005 发出的同一消息的另一名称
        MqMain_Refresh_Req = WM_REFLUSHJWT,
        MSG_SHOWEXBROWSER = WM_OPENLINKWITHSYSTEMBROWSER,
        MSG_NEWBROWSER = WM_OPENLINKWITHZXTBROWSER,
        MSG_DESKTOP_SHOW_NOTIFIAL_WINDOW = WM_SHOWNOTIFYWINDOW,
        MSG_DESKTOP_SHOW_LARGE_NOTIAL_WINDOW = WM_SHOWLARGENOTIFYWINDOW,
    };
}
