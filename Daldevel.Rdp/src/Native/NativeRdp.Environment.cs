using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp
{
    /// <summary>
    /// The native process environment, where the engine reads its environment settings with
    /// getenv. The runtime's own Environment keeps a separate copy on Unix, so these go through
    /// libc.
    /// </summary>
    internal static class Environment
    {
        public static long TickCount64 => System.Environment.TickCount64;

        [DllImport("libc", EntryPoint = "getenv")]
        private static extern nint getenv(string name);

        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int setenv(string name, string value, int overwrite);

        [DllImport("libc", EntryPoint = "unsetenv")]
        private static extern int unsetenv(string name);

        internal static string Get(string key) => Marshal.PtrToStringUTF8(getenv(key));

        internal static bool Set(string key, string value, bool overwrite) => setenv(key, value, overwrite ? 1 : 0) == 0;

        internal static bool Unset(string key) => unsetenv(key) == 0;
    }
}
