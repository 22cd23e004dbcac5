using System;
using System.Reflection;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 反射调用：主程序调用插件上不在 IPlugin 中的方法（RunJS、LoadUrl、CloseBrowser 等）
    /// </summary>
    public static class ReflectionService
    {
        /// <summary>
        /// 调用 obj 上参数类型为 paramTypes 的公共实例方法 methodName，返回其结果；obj 为 null（导航没有的插件）或没有这个方法时返回 null
        /// </summary>
        public static object ReflectInvokeMethod(object obj, string methodName, Type[] paramTypes, object[] paramValues)
        {
            if (obj == null)
            {
                return null;
            }
            MethodInfo method = obj.GetType().GetMethod(methodName, paramTypes);
            if (method == null)
            {
                return null;
            }
            return method.Invoke(obj, paramValues);
        }
    }
}
