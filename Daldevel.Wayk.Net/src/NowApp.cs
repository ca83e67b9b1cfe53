/*
 * Exposes the process-wide native app object through a singleton created on first use. Path and
 * file properties query native code on every read and convert the returned UTF-8 pointer to a
 * string, while the license token wrapper is created once and cached. Dispose releases the native
 * app and clears the singleton, so the next read of Instance builds a new wrapper from NowApp_Get.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowApp : NowObject {
        public static NowApp Instance => instance ?? (instance = new NowApp());

        private static NowApp instance = null;

        private IntPtr bookmarkPath => NativeNow.NowApp_GetBookmarkPath(this);

        private IntPtr logPath => NativeNow.NowApp_GetLogPath(this);

        private IntPtr logFile => NativeNow.NowApp_GetLogFile(this);

        private IntPtr configFile => NativeNow.NowApp_GetConfigFile(this);

        private IntPtr registrationSerial => NativeNow.NowApp_GetRegistrationSerial(this);

        private IntPtr languagePath => NativeNow.NowApp_GetLanguagePath(this);

        private IntPtr dataPath => NativeNow.NowApp_GetDataPath(this);

        private IntPtr updatePath => NativeNow.NowApp_GetUpdatePath(this);

        private IntPtr diagnosticsPath => NativeNow.NowApp_GetDiagnosticsPath(this);

        public String BookmarkPath => WaykMarshaller.GetUtf8String(bookmarkPath);

        public NowLicenseToken LicenseToken => licenseToken ?? (licenseToken = new NowLicenseToken(NativeNow.NowApp_GetLicenseToken(this)));

        public String LogPath => WaykMarshaller.GetUtf8String(logPath);

        public String LogFile => WaykMarshaller.GetUtf8String(logFile);

        public String ConfigFile => WaykMarshaller.GetUtf8String(configFile);

        public String RegistrationSerial => WaykMarshaller.GetUtf8String(registrationSerial);

        public String LanguagePath => WaykMarshaller.GetUtf8String(languagePath);

        /// <summary>
        /// Raw pointer to the native language path, for callers that pass it on to native code
        /// without making a string copy.
        /// </summary>
        public IntPtr LanguagePathPtr => languagePath;

        public String DataPath => WaykMarshaller.GetUtf8String(dataPath);

        public String UpdatePath => WaykMarshaller.GetUtf8String(updatePath);

        public String DiagnosticsPath => WaykMarshaller.GetUtf8String(diagnosticsPath);

        public bool IsEnterpriseEdition => NativeNow.NowApp_IsEnterpriseVersion(this);

        public string DownloadPath {
            get => WaykMarshaller.GetUtf8String(NativeNow.NowApp_GetDownloadPath(this));
            set {
                using(var valueNative = (NativeUtf8String)value) {
                    NativeNow.NowApp_SetDownloadPath(this, valueNative);
                }
            }
        }

        /// <summary>
        /// Unlike LicenseToken this is not cached: each read builds a new wrapper, or returns null
        /// when native code reports no license.
        /// </summary>
        public NowLicense License {
            get {
                var ptr = NativeNow.NowApp_GetLicense(this);
                if (ptr == IntPtr.Zero) {
                    return null;
                } else {
                    return new NowLicense(ptr);
                }
            }
        }

        NowLicenseToken licenseToken = null;

        NowApp() : base(NativeNow.NowApp_Get()) {
        }

        public void LoadLicense() {
            NativeNow.NowApp_LoadLicense(this);
        }

        /// <summary>
        /// Base cleanup runs before the native app is released. The static field is cleared only
        /// when it still refers to this object, so disposing an older wrapper leaves a newer
        /// singleton in place.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            NativeNow.NowApp_Release();
            if (instance == this) instance = null;
        }

        /// <summary>
        /// The native log path and log file pointers go straight from NowApp to NowLog_Init; only
        /// the filter is encoded, and a null filter becomes a zero pointer.
        /// </summary>
        public void InitLog(uint loggingLevel, string filter) {
            using (var nameNative = (NativeUtf8String)filter) {
                NativeNow.NowLog_Init(loggingLevel, nameNative, logPath, logFile);
            }
        }
    }
}
