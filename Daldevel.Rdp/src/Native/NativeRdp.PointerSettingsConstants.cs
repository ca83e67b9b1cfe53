/*
 * Wraps FreeRDP settings that hold a data pointer with a byte length as (IntPtr, uint) properties
 * on the native session. It also groups the flag, level and status values passed to or read from
 * the native layer, plus error-code helpers and managed wrappers for monitor layout and smart-card
 * data. Each getter resolves two setting keys by name through GetKeyForName, fetches the settings
 * block for Handle, and reads the length as a uint32 and the data as a raw pointer. Each setter
 * resolves only the data key, hands pointer and length to one native call, and raises
 * OnSettingChanged only when that call reports success. The smart-card classes turn native struct
 * fields into managed properties once, in their constructors.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Daldevel.Rdp.Native;

#nullable enable

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) RedirectionPassword
    {
        // Resolves the data key first and throws before fetching the settings block, so an unknown
        // key never reaches a native getter; GetKeyForName signals not-found with a negative
        // IntPtr, which is why the test is ToInt64() < 0.
        get
        {
            var ptr = GetKeyForName("FreeRDP_RedirectionPassword");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionPassword not found");
            }

            var settings = Ffi.GetSettings(Handle);
            // The length is a separate setting named as the data key plus a Length suffix; it is
            // resolved after the settings block is fetched, and a missing name throws a plain
            // Exception naming that key.
            var ptrLen = GetKeyForName("FreeRDP_RedirectionPasswordLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionPasswordLength not found");
            }

            // The length is read as a uint32 setting and returned unchecked, so a zero length next
            // to a non-zero pointer, or the reverse, passes straight through to the caller.
            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            // Managed code neither reads nor copies the memory here; the caller receives the raw
            // pointer exactly as freerdp_settings_get_pointer returns it, alongside the length
            // read above.
            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Only the data key is resolved in the setter; this code never writes the Length key
        // itself, because the length goes together with the pointer into
        // freerdp_settings_set_pointer_len.
        set
        {
            var ptr = GetKeyForName("FreeRDP_RedirectionPassword");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionPassword not found");
            }

            var settings = Ffi.GetSettings(Handle);
            // value.Item2 is widened from uint to UIntPtr, which holds any uint on both 32- and
            // 64-bit processes. A false return raises no event and no exception, so a rejected
            // write is silent.
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                // Subscribers get the Settings member matching this property, only after a
                // successful native write; the null-conditional invoke does nothing when there are
                // no subscribers.
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionPassword);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) RedirectionTargetCertificate
    {
        // Same lookup order as RedirectionPassword: data key, settings block, then
        // FreeRDP_RedirectionTargetCertificateLength; a missing key of either name throws before
        // any native read.
        get
        {
            var ptr = GetKeyForName("FreeRDP_RedirectionTargetCertificate");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTargetCertificate not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_RedirectionTargetCertificateLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTargetCertificateLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Pointer and length go to one native call; OnSettingChanged fires with
        // FreeRDP_RedirectionTargetCertificate only when that call returns true.
        set
        {
            var ptr = GetKeyForName("FreeRDP_RedirectionTargetCertificate");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTargetCertificate not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionTargetCertificate);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) RedirectionTsvUrl
    {
        // Returns the FreeRDP_RedirectionTsvUrl pointer with the uint32 held under
        // FreeRDP_RedirectionTsvUrlLength, throwing first if either key cannot be resolved.
        get
        {
            var ptr = GetKeyForName("FreeRDP_RedirectionTsvUrl");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTsvUrl not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_RedirectionTsvUrlLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTsvUrlLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Resolves only the data key; a failed native write leaves the event unraised without
        // throwing.
        set
        {
            var ptr = GetKeyForName("FreeRDP_RedirectionTsvUrl");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_RedirectionTsvUrl not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_RedirectionTsvUrl);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) ServerAutoReconnectCookie
    {
        // Reads the cookie pointer and the FreeRDP_ServerAutoReconnectCookieLength value; neither
        // is validated against the other.
        get
        {
            var ptr = GetKeyForName("FreeRDP_ServerAutoReconnectCookie");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerAutoReconnectCookie not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_ServerAutoReconnectCookieLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerAutoReconnectCookieLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Writes pointer and length through one native call, then notifies with
        // FreeRDP_ServerAutoReconnectCookie on success.
        set
        {
            var ptr = GetKeyForName("FreeRDP_ServerAutoReconnectCookie");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerAutoReconnectCookie not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerAutoReconnectCookie);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) ServerCertificate
    {
        // Returns the FreeRDP_ServerCertificate pointer and its length setting; the bytes stay in
        // native memory and are not read here.
        get
        {
            var ptr = GetKeyForName("FreeRDP_ServerCertificate");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerCertificate not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_ServerCertificateLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerCertificateLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Setter for FreeRDP_ServerCertificate; the uint length is widened to UIntPtr before the
        // native call, and the event fires only on success.
        set
        {
            var ptr = GetKeyForName("FreeRDP_ServerCertificate");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerCertificate not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerCertificate);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) ServerLicenseProductIssuers
    {
        // Same two-key lookup for FreeRDP_ServerLicenseProductIssuers and its Length key, throwing
        // a plain Exception when either is unknown.
        get
        {
            var ptr = GetKeyForName("FreeRDP_ServerLicenseProductIssuers");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerLicenseProductIssuers not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_ServerLicenseProductIssuersLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerLicenseProductIssuersLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Only the data key is resolved; success of the native write is the sole trigger for
        // OnSettingChanged.
        set
        {
            var ptr = GetKeyForName("FreeRDP_ServerLicenseProductIssuers");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerLicenseProductIssuers not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerLicenseProductIssuers);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) ServerRandom
    {
        // Returns the FreeRDP_ServerRandom pointer with the uint32 stored under
        // FreeRDP_ServerRandomLength.
        get
        {
            var ptr = GetKeyForName("FreeRDP_ServerRandom");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerRandom not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_ServerRandomLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerRandomLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // A false result from the native write leaves settings listeners unnotified and raises
        // nothing.
        set
        {
            var ptr = GetKeyForName("FreeRDP_ServerRandom");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_ServerRandom not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_ServerRandom);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) StaticChannelArray
    {
        // The second tuple item comes from FreeRDP_StaticChannelArrayLength and is returned as
        // stored, with no check against the pointer.
        get
        {
            var ptr = GetKeyForName("FreeRDP_StaticChannelArray");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_StaticChannelArray not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_StaticChannelArrayLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_StaticChannelArrayLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Pointer and length are written together; the event carries
        // Settings.FreeRDP_StaticChannelArray.
        set
        {
            var ptr = GetKeyForName("FreeRDP_StaticChannelArray");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_StaticChannelArray not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_StaticChannelArray);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) TargetNetAddresses
    {
        // Returns the FreeRDP_TargetNetAddresses pointer and the uint32 under
        // FreeRDP_TargetNetAddressesLength, throwing before any native read if a key is unknown.
        get
        {
            var ptr = GetKeyForName("FreeRDP_TargetNetAddresses");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetAddresses not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_TargetNetAddressesLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetAddressesLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Writes through freerdp_settings_set_pointer_len and notifies with
        // FreeRDP_TargetNetAddresses only when it succeeds.
        set
        {
            var ptr = GetKeyForName("FreeRDP_TargetNetAddresses");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetAddresses not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_TargetNetAddresses);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) TargetNetPorts
    {
        // Same lookup for FreeRDP_TargetNetPorts and FreeRDP_TargetNetPortsLength; the returned
        // pair is not cross-checked.
        get
        {
            var ptr = GetKeyForName("FreeRDP_TargetNetPorts");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetPorts not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_TargetNetPortsLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetPortsLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Setter for FreeRDP_TargetNetPorts; failure is silent, success raises OnSettingChanged.
        set
        {
            var ptr = GetKeyForName("FreeRDP_TargetNetPorts");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_TargetNetPorts not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_TargetNetPorts);
            }
        }
    }
    /// <summary>
    /// Tuple<IntPtr, uint> data in bytes, size in bytes
    ///</summary>
    public (IntPtr, uint) instance
    {
        // Looks up FreeRDP_instance and FreeRDP_instanceLength by exactly these names; either
        // failing throws before the settings are read.
        get
        {
            var ptr = GetKeyForName("FreeRDP_instance");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_instance not found");
            }

            var settings = Ffi.GetSettings(Handle);
            var ptrLen = GetKeyForName("FreeRDP_instanceLength");
            if (ptrLen.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_instanceLength not found");
            }

            uint len = Ffi.freerdp_settings_get_uint32(settings, ptrLen);

            return (Ffi.freerdp_settings_get_pointer(settings, ptr), len);
        }
        // Writes the FreeRDP_instance pointer with its length and notifies with
        // Settings.FreeRDP_instance on success.
        set
        {
            var ptr = GetKeyForName("FreeRDP_instance");
            if (ptr.ToInt64() < 0)
            {
                throw new Exception("key FreeRDP_instance not found");
            }

            var settings = Ffi.GetSettings(Handle);
            if (Ffi.freerdp_settings_set_pointer_len(settings, ptr, value.Item1, (UIntPtr)value.Item2))
            {
                OnSettingChanged?.Invoke(this, Settings.FreeRDP_instance);
            }
        }
    }
    /// <summary>
    /// These values are static readonly fields, not const, so they are read at run time and cannot
    /// be used as switch case labels or attribute arguments. The keyboard type selectors are
    /// distinct values, not flags.
    /// </summary>
    public static readonly int APPLE_KEYBOARD_TYPE_ANSI = 0;
    public static readonly int APPLE_KEYBOARD_TYPE_ISO = 1;
    public static readonly int APPLE_KEYBOARD_TYPE_JIS = 2;
    /// <summary>
    /// These key values are typed uint, unlike the int keyboard type selectors above.
    /// </summary>
    public static readonly uint APPLE_VK_ANSI_Grave = 50;
    public static readonly uint APPLE_VK_CapsLock = 57;
    public static readonly uint APPLE_VK_ISO_Section = 10;
    /// <summary>
    /// KBDEXT is a ushort with the same 256 as the int KBD_FLAGS_EXTENDED; they differ only in
    /// type, and mixing them in one expression promotes the ushort to int.
    /// </summary>
    public static readonly ushort KBDEXT = 256;
    /// <summary>
    /// Keyboard event flags are single bits combined with OR: releasing an extended key is
    /// KBD_FLAGS_RELEASE | KBD_FLAGS_EXTENDED = 32768 + 256 = 33024.
    /// </summary>
    public static readonly int KBD_FLAGS_DOWN = 16384;
    public static readonly int KBD_FLAGS_EXTENDED = 256;
    public static readonly int KBD_FLAGS_RELEASE = 32768;
    /// <summary>
    /// Lock-state bits combine with OR: Num Lock plus Caps Lock is 2 | 4 = 6, and 0 has all four
    /// bits clear.
    /// </summary>
    public static readonly int KBD_SYNC_SCROLL_LOCK = 1;
    public static readonly int KBD_SYNC_NUM_LOCK = 2;
    public static readonly int KBD_SYNC_CAPS_LOCK = 4;
    public static readonly int KBD_SYNC_KANA_LOCK = 8;
    /// <summary>
    /// Key code type selectors are separate values, not bits to combine.
    /// </summary>
    public static readonly uint KEYCODE_TYPE_APPLE = 1;
    public static readonly uint KEYCODE_TYPE_EVDEV = 2;
    /// <summary>
    /// Pointer flags are bits: a left-button press is PTRFLAGS_DOWN | PTRFLAGS_LBUTTON = 32768 +
    /// 4096 = 36864. MOVE at 2048 and the three buttons at 4096, 8192 and 16384 never share a bit.
    /// </summary>
    public static readonly int PTRFLAGS_DOWN = 32768;
    public static readonly int PTRFLAGS_LBUTTON = 4096;
    public static readonly int PTRFLAGS_MBUTTON = 16384;
    public static readonly int PTRFLAGS_MOVE = 2048;
    public static readonly int PTRFLAGS_RBUTTON = 8192;
    /// <summary>
    /// The wheel bits 512, 1024 and 256 all sit below 2048, so none of them overlaps the move,
    /// button or down bits. A negative vertical scroll is PTRFLAGS_WHEEL | PTRFLAGS_WHEEL_NEGATIVE
    /// = 768.
    /// </summary>
    public static readonly int PTRFLAGS_WHEEL = 512;
    public static readonly int PTRFLAGS_HWHEEL = 1024;
    public static readonly int PTRFLAGS_WHEEL_NEGATIVE = 256;
    /// <summary>
    /// The extended pointer flags use the same 32768 for DOWN as PTRFLAGS_DOWN, and their button
    /// bits are 1 and 2.
    /// </summary>
    public static readonly int PTR_XFLAGS_DOWN = 32768;
    public static readonly int PTR_XFLAGS_BUTTON1 = 1;
    public static readonly int PTR_XFLAGS_BUTTON2 = 2;
    /// <summary>
    /// Log levels rise from 0 for TRACE to 6 for OFF, so a test such as level &gt;= WLOG_WARN
    /// selects WARN, ERROR and FATAL.
    /// </summary>
    public static readonly int WLOG_TRACE = 0;
    public static readonly int WLOG_DEBUG = 1;
    public static readonly int WLOG_INFO = 2;
    public static readonly int WLOG_WARN = 3;
    public static readonly int WLOG_ERROR = 4;
    public static readonly int WLOG_FATAL = 5;
    public static readonly int WLOG_OFF = 6;
    /// <summary>
    /// Glyph support levels run from 0 to 3 as single values, not as a mask.
    /// </summary>
    public static readonly uint GLYPH_SUPPORT_NONE = 0;
    public static readonly uint GLYPH_SUPPORT_PARTIAL = 1;
    public static readonly uint GLYPH_SUPPORT_FULL = 2;
    public static readonly uint GLYPH_SUPPORT_ENCODE = 3;
    /// <summary>
    /// TLS versions as 16-bit values that rise with the protocol version, so a minimum-version
    /// check is a plain ushort comparison.
    /// </summary>
    public static readonly ushort TLS1_VERSION = 0x0301;
    public static readonly ushort TLS1_1_VERSION = 0x0302;
    public static readonly ushort TLS1_2_VERSION = 0x0303;
    public static readonly ushort TLS1_3_VERSION = 0x0304;
    /// <summary>
    /// Connection types run from 1 to 7 as an enumeration, not bits; no value here is 0.
    /// </summary>
    public static readonly uint CONNECTION_TYPE_MODEM = 1;
    public static readonly uint CONNECTION_TYPE_BROADBAND_LOW = 2;
    public static readonly uint CONNECTION_TYPE_SATELLITE = 3;
    public static readonly uint CONNECTION_TYPE_BROADBAND_HIGH = 4;
    public static readonly uint CONNECTION_TYPE_WAN = 5;
    public static readonly uint CONNECTION_TYPE_LAN = 6;
    public static readonly uint CONNECTION_TYPE_AUTODETECT = 7;
    /// <summary>
    /// Compression types run from 0 to 4 as single values.
    /// </summary>
    public static readonly uint PACKET_COMPR_TYPE_8K = 0;
    public static readonly uint PACKET_COMPR_TYPE_64K = 1;
    public static readonly uint PACKET_COMPR_TYPE_RDP6 = 2;
    public static readonly uint PACKET_COMPR_TYPE_RDP61 = 3;
    public static readonly uint PACKET_COMPR_TYPE_RDP8 = 4;
    /// <summary>
    /// Performance flags form a bitmask combined with OR: disabling wallpaper and theming gives 0x1
    /// | 0x8 = 0x9, and PERF_FLAG_NONE is the empty mask.
    /// </summary>
    public static readonly uint PERF_FLAG_NONE = 0;
    public static readonly uint PERF_DISABLE_WALLPAPER = 0x00000001;
    public static readonly uint PERF_DISABLE_FULLWINDOWDRAG = 0x00000002;
    public static readonly uint PERF_DISABLE_MENUANIMATIONS = 0x00000004;
    public static readonly uint PERF_DISABLE_THEMING = 0x00000008;
    public static readonly uint PERF_DISABLE_CURSOR_SHADOW = 0x00000020;
    public static readonly uint PERF_DISABLE_CURSORSETTINGS = 0x00000040;
    public static readonly uint PERF_ENABLE_FONT_SMOOTHING = 0x00000080;
    public static readonly uint PERF_ENABLE_DESKTOP_COMPOSITION = 0x00000100;
    /// <summary>
    /// PROXY_TYPE_IGNORE is 0xFFFF, far outside the 0 to 2 range of the other proxy types, so a
    /// range check on proxy type must handle it separately.
    /// </summary>
    public static readonly uint PROXY_TYPE_NONE = 0;
    public static readonly uint PROXY_TYPE_HTTP = 1;
    public static readonly uint PROXY_TYPE_SOCKS = 2;
    public static readonly uint PROXY_TYPE_IGNORE = 0xFFFF;
    /// <summary>
    /// Gateway message kinds, referenced by these exact names.
    /// </summary>
    public static readonly uint GATEWWAY_MESSAGE_CONSENT = 1;
    public static readonly uint GATEWAY_MESSAGE_SERVICE = 2;
    public static readonly string MIME_TEXT_PLAIN = "text/plain";
    /// <summary>
    /// SEC_E_OK is 0, and every other status listed here starts with 0x8009, so the top bit is set.
    /// As uint they all exceed 0x7FFFFFFF, and cast to int they come out negative.
    /// </summary>
    public static readonly uint SEC_E_OK = 0x00000000;
    public static readonly uint SEC_E_INSUFFICIENT_MEMORY = 0x80090300;
    public static readonly uint SEC_E_INVALID_HANDLE = 0x80090301;
    public static readonly uint SEC_E_UNSUPPORTED_FUNCTION = 0x80090302;
    public static readonly uint SEC_E_TARGET_UNKNOWN = 0x80090303;
    public static readonly uint SEC_E_INTERNAL_ERROR = 0x80090304;
    public static readonly uint SEC_E_SECPKG_NOT_FOUND = 0x80090305;
    public static readonly uint SEC_E_NOT_OWNER = 0x80090306;
    public static readonly uint SEC_E_CANNOT_INSTALL = 0x80090307;
    public static readonly uint SEC_E_INVALID_TOKEN = 0x80090308;
    public static readonly uint SEC_E_CANNOT_PACK = 0x80090309;
    public static readonly uint SEC_E_QOP_NOT_SUPPORTED = 0x8009030A;
    public static readonly uint SEC_E_NO_IMPERSONATION = 0x8009030B;
    public static readonly uint SEC_E_LOGON_DENIED = 0x8009030C;
    public static readonly uint SEC_E_UNKNOWN_CREDENTIALS = 0x8009030D;
    public static readonly uint SEC_E_NO_CREDENTIALS = 0x8009030E;
    public static readonly uint SEC_E_MESSAGE_ALTERED = 0x8009030F;
    public static readonly uint SEC_E_OUT_OF_SEQUENCE = 0x80090310;
    public static readonly uint SEC_E_NO_AUTHENTICATING_AUTHORITY = 0x80090311;
    public static readonly uint SEC_E_BAD_PKGID = 0x80090316;
    public static readonly uint SEC_E_CONTEXT_EXPIRED = 0x80090317;
    public static readonly uint SEC_E_INCOMPLETE_MESSAGE = 0x80090318;
    public static readonly uint SEC_E_INCOMPLETE_CREDENTIALS = 0x80090320;
    public static readonly uint SEC_E_BUFFER_TOO_SMALL = 0x80090321;
    public static readonly uint SEC_E_WRONG_PRINCIPAL = 0x80090322;
    public static readonly uint SEC_E_TIME_SKEW = 0x80090324;
    public static readonly uint SEC_E_UNTRUSTED_ROOT = 0x80090325;
    public static readonly uint SEC_E_ILLEGAL_MESSAGE = 0x80090326;
    public static readonly uint SEC_E_CERT_UNKNOWN = 0x80090327;
    public static readonly uint SEC_E_CERT_EXPIRED = 0x80090328;
    public static readonly uint SEC_E_ENCRYPT_FAILURE = 0x80090329;
    public static readonly uint SEC_E_DECRYPT_FAILURE = 0x80090330;
    public static readonly uint SEC_E_ALGORITHM_MISMATCH = 0x80090331;
    public static readonly uint SEC_E_SECURITY_QOS_FAILED = 0x80090332;
    public static readonly uint SEC_E_UNFINISHED_CONTEXT_DELETED = 0x80090333;
    public static readonly uint SEC_E_NO_TGT_REPLY = 0x80090334;
    public static readonly uint SEC_E_NO_IP_ADDRESSES = 0x80090335;
    public static readonly uint SEC_E_WRONG_CREDENTIAL_HANDLE = 0x80090336;
    public static readonly uint SEC_E_CRYPTO_SYSTEM_INVALID = 0x80090337;
    public static readonly uint SEC_E_MAX_REFERRALS_EXCEEDED = 0x80090338;
    public static readonly uint SEC_E_MUST_BE_KDC = 0x80090339;
    public static readonly uint SEC_E_STRONG_CRYPTO_NOT_SUPPORTED = 0x8009033A;
    public static readonly uint SEC_E_TOO_MANY_PRINCIPALS = 0x8009033B;
    public static readonly uint SEC_E_NO_PA_DATA = 0x8009033C;
    public static readonly uint SEC_E_PKINIT_NAME_MISMATCH = 0x8009033D;
    public static readonly uint SEC_E_SMARTCARD_LOGON_REQUIRED = 0x8009033E;
    public static readonly uint SEC_E_SHUTDOWN_IN_PROGRESS = 0x8009033F;
    public static readonly uint SEC_E_KDC_INVALID_REQUEST = 0x80090340;
    public static readonly uint SEC_E_KDC_UNABLE_TO_REFER = 0x80090341;
    public static readonly uint SEC_E_KDC_UNKNOWN_ETYPE = 0x80090342;
    public static readonly uint SEC_E_UNSUPPORTED_PREAUTH = 0x80090343;
    public static readonly uint SEC_E_DELEGATION_REQUIRED = 0x80090345;
    public static readonly uint SEC_E_BAD_BINDINGS = 0x80090346;
    public static readonly uint SEC_E_MULTIPLE_ACCOUNTS = 0x80090347;
    public static readonly uint SEC_E_NO_KERB_KEY = 0x80090348;
    public static readonly uint SEC_E_CERT_WRONG_USAGE = 0x80090349;
    public static readonly uint SEC_E_DOWNGRADE_DETECTED = 0x80090350;
    public static readonly uint SEC_E_SMARTCARD_CERT_REVOKED = 0x80090351;
    public static readonly uint SEC_E_ISSUING_CA_UNTRUSTED = 0x80090352;
    public static readonly uint SEC_E_REVOCATION_OFFLINE_C = 0x80090353;
    public static readonly uint SEC_E_PKINIT_CLIENT_FAILURE = 0x80090354;
    public static readonly uint SEC_E_SMARTCARD_CERT_EXPIRED = 0x80090355;
    public static readonly uint SEC_E_NO_S4U_PROT_SUPPORT = 0x80090356;
    public static readonly uint SEC_E_CROSSREALM_DELEGATION_FAILURE = 0x80090357;
    public static readonly uint SEC_E_REVOCATION_OFFLINE_KDC = 0x80090358;
    public static readonly uint SEC_E_ISSUING_CA_UNTRUSTED_KDC = 0x80090359;
    public static readonly uint SEC_E_KDC_CERT_EXPIRED = 0x8009035A;
    public static readonly uint SEC_E_KDC_CERT_REVOKED = 0x8009035B;
    public static readonly uint SEC_E_INVALID_PARAMETER = 0x8009035D;
    public static readonly uint SEC_E_DELEGATION_POLICY = 0x8009035E;
    public static readonly uint SEC_E_POLICY_NLTM_ONLY = 0x8009035F;
    public static readonly uint SEC_E_NO_CONTEXT = 0x80090361;
    public static readonly uint SEC_E_PKU2U_CERT_FAILURE = 0x80090362;
    public static readonly uint SEC_E_MUTUAL_AUTH_FAILED = 0x80090363;

    /// <summary>
    /// A static property rather than a field, so each read runs the getter and returns 0.
    /// </summary>
    public static uint ErrorSuccess
    {
        get
        {
            return 0;
        }
    }
    /// <summary>
    /// All 32 bits set; split by the helpers below, it gives class 0xFFFF and type 0xFFFF, while
    /// ErrorSuccess gives 0 and 0.
    /// </summary>
    public static uint ErrorNone
    {
        get
        {
            return 0xFFFFFFFF;
        }
    }
    /// <summary>
    /// Shifts right by 16 and masks, keeping the upper half: for 0x00020005 the class is 0x0002,
    /// and the result always lies between 0 and 0xFFFF.
    /// </summary>
    internal static uint GetErrorClass(uint errorCode)
    {
        return (errorCode >> 16) & 0xFFFF;
    }
    /// <summary>
    /// Keeps the lower 16 bits: 0x00020005 gives type 5, and (class &lt;&lt; 16) | type rebuilds
    /// the original code.
    /// </summary>
    internal static uint GetErrorType(uint errorCode)
    {
        return errorCode & 0xFFFF;
    }

    /// <summary>
    /// Gets a textual short name given a RDP error code.
    /// </summary>
    /// <param name="code">The RDP error code of which to get the name</param>
    /// <returns>A textual short name of the error</returns>
    internal static unsafe string GetErrorName(uint code)
    {
        // The code is the only input: Ffi.GetLastErrorName is called with it, and the returned C
        // string is converted with FromCString, so no session state is involved.
        return Ffi.GetLastErrorName(code).FromCString();
    }

    /// <summary>
    /// Gets a textual short name given a RDP error code.
    /// </summary>
    /// <param name="code">The RDP error code of which to get the name</param>
    /// <returns>A textual short name of the error</returns>
    [Obsolete("Use RdpError.Description instead")]
    public static unsafe string GetLastErrorName(uint code)
    {
        // Forwards to the internal GetErrorName, so the obsolete public entry and internal callers
        // share one lookup.
        return GetErrorName(code);
    }

    /// <summary>
    /// Gets a textual description of the error given a RDP error code.
    // </summary>
    /// <param name="code">The RDP error code</param>
    /// <returns>A textual description</returns>
    [Obsolete("Use RdpError.Description instead")]
    public static unsafe string GetLastErrorString(uint code)
    {
        // Calls Ffi directly rather than through an internal helper, then converts the native C
        // string to a managed string.
        return Ffi.GetLastErrorString(code).FromCString();
    }

    /// <summary>
    /// Gets a textual description of the error group, or category, given a RDP error code.
    // </summary>
    /// <param name="code">The RDP error code</param>
    /// <returns>A textual description of the error group, or category</returns>
    [Obsolete("Use RdpError.Description instead")]
    public static unsafe string GetLastErrorCategory(uint code)
    {
        // Same pattern as GetLastErrorString, but the native lookup is the category function.
        return Ffi.GetLastErrorCategory(code).FromCString();
    }

    /// <summary>
    /// Returns the short name of a given WIN32 / HRESULT error type.
    /// </summary>
    /// <param name="type">The error type that needs refernce string.</param>
    /// <returns>A textual short name of the error type.</returns>
    public static unsafe string GetLogonErrorInfoType(uint type)
    {
        // The result depends only on the type value passed in; the string comes back through
        // FromCString.
        return Ffi.GetLogonErrorInfoType(type).FromCString();
    }

    /// <summary>
    /// Returns the short name of a given WIN32 / HRESULT error data, based on its error type.
    /// </summary>
    /// <param name="data">The error data that needs refernce string.</param>
    /// <returns>A textual short name of the error data.</returns>
    public static unsafe string GetLogonErrorInfoData(uint data)
    {
        // Only the data value is passed; the native lookup receives no error type alongside it.
        return Ffi.GetLogonErrorInfoData(data).FromCString();
    }


    /// <summary>
    /// A flat, mutable layout record for one monitor, with public fields instead of properties.
    /// Left and Top are signed, so negative positions are representable; sizes and scale factors
    /// are unsigned. It carries the values that RdpMonitor splits between itself and
    /// RdpMonitorAttributes.
    /// </summary>
    public class DisplayControlMonitorLayout
    {
        public bool Primary;
        public int Left;
        public int Top;
        public uint Width;
        public uint Height;
        public uint PhysicalWidth;
        public uint PhysicalHeight;
        public RdpMonitorOrientation Orientation;

        public uint DesktopScaleFactor;
        public uint DeviceScaleFactor;
    }

    /// <summary>
    /// Helper struct used to handle monitors bounds & other attributes.
    /// </summary>
    public class RdpMonitor
    {
        /// <summary>
        /// Monitor X position.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Monitor Y position.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Monitor width.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Monitor height.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Whether the monitor is marked as primary.
        /// </summary>
        public bool IsPrimary { get; set; }

        public uint OrigScreen { get; set; }
        /// <summary>
        /// Get-only and created with each RdpMonitor, so Attributes is never null; callers change
        /// its properties rather than replace the object.
        /// </summary>
        public RdpMonitorAttributes Attributes { get; } = new RdpMonitorAttributes();
    }

    /// <summary>
    /// Holds per-monitor values beyond position and size; every property is settable and
    /// unvalidated, so a zero scale factor or physical size is kept as given.
    /// </summary>
    public class RdpMonitorAttributes
    {
        public uint PhysicalWidth { get; set; }
        public uint PhysicalHeight { get; set; }
        public RdpMonitorOrientation Orientation { get; set; }
        public uint DesktopScaleFactor { get; set; }
        public uint DeviceScaleFactor { get; set; }
    }

    public class SmartCardKeyInfo
    {
        /// <summary>
        /// Absolute path to the certificate PEM file
        /// </summary>
        public string? CertPath { get; private set; }

        /// <summary>
        /// Absolute path to the generated private key
        /// </summary>
        public string? KeyPath { get; private set; }

        /// <summary>
        /// Both paths are raw native pointers converted with FromCString; the private setters fix
        /// them after construction.
        /// </summary>
        internal unsafe SmartCardKeyInfo(Ffi.SmartCardKeyInfo smartCardKeyInfo)
        {
            CertPath = ((IntPtr)smartCardKeyInfo.certPath).FromCString();
            KeyPath = ((IntPtr)smartCardKeyInfo.keyPath).FromCString();
        }
    }

    /// <summary>
    /// Information about a certificate contained on a smart card to be exposed to the client.
    /// </summary>
    public class SmartCardCertInfo
    {
        /// <summary>
        /// Cryptographic Service Provider
        /// </summary>
        public string? Csp { get; private set; }

        /// <summary>
        /// Card reader name
        /// </summary>
        public string? Reader { get; private set; }

        /// <summary>
        /// Arguments that must be used on the gateway to perform this kind of pre-authentication.
        /// </summary>
        public string? PkInitArgs { get; private set; }

        /// <summary>
        /// Slot ID
        /// </summary>
        public uint SlotId { get; private set; }

        /// <summary>
        /// Private key name
        /// </summary>
        public string? KeyName { get; private set; }

        /// <summary>
        /// Container name (can be NULL)
        /// </summary>
        public string? ContainerName { get; private set; }

        /// <summary>
        /// User UPN from certificate
        /// </summary>
        public string? Upn { get; private set; }

        /// <summary>
        /// User hint from certificate
        /// </summary>
        public string? UserHint { get; private set; }

        /// <summary>
        /// Domain hint from certificate
        /// </summary>
        public string? DomainHint { get; private set; }

        /// <summary>
        /// Subjec name
        /// </summary>
        public string? Subject { get; private set; }

        /// <summary>
        /// Issuer name
        /// </summary>
        public string? Issuer { get; private set; }

        /// <summary>
        /// SHA-1 thumbprint of the certificate.
        /// </summary>
        public byte[]? Sha1Hash { get; private set; }

        /// <summary>
        /// Certificate content, formatted as standard Base64 (DER representation).
        /// </summary>
        public string? Certificate { get; private set; }

        /// <summary>
        /// Information for the public key related to this certificate on the smart card.
        /// </summary>
        public SmartCardKeyInfo? KeyInfo { get; private set; }

        /// <summary>
        /// Fills all properties in one pass. csp, reader and containerName are assigned directly
        /// from the struct, while the other text fields are pointers converted with FromCString.
        /// </summary>
        internal unsafe SmartCardCertInfo(Ffi.SmartCardCertInfo smartCardCertInfo)
        {
            Csp = smartCardCertInfo.csp;
            Reader = smartCardCertInfo.reader;
            PkInitArgs = ((IntPtr)smartCardCertInfo.pkInitArgs).FromCString();

            SlotId = smartCardCertInfo.slotId;
            KeyName = ((IntPtr)smartCardCertInfo.keyName).FromCString();

            ContainerName = smartCardCertInfo.containerName;
            Upn = ((IntPtr)smartCardCertInfo.upn).FromCString();
            UserHint = ((IntPtr)smartCardCertInfo.userHint).FromCString();
            DomainHint = ((IntPtr)smartCardCertInfo.domainHint).FromCString();
            Subject = ((IntPtr)smartCardCertInfo.subject).FromCString();
            Issuer = ((IntPtr)smartCardCertInfo.issuer).FromCString();

            // The hash array is assigned as the struct exposes it, with no length check.
            Sha1Hash = smartCardCertInfo.sha1Hash;

            // key_info is optional: a zero pointer leaves KeyInfo null, otherwise
            // Marshal.PtrToStructure reads the native struct, which the SmartCardKeyInfo
            // constructor then wraps.
            if (smartCardCertInfo.key_info != IntPtr.Zero)
            {
                var ffiKeyInfo = Marshal.PtrToStructure<Ffi.SmartCardKeyInfo>(smartCardCertInfo.key_info);
                KeyInfo = new SmartCardKeyInfo(ffiKeyInfo);
            }

            // Certificate bytes from GetCertificateDer are stored as standard Base64; an empty
            // array yields an empty string.
            byte[] cert = NativeRdp.GetCertificateDer(smartCardCertInfo.certificate);
            Certificate = Convert.ToBase64String(cert);
        }
    }

    /// <summary>
    /// Handle for raw data shared and managed by FreeRDP settings.
    /// Inner handle will be invalidated as soon as the
    /// setting value is changed.
    /// </summary>
    public partial class SettingsPointerString : IDisposable
    {
        /// <summary>
        /// Raw memory handle,
        /// </summary>
        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Length, in bytes, of the aforementioned handle.
        /// </summary>
        public uint Length { get; private set; }
    }
}
