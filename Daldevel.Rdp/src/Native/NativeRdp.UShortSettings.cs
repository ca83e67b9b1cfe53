/*
 * Exposes a block of native FreeRDP settings as typed properties on the partial NativeRdp class,
 * covering bool, ushort and uint values. Each accessor turns the setting's name string into a
 * numeric key through GetKeyForName and throws if that key is negative. It then reads or writes
 * through the matching Ffi getter or setter, using the settings object returned by
 * Ffi.GetSettings(Handle). Setters raise OnSettingChanged with the matching Settings member only
 * when the native setter returns true. Nothing is cached on the managed side, so every get calls
 * into native code and every access repeats the name lookup.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

// ReSharper disable InconsistentNaming

namespace Daldevel.Rdp.Native
{
    public partial class NativeRdp : IDisposable
    {
        /// <summary>Synchronous static channels.</summary>
        public bool SynchronousStaticChannels
        {
            // Reading resolves the key and then queries the native store on each call. The value
            // comes straight from freerdp_settings_get_bool with no managed fallback, so a failed
            // key lookup gives the caller an exception rather than a default false.
            get
            {
                // This literal must spell the native setting name exactly. It is the only link
                // between the property and its native key, and the same text appears in the
                // exception message and, as an identifier, in the Settings member that the setter
                // raises.
                var key = GetKeyForName("FreeRDP_SynchronousStaticChannels");
                // GetKeyForName reports an unknown name with a negative value, while zero and
                // positive keys pass. Example: a lookup that returns -1 gives ToInt64() == -1,
                // which is below zero, so the getter throws before Ffi.GetSettings(Handle) is ever
                // called.
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_SynchronousStaticChannels not found");
                // The settings object is fetched from Handle on every read instead of being kept
                // in a field, so the read always goes to whatever settings Handle refers to at the
                // moment of the call.
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            // Writing repeats the lookup instead of reusing a stored key. If the name fails here,
            // System.Exception is thrown, the native setting is left untouched and no event is
            // raised.
            set
            {
                var key = GetKeyForName("FreeRDP_SynchronousStaticChannels");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_SynchronousStaticChannels not found");
                // The native setter receives the same key and a fresh settings pointer from
                // Handle, in the same order as the getter, so reads and writes of one property
                // always address the same native entry.
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                // The native setter's bool result gates the notification: true raises
                // OnSettingChanged, and false returns silently with no exception. A caller that
                // needs to know whether a write was rejected must read the property back.
                if (result)
                {
                    // The null-conditional call does nothing when no handler is attached. The
                    // handler receives this instance and the enum member naming the setting, not
                    // the new value, so it must read the property to learn what was stored.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_SynchronousStaticChannels);
                }
            }
        }

        /// <summary>TCP keep alive.</summary>
        public bool TcpKeepAlive
        {
            // Same get path as the other bool properties: name to key, key check, then a native
            // read against the settings reached through the current Handle.
            get
            {
                var key = GetKeyForName("FreeRDP_TcpKeepAlive");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TcpKeepAlive not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            // No comparison with the current value happens before the native call, so assigning
            // the value already stored still goes through the full lookup and write.
            set
            {
                var key = GetKeyForName("FreeRDP_TcpKeepAlive");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TcpKeepAlive not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                // The event fires on every successful write, even when the new value equals the
                // old one. Example: assigning true twice in a row, with both native calls
                // returning true, raises OnSettingChanged twice with
                // Settings.FreeRDP_TcpKeepAlive.
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TcpKeepAlive);
                }
            }
        }

        /// <summary>Use TLS security layer.</summary>
        public bool TlsSecurity
        {
            // Reads and writes of this flag touch only the FreeRDP_TlsSecurity key. This code does
            // not coordinate it with UseRdpSecurityLayer or with the TLS version properties
            // further down, so each of them has to be set on its own.
            get
            {
                var key = GetKeyForName("FreeRDP_TlsSecurity");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TlsSecurity not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_TlsSecurity");
                // The thrown type is plain System.Exception, carrying only a message with the
                // setting name, so a caller cannot catch it by a more specific exception type and
                // must tell it apart by message or context.
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TlsSecurity not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TlsSecurity);
                }
            }
        }

        /// <summary>windowed/fullscreen.</summary>
        public bool ToggleFullscreen
        {
            // The getter adds no logic of its own, so the returned bool is exactly what the native
            // getter reports for this key.
            get
            {
                var key = GetKeyForName("FreeRDP_ToggleFullscreen");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_ToggleFullscreen not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_ToggleFullscreen");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_ToggleFullscreen not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // Subscribers receive Settings.FreeRDP_ToggleFullscreen. That enum member has
                    // to stay in step with the name string above, otherwise a handler would be
                    // told about a different setting from the one just written.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ToggleFullscreen);
                }
            }
        }

        /// <summary>Dump conversation over transport layer.</summary>
        public bool TransportDump
        {
            // TransportDump, TransportDumpReplay and TransportDumpReplayNodelay resolve three
            // distinct keys. None of their accessors reads or sets the others, so turning one on
            // leaves the other two as they were.
            get
            {
                var key = GetKeyForName("FreeRDP_TransportDump");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TransportDump not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_TransportDump");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TransportDump not found");
                // The value goes to the native setter unchanged, because a bool needs no
                // conversion or range check before crossing into native code.
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TransportDump);
                }
            }
        }

        /// <summary>Replay conversation over transport layer.</summary>
        public bool TransportDumpReplay
        {
            // Separate key from TransportDump. Reading this flag says nothing about whether
            // dumping is enabled, since only FreeRDP_TransportDumpReplay is queried.
            get
            {
                var key = GetKeyForName("FreeRDP_TransportDumpReplay");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TransportDumpReplay not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_TransportDumpReplay");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TransportDumpReplay not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // Raised only after the native write of FreeRDP_TransportDumpReplay succeeds.
                    // A handler that also watches TransportDumpReplayNodelay gets a separate event
                    // for each of the two properties.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TransportDumpReplay);
                }
            }
        }

        /// <summary>Replay conversation over transport layer with delays set to 0.</summary>
        public bool TransportDumpReplayNodelay
        {
            // Independent of TransportDumpReplay. This getter queries only the
            // FreeRDP_TransportDumpReplayNodelay key, and any link between the two flags lies
            // outside this code.
            get
            {
                var key = GetKeyForName("FreeRDP_TransportDumpReplayNodelay");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TransportDumpReplayNodelay not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_TransportDumpReplayNodelay");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TransportDumpReplayNodelay not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // Because the event carries only the setting identifier, a handler has to call
                    // the getter above to see whether the flag is now true or false.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TransportDumpReplayNodelay);
                }
            }
        }

        /// <summary>Enables RDP unicode keyboard input events.</summary>
        public bool UnicodeInput
        {
            // Every read performs a fresh name lookup, so the cost of GetKeyForName is paid on
            // each access to UnicodeInput, not only once per instance.
            get
            {
                var key = GetKeyForName("FreeRDP_UnicodeInput");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UnicodeInput not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_UnicodeInput");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UnicodeInput not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                // A false result from freerdp_settings_set_bool leaves listeners unaware of the
                // attempted write. The property then keeps reporting whatever value the native
                // store holds.
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_UnicodeInput);
                }
            }
        }

        /// <summary>Unmap buttons.</summary>
        public bool UnmapButtons
        {
            // Plain pass-through of the native bool for FreeRDP_UnmapButtons. The getter has no
            // side effects and raises no event.
            get
            {
                var key = GetKeyForName("FreeRDP_UnmapButtons");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UnmapButtons not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_UnmapButtons");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UnmapButtons not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // Notification uses the enum member, not the name string, so a handler
                    // switching on Settings values sees Settings.FreeRDP_UnmapButtons here.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_UnmapButtons);
                }
            }
        }

        /// <summary>Use common standard I/O callbacks.</summary>
        public bool UseCommonStdioCallbacks
        {
            // The getter only reports the flag. Nothing in this accessor installs or removes
            // callbacks in response to its value.
            get
            {
                var key = GetKeyForName("FreeRDP_UseCommonStdioCallbacks");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UseCommonStdioCallbacks not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                // The lookup and the not-found check come before any native call, so a missing key
                // throws without reaching freerdp_settings_set_bool.
                var key = GetKeyForName("FreeRDP_UseCommonStdioCallbacks");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UseCommonStdioCallbacks not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_UseCommonStdioCallbacks);
                }
            }
        }

        /// <summary>Use multi monitor.</summary>
        public bool UseMultimon
        {
            // Reads FreeRDP_UseMultimon alone. This code does not check any related monitor
            // settings, so a true value here does not guarantee that any monitor data is
            // configured.
            get
            {
                var key = GetKeyForName("FreeRDP_UseMultimon");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UseMultimon not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_UseMultimon");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UseMultimon not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // The handler is called synchronously on the thread that assigned the
                    // property, and only after the native setter has returned true.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_UseMultimon);
                }
            }
        }

        /// <summary>Use RDP security layer.</summary>
        public bool UseRdpSecurityLayer
        {
            // Distinct key from TlsSecurity, and neither accessor clears the other. Both flags can
            // read true at once, as far as this code is concerned.
            get
            {
                var key = GetKeyForName("FreeRDP_UseRdpSecurityLayer");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UseRdpSecurityLayer not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_UseRdpSecurityLayer");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UseRdpSecurityLayer not found");
                // The new value is passed once, and no read-back follows, so the value stored is
                // whatever the native setter chose to keep.
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_UseRdpSecurityLayer);
                }
            }
        }

        /// <summary>Credentials came from credentials store.</summary>
        public bool UsingSavedCredentials
        {
            // Reported exactly as the native store holds it. This code never sets the flag itself,
            // so it changes only when a caller assigns it or native code updates the same key.
            get
            {
                var key = GetKeyForName("FreeRDP_UsingSavedCredentials");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UsingSavedCredentials not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_UsingSavedCredentials");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_UsingSavedCredentials not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                // The result check means a successful write is the only path to the event. An
                // exception from GetKeyForName skips both the write and the notification.
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_UsingSavedCredentials);
                }
            }
        }

        /// <summary>Disable video output.</summary>
        public bool VideoDisable
        {
            // Read on demand from the native settings with no cached copy, so a change made by
            // native code to this key shows up on the next get.
            get
            {
                var key = GetKeyForName("FreeRDP_VideoDisable");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_VideoDisable not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_VideoDisable");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_VideoDisable not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_VideoDisable);
                }
            }
        }

        /// <summary>Control at the console.</summary>
        public bool VmConnectMode
        {
            // Like the other bool accessors, this getter maps the name to a key each time and has
            // no state of its own.
            get
            {
                var key = GetKeyForName("FreeRDP_VmConnectMode");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_VmConnectMode not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_VmConnectMode");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_VmConnectMode not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // Raised with Settings.FreeRDP_VmConnectMode after a successful write, whether
                    // or not the value actually changed.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_VmConnectMode);
                }
            }
        }

        /// <summary>Wait for buffer flush after releasing mouse button.</summary>
        public bool WaitForOutputBufferFlush
        {
            // A direct read of the FreeRDP_WaitForOutputBufferFlush key. The flag is only stored
            // here, and no waiting happens in this accessor.
            get
            {
                var key = GetKeyForName("FreeRDP_WaitForOutputBufferFlush");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_WaitForOutputBufferFlush not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_WaitForOutputBufferFlush");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_WaitForOutputBufferFlush not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_WaitForOutputBufferFlush);
                }
            }
        }

        /// <summary>Use system work area instead of full monitor to maximize window.</summary>
        public bool Workarea
        {
            // Last of the bool accessors in this block. It follows the same lookup, check and
            // freerdp_settings_get_bool sequence as the ones above it.
            get
            {
                var key = GetKeyForName("FreeRDP_Workarea");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_Workarea not found");
                return Ffi.freerdp_settings_get_bool(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_Workarea");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_Workarea not found");
                var result = Ffi.freerdp_settings_set_bool(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // Listeners get the enum member for Workarea. A false native result, by
                    // contrast, ends the setter without any signal.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_Workarea);
                }
            }
        }

        /// <summary>The client's maximum supported MPPC/XCRUSH/ZGFX compression level.</summary>
        public ushort CapsGeneralCompressionLevel
        {
            // From here on the properties switch to freerdp_settings_get_uint16 and
            // freerdp_settings_set_uint16. The key lookup and the not-found check are the same as
            // in the bool block.
            get
            {
                var key = GetKeyForName("FreeRDP_CapsGeneralCompressionLevel");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsGeneralCompressionLevel not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_CapsGeneralCompressionLevel");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsGeneralCompressionLevel not found");
                // The ushort type limits the value to 0–65535 at compile time, so no range check
                // is made here. Any narrower limit can only show up as a false result from the
                // native setter, which suppresses the event.
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CapsGeneralCompressionLevel);
                }
            }
        }

        /// <summary>The client's list of supported compression algorithms.</summary>
        public ushort CapsGeneralCompressionTypes
        {
            // The value is read as one 16-bit number. This code does not split it into individual
            // algorithm bits, so callers doing bit tests must mask the returned ushort themselves.
            get
            {
                var key = GetKeyForName("FreeRDP_CapsGeneralCompressionTypes");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsGeneralCompressionTypes not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_CapsGeneralCompressionTypes");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsGeneralCompressionTypes not found");
                // The whole 16-bit word replaces the previous one, so to add a single bit a caller
                // must read, OR in the bit and write back. Example: stored 0x0001, then assigning
                // 0x0002 leaves 0x0002, not 0x0003.
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CapsGeneralCompressionTypes);
                }
            }
        }

        /// <summary>The client's protocol version capability.</summary>
        public ushort CapsProtocolVersion
        {
            // Returned as a raw ushort. No mapping to named versions happens in this accessor.
            get
            {
                var key = GetKeyForName("FreeRDP_CapsProtocolVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsProtocolVersion not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_CapsProtocolVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsProtocolVersion not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CapsProtocolVersion);
                }
            }
        }

        /// <summary>Support unshare active RDP session (Microsoft Session Shadowing).</summary>
        public ushort CapsRemoteUnshareFlag
        {
            // Although named as a flag, the property is a ushort, so any value from 0 to 65535 can
            // be written, not only 0 or 1.
            get
            {
                var key = GetKeyForName("FreeRDP_CapsRemoteUnshareFlag");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsRemoteUnshareFlag not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_CapsRemoteUnshareFlag");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsRemoteUnshareFlag not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CapsRemoteUnshareFlag);
                }
            }
        }

        /// <summary>Support reconnection and maybe other updates.</summary>
        public ushort CapsUpdateCapabilityFlag
        {
            // Another raw 16-bit read. Interpreting individual bits is left to the caller.
            get
            {
                var key = GetKeyForName("FreeRDP_CapsUpdateCapabilityFlag");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsUpdateCapabilityFlag not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_CapsUpdateCapabilityFlag");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_CapsUpdateCapabilityFlag not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CapsUpdateCapabilityFlag);
                }
            }
        }

        /// <summary>The client's currently detected host OS orientation (OSX).</summary>
        public ushort DesktopOrientation
        {
            // The getter reports whatever uint16 the native store holds under
            // FreeRDP_DesktopOrientation. Which values count as valid orientations is not checked
            // here.
            get
            {
                var key = GetKeyForName("FreeRDP_DesktopOrientation");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_DesktopOrientation not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_DesktopOrientation");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_DesktopOrientation not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_DesktopOrientation);
                }
            }
        }

        /// <summary>
        /// Follows the same uint16 path keyed by FreeRDP_OrderSupportFlags as the neighbouring
        /// properties, but carries no summary of its own.
        /// </summary>
        public ushort OrderSupportFlags
        {
            get
            {
                var key = GetKeyForName("FreeRDP_OrderSupportFlags");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_OrderSupportFlags not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_OrderSupportFlags");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_OrderSupportFlags not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_OrderSupportFlags);
                }
            }
        }

        /// <summary>System order support flags.</summary>
        public ushort OrderSupportFlagsEx
        {
            // Uses its own key, FreeRDP_OrderSupportFlagsEx, separate from OrderSupportFlags, so
            // writing one of these two properties leaves the other unchanged.
            get
            {
                var key = GetKeyForName("FreeRDP_OrderSupportFlagsEx");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_OrderSupportFlagsEx not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_OrderSupportFlagsEx");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_OrderSupportFlagsEx not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_OrderSupportFlagsEx);
                }
            }
        }

        /// <summary>Proxy server port.</summary>
        public ushort ProxyPort
        {
            // Any port number fits in a ushort, and 0 is read and written like any other value,
            // since this code does not reject it.
            get
            {
                var key = GetKeyForName("FreeRDP_ProxyPort");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_ProxyPort not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_ProxyPort");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_ProxyPort not found");
                // Example: assigning 8080 passes 8080 to freerdp_settings_set_uint16 unchanged. A
                // caller holding the int 70000 can only assign it with an explicit cast, which in
                // an unchecked context wraps to 70000 − 65536 = 4464.
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ProxyPort);
                }
            }
        }

        /// <summary>Supported color depths.</summary>
        public ushort SupportedColorDepths
        {
            // The returned ushort is the native value as stored, with no decoding into separate
            // depths.
            get
            {
                var key = GetKeyForName("FreeRDP_SupportedColorDepths");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_SupportedColorDepths not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_SupportedColorDepths");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_SupportedColorDepths not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_SupportedColorDepths);
                }
            }
        }

        /// <summary>TLS maximum version.</summary>
        public ushort TLSMaxVersion
        {
            // Read independently of TLSMinVersion. Setting one does not adjust the other, and this
            // code never compares the two.
            get
            {
                var key = GetKeyForName("FreeRDP_TLSMaxVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TLSMaxVersion not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_TLSMaxVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TLSMaxVersion not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TLSMaxVersion);
                }
            }
        }

        /// <summary>TLS minimum version.</summary>
        public ushort TLSMinVersion
        {
            // Counterpart of TLSMaxVersion, resolved through its own key and written by its own
            // setter.
            get
            {
                var key = GetKeyForName("FreeRDP_TLSMinVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TLSMinVersion not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_TLSMinVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TLSMinVersion not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TLSMinVersion);
                }
            }
        }

        /// <summary>Text ANSI codepage.</summary>
        public ushort TextANSICodePage
        {
            // A code page number is stored in 16 bits here, so only values from 0 to 65535 can be
            // expressed through this property.
            get
            {
                var key = GetKeyForName("FreeRDP_TextANSICodePage");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TextANSICodePage not found");
                return Ffi.freerdp_settings_get_uint16(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_TextANSICodePage");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_TextANSICodePage not found");
                var result = Ffi.freerdp_settings_set_uint16(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TextANSICodePage);
                }
            }
        }

        /// <summary>Length of Base64 encoded certificate.</summary>
        public uint AcceptedCertLength
        {
            // From here on the accessors use freerdp_settings_get_uint32 and set_uint32, with a
            // range of 0 to 4294967295. The length is stored as given, and this code does not
            // compute it from any certificate text.
            get
            {
                var key = GetKeyForName("FreeRDP_AcceptedCertLength");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_AcceptedCertLength not found");
                return Ffi.freerdp_settings_get_uint32(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_AcceptedCertLength");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_AcceptedCertLength not found");
                var result = Ffi.freerdp_settings_set_uint32(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AcceptedCertLength);
                }
            }
        }

        /// <summary>Authentication level.</summary>
        public uint AuthenticationLevel
        {
            // Raw 32-bit value from the native store. Mapping levels to behaviour happens outside
            // this accessor.
            get
            {
                var key = GetKeyForName("FreeRDP_AuthenticationLevel");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_AuthenticationLevel not found");
                return Ffi.freerdp_settings_get_uint32(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_AuthenticationLevel");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_AuthenticationLevel not found");
                var result = Ffi.freerdp_settings_set_uint32(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AuthenticationLevel);
                }
            }
        }

        /// <summary>Auto-reconnect maximum retries.</summary>
        public uint AutoReconnectMaxRetries
        {
            // Zero passes through like any other count. This accessor does not attach a meaning to
            // it or enforce a minimum.
            get
            {
                var key = GetKeyForName("FreeRDP_AutoReconnectMaxRetries");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_AutoReconnectMaxRetries not found");
                return Ffi.freerdp_settings_get_uint32(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_AutoReconnectMaxRetries");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_AutoReconnectMaxRetries not found");
                // The uint parameter rules out negative counts at compile time, so a caller with a
                // negative int must cast it explicitly. In an unchecked context −1 becomes
                // 4294967295.
                var result = Ffi.freerdp_settings_set_uint32(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AutoReconnectMaxRetries);
                }
            }
        }

        /// <summary>Bitmap cache V2 number of cells.</summary>
        public uint BitmapCacheV2NumCells
        {
            // Read fresh each time through freerdp_settings_get_uint32. The managed side keeps no
            // copy of the cell count.
            get
            {
                var key = GetKeyForName("FreeRDP_BitmapCacheV2NumCells");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_BitmapCacheV2NumCells not found");
                return Ffi.freerdp_settings_get_uint32(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_BitmapCacheV2NumCells");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_BitmapCacheV2NumCells not found");
                var result = Ffi.freerdp_settings_set_uint32(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_BitmapCacheV2NumCells);
                }
            }
        }

        /// <summary>Bitmap cache V3 codec id.</summary>
        public uint BitmapCacheV3CodecId
        {
            // The codec identifier is handled as an opaque uint. Nothing here checks it against a
            // list of known codecs.
            get
            {
                var key = GetKeyForName("FreeRDP_BitmapCacheV3CodecId");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_BitmapCacheV3CodecId not found");
                return Ffi.freerdp_settings_get_uint32(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_BitmapCacheV3CodecId");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_BitmapCacheV3CodecId not found");
                var result = Ffi.freerdp_settings_set_uint32(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_BitmapCacheV3CodecId);
                }
            }
        }

        /// <summary>Bitmap cache version.</summary>
        public uint BitmapCacheVersion
        {
            // Last accessor in this block. Like the others, its get and set each resolve
            // FreeRDP_BitmapCacheVersion anew and throw if the key is negative.
            get
            {
                var key = GetKeyForName("FreeRDP_BitmapCacheVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_BitmapCacheVersion not found");
                return Ffi.freerdp_settings_get_uint32(
                    Ffi.GetSettings(Handle), 
                    key
                );
            }
            set
            {
                var key = GetKeyForName("FreeRDP_BitmapCacheVersion");
                if (key.ToInt64() < 0)
                    throw new Exception("key FreeRDP_BitmapCacheVersion not found");
                var result = Ffi.freerdp_settings_set_uint32(
                    Ffi.GetSettings(Handle), 
                    key, 
                    value
                );
                if (result)
                {
                    // Raised only on a successful native write, consistent with every other setter
                    // in this block.
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_BitmapCacheVersion);
                }
            }
        }
    }
}
