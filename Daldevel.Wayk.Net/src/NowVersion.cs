/*
 * Each read calls native code. Path returns the patch number.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowVersion
    {
        public static byte Major => NativeNow.NowVersion_GetMajor();
        public static byte Minor => NativeNow.NowVersion_GetMinor();
        public static byte Path => NativeNow.NowVersion_GetPatch();
    }
}
