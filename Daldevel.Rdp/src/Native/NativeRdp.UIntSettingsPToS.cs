/*
 * Maps a run of unsigned 32-bit FreeRDP settings onto C# properties of NativeRdp, one property per
 * setting, and every property follows the same pattern. Each getter and setter turns the setting's
 * string name into a native key with GetKeyForName and throws if that key is negative. It then
 * calls freerdp_settings_get_uint32 or freerdp_settings_set_uint32 on the settings that
 * Ffi.GetSettings returns for this instance's Handle. Nothing is cached on the managed side, so
 * every access repeats the lookup and the native call. A setter raises OnSettingChanged, with the
 * Settings member named like the key, only when the native setter returns true.
 */
using System;
using System.Text.Json;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
    /// <summary>
    /// To change one bit, callers read and then write, for example PerformanceFlags |= 0x1. If the
    /// getter returns 0x2, the setter writes 0x3. These are two separate lookups and native calls
    /// with no lock held between them, so a write made elsewhere in between would be overwritten.
    /// </summary>
    public uint PerformanceFlags {
        get {
            // The name is looked up on each get rather than once. This string, the two exception
            // messages and the Settings member below must all be renamed together.
            IntPtr key = GetKeyForName("FreeRDP_PerformanceFlags");
            // A negative key means the name was not found. ToInt64 widens the pointer, so the sign
            // check works the same in 32-bit and 64-bit processes. A key of 0 passes, while
            // IntPtr(-1) gives -1 and throws.
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_PerformanceFlags not found");
            }
            // The native uint32 is returned as is, with no conversion or default, so every bit of
            // a flags value reaches the caller.
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            // The setter does its own lookup and check, so a missing key throws before the native
            // settings are touched and before any event is raised.
            IntPtr key = GetKeyForName("FreeRDP_PerformanceFlags");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_PerformanceFlags not found");
            }
            // The native setter's boolean result is the only success signal here. When it is
            // false, the setter neither throws nor raises the event, so a caller can notice a
            // rejected write only by reading the property back.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                // The null-conditional call skips the event when no handler is attached. Handlers
                // run synchronously after the native write, so a handler that reads
                // PerformanceFlags sees the value just stored.
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_PerformanceFlags);
            }
        }
    }

    /// <summary>
    /// Any uint is passed to the native setter unchecked, 0 included; whatever limit applies to
    /// this size is left to the native side.
    /// </summary>
    public uint PointerCacheSize {
        get {
            IntPtr key = GetKeyForName("FreeRDP_PointerCacheSize");
            // The error is a plain System.Exception, so callers that want to survive a missing key
            // have to catch Exception itself.
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_PointerCacheSize not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_PointerCacheSize");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_PointerCacheSize not found");
            }
            // The old value is not compared first: assigning 64 twice raises two events if both
            // native calls return true.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_PointerCacheSize);
            }
        }
    }

    /// <summary>
    /// Reads and writes go to the native settings each time, so two reads of PreconnectionId can
    /// differ if the settings are written between them.
    /// </summary>
    public uint PreconnectionId {
        get {
            IntPtr key = GetKeyForName("FreeRDP_PreconnectionId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_PreconnectionId not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_PreconnectionId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_PreconnectionId not found");
            }
            // As in every setter here, the event argument is a Settings member, not the string
            // key, so handlers compare against the enum.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_PreconnectionId);
            }
        }
    }

    /// <summary>
    /// ProxyType is exposed as a bare number; no enum or named constant is applied here, so callers
    /// pass the raw value.
    /// </summary>
    public uint ProxyType {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ProxyType");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ProxyType not found");
            }
            // Ffi.GetSettings is called with this.Handle on every access, so each read uses
            // whatever GetSettings returns for the handle at that moment.
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ProxyType");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ProxyType not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ProxyType);
            }
        }
    }

    /// <summary>
    /// RdpVersion is stored as a plain uint; this code does not check it against any set of known
    /// values.
    /// </summary>
    public uint RdpVersion {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RdpVersion");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RdpVersion not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RdpVersion");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RdpVersion not found");
            }
            // The event is raised after the native write, never before, so no handler sees the
            // event while the old value is still stored.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RdpVersion);
            }
        }
    }

    /// <summary>
    /// Setting ReceivedCapabilitiesSize writes only the number in its uint32 slot; this code
    /// allocates or resizes nothing alongside it.
    /// </summary>
    public uint ReceivedCapabilitiesSize {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ReceivedCapabilitiesSize");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ReceivedCapabilitiesSize not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ReceivedCapabilitiesSize");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ReceivedCapabilitiesSize not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ReceivedCapabilitiesSize);
            }
        }
    }

    /// <summary>
    /// Both sides use unsigned 32-bit values, so the full range up to 4294967295 round-trips with
    /// no sign change.
    /// </summary>
    public uint RedirectedSessionId {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectedSessionId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectedSessionId not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectedSessionId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectedSessionId not found");
            }
            // An exception thrown by a handler propagates out of this setter after the native
            // value has already been written.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectedSessionId);
            }
        }
    }

    /// <summary>
    /// Like ReceivedCapabilitiesSize, this length is only a number to this code, and the Length
    /// properties that follow behave the same way.
    /// </summary>
    public uint RedirectionAcceptedCertLength {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionAcceptedCertLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionAcceptedCertLength not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionAcceptedCertLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionAcceptedCertLength not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionAcceptedCertLength);
            }
        }
    }

    /// <summary>
    /// RedirectionFlags values combine bit by bit like PerformanceFlags, and changing one bit needs
    /// the same read-then-write sequence.
    /// </summary>
    public uint RedirectionFlags {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionFlags");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionFlags not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionFlags");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionFlags not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionFlags);
            }
        }
    }

    public uint RedirectionGuidLength {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionGuidLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionGuidLength not found");
            }
            // The getter does nothing beyond the lookup and the native read; it never raises
            // OnSettingChanged.
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionGuidLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionGuidLength not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionGuidLength);
            }
        }
    }

    /// <summary>
    /// Only the length setting is read or written here; no password text passes through this
    /// property.
    /// </summary>
    public uint RedirectionPasswordLength {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionPasswordLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionPasswordLength not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionPasswordLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionPasswordLength not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionPasswordLength);
            }
        }
    }

    /// <summary>
    /// A missing key fails the same way in the getter and the setter, and the message carries the
    /// key name, e.g. "key FreeRDP_RedirectionPreferType not found".
    /// </summary>
    public uint RedirectionPreferType {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionPreferType");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionPreferType not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionPreferType");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionPreferType not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionPreferType);
            }
        }
    }

    /// <summary>
    /// Each property holds two separate copies of its name string, one per accessor, so a typo in
    /// only one accessor would make only that direction throw.
    /// </summary>
    public uint RedirectionTsvUrlLength {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionTsvUrlLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionTsvUrlLength not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RedirectionTsvUrlLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RedirectionTsvUrlLength not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionTsvUrlLength);
            }
        }
    }

    /// <summary>
    /// RemoteAppFeatureFlags is handled as a whole uint32; this code names or masks no single bit.
    /// </summary>
    public uint RemoteAppFeatureFlags {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAppFeatureFlags");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteAppFeatureFlags not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAppFeatureFlags");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteAppFeatureFlags not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAppFeatureFlags);
            }
        }
    }

    /// <summary>
    /// RemoteAppNumIconCacheEntries and RemoteAppNumIconCaches below are separate settings with
    /// separate events. Setting both raises two events, and nothing here checks one against the
    /// other.
    /// </summary>
    public uint RemoteAppNumIconCacheEntries {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAppNumIconCacheEntries");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteAppNumIconCacheEntries not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAppNumIconCacheEntries");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteAppNumIconCacheEntries not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAppNumIconCacheEntries);
            }
        }
    }

    public uint RemoteAppNumIconCaches {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAppNumIconCaches");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteAppNumIconCaches not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteAppNumIconCaches");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteAppNumIconCaches not found");
            }
            // Handlers attached to the event run in subscription order; if one throws, later ones
            // are not called for this write.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAppNumIconCaches);
            }
        }
    }

    /// <summary>
    /// This setting is exposed as a uint, not a bool. A value such as 2 is stored as 2, with no
    /// mapping to 0 or 1 in this code.
    /// </summary>
    public uint RemoteApplicationExpandCmdLine {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationExpandCmdLine");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationExpandCmdLine not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationExpandCmdLine");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationExpandCmdLine not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationExpandCmdLine);
            }
        }
    }

    /// <summary>
    /// This property uses the same uint handling as RemoteApplicationExpandCmdLine, and the two
    /// settings are written independently.
    /// </summary>
    public uint RemoteApplicationExpandWorkingDir {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationExpandWorkingDir");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationExpandWorkingDir not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationExpandWorkingDir");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationExpandWorkingDir not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationExpandWorkingDir);
            }
        }
    }

    /// <summary>
    /// The support level is taken as given; this code does not relate it to
    /// RemoteApplicationSupportMask below.
    /// </summary>
    public uint RemoteApplicationSupportLevel {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationSupportLevel");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationSupportLevel not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationSupportLevel");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationSupportLevel not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationSupportLevel);
            }
        }
    }

    public uint RemoteApplicationSupportMask {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationSupportMask");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationSupportMask not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationSupportMask");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteApplicationSupportMask not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationSupportMask);
            }
        }
    }

    /// <summary>
    /// Each RemoteFx property below does its own lookup. Setting capture flags, codec id, codec
    /// mode and RLGR mode in turn costs four lookups, four native writes and up to four events.
    /// </summary>
    public uint RemoteFxCaptureFlags {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxCaptureFlags");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxCaptureFlags not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxCaptureFlags");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxCaptureFlags not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteFxCaptureFlags);
            }
        }
    }

    public uint RemoteFxCodecId {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxCodecId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxCodecId not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxCodecId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxCodecId not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteFxCodecId);
            }
        }
    }

    public uint RemoteFxCodecMode {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxCodecMode");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxCodecMode not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxCodecMode");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxCodecMode not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteFxCodecMode);
            }
        }
    }

    public uint RemoteFxRlgrMode {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxRlgrMode");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxRlgrMode not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteFxRlgrMode");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteFxRlgrMode not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteFxRlgrMode);
            }
        }
    }

    public uint RemoteWndSupportLevel {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RemoteWndSupportLevel");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteWndSupportLevel not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RemoteWndSupportLevel");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RemoteWndSupportLevel not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteWndSupportLevel);
            }
        }
    }

    /// <summary>
    /// RequestedProtocols and SelectedProtocol are independent here: writing one never updates or
    /// validates the other.
    /// </summary>
    public uint RequestedProtocols {
        get {
            IntPtr key = GetKeyForName("FreeRDP_RequestedProtocols");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RequestedProtocols not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_RequestedProtocols");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_RequestedProtocols not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RequestedProtocols);
            }
        }
    }

    public uint SelectedProtocol {
        get {
            IntPtr key = GetKeyForName("FreeRDP_SelectedProtocol");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_SelectedProtocol not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_SelectedProtocol");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_SelectedProtocol not found");
            }
            // Writing SelectedProtocol raises its own Settings member, distinct from the one for
            // RequestedProtocols, so handlers can tell the two apart.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SelectedProtocol);
            }
        }
    }

    public uint ServerCertificateLength {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerCertificateLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerCertificateLength not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerCertificateLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerCertificateLength not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerCertificateLength);
            }
        }
    }

    /// <summary>
    /// A count is stored without any matching array check in this code; setting 3 changes only the
    /// number the getter reads back.
    /// </summary>
    public uint ServerLicenseProductIssuersCount {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseProductIssuersCount");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerLicenseProductIssuersCount not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseProductIssuersCount");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerLicenseProductIssuersCount not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerLicenseProductIssuersCount);
            }
        }
    }

    public uint ServerLicenseProductVersion {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseProductVersion");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerLicenseProductVersion not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerLicenseProductVersion");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerLicenseProductVersion not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerLicenseProductVersion);
            }
        }
    }

    /// <summary>
    /// ServerPort is a uint, so a value such as 70000 is not rejected by this code. The native
    /// setter's return value decides whether it is kept and whether the event fires.
    /// </summary>
    public uint ServerPort {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerPort");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerPort not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerPort");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerPort not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerPort);
            }
        }
    }

    public uint ServerRandomLength {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ServerRandomLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerRandomLength not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ServerRandomLength");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ServerRandomLength not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerRandomLength);
            }
        }
    }

    /// <summary>
    /// ShareId is read from and written to the native settings directly, with no managed copy to
    /// keep in step.
    /// </summary>
    public uint ShareId {
        get {
            IntPtr key = GetKeyForName("FreeRDP_ShareId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ShareId not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_ShareId");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_ShareId not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ShareId);
            }
        }
    }

    /// <summary>
    /// SmartSizingHeight and SmartSizingWidth are set one at a time, so a handler for the height
    /// event may still read the old width.
    /// </summary>
    public uint SmartSizingHeight {
        get {
            IntPtr key = GetKeyForName("FreeRDP_SmartSizingHeight");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_SmartSizingHeight not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_SmartSizingHeight");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_SmartSizingHeight not found");
            }
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SmartSizingHeight);
            }
        }
    }

    public uint SmartSizingWidth {
        get {
            IntPtr key = GetKeyForName("FreeRDP_SmartSizingWidth");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_SmartSizingWidth not found");
            }
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(this.Handle), key);
        }
        set {
            IntPtr key = GetKeyForName("FreeRDP_SmartSizingWidth");
            if (key.ToInt64() < 0) {
                throw new System.Exception("key FreeRDP_SmartSizingWidth not found");
            }
            // The event carries only the enum member, not the new value. A handler that needs the
            // width reads SmartSizingWidth back, which goes through the getter's lookup and native
            // read again.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(this.Handle), key, value)) {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SmartSizingWidth);
            }
        }
    }
}
