/*
 * Packs a property's value kind into one int: bits 0 to 7 are modifier flags, bits 8 to 15 the
 * basic type, and bits 16 and up an index naming a specific typed property. Flags lets the parts
 * combine with |, but basic types share bits, so compare them after masking, not with HasFlag.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [Flags]
    [AngularModelGenerator]
    public enum AssetPropertyType : int
    {
        Unknown = 0,
        /// <summary>
        /// 65280 is 0xFF00; for example 770 &amp; 0xFF00 = 768, which is Integer.
        /// </summary>
        BasicTypeMask = 65280,
        Sensitive = 1,
        Enumeration = 2,
        External = 128,
        /// <summary>
        /// Basic types are counts, not single bits: Integer 0x300 contains the String bit 0x100, so
        /// Integer.HasFlag(String) is true.
        /// </summary>
        String = 256,
        /// <summary>
        /// Combined names are a basic type plus low flags: 257 = String | Sensitive, 258 = String |
        /// Enumeration.
        /// </summary>
        SensitiveString = 257,
        StringEnumeration = 258,
        Boolean = 512,
        BooleanEnumeration = 514,
        Integer = 768,
        IntegerEnumeration = 770,
        Date = 1024,
        /// <summary>
        /// 6 is Enumeration plus bit 4, with no basic type set.
        /// </summary>
        CustomEnumeration = 6,
        /// <summary>
        /// 65920 is 0x10180: index 1, basic type String, External flag.
        /// </summary>
        Url = 65920,
        Hostname = 131456,
        /// <summary>
        /// 197504 is 0x30380: index 3, Integer (0x300) and External (0x80), so masking gives
        /// Integer.
        /// </summary>
        HostPort = 197504,
        WebBrowserExtensionEnabled = 262784,
        /// <summary>
        /// Enumerated kinds such as 328450 = 0x50302 carry index 5 on top of IntegerEnumeration.
        /// </summary>
        DocumentType = 328450,
        DocumentDataMode = 393986,
        CountryCode = 459008,
        Gender = 525058,
        WifiSecurity = 590594,
        /// <summary>
        /// 656512 is 0xA0480, a Date with the External flag.
        /// </summary>
        ExpiryDate = 656512,
        WaykAuthType = 721666,
        WaykQualityMode = 787202,
        KeyboardHook = 852738,
        RDPLogOffMethod = 918274,
        ReconnectMode = 983810,
        RDPVersion = 1049346,
        AuthentificationLevel = 1114882,
        RDPNetworkConnectionType = 1180418,
        SoundHook = 1245954,
        RDPAudioCaptureRedirectionMode = 1311490,
        ScreenSize = 1442562,
        RDPScreenSizingMode = 1508098,
        ScreenColor = 1573634,
        RDPType = 1639170,
        RDPClientSpec = 1704706,
        RDPGatewayCredentialsSource = 1770242,
        RDPGatewayProfileUsageMethod = 1835778,
        RDPGatewayUsageMethod = 1901314,
        RDPApplicationExternal = 1966850,
        DefaultBoolean = 2032386,
        VNCCursorMode = 2097922,
        VNCEncoding = 2163458,
        VNCColorDepth = 2228994,
        VNCEmbeddedType = 2294530,
        VNCType = 2360066,
        TerminalDisconnectAction = 2425602,
        InternetProtocol = 2491138,
        TerminalAutoWrap = 2556674,
        TerminalBackspaceKeyMode = 2622210,
        TerminalBellMode = 2687746,
        TerminalCursorBlink = 2753282,
        TerminalCursorKeyMode = 2818818,
        TerminalCursorType = 2884354,
        TerminalEncoding = 2949890,
        TerminalFontMode = 3015426,
        TerminalFontQuality = 3080962,
        TerminalFunctionKeysMode = 3146498,
        TerminalHomeEndKeyMode = 3212034,
        TerminalKeypadMode = 3277570,
        TerminalLocalEcho = 3343106,
        TerminalLogMode = 3408642,
        TerminalLogOverwriteMode = 3474178,
        TerminalMouseClickMode = 3539714,
        PrivateKeyType = 3605250,
        TelnetTerminalDnsLookupType = 3670786,
        TelnetTerminalProxyType = 3801858,
        ToolCredentialSource = 3998466,
        X11AuthenticationProtocol = 4064002,
        PortForwardMode = 4129538,
        ProxyMode = 4195074,
        CommandLineCaptureOutputMode = 4260610,
        CommandLineParamDataType = 4326146,
        CommandLineExecutionMode = 4391682,
        CommandLineRunAsCredentialSource = 4457218,
        CustomFieldValueType = 4522754,
        MatchDetectionType = 4588418,

        // Flags the client adds to a type.
        RequireOneValue = 8,
        UpdateOnKeyUp = 16,
        Adapt = 32,
        // Masked values are shown hidden, and kept as secrets.
        Masked = 64 | Sensitive,

        // Names the client uses for the types above.
        Secret = SensitiveString,
        /// <summary>
        /// Aliases add no values, so Enum.ToString on a shared value may print either name, such as
        /// Password or SensitiveString.
        /// </summary>
        Password = SensitiveString,
        Number = Integer,
        RatioNumber = IntegerEnumeration,
        SelectorInteger = IntegerEnumeration,
        DateOnly = Date,
        DateTime = Date,
        Host = Hostname,
        Port = HostPort,
        ConnectionProxyTypeIndex = TelnetTerminalProxyType,
        ConnectionProxyDnsResolutionIndex = TelnetTerminalDnsLookupType,
        UrlMatchDtcTypeIndex = MatchDetectionType,
        PropertyString = String,
        PropertyInteger = Integer,
        PropertyNumber = Integer,
        PropertyBoolean = Boolean,
        PropertyPassword = SensitiveString,
        PropertyConstant = IntegerEnumeration,
        PropertyEnumeration = IntegerEnumeration,
        PropertyProxyType = TelnetTerminalProxyType
    }
}
