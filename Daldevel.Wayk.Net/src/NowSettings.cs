/*
 * Wraps a native settings object. Each property forwards to a NativeNow getter or setter, passing
 * this object as the handle. Strings go in as temporary UTF-8 copies through NativeUtf8String and
 * come back through WaykMarshaller.GetUtf8String. A static field holds a shared instance: Instance
 * creates it lazily, and New(argv) replaces it when arguments are given. Clone, Refresh and the
 * file methods act on the native object and return its results unchanged, while Dispose frees the
 * native settings before base disposal.
 */
namespace Daldevel.Wayk.Net
{
    using System;
    using System.Runtime.InteropServices;
    using Daldevel.Wayk.Native;

    public class NowSettings : NowObject
    {
        /// <summary>
        /// Set lazily by Instance and overwritten by New when argv is non-empty; an empty argv
        /// leaves it unchanged.
        /// </summary>
        static NowSettings instance;

        /// <summary>
        /// On first read with no instance stored, creates default settings. After New(argv) with
        /// arguments, it returns that object instead.
        /// </summary>
        public static NowSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NowSettings();
                }

                return instance;
            }
        }

        /// <summary>
        /// Builds settings from command-line style arguments. An empty argv returns a fresh default
        /// object without touching the shared instance. Otherwise the result is also stored as
        /// Instance and returned through the field. A null argv throws when Length is read.
        /// </summary>
        public static NowSettings New(string[] argv)
        {
            if (argv.Length == 0)
            {
                return new NowSettings();
            }

            // One extra slot stays IntPtr.Zero, so the array ends with a null pointer. For
            // example, two arguments give three slots: two string pointers, then zero.
            var argvPtrs = new IntPtr[argv.Length + 1];

            // Each argument is copied to native UTF-8 memory, and the pointer array is pinned.
            try
            {
                for (int i = 0; i < argv.Length; i++)
                {
                    argvPtrs[i] = Marshal.StringToCoTaskMemUTF8(argv[i]);
                }

                unsafe
                {
                    // The pinned address is only valid inside this block, and the strings are
                    // freed right after it, so the native constructor must copy whatever it keeps.
                    fixed (IntPtr* nativeArgVPtr = argvPtrs)
                    {
                        instance = new NowSettings(argv.Length, new IntPtr(nativeArgVPtr));
                    }
                }
            }
            finally
            {
                // Walks every slot, including the zero terminator and any slots not yet filled if
                // a conversion threw. FreeCoTaskMem ignores IntPtr.Zero, so those slots are
                // harmless.
                foreach (var ptr in argvPtrs)
                {
                    Marshal.FreeCoTaskMem(ptr);
                }
            }

            return instance;
        }

        /// <summary>
        /// Default settings: passes a count of zero and a null argument pointer to the native
        /// constructor.
        /// </summary>
        public NowSettings()
            : base(NativeNow.NowSettings_New(0, IntPtr.Zero))
        {
        }

        /// <summary>
        /// Used only by New, with a pinned pointer array that is valid just for the duration of
        /// this call.
        /// </summary>
        NowSettings(int argc, IntPtr argv)
            : base(NativeNow.NowSettings_New(argc, argv))
        {
        }

        /// <summary>
        /// Wraps an existing native handle without creating a new one; Clone relies on this.
        /// </summary>
        NowSettings(IntPtr ctx)
            : base(ctx)
        {
        }

        public string DenUrl
        {
            get
            {
                // The native string pointer is read into a managed string. The other string
                // getters below follow the same pattern.
                var strPtr = NativeNow.NowSettings_GetDenUrl(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                // The UTF-8 copy is released when the setter returns, so the native setter must
                // copy the text. Every string setter here works this way.
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetDenUrl(this, strPtr);
            }
        }

        public bool DenEnabled
        {
            get
            {
                return NativeNow.NowSettings_GetDenEnabled(this);
            }

            set
            {
                NativeNow.NowSettings_SetDenEnabled(this, value);
            }
        }

        /// <summary>
        /// Write-only: there is no getter, so the current value can't be read back through this
        /// wrapper.
        /// </summary>
        public bool AutomatedMode
        {
            set
            {
                NativeNow.NowSettings_SetAutomatedMode(this, value);
            }
        }

        public bool CrashReporterEnabled
        {
            get
            {
                return NativeNow.NowSettings_GetCrashReporterEnabled(this);
            }

            set
            {
                NativeNow.NowSettings_SetCrashReporterEnabled(this, value);
            }
        }

        public bool CrashReporterAutoUpload
        {
            get
            {
                return NativeNow.NowSettings_GetCrashReporterAutoUpload(this);
            }

            set
            {
                NativeNow.NowSettings_SetCrashReporterAutoUpload(this, value);
            }
        }

        /// <summary>
        /// Read-only. A native value with no matching KeyCombination member is still cast, not
        /// rejected, and shows up as an unnamed enum value.
        /// </summary>
        public KeyCombination KeyCombinations
        {
            get
            {
                return (KeyCombination)NativeNow.NowSettings_GetApplyKeyCombinations(this);
            }
        }

        public uint TargetPort
        {
            get
            {
                return NativeNow.NowSettings_GetTargetPort(this);
            }

            set
            {
                NativeNow.NowSettings_SetTargetPort(this, value);
            }
        }

        public string TargetHostname
        {
            get
            {
                var strPtr = NativeNow.NowSettings_GetTargetHostname(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetTargetHostname(this, strPtr);
            }
        }

        public string TargetID
        {
            get
            {
                var strPtr = NativeNow.NowSettings_GetTargetId(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetTargetId(this, strPtr);
            }
        }

        public string TargetUsername
        {
            get
            {
                var strPtr = NativeNow.NowSettings_GetTargetUsername(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetTargetUsername(this, strPtr);
            }
        }

        public string TargetPassword
        {
            get
            {
                var strPtr = NativeNow.NowSettings_GetTargetPassword(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetTargetPassword(this, strPtr);
            }
        }

        public bool RecordingEnabled
        {
            get
            {
                return NativeNow.NowSettings_GetRecordingEnabled(this);
            }

            set
            {
                NativeNow.NowSettings_SetRecordingEnabled(this, value);
            }
        }

        public uint RecordingFrameRate
        {
            get
            {
                return NativeNow.NowSettings_GetRecordingFrameRate(this);
            }

            set
            {
                NativeNow.NowSettings_SetRecordingFrameRate(this, value);
            }
        }

        public string RecordingPath
        {
            get
            {
                var strPtr = NativeNow.NowSettings_GetRecordingPath(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetRecordingPath(this, strPtr);
            }
        }

        public string RegistrationSerial
        {
            get
            {
                var serialPtr = NativeNow.NowSettings_GetRegistrationSerial(this);
                return WaykMarshaller.GetUtf8String(serialPtr);
            }

            set
            {
                using var serialPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetRegistrationSerial(this, serialPtr);
            }
        }

        public uint RecordingVideoQuality
        {
            get
            {
                return NativeNow.NowSettings_GetRecordingVideoQuality(this);
            }

            set
            {
                NativeNow.NowSettings_SetRecordingVideoQuality(this, value);
            }
        }

        /// <summary>
        /// Passed through as NowQualityMode with no cast, unlike ScalingMode, which goes through
        /// uint.
        /// </summary>
        public NowQualityMode QualityMode
        {
            get
            {
                return NativeNow.NowSettings_GetQualityMode(this);
            }

            set
            {
                NativeNow.NowSettings_SetQualityMode(this, value);
            }
        }

        public uint LoggingLevel
        {
            get
            {
                // The key is built with nameof, so renaming this property changes which setting is
                // looked up.
                using var key = (NativeUtf8String)nameof(LoggingLevel);
                // When no stored value exists under that key, this returns 6 and skips the native
                // getter entirely.
                return NativeNow.NowSettings_HasValue(this, key) ? NativeNow.NowSettings_GetLoggingLevel(this) : 6u;
            }

            set
            {
                NativeNow.NowSettings_SetLoggingLevel(this, value);
            }
        }

        public string LoggingFilter
        {
            get
            {
                var strPtr = NativeNow.NowSettings_GetLoggingFilter(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetLoggingFilter(this, strPtr);
            }
        }

        /// <summary>
        /// The getter returns a name string, while the setter stores a language id.
        /// </summary>
        public string Language
        {
            get
            {
                var languagePtr = NativeNow.NowSettings_GetLanguage(this);
                return WaykMarshaller.GetUtf8String(languagePtr);
            }

            set
            {
                using var namePtr = (NativeUtf8String)value;
                // The given name is translated to an id by the native lookup, and whatever it
                // returns is cast to NowLanguageId before it is stored.
                var langId = (NowLanguageId)NativeNow.NowSettings_GetLanguageIdFromName(namePtr);
                NativeNow.NowSettings_SetLanguageId(this, langId);
            }
        }

        public bool DisableWallpaper
        {
            get
            {
                return NativeNow.NowSettings_GetDisableWallpaper(this);
            }

            set
            {
                NativeNow.NowSettings_SetDisableWallpaper(this, value);
            }
        }

        public bool DisableFullWindowDrag
        {
            get
            {
                return NativeNow.NowSettings_GetDisableFullWindowDrag(this);
            }

            set
            {
                NativeNow.NowSettings_SetDisableFullWindowDrag(this, value);
            }
        }

        public bool DisableMenuAnimation
        {
            get
            {
                return NativeNow.NowSettings_GetDisableMenuAnimations(this);
            }

            set
            {
                NativeNow.NowSettings_SetDisableMenuAnimations(this, value);
            }
        }

        public NowLoginSessionType PreferredLoginSessionType
        {
            get
            {
                return NativeNow.NowSettings_GetPreferredLoginSessionType(this);
            }

            set
            {
                NativeNow.NowSettings_SetPreferredLoginSessionType(this, value);
            }
        }

        public uint DesktopWidth
        {
            get
            {
                return NativeNow.NowSettings_GetDesktopWidth(this);
            }

            set
            {
                NativeNow.NowSettings_SetDesktopWidth(this, value);
            }
        }

        public uint DesktopHeight
        {
            get
            {
                return NativeNow.NowSettings_GetDesktopHeight(this);
            }

            set
            {
                NativeNow.NowSettings_SetDesktopHeight(this, value);
            }
        }

        public uint MaxFrameRate
        {
            get
            {
                return NativeNow.NowSettings_GetMaxFrameRate(this);
            }

            set
            {
                NativeNow.NowSettings_SetMaxFrameRate(this, value);
            }
        }

        public bool ShareeEnabled
        {
            get
            {
                return NativeNow.NowSettings_GetShareeEnabled(this);
            }

            set
            {
                NativeNow.NowSettings_SetShareeEnabled(this, value);
            }
        }

        /// <summary>
        /// A raw uint rather than CodecId, so callers cast CodecId values (0 to 3) themselves.
        /// </summary>
        public uint PreferredCodecId
        {
            get
            {
                return NativeNow.NowSettings_GetPreferredCodecId(this);
            }

            set
            {
                NativeNow.NowSettings_SetPreferredCodecId(this, value);
            }
        }

        public string FriendlyName
        {
            get
            {
                var namePtr = NativeNow.NowSettings_GetFriendlyName(this);
                return WaykMarshaller.GetUtf8String(namePtr);
            }

            set
            {
                using var namePtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetFriendlyName(this, namePtr);
            }
        }

        public bool VersionCheck
        {
            get
            {
                return NativeNow.NowSettings_GetVersionCheck(this);
            }

            set
            {
                NativeNow.NowSettings_SetVersionCheck(this, value);
            }
        }

        public bool ChatLogEnabled
        {
            get
            {
                return NativeNow.NowSettings_GetChatLogEnabled(this);
            }

            set
            {
                NativeNow.NowSettings_SetChatLogEnabled(this, value);
            }
        }

        public bool AnalyticsEnabled
        {
            get
            {
                return NativeNow.NowSettings_GetAnalyticsEnabled(this);
            }

            set
            {
                NativeNow.NowSettings_SetAnalyticsEnabled(this, value);
            }
        }

        public string FileDownloadPath
        {
            get
            {
                var strPtr = NativeNow.NowSettings_GetFileDownloadPath(this);
                return WaykMarshaller.GetUtf8String(strPtr);
            }

            set
            {
                using var strPtr = (NativeUtf8String)value;
                NativeNow.NowSettings_SetFileDownloadPath(this, strPtr);
            }
        }

        public ScalingMode ScalingMode
        {
            get
            {
                // Stored natively as uint and cast in both directions; an out-of-range native
                // value yields an unnamed ScalingMode.
                return (ScalingMode)NativeNow.NowSettings_GetScalingMode(this);
            }

            set
            {
                NativeNow.NowSettings_SetScalingMode(this, (uint)value);
            }
        }

        /// <summary>
        /// The returned wrapper owns the new native handle, so it needs its own Dispose and is not
        /// the shared Instance.
        /// </summary>
        public NowSettings Clone()
        {
            var cloneCtx = NativeNow.NowSettings_Clone(this);
            return new NowSettings(cloneCtx);
        }

        /// <summary>
        /// The native status code is returned as is; no exception is raised here on failure.
        /// LoadFile and ChainFile report results the same way.
        /// </summary>
        public int WriteFile(string fileName)
        {
            using var namePtr = (NativeUtf8String)fileName;
            return NativeNow.NowSettings_WriteFile(this, namePtr);
        }

        public int LoadFile(string fileName)
        {
            using var namePtr = (NativeUtf8String)fileName;
            return NativeNow.NowSettings_LoadFile(this, namePtr);
        }

        /// <summary>
        /// Returns the native status code unchanged.
        /// </summary>
        public int Refresh()
        {
            return NativeNow.NowSettings_Refresh(this);
        }

        public int ChainFile(string fileName)
        {
            using var namePtr = (NativeUtf8String)fileName;
            return NativeNow.NowSettings_ChainFile(this, namePtr);
        }

        public void EditEnter()
        {
            NativeNow.NowSettings_EditEnter(this);
        }

        public bool EditLeave()
        {
            return NativeNow.NowSettings_EditLeave(this);
        }

        /// <summary>
        /// Same native lookup the LoggingLevel getter uses to decide between the stored value and
        /// its default of 6.
        /// </summary>
        public bool HasValue(string name)
        {
            using var namePtr = (NativeUtf8String)name;
            return NativeNow.NowSettings_HasValue(this, namePtr);
        }

        /// <summary>
        /// Unlike Dispose, skips NowSettings_Free and only runs base disposal.
        /// </summary>
        public void RemoveContext()
        {
            base.Dispose();
        }

        /// <summary>
        /// Frees the native settings while the handle is still held, then runs base disposal. If
        /// this object is the shared Instance, the static field still refers to it afterwards.
        /// </summary>
        public override void Dispose()
        {
            NativeNow.NowSettings_Free(this);
            base.Dispose();
        }
    }
}
