using System;
using System.Reflection;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 按名称调用对象的方法（插件只需有同名、同参数类型的方法）
    /// </summary>
    public class ReflectionService
    {
        /// <summary>
        /// 调用 obj 的方法 methodName（参数类型 paramTypes），返回其返回值；对象为空或没有该方法时返回 null。
        /// </summary>
        public static object ReflectInvokeMethod(object obj, string methodName, Type[] paramTypes, object[] paramValues)
        {
            if (obj == null)
            {
                return null;
            }
            MethodInfo method = obj.GetType().GetMethod(methodName, paramTypes ?? Type.EmptyTypes);
            if (method == null)
            {
                return null;
            }
            return method.Invoke(obj, paramValues);
        }
    }
}
