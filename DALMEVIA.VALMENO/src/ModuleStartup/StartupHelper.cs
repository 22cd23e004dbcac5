/*
 * Declares an internal class whose Initialize method and both constructors carry NoInlining, so
 * the JIT keeps each as a separate call.
 */
using System.Runtime.CompilerServices;

namespace ModuleStartup
{
    internal class StartupHelper
    {
        private static bool initialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StartupHelper()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static StartupHelper()
        {
        }
    }
}
