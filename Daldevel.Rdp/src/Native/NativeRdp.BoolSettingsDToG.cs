/*
 * Exposes a run of boolean connection settings as C# properties on NativeRdp, each a thin wrapper
 * over the native FreeRDP settings store. Every getter and setter first turns the setting's string
 * name into a key through GetKeyForName, and throws a plain Exception when that key converts to a
 * negative Int64. The getter then reads with Ffi.freerdp_settings_get_bool on the settings pointer
 * that Ffi.GetSettings derives from Handle. The setter writes with Ffi.freerdp_settings_set_bool
 * and raises OnSettingChanged with the matching Settings member only when that native call returns
 * true. Nothing is cached on the managed side, so every access goes through a fresh lookup and an
 * Ffi call.
 */
using System;

namespace Daldevel.Rdp.Native
{
    public partial class NativeRdp: IDisposable
    {
        /// <summary>
        /// Gets or sets the native FreeRDP_DisableWallpaper flag. Every property below has the same
        /// shape. Each accessor resolves the key itself, the getter returns the native value
        /// unchanged, and the setter reports success only through the OnSettingChanged event.
        /// </summary>
        public bool DisableWallpaper {
            get {   
                // The string must match the native setting name exactly. A negative key is the
                // only failure case checked: a lookup that converts to -1 gives ToInt64() == -1,
                // and the getter throws instead of reading.
                var keyPrt = this.GetKeyForName("FreeRDP_DisableWallpaper");
                if(keyPrt.ToInt64() < 0)
                {
                    // Throwing here keeps a negative key from reaching the native getter. Callers
                    // receive a general Exception whose message names the key, so a catch block
                    // has to target Exception itself.
                    throw new Exception("key FreeRDP_DisableWallpaper not found");
                }
                // The settings pointer is fetched from Handle on every read, so the result
                // reflects whatever settings object the handle refers to at the moment of the
                // call.
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                // The setter repeats the lookup rather than sharing a key with the getter. A write
                // to a name that can't be resolved throws before anything native is touched.
                var keyPrt = this.GetKeyForName("FreeRDP_DisableWallpaper");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DisableWallpaper not found");
                }
                // The native call's boolean return decides whether anyone is notified. On true the
                // event fires. On false the setter returns with no exception and no event, so the
                // outcome can only be seen by reading the property back.
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // The event is raised after the native store, so a handler that reads
                    // DisableWallpaper sees the new value. With no subscribers, the
                    // null-conditional call does nothing. The argument is the Settings enum
                    // member, not the lookup string.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DisableWallpaper);
                }
            }
        }
        /// <summary>
        /// Reads and writes FreeRDP_DrawAllowColorSubsampling. The lookup string and the Settings
        /// member passed to the event name the same setting, and both have to be renamed together,
        /// or handlers would be told about a different setting than the one written.
        /// </summary>
        public bool DrawAllowColorSubsampling {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DrawAllowColorSubsampling");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawAllowColorSubsampling not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DrawAllowColorSubsampling");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawAllowColorSubsampling not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // Handlers run synchronously on the thread that assigned the property, before
                    // the setter returns, so a slow or throwing handler delays or aborts the
                    // assignment as seen by the caller.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DrawAllowColorSubsampling);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DrawAllowDynamicColorFidelity. No comparison with the previous value is
        /// made, so whether the event fires depends only on what the native setter returns, even
        /// when the same value is assigned again.
        /// </summary>
        public bool DrawAllowDynamicColorFidelity {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DrawAllowDynamicColorFidelity");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawAllowDynamicColorFidelity not found");
                }
                // Two reads in a row perform two lookups and two native calls. Nothing from an
                // earlier call is reused.
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DrawAllowDynamicColorFidelity");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawAllowDynamicColorFidelity not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DrawAllowDynamicColorFidelity);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DrawAllowSkipAlpha. The getter throws rather than returning false when the
        /// key can't be resolved, so a false result always comes from the native store.
        /// </summary>
        public bool DrawAllowSkipAlpha {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DrawAllowSkipAlpha");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawAllowSkipAlpha not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DrawAllowSkipAlpha");
                if (keyPrt.ToInt64() < 0)
                {
                    // The message embeds the setting name, and that name is the only detail in the
                    // exception that tells which property could not resolve its key.
                    throw new Exception("key FreeRDP_DrawAllowSkipAlpha not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DrawAllowSkipAlpha);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DrawGdiPlusCacheEnabled with the usual lookup, guard and native call.
        /// Reading and writing are independent, so the getter can succeed while a write returns
        /// false and raises nothing.
        /// </summary>
        public bool DrawGdiPlusCacheEnabled {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DrawGdiPlusCacheEnabled");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawGdiPlusCacheEnabled not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DrawGdiPlusCacheEnabled");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawGdiPlusCacheEnabled not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // Only a successful native write reaches this line. The event argument is the
                    // FreeRDP_DrawGdiPlusCacheEnabled member, which subscribers can switch on to
                    // tell which setting changed.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DrawGdiPlusCacheEnabled);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DrawGdiPlusEnabled. This flag and DrawGdiPlusCacheEnabled are stored under
        /// separate keys; nothing here links the two, so setting one leaves the other as it was.
        /// </summary>
        public bool DrawGdiPlusEnabled {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DrawGdiPlusEnabled");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawGdiPlusEnabled not found");
                }
                // Ffi.GetSettings is called on each access with the current Handle, so this getter
                // has no settings reference of its own to go stale.
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DrawGdiPlusEnabled");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawGdiPlusEnabled not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DrawGdiPlusEnabled);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DrawNineGridEnabled. Like every property in this group, it holds no
        /// backing field, and its value lives only in the native settings.
        /// </summary>
        public bool DrawNineGridEnabled {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DrawNineGridEnabled");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DrawNineGridEnabled not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DrawNineGridEnabled");
                if (keyPrt.ToInt64() < 0)
                {
                    // Thrown before freerdp_settings_set_bool is called, so a failed lookup never
                    // leads to a partial write and never raises the event.
                    throw new Exception("key FreeRDP_DrawNineGridEnabled not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DrawNineGridEnabled);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DumpRemoteFx as a plain boolean. The setter passes value straight through,
        /// and the native call's return alone decides notification.
        /// </summary>
        public bool DumpRemoteFx {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DumpRemoteFx");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DumpRemoteFx not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DumpRemoteFx");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DumpRemoteFx not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // Fires with Settings.FreeRDP_DumpRemoteFx. A handler that wants the new value
                    // has to read DumpRemoteFx, because the event carries no value.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DumpRemoteFx);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DynamicDaylightTimeDisabled. The name reads as a negative flag, so true
        /// here is passed to the native store as true with no inversion on the managed side.
        /// </summary>
        public bool DynamicDaylightTimeDisabled {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DynamicDaylightTimeDisabled");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DynamicDaylightTimeDisabled not found");
                }
                // The native boolean is returned directly. There is no default when the store
                // holds nothing: an unresolved key throws, and a resolved key always yields the
                // native answer.
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DynamicDaylightTimeDisabled");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DynamicDaylightTimeDisabled not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DynamicDaylightTimeDisabled);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_DynamicResolutionUpdate. The accessors only write the flag into the
        /// settings store; nothing in this property acts on it beyond raising the event.
        /// </summary>
        public bool DynamicResolutionUpdate {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_DynamicResolutionUpdate");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DynamicResolutionUpdate not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_DynamicResolutionUpdate");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_DynamicResolutionUpdate not found");
                }
                // When this call returns false, the assignment ends without any sign to the
                // caller. Code that must know the write took effect has to read
                // DynamicResolutionUpdate afterwards.
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DynamicResolutionUpdate);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_EmbeddedWindow with the same lookup-guard-call sequence. The key is
        /// resolved again on every get and every set.
        /// </summary>
        public bool EmbeddedWindow {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_EmbeddedWindow");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_EmbeddedWindow not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_EmbeddedWindow");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_EmbeddedWindow not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // Subscribers get Settings.FreeRDP_EmbeddedWindow, and the sender is this
                    // NativeRdp instance, so one handler can serve several connections by checking
                    // the sender.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_EmbeddedWindow);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_EnableWindowsKey. The getter's result depends on no managed state other
        /// than Handle and the lookup result.
        /// </summary>
        public bool EnableWindowsKey {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_EnableWindowsKey");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_EnableWindowsKey not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_EnableWindowsKey");
                if (keyPrt.ToInt64() < 0)
                {
                    // The setter guard is identical to the getter guard, so an unknown key makes
                    // the property neither readable nor writable.
                    throw new Exception("key FreeRDP_EnableWindowsKey not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_EnableWindowsKey);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_EncomspVirtualChannel, reading and writing the boolean through the same
        /// two Ffi calls used by every property here.
        /// </summary>
        public bool EncomspVirtualChannel {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_EncomspVirtualChannel");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_EncomspVirtualChannel not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_EncomspVirtualChannel");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_EncomspVirtualChannel not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // The enum member passed here has to stay paired with the lookup string
                    // FreeRDP_EncomspVirtualChannel for handlers to be told about the setting that
                    // was actually written.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_EncomspVirtualChannel);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_ExtSecurity as a boolean, with no managed validation beyond the key check.
        /// </summary>
        public bool ExtSecurity {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_ExtSecurity");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ExtSecurity not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_ExtSecurity");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ExtSecurity not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ExtSecurity);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_ExternalCertificateManagement. The setter only stores the flag and
        /// notifies listeners; whatever acts on the flag lies outside these accessors.
        /// </summary>
        public bool ExternalCertificateManagement {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_ExternalCertificateManagement");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ExternalCertificateManagement not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_ExternalCertificateManagement");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ExternalCertificateManagement not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // Raised only after freerdp_settings_set_bool returns true, so listeners are
                    // never told about an ExternalCertificateManagement write that the native side
                    // reported as unsuccessful.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ExternalCertificateManagement);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_FIPSMode. The lookup uses the exact casing FIPSMode, and a name that
        /// doesn't match the native table lands in the negative-key branch and throws.
        /// </summary>
        public bool FIPSMode {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_FIPSMode");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FIPSMode not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_FIPSMode");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FIPSMode not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // The event argument Settings.FreeRDP_FIPSMode is the typed counterpart of the
                    // lookup string and has to be kept in step with it.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_FIPSMode);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_FastPathInput. It and FastPathOutput are separate keys with separate
        /// accessors, so changing one raises an event only for that one.
        /// </summary>
        public bool FastPathInput {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_FastPathInput");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FastPathInput not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_FastPathInput");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FastPathInput not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_FastPathInput);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_FastPathOutput, the output-side counterpart, with its own lookup and its
        /// own event member.
        /// </summary>
        public bool FastPathOutput {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_FastPathOutput");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FastPathOutput not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_FastPathOutput");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FastPathOutput not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_FastPathOutput);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_ForceEncryptedCsPdu. As elsewhere, assigning the property can end in one
        /// of three ways: an exception for a negative key, an event for a successful write, or
        /// nothing for a failed write.
        /// </summary>
        public bool ForceEncryptedCsPdu {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_ForceEncryptedCsPdu");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ForceEncryptedCsPdu not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_ForceEncryptedCsPdu");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ForceEncryptedCsPdu not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ForceEncryptedCsPdu);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_ForceMultimon. The getter's return is whatever freerdp_settings_get_bool
        /// yields for the resolved key, with no managed fallback.
        /// </summary>
        public bool ForceMultimon {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_ForceMultimon");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ForceMultimon not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_ForceMultimon");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_ForceMultimon not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ForceMultimon);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_FrameMarkerCommandEnabled through the shared pattern, with the key looked
        /// up on each access.
        /// </summary>
        public bool FrameMarkerCommandEnabled {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_FrameMarkerCommandEnabled");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FrameMarkerCommandEnabled not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_FrameMarkerCommandEnabled");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_FrameMarkerCommandEnabled not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_FrameMarkerCommandEnabled);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_Fullscreen. Assigning it only updates the settings store and raises
        /// OnSettingChanged; nothing in this accessor touches a window.
        /// </summary>
        public bool Fullscreen {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_Fullscreen");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_Fullscreen not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_Fullscreen");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_Fullscreen not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // Handlers receive Settings.FreeRDP_Fullscreen right after the store succeeds,
                    // so they are the place to react to the change.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_Fullscreen);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayArmTransport, the first of a run of Gateway flags. Each has its own
        /// key, and the accessors don't check the flags against one another.
        /// </summary>
        public bool GatewayArmTransport {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayArmTransport");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayArmTransport not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayArmTransport");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayArmTransport not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayArmTransport);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayAvdUseTenantid. The mixed casing of Tenantid is part of the key
        /// string and must be kept exactly as written for the lookup to resolve.
        /// </summary>
        public bool GatewayAvdUseTenantid {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayAvdUseTenantid");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayAvdUseTenantid not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayAvdUseTenantid");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayAvdUseTenantid not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdUseTenantid);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayBypassLocal, reading and writing a single boolean key.
        /// </summary>
        public bool GatewayBypassLocal {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayBypassLocal");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayBypassLocal not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayBypassLocal");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayBypassLocal not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayBypassLocal);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayEnabled. Switching it leaves the transport flags that follow
        /// unchanged; each keeps its own stored value.
        /// </summary>
        public bool GatewayEnabled {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayEnabled");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayEnabled not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayEnabled");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayEnabled not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayEnabled);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayHttpExtAuthSspiNtlm through the same guarded get and set calls.
        /// </summary>
        public bool GatewayHttpExtAuthSspiNtlm {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayHttpExtAuthSspiNtlm");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayHttpExtAuthSspiNtlm not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayHttpExtAuthSspiNtlm");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayHttpExtAuthSspiNtlm not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHttpExtAuthSspiNtlm);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayHttpTransport. It and GatewayRpcTransport and GatewayUdpTransport
        /// are independent keys, so more than one can be true at once as far as these accessors are
        /// concerned.
        /// </summary>
        public bool GatewayHttpTransport {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayHttpTransport");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayHttpTransport not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayHttpTransport");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayHttpTransport not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHttpTransport);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayHttpUseWebsockets, which is stored apart from GatewayHttpTransport
        /// with no coupling enforced here.
        /// </summary>
        public bool GatewayHttpUseWebsockets {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayHttpUseWebsockets");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayHttpUseWebsockets not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayHttpUseWebsockets");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayHttpUseWebsockets not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHttpUseWebsockets);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayIgnoreRedirectionPolicy with the standard lookup, negative-key
        /// guard and native call.
        /// </summary>
        public bool GatewayIgnoreRedirectionPolicy {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayIgnoreRedirectionPolicy");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayIgnoreRedirectionPolicy not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayIgnoreRedirectionPolicy");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayIgnoreRedirectionPolicy not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayIgnoreRedirectionPolicy);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayRpcTransport. The setter raises an event naming only this setting,
        /// even if other gateway flags were meant to change alongside it.
        /// </summary>
        public bool GatewayRpcTransport {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayRpcTransport");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayRpcTransport not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayRpcTransport");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayRpcTransport not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayRpcTransport);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayUdpTransport, resolved and guarded like the other transport flags.
        /// </summary>
        public bool GatewayUdpTransport {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayUdpTransport");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayUdpTransport not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayUdpTransport");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayUdpTransport not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayUdpTransport);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GatewayUseSameCredentials. Only the boolean is stored here; no credential
        /// values are read or copied by these accessors.
        /// </summary>
        public bool GatewayUseSameCredentials {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayUseSameCredentials");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayUseSameCredentials not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GatewayUseSameCredentials");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GatewayUseSameCredentials not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayUseSameCredentials);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GfxAVC444. It and GfxAVC444v2 are distinct keys, so enabling one leaves
        /// the other's stored value as it was.
        /// </summary>
        public bool GfxAVC444 {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GfxAVC444");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GfxAVC444 not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GfxAVC444");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GfxAVC444 not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxAVC444);
                }
            }
        }
        /// <summary>
        /// Wraps FreeRDP_GfxAVC444v2, with the v2 suffix part of both the lookup string and the
        /// Settings member.
        /// </summary>
        public bool GfxAVC444v2 {
            get {   
                var keyPrt = this.GetKeyForName("FreeRDP_GfxAVC444v2");
                if(keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GfxAVC444v2 not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyPrt);
            }
            set {
                var keyPrt = this.GetKeyForName("FreeRDP_GfxAVC444v2");
                if (keyPrt.ToInt64() < 0)
                {
                    throw new Exception("key FreeRDP_GfxAVC444v2 not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyPrt, value))
                {
                    // The last notification in this group. Like the others, it fires only when the
                    // native setter returns true, and the event carries just the setting's
                    // identity, not its new value.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxAVC444v2);
                }
            }
        }
    }
}
