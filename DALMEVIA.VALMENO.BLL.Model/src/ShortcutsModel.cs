/*
 * Lists shortcuts with a message and a numeric code; each entry holds a name, a program path,
 * command-line arguments and an icon path.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class ShortcutsModel
    {
        /// <summary>
        /// Creating the list here means shortcuts is never null right after construction, so adding
        /// entries needs no null check.
        /// </summary>
        public ShortcutsModel() 
        {
            shortcuts = new List<ShortcutInfo>();
        }
        public string msg { get; set; }
        public int code { get; set; }
        public List<ShortcutInfo> shortcuts { get; set; }
    }
    public class ShortcutInfo
    {
        public string name { get; set; }//名字

        public string path { get; set; }//程序路径

        public string arguments { get; set; }//命令行参数

        public string icon { get; set; }//快捷方式图标路径
    }
}
