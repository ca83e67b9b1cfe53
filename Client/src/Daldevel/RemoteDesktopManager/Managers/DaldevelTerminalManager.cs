using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Daldevel.Protocols;
    using Daldevel.RemoteDesktopManager.Business;
    using SkiaSharp;

    #endregion

    /// <summary>
    /// The desktop terminal manager: prepares this version's Daldevel.Protocols terminals (Xterm and its
    /// SSH, Telnet, local and serial kinds) from an entry's terminal settings, answers their interactive
    /// prompts and keeps the SSH algorithm lists. (The core's DaldevelTerminalManager.cs is the Android
    /// version, written against another version of the protocol library, and stays out of the build.)
    /// </summary>
    public static class DaldevelTerminalManager
    {
        #region Terminal setup

        public static void SetupSshTerminal(XtermSsh terminal, Connection connection) => SetupSshTerminal(null, terminal, connection);

        public static void SetupSshTerminal(ConnectionEngine engine, XtermSsh terminal, Connection connection)
        {
            if (!Setup(terminal, connection))
            {
                return;
            }

            var settings = connection.Terminal;
            SetPrivateKey(terminal, settings.TryAgent, settings.AllowAgentForwarding, settings.PrivateKeyFileName, settings.PrivateKeyData, settings.PrivateKeyPassPhrase);
            terminal.SelectedAlgorithms = SshAlgorithmList(settings.SshAlgorithmCipherList, settings.SshAlgorithmHostKeyList, settings.SshAlgorithmKexList, settings.SshAlgorithmMacList);
            terminal.X11Forwarding = settings.UseX11Forwarding || settings.EnableX11Forwarding == DefaultBoolean.True;
            terminal.X11Display = settings.X11DisplayLocation;
            terminal.X11AuthorityFile = settings.X11AuthorityFilePath;
            terminal.Compression = settings.Compression == DefaultBoolean.True;
            terminal.GssapiAuthentication = settings.GssApiAuthentication;
            terminal.GssapiDelegation = settings.GssApiCredentialDelegation;
            terminal.RemoteCommand = settings.RemoteCommand;
            terminal.SkipEnvironmentVariableSetup = settings.SkipEnvironmentVariableSetup;
            if (settings.MinimumDiffieHellmanKeySizeValue > 0)
            {
                terminal.MinimumDiffieHellmanSize = settings.MinimumDiffieHellmanKeySizeValue;
            }

            // SSH gateways become jumps, in order; their credentials are resolved like the entry's own.
            if (settings.UseSSHGateway)
            {
                var jumps = new List<SshJump>();
                foreach (var gateway in settings.SSHGateways ?? Array.Empty<SSHGateway>())
                {
                    var credentials = ResolveSSHGatewayCredentials(connection, gateway.GetCredentialModeInfo(), engine);
                    var jump = new SshJump { Host = gateway.Host, Port = gateway.Port > 0 ? gateway.Port : 22, User = credentials.UserName };
                    if (!string.IsNullOrEmpty(credentials.Password))
                    {
                        jump.Password = SecretString.FromString(credentials.Password);
                    }

                    jump.KeyData = ReadKeyData(gateway.PrivateKeyFileName, gateway.PrivateKeyData);
                    if (!string.IsNullOrEmpty(gateway.PrivateKeyPassPhrase))
                    {
                        jump.KeyFilePassword = SecretString.FromString(gateway.PrivateKeyPassPhrase);
                    }

                    jumps.Add(jump);
                }

                terminal.Jumps = jumps.ToArray();
            }

            terminal.ClearAllTunnels();
            foreach (var forward in settings.PortForwards ?? Array.Empty<PortForward>())
            {
                switch (forward.Mode)
                {
                    case PortForwardMode.Local:
                        terminal.AddForwardTunnel(forward.SourcePort, forward.Source, forward.DestinationPort, forward.Destination);
                        break;
                    case PortForwardMode.Remote:
                        terminal.AddReverseTunnel(forward.SourcePort, forward.Source, forward.DestinationPort, forward.Destination);
                        break;
                    case PortForwardMode.Dynamic:
                        terminal.AddDynamicTunnel(forward.SourcePort, forward.Source);
                        break;
                }
            }
        }

        public static void SetupTelnetTerminal(XtermTelnet terminal, Connection connection) => Setup(terminal, connection);

        public static void SetupSerialTerminal(XtermSerial terminal, Connection connection)
        {
            if (!Setup(terminal, connection))
            {
                return;
            }

            var settings = connection.Terminal;
            terminal.SerialLine = settings.SerialLine;
            terminal.BaudRate = settings.SerialSpeed;
            terminal.DataBitCount = settings.SerialDataBits;
            terminal.StopBitCount = settings.SerialStopBits * 2; // the library counts half stop bits (2: one, 4: two), as the core's copy passes them
            terminal.Parity = settings.SerialParity switch
            {
                SerialParityMode.Even => SerialParity.Even,
                SerialParityMode.Odd => SerialParity.Odd,
                SerialParityMode.Mark => SerialParity.Mark,
                SerialParityMode.Space => SerialParity.Space,
                _ => SerialParity.None,
            };
            terminal.FlowControl = settings.SerialFlowControl switch
            {
                SerialFlowControlMode.Xon_Xoff => SerialFlowControl.XonXoff,
                SerialFlowControlMode.CST_CTS => SerialFlowControl.RtsCts,
                SerialFlowControlMode.CST_DSR or SerialFlowControlMode.CST_DTR => SerialFlowControl.DsrDtr,
                _ => SerialFlowControl.None,
            };
        }

        /// <summary>A local shell: the entry's terminal settings when there is one, and the global syntax colouring.</summary>
        public static void SetupLocalTerminal(Xterm terminal, Connection connection = null) => SetupLocalTerminal(null, terminal, connection);

        public static void SetupLocalTerminal(ConnectionEngine engine, Xterm terminal, Connection connection = null)
        {
            if (terminal == null)
            {
                return;
            }

            if (connection?.Terminal != null)
            {
                Setup(terminal, connection);
            }

            SetSyntaxColoring(terminal);
        }

        /// <summary>
        /// The settings every terminal kind shares. False (nothing done) without a terminal or terminal settings.
        /// </summary>
        private static bool Setup(Xterm terminal, Connection connection)
        {
            var settings = connection?.Terminal;
            if (terminal == null || settings == null)
            {
                return false;
            }

            terminal.Host = settings.Host;
            terminal.Port = GetPort(connection);
            terminal.PreConnectionBlob = settings.PreConnectionBlob;
            if (!string.IsNullOrEmpty(connection.HostUserName))
            {
                terminal.User = connection.HostUserName;
            }

            if (!string.IsNullOrEmpty(connection.HostPassword))
            {
                terminal.Password = SecretString.FromString(connection.HostPassword);
            }

            terminal.ExpectedUserPrompt = settings.ExpectedUserPrompt;
            terminal.ExpectedPasswordPrompt = settings.ExpectedPasswordPrompt;
            terminal.VerboseLevel = settings.VerboseLevel;
            terminal.InteractiveAuthOnTerminal = settings.InteractiveAuthOnTerminal == DefaultBoolean.True;
            terminal.Answerback = settings.Answerback;
            terminal.PasteDelay = settings.PasteDelay;
            terminal.TcpKeepAlive = settings.EnableTCPKeepalives;
            terminal.InternetProtocol = settings.InternetProtocol switch
            {
                InternetProtocol.IPv4 => NetworkFamilyHint.FORCE_IPV4,
                InternetProtocol.IPv6 => NetworkFamilyHint.FORCE_IPV6,
                _ => NetworkFamilyHint.IPV_ANY,
            };

            var codePage = GetCodePage(settings.Encoding);
            if (codePage != null)
            {
                terminal.CodePage = codePage;
            }

            if (!string.IsNullOrEmpty(settings.OverrideTerminalName))
            {
                terminal.TerminalType = settings.OverrideTerminalName;
            }

            if (settings.MaxScrollbackLines > 0)
            {
                terminal.BackscrollMax = settings.MaxScrollbackLines;
            }

            if (!string.IsNullOrEmpty(settings.DoubleClickDelimiters))
            {
                terminal.DoubleClickDelimiters = settings.DoubleClickDelimiters;
            }

            // Keyboard and display; "Default" values leave the terminal's own default.
            terminal.AutoWrapMode = settings.AutoWrap != TerminalAutoWrap.Off;
            terminal.BackspaceIsDelete = settings.BackspaceKeyMode != TerminalBackspaceKeyMode.ControlH;
            terminal.ApplicationCursorKeys = settings.CursorKeyMode == TerminalCursorKeyMode.Application;
            terminal.ApplicationKeypad = settings.KeypadMode == TerminalKeypadMode.Enable;
            terminal.NoApplicationKeys = settings.DisableKeypadMode == DefaultBoolean.True;
            terminal.RXVTHomeEnd = settings.HomeEndKeyMode == TerminalHomeEndKeyMode.Rxvt;
            terminal.CRImpliesLF = settings.ImplicitLFinCR;
            terminal.LFImpliesCR = settings.ImplicitCRinLF;
            terminal.NoDestructiveBackspace = settings.ForceNonDestructiveBackspace;
            terminal.IgnoreSubstituteCharacter = settings.IgnoreSubstituteCharacter == DefaultBoolean.True;
            terminal.ResetScrollOnDisplay = settings.ResetScrollOnDisplay == DefaultBoolean.True;
            terminal.DisableControlWheel = settings.DisableControlWheel == DefaultBoolean.True;
            terminal.LocalEcho = settings.LocalEcho switch
            {
                TerminalLocalEcho.On => TriState.ForceOn,
                TerminalLocalEcho.Off => TriState.ForceOff,
                _ => TriState.Auto,
            };
            terminal.FunctionKeys = settings.FunctionKeysMode switch
            {
                TerminalFunctionKeysMode.EscN => KeyType.Tilde,
                TerminalFunctionKeysMode.Linux => KeyType.Linux,
                TerminalFunctionKeysMode.XtermR6 => KeyType.XtermR6,
                TerminalFunctionKeysMode.VT400 => KeyType.VT400,
                TerminalFunctionKeysMode.VT100Plus => KeyType.VT100P,
                TerminalFunctionKeysMode.SCO => KeyType.Sco,
                _ => terminal.FunctionKeys,
            };
            if (settings.CursorBlink != TerminalCursorBlink.Default)
            {
                terminal.CursorBlink = settings.CursorBlink == TerminalCursorBlink.On;
            }

            terminal.CursorType = settings.CursorType switch
            {
                TerminalCursorType.Block => CursorType.Block,
                TerminalCursorType.Underline => CursorType.Underline,
                TerminalCursorType.VerticalLine => CursorType.VerticalLine,
                _ => terminal.CursorType,
            };
            terminal.BoldText = settings.BoldText switch
            {
                TerminalBoldText.AsStylesControl => BoldText.ChangeFont,
                TerminalBoldText.TriggersBrightColor => BoldText.ChangeColor,
                _ => terminal.BoldText,
            };

            if (settings.FontMode == TerminalFontMode.ConnectionFont)
            {
                var fontName = !string.IsNullOrEmpty(settings.FontMac) ? settings.FontMac : settings.Font;
                if (!string.IsNullOrEmpty(fontName))
                {
                    terminal.FontName = fontName;
                }

                var fontSize = settings.FontSizeMac > 0 ? settings.FontSizeMac : settings.FontSize;
                if (fontSize > 0)
                {
                    terminal.FontSize = fontSize;
                }
            }

            // Proxy
            terminal.ProxyType = settings.ProxyType switch
            {
                TelnetTerminalProxyType.Socks4 => Daldevel.Protocols.ProxyType.PROXY_TYPE_SOCKS4,
                TelnetTerminalProxyType.Socks5 => Daldevel.Protocols.ProxyType.PROXY_TYPE_SOCKS5,
                TelnetTerminalProxyType.Http or TelnetTerminalProxyType.HttpConnect or TelnetTerminalProxyType.HTTPS => Daldevel.Protocols.ProxyType.PROXY_TYPE_HTTP,
                TelnetTerminalProxyType.Telnet => Daldevel.Protocols.ProxyType.PROXY_TYPE_TELNET,
                TelnetTerminalProxyType.Local => Daldevel.Protocols.ProxyType.PROXY_TYPE_LOCAL,
                _ => Daldevel.Protocols.ProxyType.PROXY_TYPE_NONE,
            };
            if (terminal.ProxyType != Daldevel.Protocols.ProxyType.PROXY_TYPE_NONE)
            {
                terminal.ProxyHost = settings.ProxyHost;
                terminal.ProxyPort = settings.ProxyHostPort;
                terminal.ProxyUser = settings.ProxyUsername;
                if (!string.IsNullOrEmpty(settings.ProxyPassword))
                {
                    terminal.ProxyPassword = SecretString.FromString(settings.ProxyPassword);
                }

                terminal.ProxyExclusion = settings.ProxyExcludedHosts;
                terminal.ProxyIncludeLocal = settings.ProxyLocalHostConnections;
                terminal.ProxyConnectCommand = settings.ProxyTelnetCommand;
                if (settings.ProxyDnsLookupType != TelnetTerminalDnsLookupType.Automatic)
                {
                    terminal.ProxyResolveHint = settings.ProxyDnsLookupType == TelnetTerminalDnsLookupType.Yes ? ProxyResolveHint.PROXY_RESOLVE_FORCE_REMOTE : ProxyResolveHint.PROXY_RESOLVE_FORCE_LOCAL;
                }
            }

            SetSyntaxColoring(terminal);
            return true;
        }

        /// <summary>
        /// The host port; without one, the protocol's: 23 for Telnet, none for a serial line, 22 otherwise.
        /// </summary>
        private static int GetPort(Connection connection)
        {
            if (connection.Terminal.HostPort > 0)
            {
                return connection.Terminal.HostPort;
            }

            return connection.ConnectionType switch
            {
                ConnectionType.Telnet => 23,
                ConnectionType.SerialTerminal => 0,
                _ => 22,
            };
        }

        /// <summary>The protocol library's code page name for an encoding ("UTF-8", "ISO-8859-1", "WINDOWS-1252"); null keeps the terminal's.</summary>
        private static string GetCodePage(TerminalEncoding encoding)
        {
            if (encoding == TerminalEncoding.Default || encoding == TerminalEncoding.UseFontEncoding)
            {
                return null;
            }

            var name = encoding.ToString();
            name = name.StartsWith("Win", StringComparison.Ordinal) ? "WINDOWS-" + name.Substring(3) : name.Replace('_', '-');
            try
            {
                // Encodings .NET doesn't know (VSCII, DEC-MCS...) keep the terminal's.
                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                System.Text.Encoding.GetEncoding(name);
                return name;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static void SetPrivateKey(Xterm terminal, bool tryAgent, bool agentForwarding, string fileName, string data, string passPhrase)
        {
            terminal.UseAgent = tryAgent;
            terminal.AgentForwarding = agentForwarding;
            if (tryAgent)
            {
                return;
            }

            terminal.KeyData = ReadKeyData(fileName, data);
            if (terminal.KeyData != null && !string.IsNullOrEmpty(passPhrase))
            {
                terminal.KeyFilePassword = SecretString.FromString(passPhrase);
            }
        }

        /// <summary>The key's text: the file's when a file is named, else the stored data; null when there is none or the file can't be read.</summary>
        private static string ReadKeyData(string fileName, string data)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    data = System.IO.File.ReadAllText(fileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    return null;
                }
            }

            return string.IsNullOrEmpty(data) ? null : data;
        }

        /// <summary>
        /// The global syntax highlighting (the option's items, else its default profile's) on the terminal.
        /// </summary>
        public static void SetSyntaxColoring(Xterm terminal)
        {
            var options = OptionManager.Options?.Terminal;
            if (terminal?.SyntaxColoring == null || options == null)
            {
                return;
            }

            var items = options.SyntaxHighlightingItemArray;
            if (items == null || items.Length == 0)
            {
                items = options.SyntaxHighlightingProfileArray?.FirstOrDefault(p => p.ID == options.SyntaxhighlightingDefaultProfileID)?.SyntaxHighlightingItemArray;
            }

            terminal.SyntaxColoring.Items.Clear();
            foreach (var item in (items ?? Array.Empty<SyntaxHighlightingItem>()).Where(i => i.IsEnabled))
            {
                foreach (var keyword in item.Keyword.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var coloring = new SyntaxColoring.Item
                    {
                        Keyword = item.IsRegex && !item.IsCaseSensitive ? "(?i)" + keyword : keyword,
                        ForegroundColor = (int)item.ForegroundColor,
                        BackgroundColor = (int)item.BackgroundColor,
                        IsBold = item.IsBold,
                        IsUnderlined = item.IsUnderlined,
                        IsRegex = item.IsRegex,
                        IsCaseSensitive = item.IsCaseSensitive,
                    };
                    if (item.ForegroundColor == TerminalSyntaxHighlightingColorValue.CustomRgb && SKColor.TryParse(item.TextColorString, out var text))
                    {
                        coloring.SetTextColor(text);
                    }

                    if (item.BackgroundColor == TerminalSyntaxHighlightingColorValue.CustomRgb && SKColor.TryParse(item.BackColorString, out var back))
                    {
                        coloring.SetBackColor(back);
                    }

                    terminal.SyntaxColoring.Items.Add(coloring);
                }
            }
        }

        #endregion

        #region Prompts, credentials, logs

        public static void OnInteractive(ConnectionEngine engine, object sender, Interactive interactive, TerminalInteractiveParameters parameters) => OnInteractive(sender, interactive, parameters);

        /// <summary>
        /// Answers a terminal's prompt: key passphrases through the passphrase dialog (dismissed: an empty
        /// passphrase), user names and passwords through the login dialogs (dismissed: the connection is
        /// cancelled). Prompts typed in the terminal itself are left to it.
        /// </summary>
        public static void OnInteractive(object sender, Interactive interactive, TerminalInteractiveParameters parameters)
        {
            if (interactive == null)
            {
                return;
            }

            if (parameters?.IsAuthOnTerminal == true || interactive.IsAuthOnTerminal)
            {
                interactive.SetIgnored();
                return;
            }

            var prompt = (interactive.Prompt ?? string.Empty).Trim(' ', ':');
            string response;
            switch (interactive.StringId)
            {
                case StringId.SSH_KEY_PASSWORD:
                case StringId.JUMP_SSH_KEY_PASSWORD:
                case StringId.PROXY_SSH_KEY_PASSWORD:
                    var passphrase = Kernel.UIService.ShowPrivateKeyPassphrase(parameters?.KeyData, interactive.Host);
                    interactive.SetResponse(passphrase == null || passphrase.Canceled ? string.Empty : passphrase.Passphrase);
                    return;

                case StringId.PROXY_PASSWORD when parameters?.Connection?.Terminal?.ProxyPromptForPassword == false:
                    // The proxy password is asked for only when the entry says so.
                    interactive.SetResponseEmpty();
                    return;

                case StringId.USER:
                case StringId.JUMP_USER:
                case StringId.PROXY_USER:
                    response = Kernel.UIService.ShowLoginUsername(prompt);
                    break;

                default:
                    response = Kernel.UIService.ShowLoginPassword(prompt, null, prompt, interactive.Host, interactive.IsHideResponse);
                    break;
            }

            if (string.IsNullOrEmpty(response))
            {
                interactive.SetResponseCancelConnection();
            }
            else
            {
                interactive.SetResponse(response);
            }
        }

        public static CredentialModeInfo ResolveSSHGatewayCredentials(Connection connection, CredentialModeInfo sshGatewayCredentials) => ResolveSSHGatewayCredentials(connection, sshGatewayCredentials, null);

        /// <summary>
        /// The user name and password of one gateway, from its credential source. Never null.
        /// </summary>
        public static CredentialModeInfo ResolveSSHGatewayCredentials(Connection connection, CredentialModeInfo sshGatewayCredentials, ConnectionEngine engine)
        {
            var credentials = new CredentialModeInfo();
            if (sshGatewayCredentials == null)
            {
                return credentials;
            }

            engine ??= EngineCurrencyManager.DataSourceEngine;
            switch (sshGatewayCredentials.CredentialSource)
            {
                case CredentialSourceMode.UserNameAndPassword:
                    credentials.UserName = sshGatewayCredentials.UserName;
                    credentials.Password = sshGatewayCredentials.Password;
                    break;
                case CredentialSourceMode.Credential:
                case CredentialSourceMode.MyPersonalCredential:
                case CredentialSourceMode.VaultSearch:
                {
                    var clone = connection.Clone(false, false);
                    clone.ConnectionType = ConnectionType.Generic;
                    clone.ConnectionSubType = null;
                    clone.CredentialDynamicDescription = sshGatewayCredentials.CredentialDynamicDescription;
                    clone.CredentialDynamicValue = sshGatewayCredentials.CredentialDynamicValue;
                    clone.CredentialConnectionGroup = sshGatewayCredentials.CredentialConnectionGroup;
                    var credentialConnectionID = sshGatewayCredentials.CredentialConnectionID;
                    if (sshGatewayCredentials.CredentialSource == CredentialSourceMode.MyPersonalCredential)
                    {
                        clone.PersonalConnectionID = sshGatewayCredentials.CredentialConnectionID;
                        credentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    }
                    else if (sshGatewayCredentials.CredentialSource == CredentialSourceMode.VaultSearch)
                    {
                        clone.CredentialPrivateVaultSearchString = sshGatewayCredentials.PrivateVaultSearchString;
                        credentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    }

                    clone.CredentialConnectionID = credentialConnectionID;
                    CredentialTypeManager.PrepareCredentials(clone, credentialConnectionID, CredentialRepositoryDestination.None, sshGatewayCredentials.PrivateVaultSearchString);
                    credentials.UserName = clone.HostUserName;
                    credentials.Password = clone.HostPassword;
                    break;
                }
                case CredentialSourceMode.MyPersonalCredentialDefined:
                {
                    var resolved = TemplateManager.ResolveMyDefaultCredentials(engine);
                    credentials.UserName = resolved.UserName;
                    credentials.Password = resolved.Password;
                    break;
                }
                case CredentialSourceMode.MyPrivilegedAccount:
                {
                    var resolved = TemplateManager.ResolveMyPrivilegedAccount(engine);
                    credentials.UserName = resolved.UserName;
                    credentials.Password = resolved.Password;
                    break;
                }
            }

            return credentials;
        }

        public static string GetTerminalLogPath(ConnectionEngine engine, Connection connection) => GetTerminalLogPath(connection);

        /// <summary>
        /// The session log's path: the entry's custom path with its variables replaced, invalid characters
        /// replaced in the folder and the file name; empty without one.
        /// </summary>
        public static string GetTerminalLogPath(Connection connection)
        {
            if (connection?.Terminal == null)
            {
                return string.Empty;
            }

            var path = connection.Terminal.LogPathType == TerminalLogPathType.Custom ? connection.Terminal.LogPath : string.Empty;
            path = VariableManager.ReplaceVariables(path, false, false, connection) ?? string.Empty;
            var lastSplitIndex = path.Contains('\\') ? path.LastIndexOf('\\') : path.LastIndexOf('/');
            var fileTitle = FileManager.ReplaceInvalidChars(FileManager.GetFileName(path));
            return FileManager.ReplaceInvalidPathChars(path.Substring(0, lastSplitIndex + 1)) + fileTitle;
        }

        /// <summary>A terminal's log event, appended to the application's log file (callers check the terminal logging option).</summary>
        public static void LogEventToFile(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                LogManager.LogToFile(FileManager.LogFileName, message);
            }
        }

        /// <summary>
        /// After a disconnection: a cause (the last error the terminal logged, else the exception) is logged
        /// and shown; a clean disconnection does nothing.
        /// </summary>
        public static void ProcessDisconnectionCause(ConnectionEngine engine, Connection connection, Exception cause, string lastLogMessage)
        {
            if (cause == null)
            {
                return;
            }

            var message = string.IsNullOrEmpty(lastLogMessage) ? cause.Message : lastLogMessage;
            LogManager.LogError($"{connection?.Name}: {message}");
            Kernel.UIService.ShowErrorMessage(message, connection?.Name ?? string.Empty);
        }

        #endregion

        #region SSH algorithms

        /// <summary>
        /// A fresh algorithm set with the stored lists ("name=True;name=False", any of the four kinds) applied.
        /// </summary>
        public static SshAlgorithms SshAlgorithmList(string cipherList, string hostKeyList, string kexList, string macList)
        {
            var algorithms = new SshAlgorithms();
            foreach (var list in new[] { cipherList, hostKeyList, kexList, macList })
            {
                SshAlgorithmUpdate(list, algorithms);
            }

            return algorithms;
        }

        /// <summary>
        /// Applies one stored list to the set: each "name=bool" pair turns that algorithm on or off, whatever
        /// its kind; unknown names and malformed pairs are skipped.
        /// </summary>
        public static void SshAlgorithmUpdate(string list, SshAlgorithms algorithms)
        {
            if (string.IsNullOrEmpty(list) || algorithms == null)
            {
                return;
            }

            foreach (var pair in list.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=');
                if (parts.Length != 2 || !bool.TryParse(parts[1], out var enabled))
                {
                    continue;
                }

                algorithms.SetCipherEnable(parts[0], enabled);
                algorithms.SetHostKeyEnable(parts[0], enabled);
                algorithms.SetKexEnable(parts[0], enabled);
                algorithms.SetMacEnable(parts[0], enabled);
            }
        }

        /// <summary>
        /// The stored form of a list: "name=True;name=False" for the algorithms whose state differs from the defaults.
        /// </summary>
        public static string SshAlgorithmString(SshAlgorithms.Item[] items, SshAlgorithms.Item[] defaults)
        {
            return string.Join(";", (items ?? Array.Empty<SshAlgorithms.Item>())
                .Where(item => defaults?.FirstOrDefault(d => d.SshName == item.SshName)?.IsEnabled != item.IsEnabled)
                .Select(item => $"{item.SshName}={item.IsEnabled}"));
        }

        #endregion

        #region PuTTY entries

        /// <summary>
        /// A PuTTY entry's settings as terminal settings (the embedded terminal opens PuTTY entries).
        /// </summary>
        public static TerminalConnection FromPuttyConnection(PuttyConnection puttyConnection)
        {
            var terminal = new TerminalConnection();
            terminal.Host = !string.IsNullOrEmpty(puttyConnection.Host) ? puttyConnection.Host : puttyConnection.SessionHost;
            terminal.HostPort = puttyConnection.SessionPort > 0 ? puttyConnection.SessionPort : puttyConnection.Port;
            terminal.InternetProtocol = puttyConnection.InternetProtocol;
            terminal.Password = !string.IsNullOrEmpty(puttyConnection.Password) ? puttyConnection.Password : puttyConnection.SessionPassword;
            terminal.AlwaysAskForPassword = puttyConnection.AlwaysAskForPassword;

            // "dest:port", "srcport:dest:port" or "src:srcport:dest:port"; shorter entries are dropped.
            if (puttyConnection.PortFowardingArray?.Length > 0)
            {
                var forwards = new List<PortForward>();
                foreach (var forwarding in puttyConnection.PortFowardingArray)
                {
                    var parts = forwarding.Split(':');
                    if (parts.Length < 2)
                    {
                        continue;
                    }

                    var forward = new PortForward { Destination = parts[parts.Length - 2], DestinationPort = Convert.ToInt32(parts[parts.Length - 1]) };
                    if (parts.Length >= 3)
                    {
                        forward.SourcePort = Convert.ToInt32(parts[parts.Length - 3]);
                    }

                    if (parts.Length == 4)
                    {
                        forward.Source = parts[0];
                    }

                    forwards.Add(forward);
                }

                terminal.PortForwards = forwards.ToArray();
            }

            terminal.SetPrivateKey(puttyConnection.ToPrivateKey());
            terminal.PrivateKeyPromptForPassPhrase = string.IsNullOrEmpty(puttyConnection.PrivateKeyPassPhrase) && puttyConnection.PrivateKeyPromptForPassPhrase;

            // 3128 is PuTTY's default proxy port and is stored as 0 (ToPuttyConnection turns it back).
            terminal.ProxyHost = puttyConnection.ProxyUrl;
            terminal.ProxyHostPort = puttyConnection.ProxyPort != 3128 ? puttyConnection.ProxyPort : 0;
            terminal.ProxyPassword = puttyConnection.ProxyPassword;
            if (puttyConnection.UseProxy)
            {
                switch (puttyConnection.ProxyType)
                {
                    case TelnetProxyType.None:
                        terminal.ProxyType = TelnetTerminalProxyType.Disabled;
                        break;
                    case TelnetProxyType.Socks4:
                        terminal.ProxyType = TelnetTerminalProxyType.Socks4;
                        break;
                    case TelnetProxyType.HTTPConnect:
                        terminal.ProxyType = TelnetTerminalProxyType.HttpConnect;
                        break;
                    case TelnetProxyType.Socks5:
                        terminal.ProxyType = TelnetTerminalProxyType.Socks5;
                        break;
                }
            }

            terminal.ProxyUsername = puttyConnection.ProxyUserName;
            terminal.Username = !string.IsNullOrEmpty(puttyConnection.LoginName) ? puttyConnection.LoginName : puttyConnection.SessionLoginName;
            terminal.VerboseLevel = puttyConnection.Verbose ? 2 : 0;
            terminal.Font = puttyConnection.FontName;
            terminal.FontSize = Convert.ToInt32(puttyConnection.FontSize);
            terminal.AfterConnectMacros = puttyConnection.Scripting;
            terminal.AfterConnectMacrosMore = puttyConnection.ScriptingMore;
            terminal.AfterConnectMacroDelay = puttyConnection.ScriptingDelay;
            terminal.AfterConnectMacroEnterAfterCommand = puttyConnection.ScriptingEnterAfterCommand;
            terminal.OverrideTerminalName = puttyConnection.TerminalName;
            if (puttyConnection.TelnetEncoding?.Contains("utf-8", StringComparison.OrdinalIgnoreCase) == true)
            {
                terminal.Encoding = TerminalEncoding.UTF_8;
            }

            terminal.AutoWrap = puttyConnection.AutoWrap == TelnetAutoWrapMode.On ? TerminalAutoWrap.On : TerminalAutoWrap.Off;
            terminal.LocalEcho = puttyConnection.LocalEcho ? TerminalLocalEcho.On : TerminalLocalEcho.Off;
            terminal.ForceNonDestructiveBackspace = puttyConnection.ForceNonDestructiveBackspace;
            terminal.ImplicitCRinLF = puttyConnection.ImplicitCarriageReturnInLineFeed;
            // 256 is PuTTY's default history and maps to 2000 lines (and back).
            terminal.MaxScrollbackLines = puttyConnection.HistoryMaxLength == 256 ? 2000 : puttyConnection.HistoryMaxLength;
            terminal.CursorKeyMode = puttyConnection.CursorKeyMode == TelnetCursorKeyMode.Application ? TerminalCursorKeyMode.Application : TerminalCursorKeyMode.Normal;
            terminal.BackspaceKeyMode = puttyConnection.BackspaceSequence == TelnetBackspaceSequence.ControlH ? TerminalBackspaceKeyMode.ControlH : TerminalBackspaceKeyMode.ControlQuestionMark;
            terminal.HomeEndKeyMode = puttyConnection.HomeEndKeysMode == TelnetHomeEndKeysMode.Standard ? TerminalHomeEndKeyMode.Standard : TerminalHomeEndKeyMode.Rxvt;
            terminal.FunctionKeysMode = puttyConnection.FunctionKeysMode switch
            {
                TelnetFunctionKeysMode.Xterm => TerminalFunctionKeysMode.XtermR6,
                TelnetFunctionKeysMode.Vt220 => TerminalFunctionKeysMode.VT400,
                TelnetFunctionKeysMode.Sco => TerminalFunctionKeysMode.SCO,
                TelnetFunctionKeysMode.Linux => TerminalFunctionKeysMode.Linux,
                TelnetFunctionKeysMode.Esc => TerminalFunctionKeysMode.EscN,
                _ => terminal.FunctionKeysMode,
            };

            // "Courier New" is PuTTY's default font; any other is the entry's own.
            if (puttyConnection.FontName != "Courier New")
            {
                terminal.FontMode = TerminalFontMode.ConnectionFont;
            }

            // PuTTY's keepalive is in minutes, the terminal's in seconds.
            if (puttyConnection.KeepAliveInterval > 0)
            {
                terminal.EnableTCPKeepalives = true;
                terminal.TCPKeepaliveInterval = puttyConnection.KeepAliveInterval * 60;
            }

            // SSH and raw recordings become the session log at the same path.
            if (puttyConnection.RecordingMode == TelnetRecordingMode.SSHTerminal || puttyConnection.RecordingMode == TelnetRecordingMode.RawTerminal)
            {
                terminal.EnableLogging = true;
                terminal.LogMode = TerminalLogMode.AllPrintableOutput;
                terminal.LogPath = puttyConnection.RecordingFileName;
                terminal.LogPathType = TerminalLogPathType.Custom;
            }

            return terminal;
        }

        /// <summary>The reverse of FromPuttyConnection.</summary>
        public static PuttyConnection ToPuttyConnection(TerminalConnection terminalConnection)
        {
            var putty = new PuttyConnection();
            putty.UseSession = false;
            putty.Host = terminalConnection.Host;
            putty.Port = terminalConnection.HostPort;
            putty.SessionPort = terminalConnection.HostPort;
            putty.InternetProtocol = terminalConnection.InternetProtocol;
            putty.Password = terminalConnection.Password;
            putty.AlwaysAskForPassword = terminalConnection.AlwaysAskForPassword;
            if (terminalConnection.PortForwards?.Length > 0)
            {
                putty.PortFowardingArray = terminalConnection.PortForwards.Select(f => f.ToString()).ToArray();
            }

            putty.SetPrivateKey(terminalConnection.ToPrivateKey());
            putty.PrivateKeyPromptForPassPhrase = terminalConnection.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(terminalConnection.PrivateKeyPassPhrase);
            putty.ProxyUrl = terminalConnection.ProxyHost;
            putty.ProxyPort = terminalConnection.ProxyHostPort == 0 ? 3128 : terminalConnection.ProxyHostPort;
            putty.ProxyPassword = terminalConnection.ProxyPassword;
            switch (terminalConnection.ProxyType)
            {
                case TelnetTerminalProxyType.HttpConnect:
                    putty.ProxyType = TelnetProxyType.HTTPConnect;
                    break;
                case TelnetTerminalProxyType.Socks5:
                    putty.ProxyType = TelnetProxyType.Socks5;
                    break;
                case TelnetTerminalProxyType.Socks4:
                    putty.ProxyType = TelnetProxyType.Socks4;
                    break;
            }

            putty.UseProxy = terminalConnection.ProxyType != TelnetTerminalProxyType.Disabled;
            if (!putty.UseProxy)
            {
                putty.ProxyType = TelnetProxyType.HTTPConnect;
            }

            putty.ProxyUserName = terminalConnection.ProxyUsername;
            putty.LoginName = terminalConnection.Username;
            putty.Verbose = terminalConnection.VerboseLevel > 0;
            putty.FontName = terminalConnection.Font;
            putty.FontSize = terminalConnection.FontSize;
            putty.Scripting = terminalConnection.AfterConnectMacros;
            putty.ScriptingMore = terminalConnection.AfterConnectMacrosMore;
            putty.ScriptingDelay = terminalConnection.AfterConnectMacroDelay;
            putty.ScriptingEnterAfterCommand = terminalConnection.AfterConnectMacroEnterAfterCommand;
            putty.TerminalName = terminalConnection.OverrideTerminalName;
            if (terminalConnection.Encoding == TerminalEncoding.UTF_8)
            {
                putty.TelnetEncoding = "UTF-8";
            }

            putty.AutoWrap = terminalConnection.AutoWrap != TerminalAutoWrap.Off ? TelnetAutoWrapMode.On : TelnetAutoWrapMode.Off;
            putty.LocalEcho = terminalConnection.LocalEcho == TerminalLocalEcho.Default || terminalConnection.LocalEcho == TerminalLocalEcho.On;
            putty.ForceNonDestructiveBackspace = terminalConnection.ForceNonDestructiveBackspace;
            putty.ImplicitCarriageReturnInLineFeed = terminalConnection.ImplicitCRinLF;
            putty.HistoryMaxLength = terminalConnection.MaxScrollbackLines == 2000 ? 256 : terminalConnection.MaxScrollbackLines;
            putty.CursorKeyMode = terminalConnection.CursorKeyMode == TerminalCursorKeyMode.Application ? TelnetCursorKeyMode.Application : TelnetCursorKeyMode.Normal;
            putty.BackspaceSequence = terminalConnection.BackspaceKeyMode == TerminalBackspaceKeyMode.ControlH ? TelnetBackspaceSequence.ControlH : TelnetBackspaceSequence.Del;
            putty.HomeEndKeysMode = terminalConnection.HomeEndKeyMode == TerminalHomeEndKeyMode.Rxvt ? TelnetHomeEndKeysMode.Rxvt : TelnetHomeEndKeysMode.Standard;
            putty.FunctionKeysMode = terminalConnection.FunctionKeysMode switch
            {
                TerminalFunctionKeysMode.XtermR6 => TelnetFunctionKeysMode.Xterm,
                TerminalFunctionKeysMode.VT400 => TelnetFunctionKeysMode.Vt220,
                TerminalFunctionKeysMode.SCO => TelnetFunctionKeysMode.Sco,
                TerminalFunctionKeysMode.Linux => TelnetFunctionKeysMode.Linux,
                TerminalFunctionKeysMode.EscN => TelnetFunctionKeysMode.Esc,
                _ => putty.FunctionKeysMode,
            };
            if (terminalConnection.EnableTCPKeepalives)
            {
                putty.KeepAliveInterval = terminalConnection.TCPKeepaliveInterval / 60;
            }

            if (terminalConnection.EnableLogging && terminalConnection.LogMode == TerminalLogMode.AllPrintableOutput)
            {
                putty.RecordingMode = TelnetRecordingMode.RawTerminal;
                putty.RecordingFileName = terminalConnection.LogPath;
            }

            return putty;
        }

        #endregion
    }
}
