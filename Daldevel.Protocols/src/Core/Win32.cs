using System.ComponentModel;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Text of Windows error codes for log messages.
    /// </summary>
    internal static class Win32
    {
        public static string GetError(int code)
        {
            return $"0x{code:x8} {new Win32Exception(code).Message}";
        }

        public static string GetError(uint code)
        {
            return GetError(unchecked((int)code));
        }
    }
}
