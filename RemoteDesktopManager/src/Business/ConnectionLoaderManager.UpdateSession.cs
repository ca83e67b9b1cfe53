/*
 * Copies the text of one XML element onto a matching property of a TerminalConnection. The work is
 * split by the kind of value: on/off flags go through ToBool, enumeration choices through ToEnum,
 * and whole numbers through ToInt. Each method captures the element's name, consumes its content,
 * then finds the property by exact, case-sensitive name comparison in an if/else chain. The caller
 * must leave the reader on an element start, and after the call the reader has moved past that
 * element whether or not a branch matched. Results land only in the connection's properties;
 * nothing is returned.
 */
using System.Text;
using System.Xml;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region UpdateSession

        /// <summary>
        /// Handles elements whose value is a flag, passing the element text to ToBool and storing
        /// the result. A name with no branch here is read and dropped, so a flag element routed to
        /// this method but left out of the chain leaves the property at whatever value it already
        /// had.
        /// </summary>
        private static void UpdateTerminalSession(TerminalConnection terminalConnection, XmlReader reader)
        {
            // The name has to be taken before the content is read, because
            // ReadElementContentAsString moves the reader past the end tag, after which Name
            // describes the next node instead.
            string name = reader.Name;
            // The content is consumed before any comparison, so the reader always advances past
            // this element, even when no branch below matches. A caller looping over sibling
            // elements therefore keeps moving forward on unknown names too.
            string value = reader.ReadElementContentAsString();

            // Comparisons are ordinal and case-sensitive, so an element spelled with different
            // casing falls through every branch. Since each name appears once, at most one branch
            // runs, and the order of the branches does not change the outcome.
            if (name == "AfterConnectMacroEnterAfterCommand")
            {
                terminalConnection.AfterConnectMacroEnterAfterCommand = ToBool(value);
            }
            else if (name == "AllowAgentForwarding")
            {
                terminalConnection.AllowAgentForwarding = ToBool(value);
            }
            else if (name == "AlwaysAcceptFingerprint")
            {
                terminalConnection.AlwaysAcceptFingerprint = ToBool(value);
            }
            else if (name == "AlwaysAskForPassword")
            {
                terminalConnection.AlwaysAskForPassword = ToBool(value);
            }
            else if (name == "BeforeDisconnectMacroEnterAfterCommand")
            {
                terminalConnection.BeforeDisconnectMacroEnterAfterCommand = ToBool(value);
            }
            else if (name == "CloseOnDisconnect")
            {
                terminalConnection.CloseOnDisconnect = ToBool(value);
            }
            else if (name == "EnableLogging")
            {
                terminalConnection.EnableLogging = ToBool(value);
            }
            else if (name == "EnableTCPKeepalives")
            {
                terminalConnection.EnableTCPKeepalives = ToBool(value);
            }
            else if (name == "FontIsBold")
            {
                terminalConnection.FontIsBold = ToBool(value);
            }
            else if (name == "ForceNonDestructiveBackspace")
            {
                terminalConnection.ForceNonDestructiveBackspace = ToBool(value);
            }
            else if (name == "GssApiAuthentication")
            {
                // GssApiAuthentication and GssApiCredentialDelegation are stored independently;
                // nothing here requires one to be set before the other.
                terminalConnection.GssApiAuthentication = ToBool(value);
            }
            else if (name == "GssApiCredentialDelegation")
            {
                terminalConnection.GssApiCredentialDelegation = ToBool(value);
            }
            else if (name == "HideOnConnect")
            {
                terminalConnection.HideOnConnect = ToBool(value);
            }
            else if (name == "ImplicitCRinLF")
            {
                // ImplicitCRinLF and ImplicitLFinCR are two separate properties with mirror-image
                // names, so a typo that swaps them still compiles and simply sets the other flag.
                terminalConnection.ImplicitCRinLF = ToBool(value);
            }
            else if (name == "ImplicitLFinCR")
            {
                terminalConnection.ImplicitLFinCR = ToBool(value);
            }
            else if (name == "LocallyManagedTCPKeepalive")
            {
                terminalConnection.LocallyManagedTCPKeepalive = ToBool(value);
            }
            else if (name == "NoShell")
            {
                terminalConnection.NoShell = ToBool(value);
            }
            else if (name == "PrivateKeyPromptForPassPhrase")
            {
                terminalConnection.PrivateKeyPromptForPassPhrase = ToBool(value);
            }
            else if (name == "PromptForCommandLine")
            {
                terminalConnection.PromptForCommandLine = ToBool(value);
            }
            else if (name == "ProxyLocalHostConnections")
            {
                terminalConnection.ProxyLocalHostConnections = ToBool(value);
            }
            else if (name == "ProxyPromptForPassword")
            {
                terminalConnection.ProxyPromptForPassword = ToBool(value);
            }
            else if (name == "ProxyUseCredentialRepository")
            {
                terminalConnection.ProxyUseCredentialRepository = ToBool(value);
            }
            else if (name == "ShowLogs")
            {
                terminalConnection.ShowLogs = ToBool(value);
            }
            else if (name == "SilentMode")
            {
                terminalConnection.SilentMode = ToBool(value);
            }
            else if (name == "SkipEnvironmentVariableSetup")
            {
                terminalConnection.SkipEnvironmentVariableSetup = ToBool(value);
            }
            else if (name == "SSHGatewayPrivateKeyPromptForPassPhrase")
            {
                // The gateway flags are stored as read, whatever value UseSSHGateway has or gets
                // later, because each element is handled on its own with no cross-checks.
                terminalConnection.SSHGatewayPrivateKeyPromptForPassPhrase = ToBool(value);
            }
            else if (name == "SSHGatewayPromptForCredentials")
            {
                terminalConnection.SSHGatewayPromptForCredentials = ToBool(value);
            }
            else if (name == "TryAgent")
            {
                terminalConnection.TryAgent = ToBool(value);
            }
            else if (name == "UseSftpForFileTransfer")
            {
                terminalConnection.UseSftpForFileTransfer = ToBool(value);
            }
            else if (name == "UseSmartcard")
            {
                terminalConnection.UseSmartcard = ToBool(value);
            }
            else if (name == "UseSSHGateway")
            {
                terminalConnection.UseSSHGateway = ToBool(value);
            }
            else if (name == "UseX11Forwarding")
            {
                terminalConnection.UseX11Forwarding = ToBool(value);
            }
            else if (name == "Verbose")
            {
                // The chain ends without an else, which is what makes unknown flag names silent
                // rather than an error.
                terminalConnection.Verbose = ToBool(value);
            }
        }

        /// <summary>
        /// Handles elements whose value names an enumeration member. The generic argument given to
        /// ToEnum in each branch decides how that element's text is parsed, so changing a
        /// property's enum type means changing the argument in the matching branch as well.
        /// </summary>
        private static void UpdateTerminalSessionEnum(TerminalConnection terminalConnection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            if (name == "AlwaysAcceptFingerprintDefaultBoolean")
            {
                // AlwaysAcceptFingerprintDefaultBoolean is a separate property from the flag
                // AlwaysAcceptFingerprint set in UpdateTerminalSession; a file may carry both
                // elements, and each fills only its own property.
                terminalConnection.AlwaysAcceptFingerprintDefaultBoolean = ToEnum<DefaultBoolean>(value);
            }
            else if (name == "AutoWrap")
            {
                terminalConnection.AutoWrap = ToEnum<TerminalAutoWrap>(value);
            }
            else if (name == "BackspaceKeyMode")
            {
                terminalConnection.BackspaceKeyMode = ToEnum<TerminalBackspaceKeyMode>(value);
            }
            else if (name == "BellMode")
            {
                terminalConnection.BellMode = ToEnum<TerminalBellMode>(value);
            }
            else if (name == "ColorMode")
            {
                terminalConnection.ColorMode = ToEnum<TerminalColorMode>(value);
            }
            else if (name == "CursorBlink")
            {
                terminalConnection.CursorBlink = ToEnum<TerminalCursorBlink>(value);
            }
            else if (name == "CursorKeyMode")
            {
                terminalConnection.CursorKeyMode = ToEnum<TerminalCursorKeyMode>(value);
            }
            else if (name == "CursorType")
            {
                terminalConnection.CursorType = ToEnum<TerminalCursorType>(value);
            }
            else if (name == "DisableControlWheel")
            {
                // Several unrelated properties share the DefaultBoolean type, so the property
                // name, not the enum type, is what separates them.
                terminalConnection.DisableControlWheel = ToEnum<DefaultBoolean>(value);
            }
            else if (name == "DisableKeypadMode")
            {
                terminalConnection.DisableKeypadMode = ToEnum<DefaultBoolean>(value);
            }
            else if (name == "DisconnectAction")
            {
                terminalConnection.DisconnectAction = ToEnum<TerminalDisconnectAction>(value);
            }
            else if (name == "EnableX11Forwarding")
            {
                terminalConnection.EnableX11Forwarding = ToEnum<DefaultBoolean>(value);
            }
            else if (name == "Encoding")
            {
                terminalConnection.Encoding = ToEnum<TerminalEncoding>(value);
            }
            else if (name == "Engine")
            {
                terminalConnection.Engine = ToEnum<SSHEngine>(value);
            }
            else if (name == "ErrorDisplayMode")
            {
                terminalConnection.ErrorDisplayMode = ToEnum<DefaultBoolean>(value);
            }
            else if (name == "FontMode")
            {
                terminalConnection.FontMode = ToEnum<TerminalFontMode>(value);
            }
            else if (name == "FontQuality")
            {
                terminalConnection.FontQuality = ToEnum<TerminalFontQuality>(value);
            }
            else if (name == "FunctionKeysMode")
            {
                terminalConnection.FunctionKeysMode = ToEnum<TerminalFunctionKeysMode>(value);
            }
            else if (name == "HomeEndKeyMode")
            {
                terminalConnection.HomeEndKeyMode = ToEnum<TerminalHomeEndKeyMode>(value);
            }
            else if (name == "InteractiveAuthOnTerminal")
            {
                terminalConnection.InteractiveAuthOnTerminal = ToEnum<DefaultBoolean>(value);
            }
            else if (name == "InternetProtocol")
            {
                terminalConnection.InternetProtocol = ToEnum<InternetProtocol>(value);
            }
            else if (name == "KeypadMode")
            {
                terminalConnection.KeypadMode = ToEnum<TerminalKeypadMode>(value);
            }
            else if (name == "LocalEcho")
            {
                terminalConnection.LocalEcho = ToEnum<TerminalLocalEcho>(value);
            }
            else if (name == "LogMode")
            {
                terminalConnection.LogMode = ToEnum<TerminalLogMode>(value);
            }
            else if (name == "LogOverwriteMode")
            {
                terminalConnection.LogOverwriteMode = ToEnum<TerminalLogOverwriteMode>(value);
            }
            else if (name == "MouseClickMode")
            {
                terminalConnection.MouseClickMode = ToEnum<TerminalMouseClickMode>(value);
            }
            else if (name == "PrivateKeyType")
            {
                // PrivateKeyType is parsed with the same enum here and for
                // SSHGatewayPrivateKeyType below, yet the two are stored in separate properties.
                terminalConnection.PrivateKeyType = ToEnum<PrivateKeyType>(value);
            }
            else if (name == "ProxyDnsLookupType")
            {
                // The proxy lookup and proxy type properties are parsed with enums whose names
                // start with Telnet; the element name alone decides which enum is used.
                terminalConnection.ProxyDnsLookupType = ToEnum<TelnetTerminalDnsLookupType>(value);
            }
            else if (name == "ProxyMode")
            {
                terminalConnection.ProxyMode = ToEnum<ProxyMode>(value);
            }
            else if (name == "ProxyType")
            {
                terminalConnection.ProxyType = ToEnum<TelnetTerminalProxyType>(value);
            }
            else if (name == "ResetScrollOnDisplay")
            {
                terminalConnection.ResetScrollOnDisplay = ToEnum<DefaultBoolean>(value);
            }
            else if (name == "SerialFlowControl")
            {
                terminalConnection.SerialFlowControl = ToEnum<SerialFlowControlMode>(value);
            }
            else if (name == "SerialParity")
            {
                terminalConnection.SerialParity = ToEnum<SerialParityMode>(value);
            }
            else if (name == "SmartcardCertificateMethod")
            {
                terminalConnection.SmartcardCertificateMethod = ToEnum<SmartCardCertificateMethod>(value);
            }
            else if (name == "SSHGatewayCredentialSource")
            {
                terminalConnection.SSHGatewayCredentialSource = ToEnum<ToolCredentialSource>(value);
            }
            else if (name == "SSHGatewayPrivateKeyType")
            {
                terminalConnection.SSHGatewayPrivateKeyType = ToEnum<PrivateKeyType>(value);
            }
            else if (name == "X11Protocol")
            {
                // Last enum branch; as in the flag method, a name with no branch is consumed and
                // ignored.
                terminalConnection.X11Protocol = ToEnum<X11AuthenticationProtocol>(value);
            }
        }

        /// <summary>
        /// Handles elements with integer values. For example, an element FontSize with text 12
        /// gives name "FontSize" and value "12", matches the FontSize branch, and stores what ToInt
        /// returns for "12".
        /// </summary>
        private static void UpdateTerminalSessionNumbers(TerminalConnection terminalConnection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            // The same ordinal, case-sensitive match applies here as in the other two methods.
            if (name == "AfterConnectMacroDelay")
            {
                terminalConnection.AfterConnectMacroDelay = ToInt(value);
            }
            else if (name == "BeforeDisconnectMacroDelay")
            {
                terminalConnection.BeforeDisconnectMacroDelay = ToInt(value);
            }
            else if (name == "FontSize")
            {
                // FontSize and FontSizeMac are independent values; reading one never fills the
                // other.
                terminalConnection.FontSize = ToInt(value);
            }
            else if (name == "FontSizeMac")
            {
                terminalConnection.FontSizeMac = ToInt(value);
            }
            else if (name == "HostPort")
            {
                // This code applies no range check to port numbers. Any limit on a value such as
                // 70000 would have to come from ToInt or from the property itself.
                terminalConnection.HostPort = ToInt(value);
            }
            else if (name == "MaxScrollbackLines")
            {
                terminalConnection.MaxScrollbackLines = ToInt(value);
            }
            else if (name == "PasswordDelay")
            {
                terminalConnection.PasswordDelay = ToInt(value);
            }
            else if (name == "PrivateKeyPassPhraseDelay")
            {
                terminalConnection.PrivateKeyPassPhraseDelay = ToInt(value);
            }
            else if (name == "ProxyHostPort")
            {
                terminalConnection.ProxyHostPort = ToInt(value);
            }
            else if (name == "ReconnectDelay")
            {
                terminalConnection.ReconnectDelay = ToInt(value);
            }
            else if (name == "SerialDataBits")
            {
                // Serial settings are read one element at a time, so data bits, speed and stop
                // bits may arrive in any order and are never checked against each other here.
                terminalConnection.SerialDataBits = ToInt(value);
            }
            else if (name == "SerialSpeed")
            {
                terminalConnection.SerialSpeed = ToInt(value);
            }
            else if (name == "SerialStopBits")
            {
                terminalConnection.SerialStopBits = ToInt(value);
            }
            else if (name == "SSHGatewayPort")
            {
                terminalConnection.SSHGatewayPort = ToInt(value);
            }
            else if (name == "TCPKeepaliveInterval")
            {
                terminalConnection.TCPKeepaliveInterval = ToInt(value);
            }
            else if (name == "VerbosityLevelMac")
            {
                // Last numeric branch; an element name not listed above is consumed and leaves the
                // connection unchanged.
                terminalConnection.VerbosityLevelMac = ToInt(value);
            }
        }

        #endregion
    }
}
