/*
 * An object built on a zero handle. Parse passes a zero handle and the URL as UTF-8 to native
 * code, and returns the native boolean.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk NOW_URL_PROTOCOL
    /// </summary>
    public class NowUrlProtocol : NowObject
    {
        public NowUrlProtocol() : base(System.IntPtr.Zero)
        {
        }

        public bool Parse(string url)
        {
            using (NativeUtf8String urlUtf8 = url)
            {
                return NativeNow.NowUrlProtocol_Parse(System.IntPtr.Zero, urlUtf8);
            }
        }
    }
}
