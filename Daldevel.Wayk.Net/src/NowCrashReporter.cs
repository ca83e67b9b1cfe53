/*
 * Starts the native crash reporter with a handler path, a diagnostic path and an auto-upload flag.
 * Both paths exist as UTF-8 only during the call, and the native result is returned unchanged.
 */
using Daldevel.Wayk.Native;


namespace Daldevel.Wayk.Net {
    public class NowCrashReporter {
        public static int Init(string handlerPath, string diagnosticPath, bool autoupload) {
            using (NativeUtf8String nativeHandlerPath = handlerPath) {
                using (NativeUtf8String nativeDiagnosticPath = diagnosticPath) {
                    return NativeNow.NowCrashReporter_Init(nativeHandlerPath, nativeDiagnosticPath, autoupload);
                }
            }
        }
    }
}
