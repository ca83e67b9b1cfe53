/*
 * Exposes a series of unsigned 32-bit values from a native FreeRDP settings object as C#
 * properties on NativeRdp. Each getter and setter resolves its key at call time by passing the
 * setting's name string to GetKeyForName. A negative key counts as a missing setting and throws.
 * Otherwise the accessor fetches the native settings pointer through Ffi.GetSettings(Handle) and
 * reads or writes the value. Setters raise OnSettingChanged with the matching Settings member only
 * when the native write reports success. Nothing is cached on the managed side, so each read
 * returns what the native settings hold at that moment.
 */
using System;
using System.Text.Json;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
    /// <summary>
    /// Every property in this file repeats one pattern, and three names in it must name the same
    /// setting: the string passed to GetKeyForName, the key in the exception message, and the
    /// Settings member raised by the setter. Nothing checks that they agree.
    /// </summary>
    public uint GatewayAcceptedCertLength
    {
        get
        {
            // The key is looked up again on every access instead of being stored, so each read
            // pays for a name lookup. The result is only compared against zero and is not
            // otherwise checked here.
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayAcceptedCertLength");
            // A lookup result such as -1 gives ToInt64() of -1, which is below zero and throws a
            // plain System.Exception naming the key. Zero and any positive value go on to the
            // native call.
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayAcceptedCertLength not found");
            // The native get call hands back only a uint, so this getter cannot report a failed
            // read. Whatever number comes back is returned unchanged.
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        // Only the number is written here. Nothing in this setter touches any certificate data
        // whose length the value may describe.
        set
        {
            // The setter repeats the lookup and the negative-key check before writing, so a
            // missing key throws before any native write or event.
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayAcceptedCertLength");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayAcceptedCertLength not found");
            // The bool from freerdp_settings_set_uint32 gates the event. On true, OnSettingChanged
            // fires with this instance and Settings.FreeRDP_GatewayAcceptedCertLength. On false,
            // the setter returns quietly with no exception and no event. The ?.Invoke call is
            // skipped when no handler is attached.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAcceptedCertLength);
        }
    }
    public uint GatewayCredentialsSource
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayCredentialsSource");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayCredentialsSource not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayCredentialsSource");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayCredentialsSource not found");
            // The new value is not compared with the current one. Assigning the value already
            // stored still performs the native write and, if that call returns true, still raises
            // OnSettingChanged.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayCredentialsSource);
        }
    }
    /// <summary>
    /// The uint type allows 0 through 4294967295, and no range check is made here. A value like
    /// 70000 goes straight to the native setter, and whether it is stored decides only whether the
    /// event fires.
    /// </summary>
    public uint GatewayPort
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayPort");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayPort not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayPort");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayPort not found");
            // Handlers learn which setting changed only from the Settings argument, not the new
            // value. A handler that needs the port reads GatewayPort again, which repeats the key
            // lookup.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayPort);
        }
    }
    public uint GatewayUsageMethod
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayUsageMethod");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayUsageMethod not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GatewayUsageMethod");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GatewayUsageMethod not found");
            // The event is raised after the native write has succeeded. If a handler throws, the
            // exception leaves this setter, but the new value stays stored in the native settings.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayUsageMethod);
        }
    }
    public uint GfxCapsFilter
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GfxCapsFilter");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GfxCapsFilter not found");
            // Reads and writes call Ffi.GetSettings(Handle) each time. The property therefore acts
            // on whatever settings object Handle leads to at that moment, not on one captured
            // earlier.
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GfxCapsFilter");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GfxCapsFilter not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxCapsFilter);
        }
    }
    public uint GfxCodecAV1Profile
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GfxCodecAV1Profile");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GfxCodecAV1Profile not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GfxCodecAV1Profile");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GfxCodecAV1Profile not found");
            // The value passes through as a raw uint. This property defines no allowed set of
            // numbers and maps nothing, so any uint reaches the native setter.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxCodecAV1Profile);
        }
    }
    public uint GlyphSupportLevel
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GlyphSupportLevel");
            // The thrown type is the base System.Exception. A caller that wants to handle only a
            // missing key must catch Exception and tell cases apart by message, here "key
            // FreeRDP_GlyphSupportLevel not found".
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GlyphSupportLevel not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_GlyphSupportLevel");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_GlyphSupportLevel not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_GlyphSupportLevel);
        }
    }
    public uint JpegCodecId
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_JpegCodecId");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_JpegCodecId not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_JpegCodecId");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_JpegCodecId not found");
            // The setter has no clamp, so a value such as 150 is handed to the native setter
            // unchanged.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_JpegCodecId);
        }
    }
    public uint JpegQuality
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_JpegQuality");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_JpegQuality not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_JpegQuality");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_JpegQuality not found");
            // The setter returns nothing, and the native bool is consumed only to decide the
            // event. A caller that needs to know whether the write took effect can read
            // JpegQuality back or watch for OnSettingChanged.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_JpegQuality);
        }
    }
    public uint KeySpec
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeySpec");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeySpec not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeySpec");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeySpec not found");
            // The lookup, check and native call run on every assignment. Setting this property in
            // a loop repeats the name lookup each time.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeySpec);
        }
    }
    public uint KeyboardCodePage
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardCodePage");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardCodePage not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardCodePage");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardCodePage not found");
            // Each keyboard property here is its own native key with its own write and event.
            // Setting layout, type and subtype together means three writes and up to three
            // OnSettingChanged calls, each raised before the next assignment starts.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardCodePage);
        }
    }
    public uint KeyboardFunctionKey
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardFunctionKey");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardFunctionKey not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardFunctionKey");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardFunctionKey not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardFunctionKey);
        }
    }
    public uint KeyboardHook
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardHook");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardHook not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardHook");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardHook not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardHook);
        }
    }
    public uint KeyboardLayout
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardLayout");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardLayout not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardLayout");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardLayout not found");
            // A handler that runs after this write sees the other keyboard settings still at their
            // old values if the caller has not assigned them yet.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardLayout);
        }
    }
    public uint KeyboardSubType
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardSubType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardSubType not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardSubType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardSubType not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardSubType);
        }
    }
    public uint KeyboardType
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardType not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_KeyboardType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_KeyboardType not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_KeyboardType);
        }
    }
    public uint LargePointerFlag
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_LargePointerFlag");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_LargePointerFlag not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_LargePointerFlag");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_LargePointerFlag not found");
            // The whole uint is replaced on each assignment. To change one flag bit, a caller
            // reads the property, combines bits and writes back, which is two lookups and two
            // separate native calls.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_LargePointerFlag);
        }
    }
    public uint LoadBalanceInfoLength
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_LoadBalanceInfoLength");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_LoadBalanceInfoLength not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_LoadBalanceInfoLength");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_LoadBalanceInfoLength not found");
            // Only the length number is written. Nothing in this property changes any data the
            // length may describe.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_LoadBalanceInfoLength);
        }
    }
    public uint MonitorAttributeFlags
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorAttributeFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorAttributeFlags not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorAttributeFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorAttributeFlags not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorAttributeFlags);
        }
    }
    public uint MonitorCount
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorCount");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorCount not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorCount");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorCount not found");
            // Writing MonitorCount changes only this number. This property adds or removes no
            // monitor entries and does not keep the value in line with MonitorDefArraySize or
            // NumMonitorIds, which are separate keys with separate events.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorCount);
        }
    }
    public uint MonitorDefArraySize
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorDefArraySize");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorDefArraySize not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorDefArraySize");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorDefArraySize not found");
            // A value here is stored independently of MonitorCount. For example, a count of 3 and
            // an array size of 2 can both be written, since no cross-check is made here.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorDefArraySize);
        }
    }
    public uint MonitorFlags
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorFlags not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MonitorFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MonitorFlags not found");
            // Like every setter in this file, a false return from the native call is dropped
            // without an exception. A rejected flags value leaves callers with no signal except
            // the missing event.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorFlags);
        }
    }
    public uint MultifragMaxRequestSize
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MultifragMaxRequestSize");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MultifragMaxRequestSize not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MultifragMaxRequestSize");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MultifragMaxRequestSize not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_MultifragMaxRequestSize);
        }
    }
    /// <summary>
    /// To set bit 0x1 while keeping the others, a caller reads a value such as 0x4, ORs it to 0x5
    /// and assigns 0x5. The event then reports only the key, not which bits changed.
    /// </summary>
    public uint MultitransportFlags
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MultitransportFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MultitransportFlags not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_MultitransportFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_MultitransportFlags not found");
            // Assigning 0 writes 0 through the same path. Zero gets no special treatment on either
            // side of this property.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_MultitransportFlags);
        }
    }
    public uint NSCodecColorLossLevel
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NSCodecColorLossLevel");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NSCodecColorLossLevel not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NSCodecColorLossLevel");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NSCodecColorLossLevel not found");
            // The level passes through with no bound. Any uint the caller supplies reaches the
            // native setter.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_NSCodecColorLossLevel);
        }
    }
    public uint NSCodecId
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NSCodecId");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NSCodecId not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NSCodecId");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NSCodecId not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_NSCodecId);
        }
    }
    public uint NegotiationFlags
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NegotiationFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NegotiationFlags not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NegotiationFlags");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NegotiationFlags not found");
            // OnSettingChanged carries Settings.FreeRDP_NegotiationFlags. Code that dispatches on
            // the Settings member relies on this exact pairing with the lookup string.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_NegotiationFlags);
        }
    }
    public uint NumMonitorIds
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NumMonitorIds");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NumMonitorIds not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_NumMonitorIds");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_NumMonitorIds not found");
            // This number is held separately from MonitorCount. Changing one does not touch the
            // other.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_NumMonitorIds);
        }
    }
    public uint OffscreenCacheEntries
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OffscreenCacheEntries");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OffscreenCacheEntries not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OffscreenCacheEntries");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OffscreenCacheEntries not found");
            // Entries and size are two separate keys. Setting one raises an event while the other
            // still holds its old value.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_OffscreenCacheEntries);
        }
    }
    public uint OffscreenCacheSize
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OffscreenCacheSize");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OffscreenCacheSize not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OffscreenCacheSize");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OffscreenCacheSize not found");
            // The value is a uint, so sizes above 4294967295 cannot be expressed. Anything smaller
            // is passed through unchecked.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_OffscreenCacheSize);
        }
    }
    public uint OffscreenSupportLevel
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OffscreenSupportLevel");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OffscreenSupportLevel not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OffscreenSupportLevel");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OffscreenSupportLevel not found");
            // A missing key throws from both getter and setter. Reading this property before
            // checking the key exists therefore needs the same exception handling as writing it.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_OffscreenSupportLevel);
        }
    }
    public uint OsMajorType
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OsMajorType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OsMajorType not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OsMajorType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OsMajorType not found");
            // Major and minor types are separate keys. Each assignment commits and notifies on its
            // own.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_OsMajorType);
        }
    }
    public uint OsMinorType
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OsMinorType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OsMinorType not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_OsMinorType");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_OsMinorType not found");
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_OsMinorType);
        }
    }
    public uint Password51Length
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_Password51Length");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_Password51Length not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_Password51Length");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_Password51Length not found");
            // Only the length number is written. No password data is read or changed by this
            // property.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_Password51Length);
        }
    }
    public uint PduSource
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_PduSource");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_PduSource not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_PduSource");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_PduSource not found");
            // The setter raises the event only on a true native return. Writing the same value
            // twice can raise it twice.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_PduSource);
        }
    }
    public uint PercentScreen
    {
        get
        {
            IntPtr keyId = GetKeyForName("FreeRDP_PercentScreen");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_PercentScreen not found");
            return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), keyId);
        }
        set
        {
            IntPtr keyId = GetKeyForName("FreeRDP_PercentScreen");
            if (keyId.ToInt64() < 0) throw new Exception("key FreeRDP_PercentScreen not found");
            // No bound is applied here. A value such as 250 goes to the native setter as is, and
            // the event fires if that call returns true.
            if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), keyId, value)) OnSettingChanged?.Invoke(this, Settings.FreeRDP_PercentScreen);
        }
    }
}
