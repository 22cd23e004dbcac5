/*
 * Loads a native library at construction, throwing DllNotFoundException if that fails, and hands
 * out managed delegates for its exports. Every delegate shares the module handle kept in _hLib.
 */
using System;
using System.Runtime.InteropServices;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 动态加载本地DLL并取得其导出函数的委托
    /// </summary>
    public class DllInvoke
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr lib, string funcName);

        private readonly IntPtr _hLib;

        public DllInvoke(string dllPath)
        {
            _hLib = LoadLibrary(dllPath);
            if (_hLib == IntPtr.Zero)
            {
                throw new DllNotFoundException(dllPath);
            }
        }

        /// <summary>
        /// 取得导出函数，t 为与其签名一致的委托类型
        /// </summary>
        public Delegate Invoke(string funcName, Type t)
        {
            // Looks up the export by its exact name. A missing name throws
            // EntryPointNotFoundException rather than returning a null delegate.
            IntPtr api = GetProcAddress(_hLib, funcName);
            if (api == IntPtr.Zero)
            {
                throw new EntryPointNotFoundException(funcName);
            }
            // t must be a delegate type whose signature matches the export. The result is untyped,
            // so the caller casts it before calling.
            return Marshal.GetDelegateForFunctionPointer(api, t);
        }
    }
}
