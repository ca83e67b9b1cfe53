/*
 * Exposes string-valued entries of the native FreeRDP settings block as read-write properties of
 * NativeRdp, one property per setting, in alphabetical order. Every accessor first turns a literal
 * setting name into a native key with GetKeyForName and throws if that key is negative, then
 * fetches the settings pointer from Ffi.GetSettings(Handle). Getters pass that pointer and key to
 * GetString and return its result unchanged, and setters pass them with the new value to
 * SetString. When SetString reports success, the setter raises OnSettingChanged with the matching
 * Settings member, so listeners learn only of writes that succeeded, never of reads.
 */
using System;
using System.Collections.Concurrent;

#pragma warning disable 1591

namespace Daldevel.Rdp.Native {
public partial class NativeRdp : IDisposable {
    /// <summary>
    /// Serves as the pattern every property below repeats: the literal key name, the exception text
    /// and the Settings member in the setter must all name the same setting, or a write would
    /// report a different setting to listeners than the one it changed.
    /// </summary>
    public string KerberosStartTime {
        get {
            // The key is looked up by name on every read rather than cached, so each read costs
            // one GetKeyForName call, one settings fetch and one GetString call.
            IntPtr key = GetKeyForName("FreeRDP_KerberosStartTime");
            // A negative key means the name is unknown to the native side. IntPtr.ToInt64
            // sign-extends, so a 32-bit -1 (0xFFFFFFFF) still compares as -1 here and throws,
            // while a key of 0 passes as valid.
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_KerberosStartTime not found");
            }
            // The settings pointer is fetched only after the key check, so an unknown name throws
            // without touching the native settings at all.
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_KerberosStartTime");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_KerberosStartTime not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // SetString returns whether the write took effect; the value is passed on exactly as
            // given, with no null or empty-string check in this accessor.
            var res = SetString(settings, key, value);
                if (res)
                {
                    // Raised synchronously after SetString has returned, with this instance as
                    // sender; with no subscribers the null-conditional call does nothing and the
                    // setter simply returns.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosStartTime);
                }
        }
    }
    public string KeyboardPipeName {
        get {
            IntPtr key = GetKeyForName("FreeRDP_KeyboardPipeName");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_KeyboardPipeName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            // The setter repeats the lookup instead of sharing it with the getter, so setting
            // KeyboardPipeName and then reading it back performs two GetKeyForName calls for the
            // same name.
            IntPtr key = GetKeyForName("FreeRDP_KeyboardPipeName");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_KeyboardPipeName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // If a handler throws, the exception leaves this setter after SetString has
                    // already stored the pipe name, so the caller sees a failure for a write that
                    // did take effect.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardPipeName);
                }
        }
    }
    public string KeyboardRemappingList {
        get {
            IntPtr key = GetKeyForName("FreeRDP_KeyboardRemappingList");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_KeyboardRemappingList not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_KeyboardRemappingList");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_KeyboardRemappingList not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // No comparison with the previous value is made: assigning the same remapping
                    // list twice raises OnSettingChanged twice, as long as SetString returns true
                    // both times.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardRemappingList);
                }
        }
    }
    public string NtlmSamFile {
        get {
            IntPtr key = GetKeyForName("FreeRDP_NtlmSamFile");
            if(key.ToInt64() < 0)
            {
                // The exception is a plain System.Exception carrying only the key name, so callers
                // can tell this failure apart from others only by its message text, for example
                // "key FreeRDP_NtlmSamFile not found".
                throw new Exception("key FreeRDP_NtlmSamFile not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_NtlmSamFile");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_NtlmSamFile not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_NtlmSamFile);
                }
        }
    }
    public string Password {
        get {
            IntPtr key = GetKeyForName("FreeRDP_Password");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_Password not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // The password is read through the same GetString path as every other setting here;
            // this getter applies no masking or special handling of its own.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_Password");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_Password not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // Listeners receive only Settings.FreeRDP_Password, not the new value; a
                    // handler that needs the value must read the property back, which repeats the
                    // lookup and goes through GetString.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_Password);
                }
        }
    }
    public string PasswordHash {
        get {
            IntPtr key = GetKeyForName("FreeRDP_PasswordHash");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PasswordHash not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_PasswordHash");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PasswordHash not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                // When res is false the setter neither throws nor raises the event, so the only
                // ways a caller can confirm that PasswordHash was stored are to read it back or to
                // watch for the event.
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PasswordHash);
                }
        }
    }
    public string Pkcs11Module {
        get {
            IntPtr key = GetKeyForName("FreeRDP_Pkcs11Module");
            if(key.ToInt64() < 0)
            {
                // Because the getter itself throws on a missing key, code that walks all public
                // properties by reflection, such as a serializer or a debugger view, will surface
                // this exception for Pkcs11Module if the native side lacks the name.
                throw new Exception("key FreeRDP_Pkcs11Module not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_Pkcs11Module");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_Pkcs11Module not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_Pkcs11Module);
                }
        }
    }
    public string PkinitAnchors {
        get {
            IntPtr key = GetKeyForName("FreeRDP_PkinitAnchors");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PkinitAnchors not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            // The key is resolved from this literal string, not from the property name, so
            // renaming PkinitAnchors in C# leaves the native setting it reaches unchanged; only
            // editing the string changes that.
            IntPtr key = GetKeyForName("FreeRDP_PkinitAnchors");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PkinitAnchors not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PkinitAnchors);
                }
        }
    }
    public string PlayRemoteFxFile {
        get {
            IntPtr key = GetKeyForName("FreeRDP_PlayRemoteFxFile");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PlayRemoteFxFile not found");
            }
            // Ffi.GetSettings(Handle) is called on each access rather than stored, so every read
            // or write uses whatever settings pointer Handle yields at that moment.
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_PlayRemoteFxFile");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PlayRemoteFxFile not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PlayRemoteFxFile);
                }
        }
    }
    public string PreconnectionBlob {
        get {
            IntPtr key = GetKeyForName("FreeRDP_PreconnectionBlob");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PreconnectionBlob not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // Whatever GetString produces for this key, including null if it returns null, is
            // passed straight back to the caller; no conversion or default value is applied here.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_PreconnectionBlob");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_PreconnectionBlob not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PreconnectionBlob);
                }
        }
    }
    public string ProxyHostname {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ProxyHostname");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ProxyHostname not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // The getter returns the current native value each time rather than a snapshot kept
            // from the last assignment, so a value changed through another path is seen here on
            // the next read.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ProxyHostname");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ProxyHostname not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ProxyHostname);
                }
        }
    }
    public string ProxyPassword {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ProxyPassword");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ProxyPassword not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ProxyPassword");
            if (key.ToInt64() < 0)
            {
                // The message names the key, never the value being written, so a failed
                // ProxyPassword assignment does not place the password in the exception text.
                throw new Exception("key FreeRDP_ProxyPassword not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ProxyPassword);
                }
        }
    }
    public string ProxyUsername {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ProxyUsername");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ProxyUsername not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ProxyUsername");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ProxyUsername not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // The three Proxy properties are independent: setting ProxyUsername touches
                    // only this key and raises only this setting's event, and no accessor in this
                    // file writes two settings together.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ProxyUsername);
                }
        }
    }
    public string RDP2TCPArgs {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RDP2TCPArgs");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RDP2TCPArgs not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RDP2TCPArgs");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RDP2TCPArgs not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // This accessor does no splitting, quoting or escaping of the argument text; the whole
            // string crosses to SetString exactly as assigned.
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RDP2TCPArgs);
                }
        }
    }
    public string ReaderName {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ReaderName");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ReaderName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            // These accessors take no lock of their own; a concurrent read and write of ReaderName
            // each perform their own lookup and settings fetch, and this code does not order them
            // against each other.
            IntPtr key = GetKeyForName("FreeRDP_ReaderName");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ReaderName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ReaderName);
                }
        }
    }
    public string RedirectionAcceptedCert {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionAcceptedCert");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionAcceptedCert not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionAcceptedCert");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionAcceptedCert not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // The certificate text is handed to SetString as a string; any encoding or length
            // limits on it are enforced there, if at all, and not in this setter.
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionAcceptedCert);
                }
        }
    }
    public string RedirectionDomain {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionDomain");
            if(key.ToInt64() < 0)
            {
                // Each Redirection property checks its own key, so a missing
                // FreeRDP_RedirectionDomain makes only this property throw while its neighbours
                // keep working.
                throw new Exception("key FreeRDP_RedirectionDomain not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionDomain");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionDomain not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionDomain);
                }
        }
    }
    public string RedirectionTargetFQDN {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionTargetFQDN");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTargetFQDN not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionTargetFQDN");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTargetFQDN not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // Handlers that switch on the Settings argument can tell this write apart from
                    // RedirectionTargetNetBiosName only by this member, since both are string
                    // settings changed through identical code.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionTargetFQDN);
                }
        }
    }
    public string RedirectionTargetNetBiosName {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionTargetNetBiosName");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTargetNetBiosName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // The getter raises no event, so reading this property from inside an OnSettingChanged
            // handler cannot re-enter the handler.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionTargetNetBiosName");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTargetNetBiosName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // A handler that assigns this property again re-enters the setter and, when
                    // SetString succeeds, fires the event again from within itself.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionTargetNetBiosName);
                }
        }
    }
    public string RedirectionUsername {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionUsername");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionUsername not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionUsername");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionUsername not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionUsername);
                }
        }
    }
    public string RemoteApplicationCmdLine {
        get {
            // A typo in this literal is not caught at compile time; it shows up only at run time,
            // as the not-found exception on the first read or write of RemoteApplicationCmdLine.
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationCmdLine");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationCmdLine not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationCmdLine");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationCmdLine not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationCmdLine);
                }
        }
    }
    public string RemoteApplicationFile {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationFile");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationFile not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // This getter stores nothing and raises nothing; repeated reads just repeat the
            // lookup, the settings fetch and the GetString call.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationFile");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationFile not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationFile);
                }
        }
    }
    public string RemoteApplicationGuid {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationGuid");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationGuid not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationGuid");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationGuid not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // The value travels as text; this setter does not parse or validate it, so any string,
            // including one not in GUID form, reaches SetString.
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationGuid);
                }
        }
    }
    public string RemoteApplicationIcon {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationIcon");
            if(key.ToInt64() < 0)
            {
                // Throwing from the getter means a missing FreeRDP_RemoteApplicationIcon key
                // cannot be read with a fallback value; callers that want a default must catch
                // this exception.
                throw new Exception("key FreeRDP_RemoteApplicationIcon not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationIcon");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationIcon not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationIcon);
                }
        }
    }
    public string RemoteApplicationName {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationName");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationName");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // The event fires once per successful assignment, so setting
                    // RemoteApplicationName, RemoteApplicationProgram and
                    // RemoteApplicationWorkingDir in sequence yields three separate notifications
                    // rather than one batch.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationName);
                }
        }
    }
    public string RemoteApplicationProgram {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationProgram");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationProgram not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationProgram");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationProgram not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationProgram);
                }
        }
    }
    public string RemoteApplicationWorkingDir {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationWorkingDir");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationWorkingDir not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            // Read and write each carry their own copy of this key string, so both literals must
            // stay identical; otherwise a value assigned here would be looked up under a different
            // name on the next read.
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationWorkingDir");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteApplicationWorkingDir not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationWorkingDir);
                }
        }
    }
    public string RemoteAssistancePassStub {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistancePassStub");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistancePassStub not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistancePassStub");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistancePassStub not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // The four RemoteAssistance properties are written one at a time, each firing
                    // its own event, so a listener that reacts to the first may run before the
                    // others have been assigned.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAssistancePassStub);
                }
        }
    }
    public string RemoteAssistancePassword {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistancePassword");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistancePassword not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistancePassword");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistancePassword not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                // The result is kept in res only to gate the event; it is neither returned nor
                // stored, because a property setter has no return value.
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAssistancePassword);
                }
        }
    }
    public string RemoteAssistanceRCTicket {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceRCTicket");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistanceRCTicket not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceRCTicket");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistanceRCTicket not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAssistanceRCTicket);
                }
        }
    }
    public string RemoteAssistanceSessionId {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceSessionId");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistanceSessionId not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceSessionId");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RemoteAssistanceSessionId not found");
            }
            // The settings pointer lives only in this local for the single string operation; this
            // accessor does not store it in any field.
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAssistanceSessionId);
                }
        }
    }
    public string ServerHostname {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerHostname");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerHostname not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerHostname");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerHostname not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // Trace: assigning "srv01" resolves FreeRDP_ServerHostname, fetches the settings, and
            // calls SetString(settings, key, "srv01"); a true result raises OnSettingChanged(this,
            // Settings.FreeRDP_ServerHostname), while a false one returns with no event and no
            // exception.
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerHostname);
                }
        }
    }
    public string ServerLicenseCompanyName {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseCompanyName");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerLicenseCompanyName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // Since a missing key throws before this line, a null result from
            // ServerLicenseCompanyName can only come from GetString, not from the key lookup.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseCompanyName");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerLicenseCompanyName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerLicenseCompanyName);
                }
        }
    }
    public string ServerLicenseProductName {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseProductName");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerLicenseProductName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseProductName");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerLicenseProductName not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerLicenseProductName);
                }
        }
    }
    public string ShellWorkingDirectory {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ShellWorkingDirectory");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ShellWorkingDirectory not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ShellWorkingDirectory");
            if (key.ToInt64() < 0)
            {
                // The setter repeats the getter's check word for word, so an unknown
                // FreeRDP_ShellWorkingDirectory key throws the same message whether the property
                // is read or assigned.
                throw new Exception("key FreeRDP_ShellWorkingDirectory not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ShellWorkingDirectory);
                }
        }
    }
    public string SmartcardCertificate {
        get {
            IntPtr key = GetKeyForName("FreeRDP_SmartcardCertificate");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SmartcardCertificate not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // The certificate is returned as the single string GetString produces; this getter
            // does not split, trim or decode it.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_SmartcardCertificate");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SmartcardCertificate not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_SmartcardCertificate);
                }
        }
    }
    public string SmartcardPrivateKey {
        get {
            IntPtr key = GetKeyForName("FreeRDP_SmartcardPrivateKey");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SmartcardPrivateKey not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_SmartcardPrivateKey");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SmartcardPrivateKey not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // The private key text passes through SetString like any other string; this setter
            // keeps no managed copy of it and reports only the Settings member, never the value,
            // to listeners.
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_SmartcardPrivateKey);
                }
        }
    }
    public string SspiClientHostname {
        get {
            IntPtr key = GetKeyForName("FreeRDP_SspiClientHostname");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SspiClientHostname not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_SspiClientHostname");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SspiClientHostname not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // The null-conditional invoke reads the delegate once, so a handler removed on
                    // another thread between the check and the call cannot cause a null reference
                    // here.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_SspiClientHostname);
                }
        }
    }
    public string SspiModule {
        get {
            IntPtr key = GetKeyForName("FreeRDP_SspiModule");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SspiModule not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_SspiModule");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_SspiModule not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // Module strings are passed untrimmed, so leading or trailing spaces reach SetString
            // exactly as written.
            var res = SetString(settings, key, value);
                if (res)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_SspiModule);
                }
        }
    }
    public string TargetNetAddress {
        get {
            IntPtr key = GetKeyForName("FreeRDP_TargetNetAddress");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetAddress not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            // Reading TargetNetAddress before any assignment returns whatever GetString yields for
            // that key; this code supplies no default of its own.
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_TargetNetAddress");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetAddress not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // A handler subscribed after this assignment never sees it, since the event is
                    // raised only at the moment of a successful write and is not replayed.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TargetNetAddress);
                }
        }
    }
    public string TerminalDescriptor {
        get {
            IntPtr key = GetKeyForName("FreeRDP_TerminalDescriptor");
            if(key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TerminalDescriptor not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            return GetString(settings, key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_TerminalDescriptor");
            if (key.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TerminalDescriptor not found");
            }
            IntPtr settings = Ffi.GetSettings(Handle);
            var res = SetString(settings, key, value);
                if (res)
                {
                    // This argument must name an existing Settings member, so a new string setting
                    // added to this run also needs a matching member in Settings; the literal key
                    // string is not checked against it by the compiler.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TerminalDescriptor);
                }
        }
    }
}
}
