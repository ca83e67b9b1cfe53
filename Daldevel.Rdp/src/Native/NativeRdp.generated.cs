/*
 * Exposes a run of boolean native session settings as C# properties on the partial NativeRdp
 * class. Every accessor first turns a fixed setting name into a key with GetKeyForName and throws
 * if that key is negative. It then reads or writes the value through Ffi, against the settings
 * pointer that Ffi.GetSettings derives from Handle. Setters raise OnSettingChanged with the
 * matching Settings member only when the native write returns true, and only after the value is
 * stored. Nothing is cached: the key and the settings pointer are fetched anew on every get and
 * set, so Handle must point at a live instance whenever a property is touched.
 */
using System;


namespace Daldevel.Rdp.Native {
    public partial class NativeRdp : IDisposable {
        /// <summary>
        /// Reading resolves the key and then returns the bool from Ffi.freerdp_settings_get_bool as
        /// is. There is no C# backing field, so the value shown is always whatever the native
        /// settings hold at the moment of the call.
        /// </summary>
        public bool NSCodecAllowDynamicColorFidelity {
            get {
                IntPtr key = GetKeyForName("FreeRDP_NSCodecAllowDynamicColorFidelity");
                // The sign test is the only not-found signal checked. With a key of -1 the getter
                // throws before GetSettings or any native call runs, so a missing name never
                // reaches the settings store.
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NSCodecAllowDynamicColorFidelity not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_NSCodecAllowDynamicColorFidelity");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NSCodecAllowDynamicColorFidelity not found");
                }
                // When the native set returns false, the setter neither throws nor raises the
                // event, so the assignment just returns. Read the property back if a caller must
                // know the write took.
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    // The event fires after the write, so a handler that reads
                    // NSCodecAllowDynamicColorFidelity sees the stored value. The null-conditional
                    // call makes the raise a no-op when there are no subscribers.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_NSCodecAllowDynamicColorFidelity);
                }
            }
        }
        /// <summary>
        /// The key string, the exception text and the Settings member must all name
        /// FreeRDP_NSCodecAllowSubsampling. If the key string were wrong the lookup would fail, and
        /// if the Settings member were wrong handlers would be told a different setting changed.
        /// </summary>
        public bool NSCodecAllowSubsampling {
            get {
                IntPtr key = GetKeyForName("FreeRDP_NSCodecAllowSubsampling");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NSCodecAllowSubsampling not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_NSCodecAllowSubsampling");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NSCodecAllowSubsampling not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_NSCodecAllowSubsampling);
                }
            }
        }
        /// <summary>
        /// The getter and the setter each call GetKeyForName on their own, so neither relies on a
        /// key looked up earlier. A lookup that starts failing shows up on the next access in
        /// either direction.
        /// </summary>
        public bool NegotiateSecurityLayer {
            get {
                IntPtr key = GetKeyForName("FreeRDP_NegotiateSecurityLayer");
                if (key.ToInt64() < 0) {
                    // The thrown type is plain Exception, so a caller that wants to handle a
                    // missing key has to catch Exception and can tell cases apart only by the
                    // message text.
                    throw new Exception("key FreeRDP_NegotiateSecurityLayer not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_NegotiateSecurityLayer");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NegotiateSecurityLayer not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_NegotiateSecurityLayer);
                }
            }
        }
        /// <summary>
        /// Ffi.GetSettings(Handle) is called inside each accessor rather than stored, so the value
        /// read or written always belongs to whatever Handle holds at that moment.
        /// </summary>
        public bool NetworkAutoDetect {
            get {
                IntPtr key = GetKeyForName("FreeRDP_NetworkAutoDetect");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NetworkAutoDetect not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_NetworkAutoDetect");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NetworkAutoDetect not found");
                }
                // Event handlers run synchronously on the setter's thread. If one throws, the
                // exception leaves the setter even though NetworkAutoDetect has already been
                // written natively.
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_NetworkAutoDetect);
                }
            }
        }
        /// <summary>
        /// Worked case: assigning NlaSecurity = true resolves the key and passes true with the
        /// settings pointer to freerdp_settings_set_bool. On a true return it invokes
        /// OnSettingChanged(this, Settings.FreeRDP_NlaSecurity); on a false return the setter
        /// simply ends.
        /// </summary>
        public bool NlaSecurity {
            get {
                IntPtr key = GetKeyForName("FreeRDP_NlaSecurity");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NlaSecurity not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_NlaSecurity");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NlaSecurity not found");
                }
                // The setter does not compare value with the current setting first. Whether
                // writing the same value twice raises the event twice depends only on what the
                // native set returns.
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_NlaSecurity);
                }
            }
        }
        /// <summary>
        /// Each read costs one name lookup, one GetSettings call and one native get. Code that
        /// polls this value in a loop pays all three every time.
        /// </summary>
        public bool NoBitmapCompressionHeader {
            get {
                IntPtr key = GetKeyForName("FreeRDP_NoBitmapCompressionHeader");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NoBitmapCompressionHeader not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_NoBitmapCompressionHeader");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_NoBitmapCompressionHeader not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_NoBitmapCompressionHeader);
                }
            }
        }
        /// <summary>
        /// No lock is taken here, so concurrent gets and sets from different threads go straight to
        /// the native settings, with no ordering imposed by this wrapper.
        /// </summary>
        public bool OldLicenseBehaviour {
            get {
                IntPtr key = GetKeyForName("FreeRDP_OldLicenseBehaviour");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_OldLicenseBehaviour not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_OldLicenseBehaviour");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_OldLicenseBehaviour not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_OldLicenseBehaviour);
                }
            }
        }
        /// <summary>
        /// Because the value lives only in the native settings, a change made through the same
        /// settings pointer by other code is visible on the next read of PasswordIsSmartcardPin.
        /// </summary>
        public bool PasswordIsSmartcardPin {
            get {
                IntPtr key = GetKeyForName("FreeRDP_PasswordIsSmartcardPin");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PasswordIsSmartcardPin not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_PasswordIsSmartcardPin");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PasswordIsSmartcardPin not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PasswordIsSmartcardPin);
                }
            }
        }
        /// <summary>
        /// PercentScreenUseHeight and PercentScreenUseWidth below use independent keys. A handler
        /// watching both receives two separate events when both are assigned, one per Settings
        /// member.
        /// </summary>
        public bool PercentScreenUseHeight {
            get {
                IntPtr key = GetKeyForName("FreeRDP_PercentScreenUseHeight");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PercentScreenUseHeight not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_PercentScreenUseHeight");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PercentScreenUseHeight not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PercentScreenUseHeight);
                }
            }
        }
        /// <summary>
        /// If the width key is missing, the throw happens even on assignment, before value is used.
        /// An assignment that throws leaves both the native setting and the subscribers untouched.
        /// </summary>
        public bool PercentScreenUseWidth {
            get {
                IntPtr key = GetKeyForName("FreeRDP_PercentScreenUseWidth");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PercentScreenUseWidth not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_PercentScreenUseWidth");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PercentScreenUseWidth not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PercentScreenUseWidth);
                }
            }
        }
        /// <summary>
        /// The assigned bool is handed as is to Ffi.freerdp_settings_set_bool. This accessor does
        /// no validation or conversion between the assignment and the native call.
        /// </summary>
        public bool PlayRemoteFx {
            get {
                IntPtr key = GetKeyForName("FreeRDP_PlayRemoteFx");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PlayRemoteFx not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_PlayRemoteFx");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PlayRemoteFx not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PlayRemoteFx);
                }
            }
        }
        /// <summary>
        /// Exceptions raised inside GetKeyForName or the Ffi calls are not caught here. They leave
        /// the accessor just as the not-found exception below does.
        /// </summary>
        public bool PreferIPv6OverIPv4 {
            get {
                IntPtr key = GetKeyForName("FreeRDP_PreferIPv6OverIPv4");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PreferIPv6OverIPv4 not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_PreferIPv6OverIPv4");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PreferIPv6OverIPv4 not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PreferIPv6OverIPv4);
                }
            }
        }
        /// <summary>
        /// The event argument is the Settings member, not the new value. A handler that needs the
        /// value must read PrintReconnectCookie back, which repeats the key lookup and the native
        /// get.
        /// </summary>
        public bool PrintReconnectCookie {
            get {
                IntPtr key = GetKeyForName("FreeRDP_PrintReconnectCookie");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PrintReconnectCookie not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_PrintReconnectCookie");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PrintReconnectCookie not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PrintReconnectCookie);
                }
            }
        }
        /// <summary>
        /// After a failed assignment, reading PromptForCredentials returns whatever the native
        /// store still holds, since the setter keeps no local copy to fall back on.
        /// </summary>
        public bool PromptForCredentials {
            get {
                IntPtr key = GetKeyForName("FreeRDP_PromptForCredentials");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PromptForCredentials not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_PromptForCredentials");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_PromptForCredentials not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_PromptForCredentials);
                }
            }
        }
        /// <summary>
        /// RdpSecurity, RdstlsSecurity and NlaSecurity are separate keys, and this wrapper enforces
        /// no relation among them. Setting one leaves the others as the native store has them.
        /// </summary>
        public bool RdpSecurity {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RdpSecurity");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RdpSecurity not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RdpSecurity");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RdpSecurity not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RdpSecurity);
                }
            }
        }
        /// <summary>
        /// GetKeyForName receives the prefixed string, not the property name. Renaming the C#
        /// property does not change the lookup, while editing the string does.
        /// </summary>
        public bool RdstlsSecurity {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RdstlsSecurity");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RdstlsSecurity not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RdstlsSecurity");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RdstlsSecurity not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RdstlsSecurity);
                }
            }
        }
        /// <summary>
        /// The setter runs its steps in a fixed order: key check, settings pointer fetch, native
        /// write, event. Each step runs only if the one before it passed.
        /// </summary>
        public bool RedirectClipboard {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectClipboard");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectClipboard not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectClipboard");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectClipboard not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectClipboard);
                }
            }
        }
        /// <summary>
        /// The getter makes a fresh native call every time, so reading RedirectDrives right after
        /// assigning it does not echo the assigned value. It returns what freerdp_settings_get_bool
        /// now reports.
        /// </summary>
        public bool RedirectDrives {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectDrives");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectDrives not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectDrives");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectDrives not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectDrives);
                }
            }
        }
        /// <summary>
        /// RedirectHomeDrive has its own key and its own Settings member, separate from
        /// RedirectDrives. A handler filtering on Settings.FreeRDP_RedirectDrives does not see
        /// changes to this one.
        /// </summary>
        public bool RedirectHomeDrive {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectHomeDrive");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectHomeDrive not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectHomeDrive");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectHomeDrive not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectHomeDrive);
                }
            }
        }
        /// <summary>
        /// The message embeds the full key name. When the exception surfaces from a long run of
        /// property assignments, that name is what identifies which property failed.
        /// </summary>
        public bool RedirectParallelPorts {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectParallelPorts");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectParallelPorts not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectParallelPorts");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectParallelPorts not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectParallelPorts);
                }
            }
        }
        /// <summary>
        /// Comparing through ToInt64 gives the same sign test in 32-bit and 64-bit processes,
        /// because a 32-bit IntPtr widens with its sign kept. A key of -1 reads as -1 in both.
        /// </summary>
        public bool RedirectPrinters {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectPrinters");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectPrinters not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectPrinters");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectPrinters not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectPrinters);
                }
            }
        }
        /// <summary>
        /// A successful assignment with no subscribers has no effect outside the native store. The
        /// event is the only notification this wrapper produces.
        /// </summary>
        public bool RedirectSerialPorts {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectSerialPorts");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectSerialPorts not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectSerialPorts");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectSerialPorts not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectSerialPorts);
                }
            }
        }
        /// <summary>
        /// The throw comes before any native call, so an unresolved name gives no return value and
        /// no side effect. A caller reading several settings in a row stops at the first missing
        /// key.
        /// </summary>
        public bool RedirectSmartCards {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectSmartCards");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectSmartCards not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectSmartCards");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectSmartCards not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectSmartCards);
                }
            }
        }
        /// <summary>
        /// Example: with subscribers attached, assigning RedirectWebAuthN = false and getting a
        /// true native return delivers Settings.FreeRDP_RedirectWebAuthN once. The sender is this
        /// instance, so one handler can serve several NativeRdp objects.
        /// </summary>
        public bool RedirectWebAuthN {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RedirectWebAuthN");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectWebAuthN not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RedirectWebAuthN");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RedirectWebAuthN not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectWebAuthN);
                }
            }
        }
        /// <summary>
        /// Only the setter raises OnSettingChanged. Reading RefreshRect never notifies subscribers,
        /// even though it makes the same key lookup.
        /// </summary>
        public bool RefreshRect {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RefreshRect");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RefreshRect not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RefreshRect");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RefreshRect not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RefreshRect);
                }
            }
        }
        /// <summary>
        /// The check is only a sign test, so GetKeyForName's result goes to the native calls as the
        /// key whenever it is not negative. The wrapper compares it against no upper bound.
        /// </summary>
        public bool RemdeskVirtualChannel {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemdeskVirtualChannel");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemdeskVirtualChannel not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemdeskVirtualChannel");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemdeskVirtualChannel not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemdeskVirtualChannel);
                }
            }
        }
        /// <summary>
        /// The accessor holds no state between calls, so this wrapper adds no ordering rule
        /// relative to other settings. It can be read or assigned before or after any of them.
        /// </summary>
        public bool RemoteAppLanguageBarSupported {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteAppLanguageBarSupported");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteAppLanguageBarSupported not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteAppLanguageBarSupported");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteAppLanguageBarSupported not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAppLanguageBarSupported);
                }
            }
        }
        /// <summary>
        /// The raise is a direct synchronous call. A handler that assigns another property from
        /// inside OnSettingChanged therefore runs a nested lookup, write and event before this
        /// setter returns.
        /// </summary>
        public bool RemoteApplicationMode {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationMode");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteApplicationMode not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteApplicationMode");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteApplicationMode not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteApplicationMode);
                }
            }
        }
        /// <summary>
        /// RemoteAssistanceMode and RemoteAssistanceRequestControl below are kept separately. Each
        /// reads and writes only its own key, so no link between them is maintained here.
        /// </summary>
        public bool RemoteAssistanceMode {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceMode");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteAssistanceMode not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceMode");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteAssistanceMode not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAssistanceMode);
                }
            }
        }
        /// <summary>
        /// The getter and the setter repeat the same string. If only one were edited, reads and
        /// writes of RemoteAssistanceRequestControl would reach different settings or fail in one
        /// direction only.
        /// </summary>
        public bool RemoteAssistanceRequestControl {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceRequestControl");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteAssistanceRequestControl not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteAssistanceRequestControl");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteAssistanceRequestControl not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteAssistanceRequestControl);
                }
            }
        }
        /// <summary>
        /// An accepted write returns normally with nothing to report. To confirm what was stored,
        /// read the property back, which calls freerdp_settings_get_bool on a freshly fetched
        /// settings pointer.
        /// </summary>
        public bool RemoteConsoleAudio {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteConsoleAudio");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteConsoleAudio not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteConsoleAudio");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteConsoleAudio not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteConsoleAudio);
                }
            }
        }
        /// <summary>
        /// The event is raised with this as sender. A handler receiving
        /// Settings.FreeRDP_RemoteCredentialGuard can read the new value from the sender without
        /// keeping its own reference.
        /// </summary>
        public bool RemoteCredentialGuard {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteCredentialGuard");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteCredentialGuard not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteCredentialGuard");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteCredentialGuard not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteCredentialGuard);
                }
            }
        }
        /// <summary>
        /// RemoteFxCodec, RemoteFxImageCodec and RemoteFxOnly are three separate keys. Setting one
        /// does not change the other two through this wrapper, and each write raises only its own
        /// Settings member.
        /// </summary>
        public bool RemoteFxCodec {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteFxCodec");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteFxCodec not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteFxCodec");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteFxCodec not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteFxCodec);
                }
            }
        }
        /// <summary>
        /// Worked case for a missing key: if GetKeyForName returns a negative value for
        /// FreeRDP_RemoteFxImageCodec, both reading and assigning throw with a message naming that
        /// key. OnSettingChanged is not raised.
        /// </summary>
        public bool RemoteFxImageCodec {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteFxImageCodec");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteFxImageCodec not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteFxImageCodec");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteFxImageCodec not found");
                }
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteFxImageCodec);
                }
            }
        }
        public bool RemoteFxOnly {
            get {
                IntPtr key = GetKeyForName("FreeRDP_RemoteFxOnly");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteFxOnly not found");
                }
                return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
            }
            set {
                IntPtr key = GetKeyForName("FreeRDP_RemoteFxOnly");
                if (key.ToInt64() < 0) {
                    throw new Exception("key FreeRDP_RemoteFxOnly not found");
                }
                // On a true native return, handlers receive Settings.FreeRDP_RemoteFxOnly. A false
                // return ends the setter without a signal, as in every other setter in this file.
                if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value)) {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_RemoteFxOnly);
                }
            }
        }
    }
}
