/*
 * Loads a plugin assembly from the application base directory and creates an instance of a named
 * class. It checks first that the class implements an interface with the given name. Every failure
 * ends as a null return, and exceptions are also logged.
 */
using System;
using System.IO;
using System.Reflection;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 程序集帮助类：主程序按名称加载插件
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// 从程序目录加载程序集 dllName（可不带 .dll），创建类 className 的实例；该类须实现名为 interfaceName 的接口，否则返回 null
        /// </summary>
        public static object GetClassAssembly(string dllName, string className, string interfaceName)
        {
            try
            {
                // "Plugin" becomes "Plugin.dll", while "Plugin.DLL" is kept as it is because the
                // check ignores case.
                string fileName = dllName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? dllName : dllName + ".dll";
                Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
                // GetType needs the namespace-qualified class name and returns null when no type
                // matches.
                Type type = assembly.GetType(className);
                if (type == null || type.GetInterface(interfaceName) == null)
                {
                    return null;
                }
                // This needs a public parameterless constructor; if there is none, the exception
                // goes to the catch below.
                return Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("加载插件" + dllName + "/" + className + "失败", ex);
                return null;
            }
        }
    }
}
