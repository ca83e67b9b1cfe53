/*
 * Static pass-throughs to the native analytics module: Init takes the settings, Release tears it
 * down, and Flush returns the native result.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowAnalytics {
        public static void Init(NowSettings settings) {
            NativeNow.NowAnalytics_Init(settings);
        }

        public static void Release() {
            NativeNow.NowAnalytics_Release();
        }

        public static int Flush() {
            return NativeNow.NowAnalytics_Flush();
        }
    }
}
