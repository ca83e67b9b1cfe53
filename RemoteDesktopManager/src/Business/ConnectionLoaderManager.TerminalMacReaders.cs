/*
 * Fills a TerminalConnectionMac from an XML stream, one element per call. Each of the three
 * handlers reads the current element's name and text content, matches the name against its own
 * fixed list, and stores the text in the matching property through ParseBoolean, ParseEnum or
 * ParseInt32. The handlers are split by value type: one for flags, one for enumerations and one
 * for integers. No property name appears in more than one list. Each call consumes the whole
 * element, and a name a handler does not recognize is read and dropped without changing the
 * connection.
 */
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Maps flag elements to bool properties of the connection. The reader must be positioned
        /// on an element start tag: ReadElementContentAsString throws InvalidOperationException
        /// otherwise, and XmlException if the element has child elements. Only a matching branch
        /// assigns anything, so an element with any other name is consumed with no effect.
        /// </summary>
        private static void OnTerminalConnectionMac(TerminalConnectionMac connection, XmlReader reader)
        {
            // The name must be taken first. Reading the content moves the reader past the end tag,
            // after which Name describes the following node rather than this element.
            string nodeName = reader.Name;
            // After this call the reader sits on the node that follows the end tag, so the next
            // element may already be current. For an empty element such as <NoShell/> this yields
            // an empty string, which is still handed to ParseBoolean if the name matches.
            string nodeValue = reader.ReadElementContentAsString();

            // These comparisons use string equality, so they are ordinal and case-sensitive:
            // "noshell" falls through every branch and is ignored. If the same element appears
            // twice, the later value overwrites the earlier one.
            if (nodeName == "AfterConnectMacroEnterAfterCommand")
            {
                // Example:
                // <AfterConnectMacroEnterAfterCommand>true</AfterConnectMacroEnterAfterCommand>
                // gives nodeName "AfterConnectMacroEnterAfterCommand" and nodeValue "true".
                // Whatever ParseBoolean returns for "true" is stored in this property.
                connection.AfterConnectMacroEnterAfterCommand = ParseBoolean(nodeValue);
            }
            else if (nodeName == "AllowAgentForwarding")
            {
                connection.AllowAgentForwarding = ParseBoolean(nodeValue);
            }
            else if (nodeName == "AlwaysAcceptFingerprint")
            {
                // This flag comes from a different element than
                // AlwaysAcceptFingerprintDefaultBoolean. The enum handler reads that element into
                // its own property, so the two values are stored independently.
                connection.AlwaysAcceptFingerprint = ParseBoolean(nodeValue);
            }
            else if (nodeName == "AlwaysAskForPassword")
            {
                connection.AlwaysAskForPassword = ParseBoolean(nodeValue);
            }
            else if (nodeName == "BeforeDisconnectMacroEnterAfterCommand")
            {
                connection.BeforeDisconnectMacroEnterAfterCommand = ParseBoolean(nodeValue);
            }
            else if (nodeName == "CloseOnDisconnect")
            {
                connection.CloseOnDisconnect = ParseBoolean(nodeValue);
            }
            else if (nodeName == "EnableLogging")
            {
                connection.EnableLogging = ParseBoolean(nodeValue);
            }
            else if (nodeName == "EnableTCPKeepalives")
            {
                connection.EnableTCPKeepalives = ParseBoolean(nodeValue);
            }
            else if (nodeName == "FontIsBold")
            {
                connection.FontIsBold = ParseBoolean(nodeValue);
            }
            else if (nodeName == "ForceNonDestructiveBackspace")
            {
                connection.ForceNonDestructiveBackspace = ParseBoolean(nodeValue);
            }
            else if (nodeName == "GssApiAuthentication")
            {
                connection.GssApiAuthentication = ParseBoolean(nodeValue);
            }
            else if (nodeName == "GssApiCredentialDelegation")
            {
                connection.GssApiCredentialDelegation = ParseBoolean(nodeValue);
            }
            else if (nodeName == "HideOnConnect")
            {
                connection.HideOnConnect = ParseBoolean(nodeValue);
            }
            else if (nodeName == "ImplicitCRinLF")
            {
                connection.ImplicitCRinLF = ParseBoolean(nodeValue);
            }
            else if (nodeName == "ImplicitLFinCR")
            {
                connection.ImplicitLFinCR = ParseBoolean(nodeValue);
            }
            else if (nodeName == "LocallyManagedTCPKeepalive")
            {
                connection.LocallyManagedTCPKeepalive = ParseBoolean(nodeValue);
            }
            else if (nodeName == "NoShell")
            {
                connection.NoShell = ParseBoolean(nodeValue);
            }
            else if (nodeName == "PrivateKeyPromptForPassPhrase")
            {
                connection.PrivateKeyPromptForPassPhrase = ParseBoolean(nodeValue);
            }
            else if (nodeName == "PromptForCommandLine")
            {
                connection.PromptForCommandLine = ParseBoolean(nodeValue);
            }
            else if (nodeName == "ProxyLocalHostConnections")
            {
                connection.ProxyLocalHostConnections = ParseBoolean(nodeValue);
            }
            else if (nodeName == "ProxyPromptForPassword")
            {
                connection.ProxyPromptForPassword = ParseBoolean(nodeValue);
            }
            else if (nodeName == "ProxyUseCredentialRepository")
            {
                connection.ProxyUseCredentialRepository = ParseBoolean(nodeValue);
            }
            else if (nodeName == "ShowLogs")
            {
                connection.ShowLogs = ParseBoolean(nodeValue);
            }
            else if (nodeName == "SilentMode")
            {
                connection.SilentMode = ParseBoolean(nodeValue);
            }
            else if (nodeName == "SkipEnvironmentVariableSetup")
            {
                connection.SkipEnvironmentVariableSetup = ParseBoolean(nodeValue);
            }
            else if (nodeName == "SSHGatewayPrivateKeyPromptForPassPhrase")
            {
                // The SSHGateway flags here are stored independently of the gateway port,
                // credential source and key type read by the other handlers. No consistency check
                // between them happens in this file.
                connection.SSHGatewayPrivateKeyPromptForPassPhrase = ParseBoolean(nodeValue);
            }
            else if (nodeName == "SSHGatewayPromptForCredentials")
            {
                connection.SSHGatewayPromptForCredentials = ParseBoolean(nodeValue);
            }
            else if (nodeName == "TryAgent")
            {
                connection.TryAgent = ParseBoolean(nodeValue);
            }
            else if (nodeName == "UseSftpForFileTransfer")
            {
                connection.UseSftpForFileTransfer = ParseBoolean(nodeValue);
            }
            else if (nodeName == "UseSmartcard")
            {
                connection.UseSmartcard = ParseBoolean(nodeValue);
            }
            else if (nodeName == "UseSSHGateway")
            {
                connection.UseSSHGateway = ParseBoolean(nodeValue);
            }
            else if (nodeName == "UseX11Forwarding")
            {
                // UseX11Forwarding is a bool. EnableX11Forwarding is a distinct DefaultBoolean
                // property set by the enum handler, and setting one does not touch the other.
                connection.UseX11Forwarding = ParseBoolean(nodeValue);
            }
            else if (nodeName == "Verbose")
            {
                // The chain ends without an else, so an unmatched name leaves the connection
                // unchanged; its content has already been consumed above.
                connection.Verbose = ParseBoolean(nodeValue);
            }
        }

        /// <summary>
        /// Has the same read-then-dispatch shape as the flag handler. Each branch names the enum
        /// type that ParseEnum is asked to produce, and that type differs from property to
        /// property. The reader must again be on an element start tag, and an unmatched element is
        /// consumed and ignored.
        /// </summary>
        private static void OnEnumTerminalConnectionMac(TerminalConnectionMac connection, XmlReader reader)
        {
            string nodeName = reader.Name;
            // The text is passed to ParseEnum exactly as it appears in the document, with no
            // trimming or case change here.
            string nodeValue = reader.ReadElementContentAsString();

            if (nodeName == "AlwaysAcceptFingerprintDefaultBoolean")
            {
                // DefaultBoolean serves several unrelated properties: this one,
                // DisableControlWheel, DisableKeypadMode, EnableX11Forwarding, ErrorDisplayMode,
                // InteractiveAuthOnTerminal and ResetScrollOnDisplay. Each of those elements must
                // therefore hold a value ParseEnum can read as DefaultBoolean.
                connection.AlwaysAcceptFingerprintDefaultBoolean = ParseEnum<DefaultBoolean>(nodeValue);
            }
            else if (nodeName == "AutoWrap")
            {
                connection.AutoWrap = ParseEnum<TerminalAutoWrap>(nodeValue);
            }
            else if (nodeName == "BackspaceKeyMode")
            {
                connection.BackspaceKeyMode = ParseEnum<TerminalBackspaceKeyMode>(nodeValue);
            }
            else if (nodeName == "BellMode")
            {
                connection.BellMode = ParseEnum<TerminalBellMode>(nodeValue);
            }
            else if (nodeName == "ColorMode")
            {
                connection.ColorMode = ParseEnum<TerminalColorMode>(nodeValue);
            }
            else if (nodeName == "CursorBlink")
            {
                connection.CursorBlink = ParseEnum<TerminalCursorBlink>(nodeValue);
            }
            else if (nodeName == "CursorKeyMode")
            {
                connection.CursorKeyMode = ParseEnum<TerminalCursorKeyMode>(nodeValue);
            }
            else if (nodeName == "CursorType")
            {
                connection.CursorType = ParseEnum<TerminalCursorType>(nodeValue);
            }
            else if (nodeName == "DisableControlWheel")
            {
                connection.DisableControlWheel = ParseEnum<DefaultBoolean>(nodeValue);
            }
            else if (nodeName == "DisableKeypadMode")
            {
                connection.DisableKeypadMode = ParseEnum<DefaultBoolean>(nodeValue);
            }
            else if (nodeName == "DisconnectAction")
            {
                connection.DisconnectAction = ParseEnum<TerminalDisconnectAction>(nodeValue);
            }
            else if (nodeName == "EnableX11Forwarding")
            {
                connection.EnableX11Forwarding = ParseEnum<DefaultBoolean>(nodeValue);
            }
            else if (nodeName == "Encoding")
            {
                connection.Encoding = ParseEnum<TerminalEncoding>(nodeValue);
            }
            else if (nodeName == "Engine")
            {
                connection.Engine = ParseEnum<SSHEngine>(nodeValue);
            }
            else if (nodeName == "ErrorDisplayMode")
            {
                connection.ErrorDisplayMode = ParseEnum<DefaultBoolean>(nodeValue);
            }
            else if (nodeName == "FontMode")
            {
                connection.FontMode = ParseEnum<TerminalFontMode>(nodeValue);
            }
            else if (nodeName == "FontQuality")
            {
                connection.FontQuality = ParseEnum<TerminalFontQuality>(nodeValue);
            }
            else if (nodeName == "FunctionKeysMode")
            {
                connection.FunctionKeysMode = ParseEnum<TerminalFunctionKeysMode>(nodeValue);
            }
            else if (nodeName == "HomeEndKeyMode")
            {
                connection.HomeEndKeyMode = ParseEnum<TerminalHomeEndKeyMode>(nodeValue);
            }
            else if (nodeName == "InteractiveAuthOnTerminal")
            {
                connection.InteractiveAuthOnTerminal = ParseEnum<DefaultBoolean>(nodeValue);
            }
            else if (nodeName == "InternetProtocol")
            {
                connection.InternetProtocol = ParseEnum<InternetProtocol>(nodeValue);
            }
            else if (nodeName == "KeypadMode")
            {
                connection.KeypadMode = ParseEnum<TerminalKeypadMode>(nodeValue);
            }
            else if (nodeName == "LocalEcho")
            {
                connection.LocalEcho = ParseEnum<TerminalLocalEcho>(nodeValue);
            }
            else if (nodeName == "LogMode")
            {
                connection.LogMode = ParseEnum<TerminalLogMode>(nodeValue);
            }
            else if (nodeName == "LogOverwriteMode")
            {
                connection.LogOverwriteMode = ParseEnum<TerminalLogOverwriteMode>(nodeValue);
            }
            else if (nodeName == "MouseClickMode")
            {
                connection.MouseClickMode = ParseEnum<TerminalMouseClickMode>(nodeValue);
            }
            else if (nodeName == "PrivateKeyType")
            {
                // PrivateKeyType and SSHGatewayPrivateKeyType, further down, are parsed with the
                // same enum type. The two elements still fill separate properties.
                connection.PrivateKeyType = ParseEnum<PrivateKeyType>(nodeValue);
            }
            else if (nodeName == "ProxyDnsLookupType")
            {
                // ProxyDnsLookupType and ProxyType are parsed with enum types whose names begin
                // with Telnet, while ProxyMode uses its own ProxyMode type. Each element must hold
                // a value valid for the type named in its branch.
                connection.ProxyDnsLookupType = ParseEnum<TelnetTerminalDnsLookupType>(nodeValue);
            }
            else if (nodeName == "ProxyMode")
            {
                connection.ProxyMode = ParseEnum<ProxyMode>(nodeValue);
            }
            else if (nodeName == "ProxyType")
            {
                connection.ProxyType = ParseEnum<TelnetTerminalProxyType>(nodeValue);
            }
            else if (nodeName == "ResetScrollOnDisplay")
            {
                connection.ResetScrollOnDisplay = ParseEnum<DefaultBoolean>(nodeValue);
            }
            else if (nodeName == "SerialFlowControl")
            {
                connection.SerialFlowControl = ParseEnum<SerialFlowControlMode>(nodeValue);
            }
            else if (nodeName == "SerialParity")
            {
                connection.SerialParity = ParseEnum<SerialParityMode>(nodeValue);
            }
            else if (nodeName == "SmartcardCertificateMethod")
            {
                connection.SmartcardCertificateMethod = ParseEnum<SmartCardCertificateMethod>(nodeValue);
            }
            else if (nodeName == "SSHGatewayCredentialSource")
            {
                connection.SSHGatewayCredentialSource = ParseEnum<ToolCredentialSource>(nodeValue);
            }
            else if (nodeName == "SSHGatewayPrivateKeyType")
            {
                connection.SSHGatewayPrivateKeyType = ParseEnum<PrivateKeyType>(nodeValue);
            }
            else if (nodeName == "X11Protocol")
            {
                // This is the last branch. As in the flag handler, any other name is consumed and
                // ignored.
                connection.X11Protocol = ParseEnum<X11AuthenticationProtocol>(nodeValue);
            }
        }

        /// <summary>
        /// Reads delays, ports, font sizes, scrollback length, serial line settings, keepalive
        /// interval and verbosity through ParseInt32 and stores them as returned. No range checks
        /// happen here, so values such as a port of 0 or a negative delay reach the connection
        /// unchanged, subject only to what ParseInt32 accepts.
        /// </summary>
        private static void OnCustomTerminalConnectionMac(TerminalConnectionMac connection, XmlReader reader)
        {
            string nodeName = reader.Name;
            // The same ordering rule as the other handlers applies: capture the name first, then
            // read the content, which advances the reader past the element.
            string nodeValue = reader.ReadElementContentAsString();

            if (nodeName == "AfterConnectMacroDelay")
            {
                connection.AfterConnectMacroDelay = ParseInt32(nodeValue);
            }
            else if (nodeName == "BeforeDisconnectMacroDelay")
            {
                connection.BeforeDisconnectMacroDelay = ParseInt32(nodeValue);
            }
            else if (nodeName == "FontSize")
            {
                // FontSize and FontSizeMac are separate elements and properties; reading one does
                // not fill the other.
                connection.FontSize = ParseInt32(nodeValue);
            }
            else if (nodeName == "FontSizeMac")
            {
                connection.FontSizeMac = ParseInt32(nodeValue);
            }
            else if (nodeName == "HostPort")
            {
                // Example: <HostPort>22</HostPort> gives nodeName "HostPort" and nodeValue "22",
                // and the result of ParseInt32("22") is stored as the host port.
                connection.HostPort = ParseInt32(nodeValue);
            }
            else if (nodeName == "MaxScrollbackLines")
            {
                connection.MaxScrollbackLines = ParseInt32(nodeValue);
            }
            else if (nodeName == "PasswordDelay")
            {
                connection.PasswordDelay = ParseInt32(nodeValue);
            }
            else if (nodeName == "PrivateKeyPassPhraseDelay")
            {
                connection.PrivateKeyPassPhraseDelay = ParseInt32(nodeValue);
            }
            else if (nodeName == "ProxyHostPort")
            {
                // ProxyHostPort and SSHGatewayPort are stored independently of HostPort. Each is
                // read from its own element and none defaults to another here.
                connection.ProxyHostPort = ParseInt32(nodeValue);
            }
            else if (nodeName == "ReconnectDelay")
            {
                connection.ReconnectDelay = ParseInt32(nodeValue);
            }
            else if (nodeName == "SerialDataBits")
            {
                // SerialDataBits, SerialSpeed and SerialStopBits are each read as plain integers.
                // Nothing here checks that the combination makes sense together.
                connection.SerialDataBits = ParseInt32(nodeValue);
            }
            else if (nodeName == "SerialSpeed")
            {
                connection.SerialSpeed = ParseInt32(nodeValue);
            }
            else if (nodeName == "SerialStopBits")
            {
                connection.SerialStopBits = ParseInt32(nodeValue);
            }
            else if (nodeName == "SSHGatewayPort")
            {
                connection.SSHGatewayPort = ParseInt32(nodeValue);
            }
            else if (nodeName == "TCPKeepaliveInterval")
            {
                connection.TCPKeepaliveInterval = ParseInt32(nodeValue);
            }
            else if (nodeName == "VerbosityLevelMac")
            {
                // This is the final integer branch. Unmatched names fall through with their
                // content already consumed and discarded.
                connection.VerbosityLevelMac = ParseInt32(nodeValue);
            }
        }
    }
}
