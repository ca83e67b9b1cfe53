/*
 * Fills two shared static lookup tables that pair a property name with a
 * ConnectionLoaderPropertyType kind. The first method registers names of ConnectionLoaderEntry
 * members; the second registers a mix of ConnectionLoaderComplexConnection and
 * ConnectionLoaderEntry member names. Each key comes from nameof, so it is the bare member name
 * fixed at compile time, with no type prefix, and it follows any rename of that member. Both
 * methods take no input, read nothing and return nothing; their whole effect is the Add calls.
 * Neither clears its table first, so what a table holds after a call also depends on what it held
 * before.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Adds 85 name and kind pairs to c1b47ee9127f68e6e0402bdfc1793c7bc, one Add per listed
        /// ConnectionLoaderEntry member, with no branching. The result is therefore fixed entirely
        /// by this list. A member that is not listed simply gets no entry in this table. To cover a
        /// new member, add one more line with nameof and the kind it should have.
        /// </summary>
        private static void InitializeSessionConnectionPropertyType()
        {
            // nameof(ConnectionLoaderEntry.Id) becomes the plain string "Id" at compile time, so
            // the class name is not part of the key. A misspelled or removed member fails the
            // build rather than inserting a wrong key.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.Id), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TransparentToolBarForeground), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TransparentToolBarBackground), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TransparentToolBarBorder), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.Name), ConnectionLoaderPropertyType.String);
            // The kind comes only from the second argument and is never inferred from the name or
            // from the member's own type. This line and EmbeddedConnectionType just below both get
            // Enum only because each is written that way.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConnectionType), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.EmbeddedConnectionType), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ShowOSCredential), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.LaunchCredential), ConnectionLoaderPropertyType.Enum);
            // Similar-looking names can carry different kinds. Id at the top is registered as
            // String, while LaunchCredentialLinkedConnectionId here is Int, so code reading this
            // table must go by the stored kind rather than by the name.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.LaunchCredentialLinkedConnectionId), ConnectionLoaderPropertyType.Int);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConsoleSupport), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConsoleSupportEnhanceModeRun), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConsoleSupportExpertModeRun), ConnectionLoaderPropertyType.Int);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConsoleSupportRestrictedAdminMode), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ForceAlwaysOnTop), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConnectionMode), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConnectionModeSecurityLevel), ConnectionLoaderPropertyType.Bool);
            // This is the only Complex kind in either table. Every other name in both methods uses
            // one of the scalar kinds: String, Enum, Bool or Int.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConnectionModeComplexConnection), ConnectionLoaderPropertyType.Complex);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ConnectionModeCommandLineArguments), ConnectionLoaderPropertyType.String);
            // From here down to RDPHyperVHostConnection most names carry an RDP prefix. The
            // grouping only helps reading, because each Add has a fixed name and kind, so the pair
            // it adds does not depend on where the line sits.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPFile), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPFileContent), ConnectionLoaderPropertyType.String);
            // RDPConnectionPort is registered as Int, while the general Port near the end of this
            // method is String. A caller handling both names gets two different kinds back.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConnectionPort), ConnectionLoaderPropertyType.Int);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConnectionNoMandatoryCredential), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConnectionMandatoryCertificateFlag), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPOpenOnConsole), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConnectionRestrictedAdmin), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConnectionRemoteCredentialGuard), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPBorderColor), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConnectionAuthentificationLevel), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDP80BugWorkaround), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConfigureDisplay), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConfigureAudio), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConfigurePrinter), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConfigurePort), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConfigureSmartCard), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPConnectThroughHyperVHost), ConnectionLoaderPropertyType.Bool);
            // RDPKeyboardHook and the six RDPAccelerator names that follow are registered as
            // String, not Bool. A reader of this table receives a String kind for each of them
            // even though the nearby configure flags are Bool.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPKeyboardHook), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPAcceleratorEnableAudioInput), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPAcceleratorEnableVideoCodecHardwareAcceleration), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPAcceleratorEnableVideoCodecScaling), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPAcceleratorEnableGfx), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPAcceleratorEnableWindowsMediaPlayerVideoRedirection), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPAcceleratorEnableCameraRedirection), ConnectionLoaderPropertyType.String);
            // WindowsZoomLevel has no RDP prefix but sits inside the RDP run. Only the name string
            // matters for the key, so its position has no effect on the pair it adds.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.WindowsZoomLevel), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPAutoLogon), ConnectionLoaderPropertyType.Enum);
            // EnableCaching, CacheBitmaps and PersistentBitmapCaching are three separate Bool
            // keys, each added on its own. Nothing here ties them together.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.EnableCaching), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.CacheBitmaps), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.PersistentBitmapCaching), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.RDPHyperVHostConnection), ConnectionLoaderPropertyType.Enum);
            // VNC names run from here through VNCRepeaterID. The table records only a kind per
            // name and never a value, so entries such as VNCGeneralPassword and VNCSSHPassword
            // hold just the String kind.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCHistory), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCCommand), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCShowPasswordInMemory), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCGeneralPassword), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCFileTransferPort), ConnectionLoaderPropertyType.Int);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCPassThroughHost), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCPassThroughPassword), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCSSHVNCServerAddress), ConnectionLoaderPropertyType.Bool);
            // VNCSSHTunnelPort is String, while VNCFileTransferPort a few lines up is Int.
            // Port-like names in this method use both kinds, so each one's stored kind must be
            // checked individually.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCSSHTunnelPort), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCSSHUsername), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCSSHPassword), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCConnectionMode), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCUseSSHTunnel), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCNoSessionSupport), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCPowerEventOverride), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCEmbeddedIsRealTight), ConnectionLoaderPropertyType.Int);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCUseRepeater), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.VNCRepeaterID), ConnectionLoaderPropertyType.String);
            // ExtraPuttyOptions starts the SSH group. Within it SSHProxyType is the only Int, and
            // the rest are String.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ExtraPuttyOptions), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.SSHCommand), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.SSHProxyType), ConnectionLoaderPropertyType.Int);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.SSHSelectedKey), ConnectionLoaderPropertyType.String);
            // SSHAllowAgentForwarding is added here and again, with the same String kind, in the
            // second method. The name is therefore a key in both tables, and changing its kind in
            // one place leaves the other table unchanged.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.SSHAllowAgentForwarding), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.SSHAllowX11Forwarding), ConnectionLoaderPropertyType.String);
            // The five Telnet names that start here are all Bool.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TelnetAutoSendLogin), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TelnetAutoSendPassword), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TelnetResizeTerminal), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TelnetReconnectOnCloseWindow), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.TelnetEnableLineMode), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.EmbeddedVNCColorLevel), ConnectionLoaderPropertyType.Enum);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.ProtectTSC), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.DisableHyperlink), ConnectionLoaderPropertyType.Bool);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.DisableCopyToClipboard), ConnectionLoaderPropertyType.Bool);
            // Port is String here, unlike RDPConnectionPort and VNCFileTransferPort, which are
            // Int. The same word can map to different kinds depending on the member.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.Port), ConnectionLoaderPropertyType.String);
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.EmbeddedColorMode), ConnectionLoaderPropertyType.Enum);
            // EmbeddedScreenshotDelay is the last registration in this table. New names can be
            // appended after it, since no line depends on another's position.
            c1b47ee9127f68e6e0402bdfc1793c7bc.Add(nameof(ConnectionLoaderEntry.EmbeddedScreenshotDelay), ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Adds 33 name and kind pairs to c9488473fb2c4804220621fa7bc20e028. The names come from
        /// both ConnectionLoaderComplexConnection and ConnectionLoaderEntry. nameof drops the type,
        /// so every name becomes a plain key in this one table, and same-named members of the two
        /// types would yield the same key. For example, nameof(ConnectionLoaderEntry.Color) gives
        /// "Color", exactly as a Color member on the other type would.
        /// </summary>
        private static void InitializeSessionConnectionComplexPropertyType()
        {
            // IncludeUserName and IncludePassword are both registered as Enum. As in the first
            // table, the kind is whatever this line passes, independent of the member's declared
            // type.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.IncludeUserName), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.IncludePassword), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.UserAfterHost), ConnectionLoaderPropertyType.String);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.UseSafeMode), ConnectionLoaderPropertyType.Enum);
            // UseWindowsPath, UseMacPath and UseLinuxPath are all Int but sit on separate,
            // non-adjacent lines. A change to one of them should be checked against the other two.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.UseWindowsPath), ConnectionLoaderPropertyType.Int);
            // Color is taken from ConnectionLoaderEntry yet stored in this second table. Being in
            // this table therefore says nothing about which type a name comes from.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.Color), ConnectionLoaderPropertyType.String);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPEnableCredSspSupport), ConnectionLoaderPropertyType.Bool);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.UseMacPath), ConnectionLoaderPropertyType.Int);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPDontUseRedirectionUrl), ConnectionLoaderPropertyType.Bool);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPNLALoginInterface), ConnectionLoaderPropertyType.Bool);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPConnectionGatewayHostname), ConnectionLoaderPropertyType.String);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.UseLinuxPath), ConnectionLoaderPropertyType.Int);
            // LoadBalanceInfoContent is registered as Enum. The kind is set here regardless of the
            // word Content in its name.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.LoadBalanceInfoContent), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.PreCommand), ConnectionLoaderPropertyType.String);
            // PreCommand is String and its delay is Int. PostCommand further down is added as
            // String with no matching delay entry.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.PreCommandDelay), ConnectionLoaderPropertyType.Int);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.ConnectionInterpreterUsed), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.PostCommand), ConnectionLoaderPropertyType.String);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.Experience), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RenderingHardware), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.SendCommandOnce), ConnectionLoaderPropertyType.Bool);
            // SSHAllowAgentForwarding is the one name this method shares with the first table, and
            // both tables give it the String kind.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.SSHAllowAgentForwarding), ConnectionLoaderPropertyType.String);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.SmartScaling), ConnectionLoaderPropertyType.Bool);
            // The thick-client names are split across this method. UseThickClientExecutable is
            // here, while ThickClientExecutablePath, UseThickClientWorkingDirectory and
            // ThickClientWorkingDirectoryPath come several lines later, with the path registered
            // as String and the other three as Enum.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.UseThickClientExecutable), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.ConnectionModeVM), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.DynamicCredentialsAreDomainCredentials), ConnectionLoaderPropertyType.Bool);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPConnectToServerConsoleOverride), ConnectionLoaderPropertyType.Bool);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPUseRecordingPath), ConnectionLoaderPropertyType.Bool);
            // RDPHyperVHostRecordingSubPath is registered as Bool, like RDPUseRecordingPath before
            // it. The kind follows this argument, not the word Path in the name.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPHyperVHostRecordingSubPath), ConnectionLoaderPropertyType.Bool);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.ThickClientExecutablePath), ConnectionLoaderPropertyType.String);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.UseThickClientWorkingDirectory), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderComplexConnection.ThickClientWorkingDirectoryPath), ConnectionLoaderPropertyType.Enum);
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.RDPConnectionTakeScreenshotLocation), ConnectionLoaderPropertyType.Bool);
            // ConnectionModeWorkingDirectory is the last registration here. Like every line in
            // both methods it adds a fixed pair, so running either method into an empty table
            // always yields the same content.
            c9488473fb2c4804220621fa7bc20e028.Add(nameof(ConnectionLoaderEntry.ConnectionModeWorkingDirectory), ConnectionLoaderPropertyType.Enum);
        }
    }
}
