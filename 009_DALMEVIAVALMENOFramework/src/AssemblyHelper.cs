using System;
using System.IO;
using System.Reflection;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 按程序集名与类名创建插件实例
    /// </summary>
    public class AssemblyHelper
    {
        /// <summary>
        /// 从程序目录下的 {assemblyName}.dll 创建类 className 的实例；该类须实现名为 interfaceName 的接口。
        /// 程序集、类不存在或未实现该接口时返回 null。
        /// </summary>
        public static object GetClassAssembly(string assemblyName, string className, string interfaceName)
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".dll");
                if (!File.Exists(path))
                {
                    LogHelper.WriteLog("插件程序集不存在：" + path);
                    return null;
                }
                Assembly assembly = Assembly.LoadFrom(path);
                Type type = assembly.GetType(className);
                if (type == null || type.GetInterface(interfaceName) == null)
                {
                    LogHelper.WriteLog(string.Format("插件类不存在或未实现{0}：{1}", interfaceName, className));
                    return null;
                }
                return Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("加载插件" + assemblyName + "," + className, ex);
                return null;
            }
        }
    }
}
