/*
 * Describes a plugin list response: each PluginModel gives an id, a name, a class, a title, a URL
 * and a DLL, a numeric type and index, and two text flags.
 */
using System;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class PluginRspModel
    {
        public string status { get; set; }//状态   成功：1 失败：0
        public string message { get; set; }//消息内容  
        public List<PluginModel> data { get; set; }//消息内容  
    }
    [Serializable]
    public class PluginModel
    {
        /// <summary>
        /// pluginID, pluginType and pluginIndex are ints and default to 0 when never set, while
        /// isNeedLogin and CanCloseMainApp are strings.
        /// </summary>
        public int pluginID { get; set; }
        public string pluginName { get; set; }
        public string pluginClass { get; set; }
        public string pluginTitle { get; set; }
        public int pluginType { get; set; }
        public string pluginUrl { get; set; }
        public string pluginDll { get; set; }
        public int pluginIndex { get; set; }
        public string isNeedLogin { get; set; }// 是否需要登录
        public string CanCloseMainApp { get; set; }// 启动时是否允许关闭主界面,1允许关闭，0不允许关闭默认
    }
}
