/*
 * Exposes a group of FreeRDP settings as typed properties on NativeRdp. Each one reads or writes
 * the native settings object reached through Ffi.GetSettings(Handle). Every accessor first turns
 * the setting's name string into a key with GetKeyForName and throws if that key is negative. It
 * then calls the matching typed FreeRDP function: uint32 for uint, int32 for int, uint64 for
 * ulong, and the GetString/SetString helpers for string. Setters raise OnSettingChanged with the
 * matching Settings member only when the native write reports success. Nothing is cached on the
 * managed side, so every get and set goes to the native settings at the moment it is called.
 */
using System;

namespace Daldevel.Rdp.Native
{
    public partial class NativeRdp : IDisposable
    {
        /// <summary>
        /// The uint properties go through freerdp_settings_get_uint32 and
        /// freerdp_settings_set_uint32, so any value from 0 to uint.MaxValue passes through
        /// unchanged in both directions.
        /// </summary>
        public uint StaticChannelArraySize
        {
            get
            {
                // The key is looked up again on every access instead of being kept in a field. The
                // string must be a name that GetKeyForName maps to a non-negative key, or the
                // check below throws on every get and set of this property.
                nint key = GetKeyForName("FreeRDP_StaticChannelArraySize");

                // Only a negative key counts as missing. A key of -1 throws, while 0 or any
                // positive key goes on to the native call. ToInt64 widens the native-sized key, so
                // a -1 from a 32-bit process still compares as -1.
                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_StaticChannelArraySize not found");

                // The settings pointer is fetched from Handle on each read, so the value reflects
                // the native state at this moment, including any change made outside these
                // properties since the last read.
                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            // The setter repeats the getter's lookup and check, so a missing key throws before
            // anything is written and before any event can fire.
            set
            {
                nint key = GetKeyForName("FreeRDP_StaticChannelArraySize");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_StaticChannelArraySize not found");

                // The bool returned by the native setter decides whether the event fires. On false
                // the setter returns without an exception, so a rejected write can only be told
                // apart from an accepted one by reading the property back.
                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_StaticChannelArraySize);
            }
        }

        /// <summary>
        /// Read and written on its own through the uint32 pair. These accessors never compare the
        /// count with StaticChannelArraySize, so any consistency between the two is up to the
        /// caller.
        /// </summary>
        public uint StaticChannelCount
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_StaticChannelCount");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_StaticChannelCount not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_StaticChannelCount");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_StaticChannelCount not found");

                // The event carries Settings.FreeRDP_StaticChannelCount, the member whose name
                // matches the lookup string. Handlers can therefore tell which property changed
                // from the second argument alone.
                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_StaticChannelCount);
            }
        }

        /// <summary>
        /// Exposed as a raw uint, so whatever combination of bits is assigned goes to
        /// freerdp_settings_set_uint32 exactly as given, with no masking or validation here.
        /// </summary>
        public uint SurfaceCommandsSupported
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_SurfaceCommandsSupported");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_SurfaceCommandsSupported not found");

                // The stored uint32 is returned as is. A stored 0 comes back as 0 rather than as
                // an error, since uint has no empty state to signal "unset".
                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_SurfaceCommandsSupported");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_SurfaceCommandsSupported not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_SurfaceCommandsSupported);
            }
        }

        /// <summary>
        /// This setter calls nothing but freerdp_settings_set_uint32, so assigning a count changes
        /// only this value. No range check is applied before the native call.
        /// </summary>
        public uint TargetNetAddressCount
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_TargetNetAddressCount");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TargetNetAddressCount not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_TargetNetAddressCount");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TargetNetAddressCount not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TargetNetAddressCount);
            }
        }

        /// <summary>
        /// No unit conversion happens in the wrapper: the number assigned is the number stored, so
        /// assigning 9000 stores 9000 and reads back as 9000.
        /// </summary>
        public uint TcpAckTimeout
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_TcpAckTimeout");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpAckTimeout not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_TcpAckTimeout");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpAckTimeout not found");

                // Like every setter here, a successful write raises the event even when the new
                // value equals the old one, because nothing compares the two before or after the
                // call.
                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TcpAckTimeout);
            }
        }

        /// <summary>
        /// Same pass-through as TcpAckTimeout. A value of 0 is a valid uint and reaches the native
        /// setter like any other number, with its handling left to the native side.
        /// </summary>
        public uint TcpConnectTimeout
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_TcpConnectTimeout");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpConnectTimeout not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_TcpConnectTimeout");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpConnectTimeout not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TcpConnectTimeout);
            }
        }

        /// <summary>
        /// The keep-alive properties are independent accessors. Setting one raises OnSettingChanged
        /// only for its own Settings member, so a handler watching several of them must compare the
        /// second argument against each member.
        /// </summary>
        public uint TcpKeepAliveDelay
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_TcpKeepAliveDelay");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpKeepAliveDelay not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_TcpKeepAliveDelay");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpKeepAliveDelay not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TcpKeepAliveDelay);
            }
        }

        /// <summary>
        /// Shares the uint32 path with TcpKeepAliveDelay. Assigning both raises two separate
        /// events, in the order the assignments run.
        /// </summary>
        public uint TcpKeepAliveInterval
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_TcpKeepAliveInterval");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpKeepAliveInterval not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_TcpKeepAliveInterval");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpKeepAliveInterval not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TcpKeepAliveInterval);
            }
        }

        /// <summary>
        /// Another pass-through uint. uint cannot hold a negative number, so a value such as -1
        /// cannot reach this setter without an explicit cast by the caller.
        /// </summary>
        public uint TcpKeepAliveRetries
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_TcpKeepAliveRetries");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpKeepAliveRetries not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_TcpKeepAliveRetries");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TcpKeepAliveRetries not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TcpKeepAliveRetries);
            }
        }

        /// <summary>
        /// Bits are not validated here. Assigning 0x3 stores the single uint32 value 3, and a read
        /// returns the combined value, so callers test individual bits with their own mask.
        /// </summary>
        public uint ThreadingFlags
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ThreadingFlags");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ThreadingFlags not found");

                // The read returns the whole stored word, not a decoded set of flags.
                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ThreadingFlags");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ThreadingFlags not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ThreadingFlags);
            }
        }

        /// <summary>
        /// No range check is applied in the wrapper. Whether OnSettingChanged fires depends only on
        /// whether the native setter accepts the value.
        /// </summary>
        public uint TlsSecLevel
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_TlsSecLevel");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TlsSecLevel not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_TlsSecLevel");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_TlsSecLevel not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_TlsSecLevel);
            }
        }

        /// <summary>
        /// Written as given through the uint32 setter. Any limits on the size are enforced, if at
        /// all, by the native side, whose result gates the event.
        /// </summary>
        public uint VCChunkSize
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_VCChunkSize");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_VCChunkSize not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_VCChunkSize");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_VCChunkSize not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_VCChunkSize);
            }
        }

        /// <summary>
        /// A second flags-style uint. As with ThreadingFlags, the value is stored and returned
        /// whole, with no per-bit handling here.
        /// </summary>
        public uint VCFlags
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_VCFlags");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_VCFlags not found");

                return Ffi.freerdp_settings_get_uint32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_VCFlags");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_VCFlags not found");

                if (Ffi.freerdp_settings_set_uint32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_VCFlags);
            }
        }

        /// <summary>
        /// The int properties switch to freerdp_settings_get_int32 and freerdp_settings_set_int32,
        /// so negative values survive the round trip. Assigning -1920 stores -1920 rather than a
        /// wrapped unsigned number.
        /// </summary>
        public int MonitorLocalShiftX
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_MonitorLocalShiftX");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_MonitorLocalShiftX not found");

                // The signed getter is used here. Reading this key through the uint32 path would
                // reinterpret a negative value as a large positive one.
                return Ffi.freerdp_settings_get_int32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_MonitorLocalShiftX");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_MonitorLocalShiftX not found");

                if (Ffi.freerdp_settings_set_int32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorLocalShiftX);
            }
        }

        /// <summary>
        /// Paired by name with MonitorLocalShiftX but set separately. Changing both raises two
        /// events, one per Settings member, and each native write happens on its own.
        /// </summary>
        public int MonitorLocalShiftY
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_MonitorLocalShiftY");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_MonitorLocalShiftY not found");

                return Ffi.freerdp_settings_get_int32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_MonitorLocalShiftY");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_MonitorLocalShiftY not found");

                if (Ffi.freerdp_settings_set_int32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorLocalShiftY);
            }
        }

        /// <summary>
        /// Goes through the signed int32 path, so values below zero are stored and returned exactly
        /// as assigned.
        /// </summary>
        public int XPan
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_XPan");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_XPan not found");

                return Ffi.freerdp_settings_get_int32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_XPan");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_XPan not found");

                if (Ffi.freerdp_settings_set_int32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_XPan);
            }
        }

        /// <summary>
        /// Independent of XPan. A handler reacting to a pan change sees X and Y updates as separate
        /// events carrying different Settings members.
        /// </summary>
        public int YPan
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_YPan");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_YPan not found");

                return Ffi.freerdp_settings_get_int32(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_YPan");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_YPan not found");

                if (Ffi.freerdp_settings_set_int32(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_YPan);
            }
        }

        /// <summary>
        /// The ulong properties use the uint64 pair, so values above uint.MaxValue are kept in
        /// full. For example, 0x1_0000_0000 reads back as 4294967296, a value a uint32 accessor
        /// could not hold.
        /// </summary>
        public ulong MonitorOverrideFlags
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_MonitorOverrideFlags");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_MonitorOverrideFlags not found");

                // The full 64-bit value is returned without splitting or masking.
                return Ffi.freerdp_settings_get_uint64(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_MonitorOverrideFlags");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_MonitorOverrideFlags not found");

                if (Ffi.freerdp_settings_set_uint64(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_MonitorOverrideFlags);
            }
        }

        /// <summary>
        /// Stored as a 64-bit number, so an identifier wider than 32 bits fits without truncation.
        /// The wrapper does not check what the number refers to.
        /// </summary>
        public ulong ParentWindowId
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ParentWindowId");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ParentWindowId not found");

                return Ffi.freerdp_settings_get_uint64(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ParentWindowId");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ParentWindowId not found");

                // The event fires only after the native uint64 write reports success, the same
                // rule as the narrower numeric setters.
                if (Ffi.freerdp_settings_set_uint64(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ParentWindowId);
            }
        }

        /// <summary>
        /// The string properties go through the GetString and SetString helpers instead of calling
        /// Ffi directly. Conversion between managed strings and native text, and the handling of
        /// null or empty values, are left to those helpers.
        /// </summary>
        public string AadServerHostname
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_AadServerHostname");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AadServerHostname not found");

                // The native settings pointer and key are handed to GetString. The managed string
                // returned comes from that helper, not from any copy held by this class.
                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_AadServerHostname");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AadServerHostname not found");

                // SetString returns a bool that gates the event exactly as the native numeric
                // setters' results do.
                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AadServerHostname);
            }
        }

        /// <summary>
        /// Passed through as one string. The wrapper does not parse or validate its contents before
        /// handing it to SetString.
        /// </summary>
        public string AcceptedCert
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_AcceptedCert");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AcceptedCert not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_AcceptedCert");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AcceptedCert not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AcceptedCert);
            }
        }

        /// <summary>
        /// The value is stored as a plain string. Nothing here checks whether it names something
        /// that exists.
        /// </summary>
        public string ActionScript
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ActionScript");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ActionScript not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ActionScript");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ActionScript not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ActionScript);
            }
        }

        /// <summary>
        /// The whole list is one string written as given. The wrapper neither splits it nor checks
        /// individual entries.
        /// </summary>
        public string AllowedTlsCiphers
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_AllowedTlsCiphers");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AllowedTlsCiphers not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_AllowedTlsCiphers");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AllowedTlsCiphers not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AllowedTlsCiphers);
            }
        }

        /// <summary>
        /// Another plain pass-through string. A successful SetString raises the event with
        /// Settings.FreeRDP_AlternateShell.
        /// </summary>
        public string AlternateShell
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_AlternateShell");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AlternateShell not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_AlternateShell");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AlternateShell not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AlternateShell);
            }
        }

        /// <summary>
        /// Stored as text only. No existence or format check is made on the value before it is
        /// written.
        /// </summary>
        public string AssistanceFile
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_AssistanceFile");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AssistanceFile not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_AssistanceFile");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AssistanceFile not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AssistanceFile);
            }
        }

        /// <summary>
        /// The list is handled as a single string. Any separators inside it are kept exactly as the
        /// caller wrote them.
        /// </summary>
        public string AuthenticationPackageList
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_AuthenticationPackageList");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AuthenticationPackageList not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_AuthenticationPackageList");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AuthenticationPackageList not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AuthenticationPackageList);
            }
        }

        /// <summary>
        /// Pass-through string, read and written only through the shared helpers.
        /// </summary>
        public string AuthenticationServiceClass
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_AuthenticationServiceClass");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AuthenticationServiceClass not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_AuthenticationServiceClass");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_AuthenticationServiceClass not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_AuthenticationServiceClass);
            }
        }

        /// <summary>
        /// The value is written as given. Whether anything uses or opens it is outside these
        /// accessors.
        /// </summary>
        public string BitmapCachePersistFile
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_BitmapCachePersistFile");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_BitmapCachePersistFile not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_BitmapCachePersistFile");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_BitmapCachePersistFile not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_BitmapCachePersistFile);
            }
        }

        /// <summary>
        /// Plain string setting. A failed SetString leaves the caller with no exception and no
        /// event.
        /// </summary>
        public string CardName
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_CardName");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_CardName not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_CardName");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_CardName not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CardName);
            }
        }

        /// <summary>
        /// A single string, so any list of fingerprints must already be formatted by the caller
        /// before assignment.
        /// </summary>
        public string CertificateAcceptedFingerprints
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_CertificateAcceptedFingerprints");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_CertificateAcceptedFingerprints not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_CertificateAcceptedFingerprints");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_CertificateAcceptedFingerprints not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CertificateAcceptedFingerprints);
            }
        }

        /// <summary>
        /// Read on demand through GetString. A change made by native code shows up on the next read
        /// without any event here.
        /// </summary>
        public string CertificateName
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_CertificateName");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_CertificateName not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_CertificateName");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_CertificateName not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_CertificateName);
            }
        }

        /// <summary>
        /// Written without checking that the text is a well-formed address. SetString's result
        /// alone decides whether the event fires.
        /// </summary>
        public string ClientAddress
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ClientAddress");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientAddress not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ClientAddress");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientAddress not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ClientAddress);
            }
        }

        /// <summary>
        /// Plain string with no path normalisation in the wrapper.
        /// </summary>
        public string ClientDir
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ClientDir");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientDir not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ClientDir");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientDir not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ClientDir);
            }
        }

        /// <summary>
        /// Pass-through string. No length or character checks happen before SetString is called.
        /// </summary>
        public string ClientHostname
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ClientHostname");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientHostname not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ClientHostname");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientHostname not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ClientHostname);
            }
        }

        /// <summary>
        /// Stored and read as a plain string through the shared helpers.
        /// </summary>
        public string ClientProductId
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ClientProductId");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientProductId not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ClientProductId");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClientProductId not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ClientProductId);
            }
        }

        /// <summary>
        /// Despite the boolean-sounding name, this property is typed as string and goes through
        /// GetString and SetString, so it holds text rather than true/false.
        /// </summary>
        public string ClipboardUseSelection
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ClipboardUseSelection");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClipboardUseSelection not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ClipboardUseSelection");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ClipboardUseSelection not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ClipboardUseSelection);
            }
        }

        /// <summary>
        /// Written as given. Any truncation or length limit on the native side happens inside
        /// SetString or FreeRDP, not here.
        /// </summary>
        public string ComputerName
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ComputerName");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ComputerName not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ComputerName");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ComputerName not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ComputerName);
            }
        }

        /// <summary>
        /// Plain string, read and written fresh on each access with no caching of the last value.
        /// </summary>
        public string ConfigPath
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ConfigPath");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ConfigPath not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ConfigPath");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ConfigPath not found");

                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ConfigPath);
            }
        }

        /// <summary>
        /// Pass-through string. As with every setter in this group, a missing key throws before the
        /// write is attempted.
        /// </summary>
        public string ConnectionFile
        {
            get
            {
                nint key = GetKeyForName("FreeRDP_ConnectionFile");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ConnectionFile not found");

                return GetString(Ffi.GetSettings(Handle), key);
            }
            set
            {
                nint key = GetKeyForName("FreeRDP_ConnectionFile");

                if (key.ToInt64() < 0)
                    throw new System.Exception("key FreeRDP_ConnectionFile not found");

                // The event fires only when SetString reports success, and handlers receive
                // Settings.FreeRDP_ConnectionFile as the changed setting.
                if (SetString(Ffi.GetSettings(Handle), key, value))
                    OnSettingChanged?.Invoke(this, Settings.FreeRDP_ConnectionFile);
            }
        }
    }
}
