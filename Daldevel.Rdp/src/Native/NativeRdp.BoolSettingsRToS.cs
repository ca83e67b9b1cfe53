/*
 * Exposes boolean settings of a native FreeRDP settings object as .NET properties on NativeRdp,
 * each one addressed by a name string. Every accessor first turns that name into a numeric key
 * through GetKeyForName and throws if the key is negative. It then reads or writes through Ffi
 * against the settings pointer that Ffi.GetSettings derives from Handle. A setter raises
 * OnSettingChanged with the matching Settings member only when the native write reports success.
 * Nothing is cached: the key and the settings pointer are looked up again on every access, so each
 * read or write reflects whatever Handle holds at that moment.
 */
using System;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
    /// <summary>
    /// Each property pairs one name string with the Settings member of the same name. The string
    /// appears twice per accessor, once in the lookup and once in the exception text. The enum
    /// argument must name the same setting, or subscribers are told about a different setting than
    /// the one written.
    /// </summary>
    public bool RestrictedAdminModeRequired
    {
        get
        {
            // The key is resolved by name on every get rather than stored in a field, so each read
            // costs a lookup plus a native call.
            nint settingKey = GetKeyForName("FreeRDP_RestrictedAdminModeRequired");

            // Only a negative key is rejected, and zero passes as valid. A lookup that returns -1
            // gives ToInt64() == -1, which is below 0, so a plain System.Exception naming the key
            // is thrown before any native call is made.
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_RestrictedAdminModeRequired not found");
            }

            // The settings pointer is fetched from Handle at the moment of the read, so the value
            // comes from whatever native instance Handle refers to now. The native bool is
            // returned unchanged.
            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            // The setter repeats the lookup and check instead of sharing them with the getter. An
            // unknown name therefore fails the same way on write as on read, and nothing is
            // written.
            nint settingKey = GetKeyForName("FreeRDP_RestrictedAdminModeRequired");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_RestrictedAdminModeRequired not found");
            }

            // The native setter's bool result decides whether anyone is notified. When it returns
            // false, the set still returns normally, with no exception and no event; reading the
            // property back shows what the native side actually holds.
            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                // The event fires after the native write, synchronously on the setter's thread, so
                // a handler that reads the property sees the stored value. No old value is
                // compared, so it fires on every successful write, even one that stores the value
                // already held. With no subscribers, the null-conditional call does nothing.
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RestrictedAdminModeRequired);
            }
        }
    }

    /// <summary>
    /// Same lookup, check, write and notify pattern as RestrictedAdminModeRequired. It resolves its
    /// own key from its own name string, so the Required and Supported flags are separate native
    /// entries.
    /// </summary>
    public bool RestrictedAdminModeSupported
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_RestrictedAdminModeSupported");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_RestrictedAdminModeSupported not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_RestrictedAdminModeSupported");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_RestrictedAdminModeSupported not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                // Trace of setting this to true on a valid handle: the key is non-negative,
                // set_bool returns true, and handlers receive (this,
                // Settings.FreeRDP_RestrictedAdminModeSupported).
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RestrictedAdminModeSupported);
            }
        }
    }

    /// <summary>
    /// A read that hits an unknown key throws rather than returning false. Callers that may run
    /// against a native library without this name must therefore catch System.Exception, since no
    /// narrower type is thrown here.
    /// </summary>
    public bool SaltedChecksum
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SaltedChecksum");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SaltedChecksum not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SaltedChecksum");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SaltedChecksum not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SaltedChecksum);
            }
        }
    }

    /// <summary>
    /// Writing false is handled exactly like writing true. The value goes to the native setter as
    /// given, and on success the event is raised regardless of which way the flag moved.
    /// </summary>
    public bool SendPreconnectionPdu
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SendPreconnectionPdu");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SendPreconnectionPdu not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SendPreconnectionPdu");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SendPreconnectionPdu not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SendPreconnectionPdu);
            }
        }
    }

    /// <summary>
    /// Trace of a write with no subscribers: the lookup succeeds, set_bool returns true,
    /// OnSettingChanged is null, so ?.Invoke is skipped and only the native value has changed.
    /// </summary>
    public bool ServerLicenseRequired
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_ServerLicenseRequired");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_ServerLicenseRequired not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_ServerLicenseRequired");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_ServerLicenseRequired not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerLicenseRequired);
            }
        }
    }

    /// <summary>
    /// Like every property here, ServerMode has no backing field; its value lives only in the
    /// native settings object. A read therefore returns whatever the native side stores, including
    /// changes made without going through this setter.
    /// </summary>
    public bool ServerMode
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_ServerMode");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_ServerMode not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_ServerMode");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_ServerMode not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerMode);
            }
        }
    }

    /// <summary>
    /// Both accessors are public, so this flag can be written from managed code as well as read. A
    /// write notifies subscribers with Settings.FreeRDP_SessionHasBeenReconnected exactly as the
    /// other setters do.
    /// </summary>
    public bool SessionHasBeenReconnected
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SessionHasBeenReconnected");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SessionHasBeenReconnected not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SessionHasBeenReconnected");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SessionHasBeenReconnected not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SessionHasBeenReconnected);
            }
        }
    }

    /// <summary>
    /// Reading SmartSizing twice issues two name lookups and two native reads. Code that needs the
    /// value repeatedly while it cannot change can hold it in a local.
    /// </summary>
    public bool SmartSizing
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SmartSizing");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SmartSizing not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SmartSizing");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SmartSizing not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SmartSizing);
            }
        }
    }

    /// <summary>
    /// The exception message is built from the same literal as the lookup. A name the native
    /// library does not know surfaces as "key FreeRDP_SmartcardEmulation not found", which
    /// identifies the failing setting directly.
    /// </summary>
    public bool SmartcardEmulation
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SmartcardEmulation");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SmartcardEmulation not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SmartcardEmulation");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SmartcardEmulation not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SmartcardEmulation);
            }
        }
    }

    /// <summary>
    /// The name lookup happens before Ffi.GetSettings is called, so an unknown key throws without
    /// touching Handle. Only a known key leads to the settings pointer being fetched.
    /// </summary>
    public bool SmartcardLogon
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SmartcardLogon");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SmartcardLogon not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SmartcardLogon");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SmartcardLogon not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SmartcardLogon);
            }
        }
    }

    /// <summary>
    /// The event is raised only after freerdp_settings_set_bool returns. A handler that throws
    /// therefore propagates out of this setter after the native value has already been stored, and
    /// the write is not undone.
    /// </summary>
    public bool SoftwareGdi
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SoftwareGdi");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SoftwareGdi not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SoftwareGdi");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SoftwareGdi not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SoftwareGdi);
            }
        }
    }

    /// <summary>
    /// The getter and setter can fail in different ways. The getter throws only on an unknown key,
    /// while the setter also has a quiet path when the native write reports false.
    /// </summary>
    public bool SoundBeepsEnabled
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SoundBeepsEnabled");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SoundBeepsEnabled not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SoundBeepsEnabled");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SoundBeepsEnabled not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SoundBeepsEnabled);
            }
        }
    }

    /// <summary>
    /// The sender passed to OnSettingChanged is this instance. One handler attached to several
    /// NativeRdp objects can therefore tell which instance's SpanMonitors changed.
    /// </summary>
    public bool SpanMonitors
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SpanMonitors");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SpanMonitors not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SpanMonitors");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SpanMonitors not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SpanMonitors);
            }
        }
    }

    /// <summary>
    /// The spelling SupportAsymetricKeys is shared by the name string and the Settings member.
    /// Editing one without the others breaks either the lookup, which then throws, or the event
    /// argument.
    /// </summary>
    public bool SupportAsymetricKeys
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportAsymetricKeys");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportAsymetricKeys not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportAsymetricKeys");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportAsymetricKeys not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportAsymetricKeys);
            }
        }
    }

    /// <summary>
    /// The setter runs in a fixed order: lookup, check, native write, then event. Moving the event
    /// ahead of the write would let handlers read the old value of SupportDisplayControl.
    /// </summary>
    public bool SupportDisplayControl
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportDisplayControl");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportDisplayControl not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportDisplayControl");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportDisplayControl not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportDisplayControl);
            }
        }
    }

    /// <summary>
    /// The value is passed straight through with no checks against other settings such as
    /// SynchronousDynamicChannels. Any combination of the two flags reaches the native side as
    /// written.
    /// </summary>
    public bool SupportDynamicChannels
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportDynamicChannels");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportDynamicChannels not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportDynamicChannels");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportDynamicChannels not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportDynamicChannels);
            }
        }
    }

    /// <summary>
    /// There is no lock around the lookup, the write and the event. Two threads setting this flag
    /// at once each raise their own event, and the order of those events is not fixed by this code.
    /// </summary>
    public bool SupportDynamicTimeZone
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportDynamicTimeZone");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportDynamicTimeZone not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportDynamicTimeZone");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportDynamicTimeZone not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportDynamicTimeZone);
            }
        }
    }

    /// <summary>
    /// Get and set resolve the key from the same literal, so for a given Handle both address the
    /// same native entry.
    /// </summary>
    public bool SupportEchoChannel
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportEchoChannel");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportEchoChannel not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportEchoChannel");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportEchoChannel not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportEchoChannel);
            }
        }
    }

    /// <summary>
    /// V1 and V2 are separate properties with separate keys, and setting one raises only its own
    /// Settings member. A handler that cares about both must check for FreeRDP_SupportEdgeActionV1
    /// and FreeRDP_SupportEdgeActionV2.
    /// </summary>
    public bool SupportEdgeActionV1
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportEdgeActionV1");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportEdgeActionV1 not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportEdgeActionV1");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportEdgeActionV1 not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportEdgeActionV1);
            }
        }
    }

    public bool SupportEdgeActionV2
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportEdgeActionV2");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportEdgeActionV2 not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportEdgeActionV2");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportEdgeActionV2 not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                // Only FreeRDP_SupportEdgeActionV2 is reported here; the V1 flag is neither
                // touched nor announced by this write.
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportEdgeActionV2);
            }
        }
    }

    /// <summary>
    /// The thrown type is System.Exception, which the using directive brings into scope. A caller
    /// filtering on a more specific exception type will not catch this missing-key failure.
    /// </summary>
    public bool SupportErrorInfoPdu
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportErrorInfoPdu");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportErrorInfoPdu not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportErrorInfoPdu");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportErrorInfoPdu not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportErrorInfoPdu);
            }
        }
    }

    /// <summary>
    /// Setting the same value twice in a row raises the event twice when both native writes
    /// succeed. Handlers for Settings.FreeRDP_SupportGeometryTracking should therefore tolerate
    /// repeated notifications.
    /// </summary>
    public bool SupportGeometryTracking
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportGeometryTracking");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportGeometryTracking not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportGeometryTracking");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportGeometryTracking not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportGeometryTracking);
            }
        }
    }

    /// <summary>
    /// Reading this property performs no write and raises no event; only the setter path can reach
    /// OnSettingChanged.
    /// </summary>
    public bool SupportGraphicsPipeline
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportGraphicsPipeline");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportGraphicsPipeline not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportGraphicsPipeline");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportGraphicsPipeline not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportGraphicsPipeline);
            }
        }
    }

    /// <summary>
    /// Trace of a rejected write: the key is found, set_bool returns false, the if-block is
    /// skipped, and the setter returns with no exception and no event.
    /// </summary>
    public bool SupportHeartbeatPdu
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportHeartbeatPdu");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportHeartbeatPdu not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportHeartbeatPdu");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportHeartbeatPdu not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportHeartbeatPdu);
            }
        }
    }

    /// <summary>
    /// The property is bool on both sides of the native call. No conversion, default or managed
    /// fallback sits between the value passed in and the one the native getter reports.
    /// </summary>
    public bool SupportMonitorLayoutPdu
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportMonitorLayoutPdu");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportMonitorLayoutPdu not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportMonitorLayoutPdu");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportMonitorLayoutPdu not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportMonitorLayoutPdu);
            }
        }
    }

    /// <summary>
    /// Handlers run inside the setter on the same thread. A handler that writes
    /// SupportMultitransport again re-enters this setter, and it keeps recursing for as long as
    /// each native write succeeds.
    /// </summary>
    public bool SupportMultitransport
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportMultitransport");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportMultitransport not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportMultitransport");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportMultitransport not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportMultitransport);
            }
        }
    }

    /// <summary>
    /// GetKeyForName receives the full string with the FreeRDP_ prefix, spelled as the Settings
    /// member is, not the bare property name.
    /// </summary>
    public bool SupportSSHAgentChannel
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportSSHAgentChannel");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportSSHAgentChannel not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportSSHAgentChannel");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportSSHAgentChannel not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportSSHAgentChannel);
            }
        }
    }

    /// <summary>
    /// Exceptions from GetKeyForName or from the Ffi calls themselves are not caught here and pass
    /// straight to whoever read or wrote the property.
    /// </summary>
    public bool SupportSkipChannelJoin
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportSkipChannelJoin");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportSkipChannelJoin not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportSkipChannelJoin");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportSkipChannelJoin not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportSkipChannelJoin);
            }
        }
    }

    /// <summary>
    /// The key is widened with ToInt64 before the sign test. The comparison therefore behaves the
    /// same whether nint is 4 or 8 bytes wide in the running process.
    /// </summary>
    public bool SupportStatusInfoPdu
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportStatusInfoPdu");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportStatusInfoPdu not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportStatusInfoPdu");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportStatusInfoPdu not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportStatusInfoPdu);
            }
        }
    }

    /// <summary>
    /// Trace of a read with an unknown name: GetKeyForName returns a negative key, the check
    /// throws, and freerdp_settings_get_bool is never called, so no default value is returned.
    /// </summary>
    public bool SupportVideoOptimized
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportVideoOptimized");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportVideoOptimized not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SupportVideoOptimized");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SupportVideoOptimized not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportVideoOptimized);
            }
        }
    }

    /// <summary>
    /// Like the others, SuppressOutput only stores the flag in the native settings. Any effect the
    /// flag has comes from native code that reads that entry, not from this property.
    /// </summary>
    public bool SuppressOutput
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SuppressOutput");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SuppressOutput not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SuppressOutput");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SuppressOutput not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SuppressOutput);
            }
        }
    }

    /// <summary>
    /// The Settings member passed to the event is a compile-time constant, while the key is looked
    /// up at run time. A renamed native setting therefore fails at the lookup rather than at the
    /// event.
    /// </summary>
    public bool SurfaceCommandsEnabled
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SurfaceCommandsEnabled");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SurfaceCommandsEnabled not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SurfaceCommandsEnabled");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SurfaceCommandsEnabled not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SurfaceCommandsEnabled);
            }
        }
    }

    /// <summary>
    /// Write path for SurfaceFrameMarkerEnabled: resolve the key, reject a negative key with an
    /// exception, write through the current settings pointer, then notify only if the native call
    /// reports true.
    /// </summary>
    public bool SurfaceFrameMarkerEnabled
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SurfaceFrameMarkerEnabled");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SurfaceFrameMarkerEnabled not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SurfaceFrameMarkerEnabled");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SurfaceFrameMarkerEnabled not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SurfaceFrameMarkerEnabled);
            }
        }
    }

    /// <summary>
    /// Each access to SuspendInput calls Ffi.GetSettings(Handle) afresh. If Handle is replaced,
    /// later reads and writes go to the new native settings without further action here.
    /// </summary>
    public bool SuspendInput
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SuspendInput");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SuspendInput not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SuspendInput");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SuspendInput not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SuspendInput);
            }
        }
    }

    /// <summary>
    /// The last property in this alphabetical run. A boolean setting added alongside it follows the
    /// same shape: key lookup with a negative check, native get or set, and a success-gated
    /// OnSettingChanged carrying the matching Settings member.
    /// </summary>
    public bool SynchronousDynamicChannels
    {
        get
        {
            nint settingKey = GetKeyForName("FreeRDP_SynchronousDynamicChannels");

            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SynchronousDynamicChannels not found");
            }

            return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), settingKey);
        }

        set
        {
            nint settingKey = GetKeyForName("FreeRDP_SynchronousDynamicChannels");
            if(settingKey.ToInt64() < 0){
                throw new Exception("key FreeRDP_SynchronousDynamicChannels not found");
            }

            if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), settingKey, value))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_SynchronousDynamicChannels);
            }
        }
    }
}
