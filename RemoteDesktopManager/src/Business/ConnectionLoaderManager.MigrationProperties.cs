/*
 * Seven static methods of the partial ConnectionLoaderManager class each fill one class-level
 * collection by calling Add with a property key string and a ConnectionLoaderPropertyType, one
 * collection per connection kind: telnet, RDP, raw host, Microsoft RDP host, Microsoft RDP
 * connection, ARD and raw. The methods only add entries and read nothing back, so the sole effect
 * of calling one is its sequence of Add calls, made in the order written. The same key often
 * appears in several tables. It can carry a different type in each, so the type that applies to a
 * key depends on which collection is consulted. Keys are passed as literal strings, with no
 * trimming or case change.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Registers 16 keys in cb8c055da68a4e5c7264d4d94c7aa648b and returns nothing.
        /// </summary>
        private static void InitializeTelnetConnectionMigrationProperties()
        {
            // ExcludeFromToolbar is StringArray here, while the raw host and raw tables type it
            // Bool and the ARD table types it String. Editing this line changes only this table's
            // entry.
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("ExcludeFromToolbar", ConnectionLoaderPropertyType.StringArray);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.DomainName", ConnectionLoaderPropertyType.String);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.Host", ConnectionLoaderPropertyType.String);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.Password", ConnectionLoaderPropertyType.String);
            // Ports are typed String in every table of this class, so a value such as "23" is
            // described as text rather than Int. Keep that consistent when adding a port key.
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.Port", ConnectionLoaderPropertyType.String);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.UserName", ConnectionLoaderPropertyType.String);
            // SessionProtocol is registered as Enum in each of the five tables that list it; the
            // Microsoft RDP connection and ARD tables do not list it at all.
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("SessionProtocol", ConnectionLoaderPropertyType.Enum);
            // This audio-quality key also sits in the RDP table, typed String in both, even though
            // it is not a Q.PS key like its telnet neighbours.
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.DS.LocalResourceSerialization.ResourceAudioQuality", ConnectionLoaderPropertyType.String);
            // Every Q.PS.SSH key in this block is String, UseProxy included, so none of them is
            // described as Bool.
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.SSH.UseProxy", ConnectionLoaderPropertyType.String);
            // Besides SessionProtocol, TerminalEmulation is the only telnet key typed Enum.
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.TerminalEmulation", ConnectionLoaderPropertyType.Enum);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.SSH.User", ConnectionLoaderPropertyType.String);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.SSH.KeyFile", ConnectionLoaderPropertyType.String);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.SSH.KeyPassword", ConnectionLoaderPropertyType.String);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.SSH.Proxy", ConnectionLoaderPropertyType.String);
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("Q.PS.SSH.Secondary", ConnectionLoaderPropertyType.String);
            // ColorScheme is Int for telnet but ByteArray in the raw table, another key whose type
            // depends on the table it is looked up in.
            cb8c055da68a4e5c7264d4d94c7aa648b.Add("ColorScheme", ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Fills ceeae4f63e30838863664dff297d36adf with 18 keys mixing Q.DS, Q.PG and Q.PS
        /// prefixes. Both Q.PG.Host and Q.PS.Host appear, so they are separate entries.
        /// </summary>
        private static void InitializeRdpConnectionMigrationProperties()
        {
            // The four redirect flags are Bool, while ResourceAudioQuality below is String and
            // ResourceAudioMode is Int. All share the LocalResourceSerialization prefix, so the
            // prefix does not decide the type.
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.LocalResourceSerialization.RedirectClipboard", ConnectionLoaderPropertyType.Bool);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.LocalResourceSerialization.RedirectDrives", ConnectionLoaderPropertyType.Bool);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.LocalResourceSerialization.RedirectPorts", ConnectionLoaderPropertyType.Bool);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.LocalResourceSerialization.RedirectSmartcards", ConnectionLoaderPropertyType.Bool);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.LocalResourceSerialization.ResourceAudioQuality", ConnectionLoaderPropertyType.String);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.GatewayProfile", ConnectionLoaderPropertyType.Int);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.LocalResourceSerialization.ResourceAudioMode", ConnectionLoaderPropertyType.Int);
            ceeae4f63e30838863664dff297d36adf.Add("Q.PG.DomainName", ConnectionLoaderPropertyType.String);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.BinaryPacking", ConnectionLoaderPropertyType.String);
            // Q.PG.CredentialType and Q.DS.SecurityProtocol are Complex here, whereas the
            // Microsoft RDP connection table registers them as String and Enum respectively.
            ceeae4f63e30838863664dff297d36adf.Add("Q.PG.CredentialType", ConnectionLoaderPropertyType.Complex);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.SecurityProtocol", ConnectionLoaderPropertyType.Complex);
            ceeae4f63e30838863664dff297d36adf.Add("SessionProtocol", ConnectionLoaderPropertyType.Enum);
            // AlternateFullAddress is the third Complex key in this table, and no other table in
            // this class uses Complex.
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.AlternateFullAddress", ConnectionLoaderPropertyType.Complex);
            ceeae4f63e30838863664dff297d36adf.Add("Q.PS.Host", ConnectionLoaderPropertyType.String);
            ceeae4f63e30838863664dff297d36adf.Add("Q.DS.Audio.PlayerBufferLength", ConnectionLoaderPropertyType.String);
            ceeae4f63e30838863664dff297d36adf.Add("Q.PG.Port", ConnectionLoaderPropertyType.String);
            ceeae4f63e30838863664dff297d36adf.Add("Q.PG.Host", ConnectionLoaderPropertyType.String);
            ceeae4f63e30838863664dff297d36adf.Add("Q.PG.UserName", ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills cd014e8383f070459d3bada399da10ef0 with 7 keys. Each appears with the same type in
        /// the raw table, which adds ColorScheme, RelativePath, Q.DS.EditorType and
        /// Q.PS.InstantConnect.
        /// </summary>
        private static void InitializeRawHostConnectionMigrationProperties()
        {
            cd014e8383f070459d3bada399da10ef0.Add("Q.DS.PrefixCMD", ConnectionLoaderPropertyType.String);
            cd014e8383f070459d3bada399da10ef0.Add("SessionProtocol", ConnectionLoaderPropertyType.Enum);
            cd014e8383f070459d3bada399da10ef0.Add("Q.DS.SuffixCMD", ConnectionLoaderPropertyType.String);
            cd014e8383f070459d3bada399da10ef0.Add("Q.DS.UseHex", ConnectionLoaderPropertyType.Bool);
            cd014e8383f070459d3bada399da10ef0.Add("ExcludeFromToolbar", ConnectionLoaderPropertyType.Bool);
            cd014e8383f070459d3bada399da10ef0.Add("Q.PS.Host", ConnectionLoaderPropertyType.String);
            cd014e8383f070459d3bada399da10ef0.Add("Q.PS.Port", ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills c93ef5f2a798a4af2ed77b694dd661be8 with 11 keys: host, protocol and port first,
        /// then resource and Q.DSOLD entries.
        /// </summary>
        private static void InitializeMicrosoftRdpHostMigrationProperties()
        {
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.PS.Host", ConnectionLoaderPropertyType.String);
            c93ef5f2a798a4af2ed77b694dd661be8.Add("SessionProtocol", ConnectionLoaderPropertyType.Enum);
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.PS.Port", ConnectionLoaderPropertyType.String);
            // The last segment is lower case, unlike its neighbours. Nothing here converts case,
            // so whether another casing matches depends on how the collection compares keys.
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DS.LocalResourceSerialization.sharesparameters", ConnectionLoaderPropertyType.String);
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DS.LocalResourceSerialization.ElevateSession", ConnectionLoaderPropertyType.Bool);
            // The Q.DSOLD keys differ from Q.DS keys by prefix and are separate strings. The
            // scan-tag expiry and snooze count below are String, not Int.
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DSOLD.LocalResourceSerialization.LandmarkScanTag", ConnectionLoaderPropertyType.String);
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DSOLD.LocalResourceSerialization.RelativeMouseClientSetting", ConnectionLoaderPropertyType.Enum);
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DSOLD.LocalResourceSerialization.LandmarkScanTagExpiry", ConnectionLoaderPropertyType.String);
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DSOLD.LocalResourceSerialization.LandmarkScanTagSnoozeCount", ConnectionLoaderPropertyType.String);
            // Overriden and Override are two distinct keys, both Bool, and both are registered.
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DSOLD.LocalResourceSerialization.GatewayUsageModeOverriden", ConnectionLoaderPropertyType.Bool);
            c93ef5f2a798a4af2ed77b694dd661be8.Add("Q.DSOLD.LocalResourceSerialization.GatewayUsageModeOverride", ConnectionLoaderPropertyType.Bool);
        }

        /// <summary>
        /// Fills c59c7a6b656043cf5d3db753f5eb26cf2 with 41 keys, the largest table here. It shares
        /// Q.PG.DomainName, Q.PG.Host, Q.PG.UserName and Q.DS.GatewayProfile with the RDP table at
        /// the same types, but it types Q.PG.CredentialType and Q.DS.SecurityProtocol differently.
        /// </summary>
        private static void InitializeMicrosoftRdpConnectionMigrationProperties()
        {
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.AutoConnect", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.EnableCredSspSupport", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.AutoReconnectionEnabled", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.PG.DomainName", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.PG.CredentialType", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.LocalResourceSerialization.GatewayBypassLocal", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.PG.Host", ConnectionLoaderPropertyType.String);
            // Q.PG.Password, like the access token and cached credentials further down, is typed
            // String, the same as any other text value.
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.PG.Password", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.PG.UserName", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.LocalResourceSerialization.GatewayConnectAttempts", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.Gateway.PreventSaveGatewayUsageMethod", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.HiDefWebcamPersisted", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.Gateway.PasswordManagerAccessToken", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.ShadowBitmapEnabled", ConnectionLoaderPropertyType.Bool);
            // BandwidthAutoDetectFlags, VideoRedirectMaxMonitors and GatewayProfile are the only
            // Int keys in this table.
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.BandwidthAutoDetectFlags", ConnectionLoaderPropertyType.Int);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.LocalResourceSerialization.GatewayHostname", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.Gateway.CachedEncryptedClientCredentials", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.UserAttentionMsgEnabled", ConnectionLoaderPropertyType.Bool);
            // SecurityProtocol, GatewayDefaultUsageMethod.UseType and GatewayLogonMethod are this
            // table's three Enum keys.
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.SecurityProtocol", ConnectionLoaderPropertyType.Enum);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.GatewayProfileUsageMethods", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.LocalResourceSerialization.GatewayDefaultUsageMethod.UseType", ConnectionLoaderPropertyType.Enum);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.LocalResourceSerialization.GatewayDetectServerSupport", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.PluginDynamicDll", ConnectionLoaderPropertyType.String);
            // As with sharesparameters, this lower-case segment is passed exactly as written.
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.camerastorageextension", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.RedirectionFlags.VideoRedirectMaxMonitors", ConnectionLoaderPropertyType.Int);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.GatewayLogonMethod", ConnectionLoaderPropertyType.Enum);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.LocalResourceSerialization.PreventSaveProxyUsageMethod", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.PS.Host", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.RawResXml", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ServerKeyboardLayout", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.Gateway.TrustedGwSignature", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ClientType", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.Gateway.UsePre80CredentialCaching", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.Gateway.UseWindowsCredentials", ConnectionLoaderPropertyType.Bool);
            // VideoQuality is registered as Bool, so it carries a flag type rather than Int or
            // Enum.
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.RedirectionFlags.VideoQuality", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.RedirectedDisplayEnabled", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.EnableHiDefAero", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.EnableHiDefAeroRemember", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.PS.Port", ConnectionLoaderPropertyType.String);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.ConnectionSettings.HiDefMultimonitorPersisted", ConnectionLoaderPropertyType.Bool);
            c59c7a6b656043cf5d3db753f5eb26cf2.Add("Q.DS.GatewayProfile", ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Fills c01208aec3123d7d7eaa590ced4c54ebd with 19 keys: the Q.DSSM.ARD settings plus Q.PS
        /// host, port and credentials. Six of them are Enum, and the table has no SessionProtocol.
        /// </summary>
        private static void InitializeArdConnectionMigrationProperties()
        {
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.ControlType", ConnectionLoaderPropertyType.Enum);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.ClipboardActive", ConnectionLoaderPropertyType.Bool);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.DeviceActive", ConnectionLoaderPropertyType.Bool);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.Descending", ConnectionLoaderPropertyType.Bool);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.KeyboardMode", ConnectionLoaderPropertyType.Enum);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.LastExecutionPath", ConnectionLoaderPropertyType.String);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.PS.Password", ConnectionLoaderPropertyType.String);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.PS.UserName", ConnectionLoaderPropertyType.String);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.PS.Host", ConnectionLoaderPropertyType.String);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.Selection", ConnectionLoaderPropertyType.String);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.LogLevel", ConnectionLoaderPropertyType.Enum);
            // ExcludeFromToolbar is typed String here, the third type this key takes across the
            // tables.
            c01208aec3123d7d7eaa590ced4c54ebd.Add("ExcludeFromToolbar", ConnectionLoaderPropertyType.String);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.FileBrowserVisible", ConnectionLoaderPropertyType.Bool);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.SortMode", ConnectionLoaderPropertyType.Enum);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.FullScreen", ConnectionLoaderPropertyType.Bool);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.GroupState", ConnectionLoaderPropertyType.Bool);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.VideoScaling", ConnectionLoaderPropertyType.Enum);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.PS.Port", ConnectionLoaderPropertyType.String);
            c01208aec3123d7d7eaa590ced4c54ebd.Add("Q.DSSM.ARD.ViewMode", ConnectionLoaderPropertyType.Enum);
        }

        /// <summary>
        /// Fills c38d7f98d6852f3b3df13b07cf8c9cd0e with 11 keys, the seven raw host keys at
        /// identical types plus four of its own.
        /// </summary>
        private static void InitializeRawConnectionMigrationProperties()
        {
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("Q.DS.PrefixCMD", ConnectionLoaderPropertyType.String);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("SessionProtocol", ConnectionLoaderPropertyType.Enum);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("Q.DS.SuffixCMD", ConnectionLoaderPropertyType.String);
            // This is the only ByteArray registration in the class; telnet types the same
            // ColorScheme key Int.
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("ColorScheme", ConnectionLoaderPropertyType.ByteArray);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("RelativePath", ConnectionLoaderPropertyType.String);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("Q.DS.EditorType", ConnectionLoaderPropertyType.String);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("Q.DS.UseHex", ConnectionLoaderPropertyType.Bool);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("ExcludeFromToolbar", ConnectionLoaderPropertyType.Bool);
            // InstantConnect is Bool and appears in no other table in this class.
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("Q.PS.InstantConnect", ConnectionLoaderPropertyType.Bool);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("Q.PS.Host", ConnectionLoaderPropertyType.String);
            c38d7f98d6852f3b3df13b07cf8c9cd0e.Add("Q.PS.Port", ConnectionLoaderPropertyType.String);
        }
    }
}
