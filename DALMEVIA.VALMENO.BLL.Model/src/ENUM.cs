namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 单机版的运行模式，为None时为Web模式
    /// </summary>
    public enum AppLocalSetupState
    {
        /// <summary>
        /// 云端模式
        /// </summary>
        APPSTORE = 0,
        /// <summary>
        /// 本地模式
        /// </summary>
        LOCAL = 1,
        /// <summary>
        /// 非单机版，网站模式
        /// </summary>
        NONE = 2,
        /// <summary>
        /// 未安装（本地库中没有记录）
        /// </summary>
        NOSETUP = 3,
        /// <summary>
        /// 本机已安装的第三方应用（记录其程序路径）
        /// </summary>
        Installed = 4,
        /// <summary>
        /// 待安装
        /// </summary>
        ToSetup = 5,
        /// <summary>
        /// 安装成功
        /// </summary>
        Succ = 6,
    }
    /// <summary>
    /// 客户端类型
    /// </summary>
    public enum EnumClient
    {
        Main = 0,
        /// <summary>
        /// Client takes the implicit value 1, one past Main; inserting a member before it would
        /// shift its stored or transmitted value.
        /// </summary>
        Client
    }

    /// <summary>
    /// 消息类型“notice”=提醒，“events”=事件，“message”=他人消息
    /// </summary>
    public enum EnumMessageType
    {
        /// <summary>
        /// The lowercase member names match the type strings in the summary, so parsing by name
        /// depends on this spelling.
        /// </summary>
        notice = 0x0,

        events = 0x1,

        message = 0x2,
    }
    /// <summary>
    /// 登录类型
    /// </summary>
    public enum EnumLoginType
    {
        Personal = 0, //个人登录
        /// <summary>
        /// Manager is implicitly 1.
        /// </summary>
        Manager  //管理员登录
    }
}
