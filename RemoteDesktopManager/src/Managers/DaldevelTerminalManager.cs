/*
 * Configures an Xterm terminal control from a stored connection's terminal settings, and types
 * after-connect macros into it. Setup is the main path: it reads connection.Terminal, uses small
 * Get* resolvers that fall back to global options when the connection says Default, resolves SSH
 * jump hosts, private keys, proxy, port forwards and syntax coloring, and writes the results onto
 * the terminal. SendToTerminal fills credential placeholders and passes the macros to
 * ExecuteTerminalScript, which converts key tokens through ResolveSpecialKeys and sends one
 * CommandSequence. FromPuttyConnection and ToPuttyConnection translate between PuttyConnection and
 * TerminalConnection, and OnInteractive answers authentication prompts raised while connecting.
 * Setup writes resolved key and port-forward data back into the connection it receives.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Android.Graphics;
    using Daldevel.Drawing;
    using Daldevel.Protocols;
    using Daldevel.RemoteDesktopManager.Business;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;
    using global::RemoteDesktopManager.AddOn;
    using TelnetAutoWrapMode = Daldevel.RemoteDesktopManager.TelnetAutoWrapMode;
    using TelnetBackspaceSequence = Daldevel.RemoteDesktopManager.TelnetBackspaceSequence;
    using TelnetCursorKeyMode = Daldevel.RemoteDesktopManager.TelnetCursorKeyMode;
    using TelnetFunctionKeysMode = Daldevel.RemoteDesktopManager.TelnetFunctionKeysMode;
    using TelnetHomeEndKeysMode = Daldevel.RemoteDesktopManager.TelnetHomeEndKeysMode;
    using TelnetProxyType = Daldevel.RemoteDesktopManager.TelnetProxyType;
    using TelnetRecordingMode = Daldevel.RemoteDesktopManager.TelnetRecordingMode;

    #endregion


    /// <summary>
    /// Stateless apart from the escape constant, so every method works only on its arguments and on
    /// the global option, engine and data-source singletons it reads. Methods can therefore be
    /// called in any order, but Setup relies on the private helpers below for most of its work.
    /// </summary>
    public static class DaldevelTerminalManager
    {
        /// <summary>
        /// The ASCII escape character, prefixed to every VT/xterm control sequence that
        /// ResolveSpecialKeys builds for function keys, cursor keys and editing keys.
        /// </summary>
        private const string Esc = "\u001B";

        /// <summary>
        /// Builds a single CommandSequence from all macros and sends it with one call, so the
        /// terminal receives the whole script at once with its waits encoded per command. Returns
        /// true for an empty array or a successful send, and false when the terminal is null or
        /// anything throws. The sequence is built before the terminal is checked, so variable
        /// expansion and key conversion still run when there is no terminal.
        /// </summary>
        public static bool ExecuteTerminalScript(TerminalMacro[] macros, int delay, Xterm terminalControl)
        {
            try
            {
                // An empty array succeeds immediately, even with a null terminal; a null array
                // throws on Length and is turned into false by the catch below.
                if (macros.Length < 1)
                {
                    return true;
                }

                // One sequence shared by every macro, so waits carried over from one macro's
                // trailing delays apply to the next macro's first queued command.
                CommandSequence cmdSequence = new CommandSequence();
                // isFirst stays true only while the first macro is processed; terminalDelay
                // accumulates pending wait time in delay units until a non-empty command consumes
                // it.
                bool isFirst = true;
                int terminalDelay = 0;

                foreach (var macro in macros) 
                {
                    // Each macro is split case-insensitively on the {Delay} token. Example:
                    // "ls{Delay}{Delay}pwd" gives "ls", "" and "pwd"; only empty pieces add wait
                    // time below, so a single {Delay} between two commands just separates them,
                    // while each extra consecutive {Delay} adds one delay unit.
                    var delayedCommands = new List<string>();
                    // Delay
                    Regex.Split(macro.Macro, "{Delay}", RegexOptions.IgnoreCase).ForEach(s => delayedCommands.Add(s));

                    // Marks the first piece of the current macro, which alone is eligible for
                    // prompt waiting or the zero-delay start.
                    bool isForFirst = true;

                    foreach (var delayedCommand in delayedCommands.ToArray())
                    {
                        // Variables are expanded before {Enter} and other key tokens are
                        // converted, so tokens produced by a variable's value are converted as
                        // well.
                        string toBeSent = VariableManager.ExpandVariables(delayedCommand);
                        // {Enter} becomes a carriage return, matched case-insensitively, before
                        // ResolveSpecialKeys runs, so that method never sees it.
                        toBeSent = Regex.Replace(toBeSent, "{Enter}", "\r", RegexOptions.IgnoreCase);

                        //Special keys
                        toBeSent = ResolveSpecialKeys(toBeSent);

                        // Only the first piece of each macro reaches this branch; later pieces
                        // always go to the delay logic below.
                        if (isForFirst)
                        {
                            isForFirst = false;
                            // With an expected prompt, the first piece waits for that prompt and
                            // the macro's Timeout is converted from seconds to milliseconds, for
                            // example 5 becomes 5000. terminalDelay is reset to one unit so the
                            // next non-empty piece waits one delay after the prompt step.
                            if (!string.IsNullOrEmpty(macro.ExpectedPrompt))
                            {
                                terminalDelay = delay;
                                cmdSequence.AddCommand(toBeSent, macro.ExpectedPrompt, macro.Timeout * 1000, true);
                                continue;
                            }
                            else if (isFirst)
                            {
                                // Without a prompt, the first piece of the first macro is queued
                                // with no wait, even when it is empty. First pieces of later
                                // macros fall through and use whatever delay has accumulated.
                                cmdSequence.AddCommand(toBeSent, 0);
                                continue;
                            }
                        }

                        // Non-empty text is queued with the accumulated wait, which then resets.
                        // Example with delay 500: pieces "a", "", "b" queue "a" with 0, add 500
                        // for the empty piece, then queue "b" with 500. A trailing {Delay} leaves
                        // wait pending for the next macro.
                        if (!string.IsNullOrEmpty(toBeSent))
                        {
                            cmdSequence.AddCommand(toBeSent, terminalDelay);
                            terminalDelay = 0;
                        }
                        else
                        {
                            terminalDelay += delay;
                        }
                    }

                    // From the second macro on, a missing prompt no longer grants a zero-delay
                    // start.
                    isFirst = false;
                }

                // Checked only after the whole script was built, so a missing terminal still
                // reports false rather than throwing.
                if (terminalControl == null)
                {
                    return false;
                }

                terminalControl.Send(cmdSequence);

                return true;
            }
            catch (Exception ex)
            {
                // Failures from expansion, key conversion or sending are logged silently and
                // reported as false instead of propagating to the caller.
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// Copies settings from a PuttyConnection into a new TerminalConnection. Where the source
        /// holds both a direct value and a session value, the direct host, password and login name
        /// win when non-empty. For the port the precedence is reversed: a positive SessionPort wins
        /// over Port.
        /// </summary>
        public static TerminalConnection FromPuttyConnection(PuttyConnection puttyConnection)
        {
            TerminalConnection teConnection = new TerminalConnection();
            // Empty or null Host falls back to SessionHost, so a session-only source still
            // produces a host.
            teConnection.Host = !string.IsNullOrEmpty(puttyConnection.Host) ? puttyConnection.Host : puttyConnection.SessionHost;
            // Example: SessionPort 2222 and Port 22 gives 2222; SessionPort 0 gives 22.
            teConnection.HostPort = (puttyConnection.SessionPort > 0) ? puttyConnection.SessionPort : puttyConnection.Port;
            teConnection.InternetProtocol = puttyConnection.InternetProtocol;
            teConnection.Password = !string.IsNullOrEmpty(puttyConnection.Password) ? puttyConnection.Password : puttyConnection.SessionPassword;
            teConnection.AlwaysAskForPassword = puttyConnection.AlwaysAskForPassword;

            // Each forwarding string is colon-separated. Two parts mean destination:port, three
            // mean sourcePort:destination:destinationPort, and four mean
            // source:sourcePort:destination:destinationPort. Example: "8080:db:5432" gives
            // SourcePort 8080, Destination "db", DestinationPort 5432. Non-numeric port text makes
            // Convert.ToInt32 throw FormatException, which is not caught here.
            if (!puttyConnection.PortFowardingArray.IsNullOrEmpty())
            {
                List<PortForward> newList = new List<PortForward>();

                foreach (string forwarding in puttyConnection.PortFowardingArray)
                {
                    PortForward newForward = new PortForward();
                    var splitted = forwarding.Split(':');
                    
                    // Entries with fewer than two parts are skipped. Entries with two or more
                    // parts are added; one with five or more parts is added with none of its
                    // fields set.
                    if (splitted.Length >= 2)
                    {
                        if (splitted.Length == 2)
                        {
                            newForward.Destination = splitted[0];
                            newForward.DestinationPort = Convert.ToInt32(splitted[1]);
                        }
                        if (splitted.Length == 3)
                        {
                            newForward.SourcePort = Convert.ToInt32(splitted[0]);
                            newForward.Destination = splitted[1];
                            newForward.DestinationPort = Convert.ToInt32(splitted[2]);
                        }
                        if (splitted.Length == 4)
                        {
                            newForward.Source = splitted[0];
                            newForward.SourcePort = Convert.ToInt32(splitted[1]);
                            newForward.Destination = splitted[2];
                            newForward.DestinationPort = Convert.ToInt32(splitted[3]);
                        }

                        newList.Add(newForward);
                    }
                }
                teConnection.PortForwards = newList.ToArray();
            }

            teConnection.SetPrivateKey(puttyConnection.ToPrivateKey());
            // The passphrase prompt is kept only when the source asked for it and stored no
            // passphrase, so a stored passphrase always suppresses the prompt.
            teConnection.PrivateKeyPromptForPassPhrase = string.IsNullOrEmpty(puttyConnection.PrivateKeyPassPhrase) && puttyConnection.PrivateKeyPromptForPassPhrase;

            teConnection.ProxyHost = puttyConnection.ProxyUrl;
            // A port of 3128 is stored as 0 and any other value is kept. ToPuttyConnection turns 0
            // back into 3128, so the value survives a round trip through both conversions.
            teConnection.ProxyHostPort = (puttyConnection.ProxyPort != 3128) ? puttyConnection.ProxyPort : 0;
            teConnection.ProxyPassword = puttyConnection.ProxyPassword;

            // The proxy type is copied only when the proxy is in use, and unlisted source types
            // leave the TerminalConnection default untouched.
            if (puttyConnection.UseProxy)
            {
                switch (puttyConnection.ProxyType)
                {
                    case TelnetProxyType.None:
                        teConnection.ProxyType = TelnetTerminalProxyType.Disabled;
                        break;
                    case TelnetProxyType.Socks4:
                        teConnection.ProxyType = TelnetTerminalProxyType.Socks4;
                        break;
                    case TelnetProxyType.HTTPConnect:
                        teConnection.ProxyType = TelnetTerminalProxyType.HttpConnect;
                        break;
                    case TelnetProxyType.Socks5:
                        teConnection.ProxyType = TelnetTerminalProxyType.Socks5;
                        break;
                    default:
                        break;
                }
            }

            teConnection.ProxyUsername = puttyConnection.ProxyUserName;
            teConnection.Username = !string.IsNullOrEmpty(puttyConnection.LoginName) ? puttyConnection.LoginName : puttyConnection.SessionLoginName;
            // The boolean becomes level 2 or 0; the reverse conversion treats any level above 0 as
            // verbose.
            teConnection.VerboseLevel = puttyConnection.Verbose ? 2 : 0;
            teConnection.Font = puttyConnection.FontName;
            teConnection.FontSize = Convert.ToInt32(puttyConnection.FontSize);

            // The after-connect macro settings are copied unchanged so scripts defined on the
            // source keep running after connect.
            teConnection.AfterConnectMacros = puttyConnection.Scripting;
            teConnection.AfterConnectMacrosMore = puttyConnection.ScriptingMore;
            teConnection.AfterConnectMacroDelay = puttyConnection.ScriptingDelay;
            teConnection.AfterConnectMacroEnterAfterCommand = puttyConnection.ScriptingEnterAfterCommand;

            teConnection.OverrideTerminalName = puttyConnection.TerminalName;

            // Only an encoding name containing "utf-8", in any case, is recognised; every other
            // encoding leaves the TerminalConnection default in place.
            if (puttyConnection.TelnetEncoding.Contains("utf-8", StringComparison.OrdinalIgnoreCase))
            {
                teConnection.Encoding = TerminalEncoding.Utf8;
            }

            // Only the On mode maps to Wrap; every other source value, including unset ones,
            // becomes NoWrap.
            teConnection.AutoWrap = (puttyConnection.AutoWrap == TelnetAutoWrapMode.On) ? TerminalAutoWrap.Wrap : TerminalAutoWrap.NoWrap;
            teConnection.LocalEcho = (puttyConnection.LocalEcho) ? TerminalLocalEcho.On : TerminalLocalEcho.Off;
            teConnection.ForceNonDestructiveBackspace = puttyConnection.ForceNonDestructiveBackspace;
            teConnection.ImplicitCRinLF = puttyConnection.ImplicitCarriageReturnInLineFeed;
            // A history length of 256 becomes 2000 scrollback lines and other values are kept, for
            // example 500 stays 500. ToPuttyConnection maps 2000 back to 256.
            teConnection.MaxScrollbackLines = (puttyConnection.HistoryMaxLength == 256) ? 2000 : puttyConnection.HistoryMaxLength;
            teConnection.CursorKeyMode = (puttyConnection.CursorKeyMode == TelnetCursorKeyMode.Application) ? TerminalCursorKeyMode.Application : TerminalCursorKeyMode.Normal;
            teConnection.BackspaceKeyMode = (puttyConnection.BackspaceSequence == TelnetBackspaceSequence.ControlH) ? TerminalBackspaceKeyMode.ControlH : TerminalBackspaceKeyMode.Del;
            teConnection.HomeEndKeyMode = (puttyConnection.HomeEndKeysMode == TelnetHomeEndKeysMode.Standard) ? TerminalHomeEndKeyMode.Standard : TerminalHomeEndKeyMode.Rxvt;

            // Unlisted function-key modes leave the TerminalConnection default unchanged.
            switch (puttyConnection.FunctionKeysMode)
            {
                case TelnetFunctionKeysMode.Xterm:
                    teConnection.FunctionKeysMode = TerminalFunctionKeysMode.Xterm;
                    break;
                case TelnetFunctionKeysMode.Vt220:
                    teConnection.FunctionKeysMode = TerminalFunctionKeysMode.VT220;
                    break;
                case TelnetFunctionKeysMode.Sco:
                    teConnection.FunctionKeysMode = TerminalFunctionKeysMode.SCOAnsi;
                    break;
                case TelnetFunctionKeysMode.Linux:
                    teConnection.FunctionKeysMode = TerminalFunctionKeysMode.Linux;
                    break;
                case TelnetFunctionKeysMode.Esc:
                    teConnection.FunctionKeysMode = TerminalFunctionKeysMode.ESC;
                    break;
                default:
                    break;
            }

            // Any font other than "Courier New" switches the connection to its own font mode, with
            // the same name and size assigned above, so the font is applied instead of the global
            // one.
            if (puttyConnection.FontName != "Courier New")
            {
                teConnection.FontMode = TerminalFontMode.ConnectionFont;
                teConnection.Font = puttyConnection.FontName;
                teConnection.FontSize = Convert.ToInt32(puttyConnection.FontSize);
            }

            // The interval is multiplied by 60, for example 5 becomes 300. ToPuttyConnection
            // divides by 60 with integer division, so 90 would come back as 1.
            if (puttyConnection.KeepAliveInterval > 0)
            {
                teConnection.EnableTCPKeepalives = true;
                teConnection.TCPKeepaliveInterval = puttyConnection.KeepAliveInterval * 60;
            }

            // Both recording modes turn on file logging to the recording file as a custom path.
            // The reverse conversion always produces RawTerminal.
            if (puttyConnection.RecordingMode == TelnetRecordingMode.SSHTerminal ||
                puttyConnection.RecordingMode == TelnetRecordingMode.RawTerminal)
            {
                teConnection.EnableLogging = true;
                teConnection.LogMode = TerminalLogMode.File;
                teConnection.LogPath = puttyConnection.RecordingFileName;
                teConnection.LogPathType = TerminalLogPathType.Custom;
            }

            return teConnection;
        }

        /// <summary>
        /// Determines if the cursor inside the terminal session should blink or not.
        /// </summary>
        public static bool GetCursorBlink(Connection connection)
        {
            // The connection's own setting wins unless it is Default, in which case the global
            // terminal option decides. Only On gives true; Off, and Default at both levels, give
            // false.
            var cursorBlink = connection.Terminal.CursorBlink;
            if (cursorBlink == TerminalCursorBlink.Default)
            {
                cursorBlink = OptionManager.Options.Terminal.CursorBlink;
            }

            switch (cursorBlink)
            {
                case TerminalCursorBlink.On:
                    return true;
                case TerminalCursorBlink.Off:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the override cursor type.
        /// </summary>
        public static CursorType GetCursorType(Connection connection)
        {
            // The global cursor type is used only when the connection says Default. Any value not
            // listed, including Default at both levels, falls back to an underline cursor.
            var cursorType = connection.Terminal.CursorType;
            if (cursorType == TerminalCursorType.Default)
            {
                cursorType = OptionManager.Options.Terminal.CursorType;
            }

            switch (cursorType)
            {
                case TerminalCursorType.Underline:
                    return CursorType.Underline;
                case TerminalCursorType.Block:
                    return CursorType.Block;
                case TerminalCursorType.IBeam:
                    return CursorType.IBeam;
                default:
                    return CursorType.Underline;
            }
        }

        /// <summary>
        /// Determines if control-wheel disables scroll wheel being sent into terminal sessions.
        /// </summary>
        public static bool GetDisableControlWheel(Connection connection)
        {
            // The global option is used only when the connection says Default. Default at both
            // levels, or any unlisted value, gives false.
            var disableControlWheelMode = connection.Terminal.DisableControlWheel;
            if (disableControlWheelMode == DefaultBoolean.Default)
            {
                disableControlWheelMode = OptionManager.Options.Terminal.DisableControlWheel;
            }

            switch (disableControlWheelMode)
            {
                case DefaultBoolean.True:
                    return true;
                case DefaultBoolean.False:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines if the interactive authentication of SSH and telnet connections occurs on the terminal.
        /// </summary>
        public static bool GetInteractiveAuthOnTerminal(Connection connection)
        {
            // Falls back to the global option only for a Default connection value; false when
            // neither level is explicit. OnInteractive later reads the same flag, through its
            // parameters, to decide whether to ignore prompts.
            var interactiveAuthOnTerminal = connection.Terminal.InteractiveAuthOnTerminal;
            if (interactiveAuthOnTerminal == DefaultBoolean.Default)
            {
                interactiveAuthOnTerminal = OptionManager.Options.Terminal.InteractiveAuthOnTerminal;
            }

            switch (interactiveAuthOnTerminal)
            {
                case DefaultBoolean.True:
                    return true;
                case DefaultBoolean.False:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// No global fallback applies here. Only OnlyIPv4 gives an IPv4 hint; AttemptIPv6First,
        /// OnlyIPv6 and any other value, including unset, give the IPv6 hint.
        /// </summary>
        public static NetworkFamilyHint GetInternetProtocol(Connection connection)
        {
            switch (connection.Terminal.InternetProtocol)
            {
                case InternetProtocol.AttemptIPv6First:
                    return NetworkFamilyHint.IPv6;
                case InternetProtocol.OnlyIPv4:
                    return NetworkFamilyHint.IPv4;
                case InternetProtocol.OnlyIPv6:
                    return NetworkFamilyHint.IPv6;
                default:
                    return NetworkFamilyHint.IPv6;
            }
        }

        /// <summary>
        /// Returns a log file path only when logging is enabled in File mode, and creates its
        /// parent directory as a side effect. It returns null when logging is off or when access to
        /// the directory is denied; other I/O exceptions propagate to Setup.
        /// </summary>
        public static string GetLogFileName(Connection connection)
        {
            if (connection.Terminal.EnableLogging && connection.Terminal.LogMode == TerminalLogMode.File)
            {
                try
                {
                    // The path comes from GetTerminalLogPath, which has already expanded variables
                    // and replaced invalid characters.
                    string path = GetTerminalLogPath(connection);

                    string directoryName = System.IO.Path.GetDirectoryName(path);
                    // A bare file name has an empty directory part, and no directory is created
                    // for it.
                    if (!string.IsNullOrEmpty(directoryName) && !System.IO.Directory.Exists(directoryName))
                    {
                        System.IO.Directory.CreateDirectory(directoryName);
                    }

                    return path;
                }
                catch (UnauthorizedAccessException e)
                {
                    // Only UnauthorizedAccessException is absorbed; the terminal then gets a null
                    // log file name and logs nothing to file.
                    LogManager.LogDebug(e);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the host port.
        /// </summary>
        public static int GetPort(Connection connection)
        {
            // A null connection defaults to port 22. Otherwise the checks run in order: an
            // explicit positive HostPort, then 23 for Telnet, 0 for SerialTerminal and 22 for
            // anything else. Example: a Telnet connection with HostPort 2323 gives 2323; with
            // HostPort 0 it gives 23.
            if (connection == null)
            {
                return 22;
            }

            if (connection.Terminal.HostPort > 0)
            {
                return connection.Terminal.HostPort;
            }

            if (connection.ConnectionType == ConnectionType.Telnet)
            {
                return 23;
            }

            if (connection.ConnectionType == ConnectionType.SerialTerminal)
            {
                return 0;
            }

            return 22;
        }

        /// <summary>
        /// Determines if the Terminal Remote System Utilization display for a Terminal connection should be enabled or disabled.
        /// </summary>
        public static bool GetRemoteMonitoring(Connection connection)
        {
            // The global option applies only when the connection says Default; false when neither
            // level is explicit.
            var remoteMonitoring = connection.Terminal.RemoteMonitoring;
            if (remoteMonitoring == DefaultBoolean.Default)
            {
                remoteMonitoring = OptionManager.Options.Terminal.RemoteMonitoring;
            }

            switch (remoteMonitoring)
            {

                case DefaultBoolean.False:
                    return false;
                case DefaultBoolean.True:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines if the terminal should reset the scroll cursor to the bottom upon user input.
        /// </summary>
        public static bool GetResetScrollOnDisplay(Connection connection)
        {
            // Falls back to the global option for a Default connection value. Unlike most
            // resolvers here, any value left unresolved yields true, so scrolling resets to the
            // bottom unless something explicitly says False.
            var resetScrollOnDisplay = connection.Terminal.ResetScrollOnDisplay;
            if (resetScrollOnDisplay == DefaultBoolean.Default)
            {
                resetScrollOnDisplay = OptionManager.Options.Terminal.ResetScrollOnDisplay;
            }

            switch (resetScrollOnDisplay)
            {
                case DefaultBoolean.True:
                    return true;
                case DefaultBoolean.False:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Determine if the scroll wheel should be sent into the terminal instead of scrolling the local scrollback buffer
        /// </summary>
        public static bool GetSendScrollWheel(Connection connection)
        {
            // The global ForceScrollHistory option is inverted: True returns false so the wheel
            // scrolls local history, False returns true so the wheel is sent to the remote
            // terminal, and Default returns false.
            switch (OptionManager.Options.Terminal.ForceScrollHistory)
            {
                case DefaultBoolean.True:
                    return false;
                case DefaultBoolean.False:
                    return true;
                default:
                    return false;
            }
        }

        public static TerminalKeys GetTerminalKey(TerminalCustomKeyMapKey customKeyMapKey)
        {
            // One-to-one mapping between the stored key enum and the terminal control's key enum.
            // Any unmapped value returns default(TerminalKeys), the enum's zero value, and
            // SetTerminalKeyMaps passes that into the key map unchanged.
            switch (customKeyMapKey)
            {
                case TerminalCustomKeyMapKey.BackQuote:
                    return TerminalKeys.BackQuote;
                case TerminalCustomKeyMapKey.Backspace:
                    return TerminalKeys.Backspace;
                case TerminalCustomKeyMapKey.Comma:
                    return TerminalKeys.Comma;
                case TerminalCustomKeyMapKey.Delete:
                    return TerminalKeys.Delete;
                case TerminalCustomKeyMapKey.Enter:
                    return TerminalKeys.Enter;
                case TerminalCustomKeyMapKey.Esc:
                    return TerminalKeys.Esc;
                case TerminalCustomKeyMapKey.F1:
                    return TerminalKeys.F1;
                case TerminalCustomKeyMapKey.F10:
                    return TerminalKeys.F10;
                case TerminalCustomKeyMapKey.F11:
                    return TerminalKeys.F11;
                case TerminalCustomKeyMapKey.F12:
                    return TerminalKeys.F12;
                case TerminalCustomKeyMapKey.F2:
                    return TerminalKeys.F2;
                case TerminalCustomKeyMapKey.F3:
                    return TerminalKeys.F3;
                case TerminalCustomKeyMapKey.F4:
                    return TerminalKeys.F4;
                case TerminalCustomKeyMapKey.F5:
                    return TerminalKeys.F5;
                case TerminalCustomKeyMapKey.F6:
                    return TerminalKeys.F6;
                case TerminalCustomKeyMapKey.F7:
                    return TerminalKeys.F7;
                case TerminalCustomKeyMapKey.F8:
                    return TerminalKeys.F8;
                case TerminalCustomKeyMapKey.F9:
                    return TerminalKeys.F9;
                case TerminalCustomKeyMapKey.Home:
                    return TerminalKeys.Home;
                case TerminalCustomKeyMapKey.Left:
                    return TerminalKeys.Left;
                case TerminalCustomKeyMapKey.NumPadAdd:
                    return TerminalKeys.NumPadAdd;
                case TerminalCustomKeyMapKey.NumPadDivide:
                    return TerminalKeys.NumPadDivide;
                case TerminalCustomKeyMapKey.NumPadMultiple:
                    return TerminalKeys.NumPadMultiple;
                case TerminalCustomKeyMapKey.NumPadSubtract:
                    return TerminalKeys.NumPadSubtract;
                case TerminalCustomKeyMapKey.PageDown:
                    return TerminalKeys.PageDown;
                case TerminalCustomKeyMapKey.PageUp:
                    return TerminalKeys.PageUp;
                case TerminalCustomKeyMapKey.Period:
                    return TerminalKeys.Period;
                case TerminalCustomKeyMapKey.Quote:
                    return TerminalKeys.Quote;
                case TerminalCustomKeyMapKey.Right:
                    return TerminalKeys.Right;
                case TerminalCustomKeyMapKey.Slash:
                    return TerminalKeys.Slash;
                case TerminalCustomKeyMapKey.Tab:
                    return TerminalKeys.Tab;
                case TerminalCustomKeyMapKey.Up:
                    return TerminalKeys.Up;
                default:
                    return default;
            }
        }

        /// <summary>
        /// Builds the log path, then splits it into a directory and a file name so each part can be
        /// sanitised with its own rules before they are joined again. A null connection returns an
        /// empty string.
        /// </summary>
        public static string GetTerminalLogPath(Connection connection)
        {
            string path = string.Empty;

            if (connection == null)
            {
                return path;
            }

            // Only the Custom path type uses the stored path; otherwise the path stays empty and
            // is passed to variable replacement as empty text.
            if (connection.Terminal.LogPathType == TerminalLogPathType.Custom)
            {
                path = connection.Terminal.LogPath;
            }

            path = VariableManager.ReplaceVariables(path, false, false, connection);

            // A backslash anywhere takes precedence; forward slashes are used only when no
            // backslash is present. Example: "/var/log/a.log" has its last '/' at index 8, so the
            // directory becomes "/var/log/". With no separator the index stays -1, Substring(0, 0)
            // leaves the directory empty, and only the file name remains.
            int lastSplitIndex = -1;
            if (path.Contains("\\"))
            {
                lastSplitIndex = path.LastIndexOf("\\", StringComparison.Ordinal);
            }
            else if (path.Contains("/"))
            {
                lastSplitIndex = path.LastIndexOf("/", StringComparison.Ordinal);
            }

            // The file title is taken before the path is cut down, and it uses a stricter
            // character replacement than the directory part.
            string fileTitle = FileManager.GetFileName(path);
            path = path.Substring(0, lastSplitIndex + 1);
            path = FileManager.ReplaceInvalidPathChars(path);
            fileTitle = FileManager.ReplaceInvalidChars(fileTitle);

            return path + fileTitle;
        }

        /// <summary>
        /// Each stored modifier combination maps to the terminal modifier of the same name; any
        /// other value, including unset, becomes None.
        /// </summary>
        public static TerminalModifier GetTerminalModifier(TerminalCustomKeyMapModifier customKeyMapModifier)
        {
            return customKeyMapModifier switch
            {
                TerminalCustomKeyMapModifier.Alt => TerminalModifier.Alt,
                TerminalCustomKeyMapModifier.Ctlr => TerminalModifier.Ctlr,
                TerminalCustomKeyMapModifier.Shift => TerminalModifier.Shift,
                TerminalCustomKeyMapModifier.Alt_Ctlr => TerminalModifier.Alt_Ctlr,
                TerminalCustomKeyMapModifier.Alt_Shift => TerminalModifier.Alt_Shift,
                TerminalCustomKeyMapModifier.Ctlr_Shift => TerminalModifier.Ctlr_Shift,
                TerminalCustomKeyMapModifier.Alt_Ctlr_Shift => TerminalModifier.Alt_Ctlr_Shift,
                _ => TerminalModifier.None,
            };
        }

        /// <summary>
        /// Validates if the connection type supports the SSH key dashboard.
        /// </summary>
        public static bool IsConnectionSupportingSSHKeyDashboard(Connection connection)
        {
            // The null-conditional switch makes a null connection return false. Only TeraTerm,
            // Serial and SSHShell types report support.
            switch (connection?.ConnectionType)
            {
                case ConnectionType.TeraTerm:
                case ConnectionType.Serial:
                case ConnectionType.SSHShell:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Validates if the connection type supports terminal scripts.
        /// </summary>
        public static bool IsTerminalScriptSupported(Connection connection)
        {
            // Only SSHShell and Telnet connections accept terminal scripts; null and every other
            // type return false.
            return connection != null && (connection.ConnectionType == ConnectionType.SSHShell || connection.ConnectionType == ConnectionType.Telnet);
        }

        /// <summary>
        /// Answers one authentication prompt raised while connecting, chosen by the prompt's
        /// StringId. With authentication on the terminal, most prompts are marked ignored so the
        /// user answers them in the session. Otherwise a dialog collects the answer, and an empty
        /// answer cancels the connection. StringIds not listed reach the generic dialog with the
        /// trimmed server prompt, unmasked, without checking IsAuthOnTerminal.
        /// </summary>
        public static void OnInteractive(object sender, Interactive interactive, TerminalInteractiveParameters parameters)
        {
            // Trailing and leading spaces and colons are removed, so "Password: " is shown as
            // "Password".
            var prompt = interactive.Prompt.Trim(new[] { ' ', ':' });
            bool sensitive = false;

            switch (interactive.StringId)
            {
                case StringId.PassphraseKeyFileUnlock:
                case StringId.IKerberosGeneratePassword:
                    // Key passphrase and Kerberos password prompts are ignored when authentication
                    // runs on the terminal.
                    if (parameters.IsAuthOnTerminal)
                    {
                        interactive.SetIgnored();
                        return;
                    }
                    
                    // Uses the dedicated passphrase dialog with the key data. A cancelled dialog
                    // (null) answers with an empty passphrase instead of cancelling the
                    // connection, and this case returns without reaching the generic dialog.
                    var passphrase = UIService.ShowPrivateKeyPassphrase(UIResources.gbSshPassphrase, parameters.KeyData);

                    if (passphrase == null)
                    {
                        interactive.SetResponse(string.Empty.FromString());
                    }
                    else
                    {
                        interactive.SetResponse(passphrase);
                    }

                    return;

                case StringId.OneTimePassword:

                    // Masking follows the server's request for this prompt. The configured
                    // expected prompt and the received prompt are both trimmed of ':' and ' ' and
                    // compared case-insensitively, so "Verification code:" matches "verification
                    // code".
                    sensitive = interactive.IsHideResponse;
                    var expectedOTPPrompt = !string.IsNullOrEmpty(parameters.Connection.Terminal.ExpectedOTPPrompt) && string.Equals(parameters.Connection.Terminal.ExpectedOTPPrompt.Trim(new[] { ':', ' ' }), interactive.Prompt.Trim(new[] { ':', ' ' }), StringComparison.OrdinalIgnoreCase);
                    if (expectedOTPPrompt)
                    {
                        // Automatic generation runs before the terminal-authentication check, so a
                        // matching OTP prompt is answered even when other prompts go to the
                        // terminal. A failed or null result falls through to the normal handling.
                        var otpResult = OtpHelper.Generate(parameters.Connection, true);
                        if (otpResult != null && otpResult.Status == OTPResultStatus.Success)
                        {
                            interactive.SetResponse(otpResult.Code);
                            return;
                        }
                    }

                    if (parameters.IsAuthOnTerminal)
                    {
                        interactive.SetIgnored();
                        return;
                    }
                    break;

                case StringId.ICiscoPromptPassword:

                    if (parameters.IsAuthOnTerminal)
                    {
                        interactive.SetIgnored();
                        return;
                    }
                    // The Cisco prompt is shown with the PIN label and a masked field instead of
                    // the server's own text.
                    prompt = UIResources.lblPIN;
                    sensitive = true;
                    break;

                case StringId.PasswordKerb:
                case StringId.Password:
                    if (parameters.IsAuthOnTerminal)
                    {
                        interactive.SetIgnored();
                        return;
                    }
                    // Password prompts replace the server text with the local password label and
                    // always mask the input.
                    prompt = UIResources.lblPassword;
                    sensitive = true;
                    break;

                case StringId.UsernameKerb:
                case StringId.Username:

                    if (parameters.IsAuthOnTerminal)
                    {
                        interactive.SetIgnored();
                        return;
                    }
                    // Username prompts use the local label but stay unmasked.
                    prompt = UIResources.lblUserName;
                    break;

                case StringId.ConnectionPassword:

                    // If we previously knew that this would not work, no need of calling android specific flow which will fail anyway
                    if (parameters.Connection.ShouldSerializeTerminal() && !parameters.Connection.Terminal.ProxyPromptForPassword)
                    {
                        // The empty answer is sent before the terminal-authentication check, so
                        // this shortcut applies whether or not authentication is on the terminal.
                        interactive.SetResponseEmpty();
                        return;
                    }

                    if (parameters.IsAuthOnTerminal)
                    {
                        interactive.SetIgnored();
                        return;
                    }

                    prompt = UIResources.lblPassword;
                    sensitive = true;
                    break;
            }

            // Shows the prompt with the host name. Null or empty input cancels the connection, so
            // an empty password can never be sent through this dialog.
            var response = UIService.ShowTextFieldSheetAlert(prompt, interactive.Host, null, string.Empty, sensitive);

            if (string.IsNullOrEmpty(response))
            {
                interactive.SetResponseCancelConnection();
            }
            else
            {
                interactive.SetResponse(response);
            }
        }

        /// <summary>
        /// Turns a gateway's credential mode into a plain user name and password. The result is
        /// never null: a null mode, and the UserNameOnly, PasswordOnly and None modes, give an
        /// empty CredentialModeInfo. Other modes resolve through a cloned connection or through
        /// template lookups using the engine.
        /// </summary>
        public static CredentialModeInfo ResolveSSHGatewayCredentials(Connection connection, CredentialModeInfo sshGatewayCredentials, ConnectionEngine engine)
        {
            CredentialModeInfo credentials = new CredentialModeInfo();
            if (sshGatewayCredentials == null)
            {
                return credentials;
            }

            switch (sshGatewayCredentials.CredentialSource)
            {
                case CredentialSourceMode.UserNameAndPassword:
                    {
                        // Inline credentials are copied as stored, with no variable replacement
                        // here.
                        credentials.UserName = sshGatewayCredentials.UserName;
                        credentials.Password = sshGatewayCredentials.Password;
                        break;
                    }
                case CredentialSourceMode.Credential:
                    {
                        // The overrides are applied to the clone: its type is forced to Generic
                        // with no subtype and the gateway's credential reference is copied onto
                        // it. PrepareCredentials then fills the clone's HostUserName and
                        // HostPassword, which are read back as the result.
                        var clone = connection.Clone(false, false);
                        clone.ConnectionType = ConnectionType.Generic;
                        clone.ConnectionSubType = null;
                        clone.CredentialDynamicDescription = sshGatewayCredentials.CredentialDynamicDescription;
                        clone.CredentialDynamicValue = sshGatewayCredentials.CredentialDynamicValue;
                        clone.CredentialConnectionID = sshGatewayCredentials.CredentialConnectionID;
                        clone.CredentialConnectionGroup = sshGatewayCredentials.CredentialConnectionGroup;

                        CredentialTypeManager.PrepareCredentials(clone, sshGatewayCredentials.CredentialConnectionID);

                        credentials.UserName = clone.HostUserName;
                        credentials.Password = clone.HostPassword;
                        break;
                    }
                case CredentialSourceMode.MyPersonalCredential:
                    {
                        // Same clone flow as the credential case, except that a fixed credential
                        // ID is used and the gateway's own credential ID goes into
                        // PersonalConnectionID.
                        var clone = connection.Clone(false, false);
                        clone.ConnectionType = ConnectionType.Generic;
                        clone.ConnectionSubType = null;

                        clone.CredentialDynamicDescription = sshGatewayCredentials.CredentialDynamicDescription;
                        clone.CredentialDynamicValue = sshGatewayCredentials.CredentialDynamicValue;
                        clone.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                        clone.PersonalConnectionID = sshGatewayCredentials.CredentialConnectionID;
                        clone.CredentialConnectionGroup = sshGatewayCredentials.CredentialConnectionGroup;

                        CredentialTypeManager.PrepareCredentials(clone, "245A4245-48E7-4DF5-9C4C-11861D8E1F81");

                        credentials.UserName = clone.HostUserName;
                        credentials.Password = clone.HostPassword;
                        break;
                    }
                case CredentialSourceMode.MyPersonalCredentialDefined:
                    {
                        // Both "my" modes ask TemplateManager to resolve the account for the
                        // current engine and copy its user name and password.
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
                case CredentialSourceMode.VaultSearch:
                    {
                        // The vault search string is stored on the clone and also passed to
                        // PrepareCredentials together with a fixed ID and no repository
                        // destination.
                        var clone = connection.Clone(false, false);
                        clone.ConnectionType = ConnectionType.Generic;
                        clone.ConnectionSubType = null;
                        clone.CredentialPrivateVaultSearchString = sshGatewayCredentials.PrivateVaultSearchString;

                        CredentialTypeManager.PrepareCredentials(clone, "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC", CredentialRepositoryDestination.None, sshGatewayCredentials.PrivateVaultSearchString);

                        credentials.UserName = clone.HostUserName;
                        credentials.Password = clone.HostPassword;
                        break;
                    }
                case CredentialSourceMode.UserNameOnly:
                    {
                        break;
                    }
                case CredentialSourceMode.PasswordOnly:
                    {
                        break;
                    }
                case CredentialSourceMode.None:
                    {
                        break;
                    }
            }

            return credentials;
        }
        
        /// <summary>
        /// The SendToTerminal function essentially 'types' into the remote terminal executing the preconfigured 
        /// TerminalMacro commands.
        /// </summary>
        public static void SendToTerminal(TerminalMacro[] terminalMacros, int delay, Connection connection, bool includePassword, Xterm terminal)
        {
            // Each macro's Macro text is rewritten in place, so the caller's TerminalMacro objects
            // keep the substituted values, including any password, after the call. Named
            // placeholders are replaced first, then the general variable pass runs. The result of
            // ExecuteTerminalScript is discarded.
            foreach (var t in terminalMacros)
            {
                // The user name is extracted afresh from the connection for each macro that
                // contains the placeholder.
                if (t.Macro.Contains("$USERNAME$"))
                {
                    //The username could itself be storing another variable so let's re-evaluate in case.
                    var username = ConnectionManager.ExtractUserName(connection);
                    t.Macro = t.Macro.Replace("$USERNAME$", username);
                }

                if (t.Macro.Contains("$DOMAIN$"))
                {
                    //The domain could itself be storing another variable so let's re-evaluate in case.
                    var domain = ConnectionManager.ExtractDomain(connection);
                    t.Macro = t.Macro.Replace("$DOMAIN$", domain);
                }

                // Without includePassword, $PASSWORD$ is left in place for the general replacement
                // below, which receives the same flag.
                if (includePassword && t.Macro.Contains("$PASSWORD$"))
                {
                    var password = ConnectionManager.ExtractPassword(connection, CredentialResolveMode.Resolved);

                    t.Macro = t.Macro.Replace("$PASSWORD$", password);
                }

                // Requires a connection because the macro password is read from the connection's
                // after-connect events.
                if (t.Macro.Contains("$MACRO_PASSWORD$") && connection != null)
                {
                    string macroPassword = connection.Events.AfterConnectionTypingMacroPassword;
                    t.Macro = t.Macro.Replace("$MACRO_PASSWORD$", macroPassword);
                }

                // The general pass runs last, so variables introduced by the substituted user
                // name, domain or password are also replaced.
                t.Macro = VariableManager.ReplaceVariables(t.Macro, connection, includePassword: includePassword);
            }

            ExecuteTerminalScript(terminalMacros, delay, terminal);
        }

        public static void SetTerminalBoldText(Connection connection, Xterm terminal)
        {
            // The connection value wins unless it is Default. If the global option is also
            // Default, or unlisted, the terminal's current BoldText is left unchanged.
            var boldText = connection.Terminal.BoldText;
            if (boldText == TerminalBoldText.Default)
            {
                boldText = OptionManager.Options.Terminal.BoldText;
            }
            
            switch (boldText)
            {
                case TerminalBoldText.DisplayedInWhite:
                    terminal.BoldText = Daldevel.Protocols.BoldText.Suppressed;
                    break;
                case TerminalBoldText.TriggersBrightColor:
                    terminal.BoldText = Daldevel.Protocols.BoldText.EnableBrightColor;
                    break;
                case TerminalBoldText.AsStylesControl:
                    terminal.BoldText = Daldevel.Protocols.BoldText.EnableBoldStyle;
                    break;
                default:
                    break;
            }
        }

        public static void SetTerminalColors(Xterm terminal, TerminalColorList colorList)
        {
            // Every value is parsed with Android's Color.ParseColor, which accepts "#RRGGBB" or
            // "#AARRGGBB" text and throws on malformed input. A bad string stops the method
            // part-way, leaving the colors set before it applied.
            terminal.DefaultBackground = GetTerminalColorValue(colorList.ColorDefaultBackground);
            terminal.DefaultForeground = GetTerminalColorValue(colorList.ColorDefaultForeground);
            terminal.SelectionForeground = GetTerminalColorValue(colorList.ColorSelectionForeground);
            terminal.SelectionBackground = GetTerminalColorValue(colorList.ColorSelectionBackground);

            // Selection type is copied without parsing because it is not a color string.
            terminal.SelectionType = colorList.SelectionType;
            terminal.CursorBackground = GetTerminalColorValue(colorList.ColorCursorColor);
            terminal.CursorForeground = GetTerminalColorValue(colorList.ColorCursorText);

            //Terminal Color Array
            terminal.TerminalColors[0] = GetTerminalColorValue(colorList.ColorANSIBlack);
            // Palette slots 0 to 7 hold the normal ANSI colors and slots 8 to 15 the bold variants
            // in the same order, so slot n+8 is the bold form of slot n.
            terminal.TerminalColors[1] = GetTerminalColorValue(colorList.ColorANSIRed);
            terminal.TerminalColors[2] = GetTerminalColorValue(colorList.ColorANSIGreen);
            terminal.TerminalColors[3] = GetTerminalColorValue(colorList.ColorANSIYellow);
            terminal.TerminalColors[4] = GetTerminalColorValue(colorList.ColorANSIBlue);
            terminal.TerminalColors[5] = GetTerminalColorValue(colorList.ColorANSIMagenta);
            terminal.TerminalColors[6] = GetTerminalColorValue(colorList.ColorANSICyan);
            terminal.TerminalColors[7] = GetTerminalColorValue(colorList.ColorANSIWhite);

            terminal.TerminalColors[8] = GetTerminalColorValue(colorList.ColorANSIBlackBold);
            terminal.TerminalColors[9] = GetTerminalColorValue(colorList.ColorANSIRedBold);
            terminal.TerminalColors[10] = GetTerminalColorValue(colorList.ColorANSIGreenBold);
            terminal.TerminalColors[11] = GetTerminalColorValue(colorList.ColorANSIYellowBold);
            terminal.TerminalColors[12] = GetTerminalColorValue(colorList.ColorANSIBlueBold);
            terminal.TerminalColors[13] = GetTerminalColorValue(colorList.ColorANSIMagentaBold);
            terminal.TerminalColors[14] = GetTerminalColorValue(colorList.ColorANSICyanBold);
            terminal.TerminalColors[15] = GetTerminalColorValue(colorList.ColorANSIWhiteBold);
        }

        public static void SetTerminalRecordingFormat(Xterm terminal)
        {
            // The format comes from the data-source settings, not from the connection; any other
            // recording type leaves the terminal's current format unchanged.
            switch (ConnectionManager.DataSourceSettings.SSHSessionRecordingType)
            {
                case SessionRecordingType.Asciicast:
                    terminal.RecordingFormat = RecordingFormat.Asciicast;
                    break;
                case SessionRecordingType.AsciicastCGZ:
                    terminal.RecordingFormat = RecordingFormat.AsciicastCgz;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies the connection's settings to the terminal in a fixed order. It does nothing when
        /// the terminal, the connection or the current data-source engine is null. The connection
        /// is also modified: gateway key fields, gateway objects and port forwards are rewritten
        /// with resolved values, so repeated calls see those values instead of the original links.
        /// </summary>
        public static void Setup(Xterm terminal, Connection connection)
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            if (terminal == null || connection == null || engine == null)
            {
                return;
            }

            // Basic configuration
            terminal.Host = connection.Terminal.Host;
            // GetPort is used instead of the raw HostPort so that 0 becomes the protocol's default
            // port.
            terminal.Port = GetPort(connection);
            terminal.PreConnectionBlob = connection.Terminal.PreConnectionBlob;
            
            // User and password are assigned only when non-empty, so values already on the
            // terminal survive an empty connection field.
            if (!string.IsNullOrEmpty(connection.HostUserName))
            {
                terminal.User = connection.HostUserName;
            }
            
            if (!string.IsNullOrEmpty(connection.HostPassword))
            {
                terminal.Password = connection.HostPassword.FromString();
            }
            
            terminal.ExpectedUserPrompt = connection.Terminal.ExpectedUserPrompt;
            terminal.ExpectedPasswordPrompt = connection.Terminal.ExpectedPasswordPrompt;
            
            // This assignment is not final: the network-settings step below sets VerboseLevel
            // again in every case.
            if (connection.Terminal.LogToTerminal)
            {
                terminal.VerboseLevel = connection.Terminal.VerboseLevel;
            }
            
            terminal.IsAnonymous = connection.Terminal.IsAnonymous;
            
            // Private key and certificates
            SetPrivateKey(terminal, connection, connection.Terminal.ToPrivateKey());
            // The connection's own key and certificate are applied before any jump host, and they
            // target the terminal itself rather than a jump.
            SetPrivateKeyCertificate(terminal, connection, connection.Terminal.ToPrivateKeyCertificate());
            
            // Jump hosts (SSH gateways)
            if (connection.Terminal.UseSSHGateway)
            {
                // Collects jump hosts in order; the list is assigned to the terminal only after
                // every gateway is processed.
                var sshJumps = new List<SshJump>();
                SSHGateway[] sshGateways;
                
                // Custom mode uses the connection's own gateway list. Otherwise the linked
                // connection is looked up by ID, cloned, has its passwords resolved on the clone,
                // and supplies its VPN gateway list. A missing link leaves the list null.
                if (connection.Terminal.SSHGatewayMode == SSHGatewayMode.Custom)
                {
                    sshGateways = connection.Terminal.SSHGateways;
                }
                else
                {
                    var linkedConnection = engine.FindConnection(connection.Terminal.LinkedSSHGateway)?.Clone(true, true);
                    if (linkedConnection != null)
                    {
                        engine.DataSource.ResolvePasswords(linkedConnection);
                    }
                    sshGateways = linkedConnection?.VPN.SSHGateways;
                }
                
                // A null or empty list falls back to the single gateway described by the
                // connection's SSHGateway* fields.
                if (sshGateways.IsNullOrEmpty())
                {
                    // Single SSH gateway
                    var sshJump = new SshJump();
                    sshJump.Host = connection.Terminal.SSHGatewayHost;
                    // A gateway port of 0 or below uses 22.
                    sshJump.Port = connection.Terminal.SSHGatewayPort > 0 ? connection.Terminal.SSHGatewayPort : 22;
                    
                    // Credentials come from the connection's own gateway credential mode; empty
                    // values leave the jump's user and password unset.
                    var sshGatewayCredentials = ResolveSSHGatewayCredentials(connection, connection.Terminal.GetSSHGatewayCredentialModeInfo(), engine);
                    
                    if (!string.IsNullOrEmpty(sshGatewayCredentials.UserName))
                    {
                        sshJump.User = sshGatewayCredentials.UserName;
                    }
                    
                    if (!string.IsNullOrEmpty(sshGatewayCredentials.Password))
                    {
                        sshJump.Password = sshGatewayCredentials.Password.FromString();
                    }
                    
                    // Key connections are looked up only for the two "use private key connection"
                    // types; other key types go straight to the personal-key check and
                    // SetPrivateKey.
                    Business.Connection privateKeyConnection = null;
                    var privateKeyType = connection.Terminal.SSHGatewayPrivateKeyType;
                    if (privateKeyType == PrivateKeyType.UsePrivateKeyConnection || privateKeyType == PrivateKeyType.UsePrivateKeyConnectionAndPassphrase)
                    {
                        privateKeyConnection = engine.FindConnection(connection.Terminal.SSHGatewayPrivateKeyConnectionID);
                    }
                    
                    // When the linked key resolves, its data is written back into the connection's
                    // gateway fields and the link ID is cleared, so a later Setup on the same
                    // object applies the stored key directly. Override user name and password from
                    // the key replace the credential-derived ones.
                    if (privateKeyConnection != null)
                    {
                        var key = PrivateKeyManager.ResolvePrivateKey(privateKeyConnection);
                        if (key != null)
                        {
                            connection.Terminal.SSHGatewayPrivateKeyConnectionID = string.Empty;
                            connection.Terminal.SSHGatewayPrivateKeyType = key.PrivateKeyType;
                            connection.Terminal.SSHGatewayPrivateKeyFileName = VariableManager.ReplaceVariables(key.PrivateKeyFileName, privateKeyConnection);
                            connection.Terminal.SSHGatewayPrivateKeyData = key.PrivateKeyData;
                            connection.Terminal.SSHGatewayPrivateKeyPassPhrase = key.PrivateKeyPassPhrase;
                            connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = key.PrivateKeyPromptForPassPhrase;

                            if (!string.IsNullOrEmpty(key.PrivateKeyOverrideUsername))
                            {
                                sshJump.User = key.PrivateKeyOverrideUsername;
                            }

                            if (!string.IsNullOrEmpty(key.PrivateKeyOverridePassword))
                            {
                                sshJump.Password = key.PrivateKeyOverridePassword.FromString();
                            }
                        }
                    }
                    
                    // Checked after the linked-key step, so it also applies when a resolved key
                    // itself reports the personal-key type. The personal key's fields replace the
                    // gateway key fields on the connection.
                    if (connection.Terminal.SSHGatewayPrivateKeyType == PrivateKeyType.UseMyPersonalPrivateKey)
                    {
                        var myPersonalPrivateKeyConnection = TemplateManager.CreateMyPersonalPrivateKey(false);

                        connection.Terminal.SSHGatewayPrivateKeyType = myPersonalPrivateKeyConnection.Credentials.PrivateKeyType;
                        connection.Terminal.SSHGatewayPrivateKeyData = myPersonalPrivateKeyConnection.Credentials.PrivateKeyData;
                        connection.Terminal.SSHGatewayPrivateKeyFileName = myPersonalPrivateKeyConnection.Credentials.PrivateKeyFileName;
                        connection.Terminal.SSHGatewayPrivateKeyPassPhrase = myPersonalPrivateKeyConnection.Credentials.PrivateKeyPassPhrase;
                        connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = myPersonalPrivateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;
                        
                        if (!string.IsNullOrEmpty(myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverrideUsername))
                        {
                            sshJump.User = myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverrideUsername;
                        }
                        
                        if (!string.IsNullOrEmpty(myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverridePassword))
                        {
                            sshJump.Password = myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverridePassword.FromString();
                        }
                    }
                    
                    // The gateway key is built after all rewrites above, so it reflects the
                    // resolved or personal key, and it is attached to this jump, not to the
                    // terminal.
                    SetPrivateKey(terminal, connection, connection.Terminal.ToSSHGatewayPrivateKey(), sshJump);
                    sshJumps.Add(sshJump);
                }
                else if (sshGateways != null)
                {
                    // Multiple SSH gateways
                    foreach (var sshGateway in sshGateways)
                    {
                        // Each gateway becomes one jump with the same rules as the single case:
                        // port 22 when not positive, and credentials from its own mode.
                        var sshJump = new SshJump();
                        sshJump.Host = sshGateway.Host;
                        sshJump.Port = sshGateway.Port > 0 ? sshGateway.Port : 22;

                        var gatewayCredentials = ResolveSSHGatewayCredentials(connection, sshGateway.GetCredentialModeInfo(), engine);
                        
                        if (!string.IsNullOrEmpty(gatewayCredentials.UserName))
                        {
                            sshJump.User = gatewayCredentials.UserName;
                        }
                        
                        if (!string.IsNullOrEmpty(gatewayCredentials.Password))
                        {
                            sshJump.Password = gatewayCredentials.Password.FromString();
                        }

                        Business.Connection privateKeyConnection = null;
                        // Only the key-connection types and the vault-search type look for a key
                        // connection; other types keep the gateway's own key settings.
                        switch (sshGateway.PrivateKeyType)
                        {
                            case PrivateKeyType.UsePrivateKeyConnection:
                            case PrivateKeyType.UsePrivateKeyConnectionAndPassphrase:
                            {
                                privateKeyConnection = engine.FindConnection(sshGateway.PrivateKeyConnectionID);
                                break;
                            }
                            case PrivateKeyType.UserVaultPrivateKeyConnection:
                            {
                                var privateVaultFindKeyText = sshGateway.PrivateKeyPrivateVaultString;
                                // The vault search text has variables replaced against the main
                                // connection, and the search is limited to PrivateKey connections.
                                privateVaultFindKeyText = VariableManager.ReplaceVariables(privateVaultFindKeyText, connection);

                                var searchStringResult = PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter()
                                {
                                    SearchString = privateVaultFindKeyText,
                                    ConnectionTypes = new[] { ConnectionType.PrivateKey }
                                });

                                var privateConnectionID = searchStringResult?.GetConnectionID();
                                // With no ID found, Setup returns at this point, so later
                                // settings, port forwards and terminal.Jumps are not applied for
                                // this call. A debug line is logged only when the search produced
                                // no result at all.
                                if (privateConnectionID == null)
                                {
                                    if (searchStringResult == null)
                                    {
                                        LogManager.LogDebug("DaldevelTerminalManager UserVaultSearch: searchStringResult is null", DebugLevel.Standard);
                                    }

                                    return;
                                }

                                // A missing private vault engine leaves the key connection null,
                                // and the gateway keeps its own key settings.
                                privateKeyConnection = EngineCurrencyManager.PrivateVaultEngine?.FindConnection(privateConnectionID);
                                
                                break;
                            }
                        }

                        if (privateKeyConnection != null)
                        {
                            var key = PrivateKeyManager.ResolvePrivateKey(privateKeyConnection);
                            // The link ID is cleared whenever a key connection was found, before
                            // it is known whether the key resolves.
                            sshGateway.PrivateKeyConnectionID = string.Empty;
                            if (key != null)
                            {
                                sshGateway.PrivateKeyType = key.PrivateKeyType;
                                sshGateway.PrivateKeyFileName = VariableManager.ReplaceVariables(key.PrivateKeyFileName, privateKeyConnection);
                                sshGateway.PrivateKeyData = key.PrivateKeyData;
                                sshGateway.PrivateKeyPassPhrase = key.PrivateKeyPassPhrase;
                                sshGateway.PrivateKeyPromptForPassPhrase = key.PrivateKeyPromptForPassPhrase;

                                if (!string.IsNullOrEmpty(key.PrivateKeyOverrideUsername))
                                {
                                    sshJump.User = key.PrivateKeyOverrideUsername;
                                }

                                if (!string.IsNullOrEmpty(key.PrivateKeyOverridePassword))
                                {
                                    sshJump.Password = key.PrivateKeyOverridePassword.FromString();
                                }
                            }
                        }
                        
                        // As in the single case, the personal key replaces the gateway's key
                        // fields, and any override user name or password replaces the credentials
                        // resolved above.
                        if (sshGateway.PrivateKeyType == PrivateKeyType.UseMyPersonalPrivateKey)
                        {
                            var myPersonalPrivateKeyConnection = TemplateManager.CreateMyPersonalPrivateKey(false);

                            sshGateway.PrivateKeyType = myPersonalPrivateKeyConnection.Credentials.PrivateKeyType;
                            sshGateway.PrivateKeyData = myPersonalPrivateKeyConnection.Credentials.PrivateKeyData;
                            sshGateway.PrivateKeyFileName = myPersonalPrivateKeyConnection.Credentials.PrivateKeyFileName;
                            sshGateway.PrivateKeyPassPhrase = myPersonalPrivateKeyConnection.Credentials.PrivateKeyPassPhrase;
                            sshGateway.PrivateKeyPromptForPassPhrase = myPersonalPrivateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;
                            
                            if (!string.IsNullOrEmpty(myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverrideUsername))
                            {
                                sshJump.User = myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverrideUsername;
                            }
                            
                            if (!string.IsNullOrEmpty(myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverridePassword))
                            {
                                sshJump.Password = myPersonalPrivateKeyConnection.Credentials.PrivateKeyOverridePassword.FromString();
                            }
                        }
                        
                        // Key and certificate are attached to this jump; the jump is then
                        // appended, so the order of jumps matches the gateway array order.
                        SetPrivateKey(terminal, connection, sshGateway.ToPrivateKey(), sshJump);
                        SetPrivateKeyCertificate(terminal, connection, sshGateway.ToPrivateKeyCertificate(), sshJump);
                        sshJumps.Add(sshJump);
                    }
                }
                
                // Reached only when no vault lookup ended Setup early.
                terminal.Jumps = sshJumps.ToArray();
            }
            
            // Port forwarding (SSH only)
            if (terminal is XtermSsh xtermSsh)
            {
                // Port forwarding exists only on the SSH terminal type, and SetPortforwards
                // rewrites connection.Terminal.PortForwards with expanded values.
                SetPortforwards(xtermSsh, connection);
            }
            
            // Network settings
            terminal.InternetProtocol = GetInternetProtocol(connection);
            // Serial and TeraTerm connections, or the global terminal-logging option, force
            // verbose level 2; otherwise the connection's own level applies.
            terminal.LogToTerminal = connection.Terminal.LogToTerminal;
            
            if (connection.ConnectionType == ConnectionType.Serial || 
                connection.ConnectionType == ConnectionType.TeraTerm || 
                OptionManager.Options.EnableDaldevelTerminalLogging)
            {
                terminal.VerboseLevel = 2;
            }
            else
            {
                terminal.VerboseLevel = connection.Terminal.VerboseLevel;
            }
            
            // Terminal type
            var terminalType = connection.Terminal.UseDefaultOverrideTerminalName && string.IsNullOrEmpty(connection.Terminal.OverrideTerminalName)
                ? OptionManager.Options.Terminal.DefaultTerminalType
                : connection.Terminal.OverrideTerminalName;
            
            // The global default terminal type is used only when the connection opts into it and
            // has no override name; otherwise the override name is used. An empty result leaves
            // the terminal's type unchanged.
            if (!string.IsNullOrEmpty(terminalType))
            {
                terminal.TerminalType = terminalType;
            }
            
            // Character encoding
            terminal.CodePage = GetCodePage(connection);
            
            // Terminal behavior
            terminal.AutoWrapMode = GetAutoWrapMode(connection);
            // May create the log directory as a side effect and yields null when file logging is
            // off.
            terminal.LogFileName = GetLogFileName(connection);
            terminal.LocalEcho = GetLocalEcho(connection);
            terminal.NoDestructiveBackspace = connection.Terminal.ForceNonDestructiveBackspace;
            // Note the pairing: ImplicitLFinCR feeds CRImpliesLF and ImplicitCRinLF feeds
            // LFImpliesCR.
            terminal.CRImpliesLF = connection.Terminal.ImplicitLFinCR;
            terminal.LFImpliesCR = connection.Terminal.ImplicitCRinLF;
            terminal.SendTelnetNewLine = connection.Terminal.SendTelnetNewLine;
            // A fixed size is set only when both columns and rows are nonzero; for example 80
            // columns with 0 rows leaves the size unset.
            terminal.BackscrollMax = connection.Terminal.MaxScrollbackLines;
            
            if (connection.Terminal.Columns != 0 && connection.Terminal.Rows != 0)
            {
                terminal.FixedSize = new Xterm.CellCount(connection.Terminal.Columns, connection.Terminal.Rows);
            }
            
            terminal.ApplicationCursorKeys = GetApplicationCursorKeys(connection);
            // For each of these two settings the connection value wins unless it is Default, in
            // which case the global option decides, with false when both are Default.
            terminal.NoApplicationKeys = LoadConnectionOptionSetting(connection.Terminal.DisableKeypadMode, OptionManager.Options.Terminal.DisableKeypadMode);
            terminal.Compression = LoadConnectionOptionSetting(connection.Terminal.Compression, OptionManager.Options.Terminal.EnableCompression);
            terminal.ApplicationKeypad = GetApplicationKeypad(connection);
            terminal.BackspaceIsDelete = GetBackspaceIsDelete(connection);
            terminal.RXVTHomeEnd = GetRXVTHomeEnd(connection);
            terminal.FunctionKeys = GetFunctionKeys(connection);
            
            // Keepalive settings
            terminal.TcpKeepAlive = connection.Terminal.EnableTCPKeepalives;
            // The keepalive interval is passed on unchanged as the ping interval, and the ping
            // text is only replaced when a character is configured.
            terminal.PingInterval = connection.Terminal.TCPKeepaliveInterval;
            
            if (!string.IsNullOrEmpty(connection.Terminal.PingCharacter))
            {
                // Regex.Unescape turns escape text into real characters, so a stored \r becomes a
                // carriage return; malformed escapes throw ArgumentException, which is not caught
                // here.
                terminal.PingText = Regex.Unescape(connection.Terminal.PingCharacter);
            }
            
            terminal.CursorType = GetCursorType(connection);
            terminal.CursorBlink = GetCursorBlink(connection);
            terminal.CursorBlinkRate = connection.Terminal.CursorBlinkRate;
            terminal.GssapiAuthentication = connection.Terminal.GssApiAuthentication;
            terminal.GssapiDelegation = connection.Terminal.GssApiCredentialDelegation;
            terminal.RemoteCommand = connection.Terminal.RemoteCommand;
            terminal.RemoteMonitoring = GetRemoteMonitoring(connection);
            terminal.RemoteMonitoringInterval = connection.Terminal.RemoteMonitoringInterval;
            terminal.Answerback = connection.Terminal.Answerback;
            terminal.ResetScrollOnDisplay = GetResetScrollOnDisplay(connection);
            terminal.InteractiveAuthOnTerminal = GetInteractiveAuthOnTerminal(connection);
            terminal.DisableControlWheel = GetDisableControlWheel(connection);
            terminal.SendScrollWheel = GetSendScrollWheel(connection);
            // A custom minimum Diffie-Hellman size is used only in Custom mode; every other mode
            // uses 1024.
            terminal.MinimumDiffieHellmanSize = (connection.Terminal.MinimumDiffieHellmanKeySizeMode == TerminalMinimumDiffieHellmanKeySizeMode.Custom) ? (int)connection.Terminal.MinimumDiffieHellmanKeySizeValue : 1024;
            // Only an explicit True ignores the substitute character; Default has no global
            // fallback and counts as false.
            terminal.IgnoreSubstituteCharacter = connection.Terminal.IgnoreSubstituteCharacter == DefaultBoolean.True;
            terminal.PasteDelay = connection.Terminal.PasteDelay;
            terminal.SkipEnvironmentVariableSetup = connection.Terminal.SkipEnvironmentVariableSetup;
            terminal.TcpDisableNagle = connection.Terminal.TCPDisableNagle;

            //Serial does not support Pragma display at this moment
            if (connection.ConnectionType != ConnectionType.Serial && connection.ConnectionType != ConnectionType.TeraTerm)
            {
                // Syntax coloring items are appended to the terminal's existing list for every
                // other connection type.
                SetSyntaxColoring(terminal, connection);
            }
            
            // Proxy settings
            if (connection.Terminal.ProxyType != TelnetTerminalProxyType.Disabled || connection.Terminal.ProxyMode != ProxyMode.None)
            {
                // The block is entered when either a proxy type or a proxy mode is set, but only
                // the Linked and Custom modes assign anything.
                switch (connection.Terminal.ProxyMode)
                {
                    case ProxyMode.Linked:
                        // A missing linked connection, or one without a proxy tunnel, leaves every
                        // proxy setting on the terminal untouched.
                        var linkedProxyID = engine.FindConnection(connection.Terminal.LinkedProxyID);
                        if (linkedProxyID?.ProxyTunnel != null)
                        {
                            var proxyTunnel = linkedProxyID.ProxyTunnel;
                            // A Wrap tunnel is sent as SOCKS5 here, while the Custom branch below
                            // maps Wrap to ProxyWrap. Unlisted tunnel types keep the current
                            // ProxyType, but host, port and user are still set.
                            switch (proxyTunnel.ProxyType)
                            {
                                case ProxyTunnelType.Socks4:
                                    terminal.ProxyType = ProxyType.ProxySocks4;
                                    break;
                                case ProxyTunnelType.Http:
                                case ProxyTunnelType.Https:
                                    terminal.ProxyType = ProxyType.ProxyHttp;
                                    break;
                                case ProxyTunnelType.Wrap:
                                    terminal.ProxyType = ProxyType.ProxySocks5;
                                    break;
                            }

                            terminal.ProxyExclusion = string.Empty;
                            terminal.ProxyHost = proxyTunnel.ProxyHost;
                            terminal.ProxyPort = proxyTunnel.ProxyPort;
                            terminal.ProxyUser = proxyTunnel.Username;
                            
                            // An empty tunnel password leaves any password already on the
                            // terminal.
                            if (!string.IsNullOrEmpty(proxyTunnel.Password))
                            {
                                terminal.ProxyPassword = proxyTunnel.Password.FromString();
                            }
                        }

                        break;
                    case ProxyMode.Custom:
                        switch (connection.Terminal.ProxyType)
                        {
                            case TelnetTerminalProxyType.Socks5:
                                terminal.ProxyType = ProxyType.ProxySocks5;
                                break;
                            case TelnetTerminalProxyType.Socks4:
                                terminal.ProxyType = ProxyType.ProxySocks4;
                                break;
                            case TelnetTerminalProxyType.HttpConnect:
                                terminal.ProxyType = ProxyType.ProxyHttp;
                                break;
                            case TelnetTerminalProxyType.Wrap:
                                terminal.ProxyType = ProxyType.ProxyWrap;
                                break;
                            case TelnetTerminalProxyType.Telnet:
                                terminal.ProxyType = ProxyType.ProxyTelnet;
                                break;
                        }

                        terminal.ProxyExclusion = string.Empty;
                        terminal.ProxyHost = connection.Terminal.ProxyHost;
                        // A proxy port of 0 or below becomes 80, and the DNS hint is taken from
                        // GetProxyDns.
                        terminal.ProxyPort = (connection.Terminal.ProxyHostPort > 0) ? connection.Terminal.ProxyHostPort : 80;
                        terminal.ProxyResolveHint = GetProxyDns(connection);

                        // A credential connection ID takes precedence over the inline user name
                        // and password. If it resolves to null, the proxy user is not set at all.
                        if (!string.IsNullOrEmpty(connection.Terminal.ProxyCredentialConnectionID))
                        {
                            var credential = BusinessManager.ConnectionService.GetCredentialResolved(connection, connection.Terminal.ProxyCredentialConnectionID, CredentialRepositoryDestination.TerminalProxy);
                            if (credential != null)
                            {
                                terminal.ProxyUser = credential.UserName;
                                
                                if (!string.IsNullOrEmpty(credential.Password))
                                {
                                    terminal.ProxyPassword = credential.Password.FromString();
                                }
                            }
                        }
                        else
                        {
                            // read the proxy server settings manually
                            terminal.ProxyUser = connection.Terminal.ProxyUsername;
                            
                            // A proxy connect command is applied only in the inline branch, and
                            // only when non-empty.
                            if (!string.IsNullOrEmpty(connection.Terminal.ProxyPassword))
                            {
                                terminal.ProxyPassword = connection.Terminal.ProxyPassword.FromString();
                            }
                            
                            if (!string.IsNullOrEmpty(connection.Terminal.ProxyTelnetCommand))
                            {
                                terminal.ProxyConnectCommand = connection.Terminal.ProxyTelnetCommand;
                            }
                        }
                        
                        break;
                }
            }
            
            // X11 forwarding
            if (connection.Terminal.UseX11Forwarding || connection.Terminal.EnableX11Forwarding == DefaultBoolean.True)
            {
                // An explicit connection setting uses the connection's authority file and display.
                terminal.X11AuthorityFile = connection.Terminal.X11AuthorityFilePath;
                terminal.X11Display = connection.Terminal.X11DisplayLocation;
                terminal.X11Forwarding = true;
            }
            else if (connection.Terminal.EnableX11Forwarding == DefaultBoolean.Default && OptionManager.Options.Terminal.EnableX11Forwarding == DefaultBoolean.True)
            {
                // Global X11 settings apply only when the connection says Default and the global
                // option is True; in any other case X11Forwarding is not assigned here.
                terminal.X11AuthorityFile = OptionManager.Options.Terminal.X11AuthorityFilePath;
                terminal.X11Display = OptionManager.Options.Terminal.X11DisplayLocation;
                terminal.X11Forwarding = true;
            }
            
            // Serial connection settings
            if (connection.ConnectionType == ConnectionType.SerialTerminal)
            {
                // Serial line settings apply only to the SerialTerminal type; Serial and TeraTerm
                // types skip them.
                terminal.DataBitCount = connection.Terminal.SerialDataBits;
                terminal.FlowControl = GetSerialFlowControl(connection);
                terminal.SerialLine = connection.Terminal.SerialLine;
                terminal.Parity = GetSerialParity(connection);
                // Serial speed is stored as another type and cast to int for the baud rate.
                terminal.BaudRate = (int)connection.Terminal.SerialSpeed;

                // Serial connection expect the number of half stops
                terminal.StopBitCount = connection.Terminal.SerialStopBits * 2;
            }

            // Font and appearance
            SetTerminalFontHeight(connection, terminal);
            // Font name, bold text and quality follow the same font-mode choice as the height set
            // just before.
            SetTerminalFontName(connection, terminal);
            SetTerminalBoldText(connection, terminal);
            SetTerminalFontQuality(connection, terminal);

            // Colors
            if (connection.Terminal.ColorMode == TerminalColorMode.Default)
            {
                // In Default color mode, global colors are applied only when the global override
                // is on; otherwise the terminal keeps its built-in palette.
                if (OptionManager.Options.Terminal.OverrideColors)
                {
                    SetTerminalColors(terminal, OptionManager.Options.Terminal.GetColorList());
                }
            }
            else
            {
                // Any non-default color mode uses the connection's own color list, parsed by
                // SetTerminalColors.
                SetTerminalColors(terminal, connection.Terminal.GetColorList());
            }

            // Text selection
            terminal.DoubleClickDelimiters = GetDoubleClickDelimiters(connection);

            // SSH algorithms
            if (terminal is XtermSsh xtermSsh2)
            {
                // Only Default and Custom algorithm modes assign algorithms; any other mode leaves
                // SelectedAlgorithms unchanged.
                SshAlgorithms algorithms = null;
                var algorithmSupportMode = connection.Terminal.AlgorithmSupportMode;
                switch (algorithmSupportMode)
                {
                    case TerminalAlgorithmSupportMode.Default:
                        //Default (Custom) are stored as published setting.
                        algorithms = SshAlgorithmList(
                            OptionManager.OptionSensitive.SshAlgorithmCipherString,
                            OptionManager.OptionSensitive.SshAlgorithmHostKeyString, 
                            OptionManager.OptionSensitive.SshAlgorithmKexString,
                            OptionManager.OptionSensitive.SshAlgorithmMacString
                        );

                        // Default mode builds the list from the four sensitive global algorithm
                        // strings.
                        xtermSsh2.SelectedAlgorithms = algorithms;
                        break;
                    case TerminalAlgorithmSupportMode.Custom:
                        //Custom are stored as edit mode setting (cache).
                        xtermSsh2.SelectedAlgorithms = SshAlgorithmList(connection.Terminal);
                        // Custom mode reads the four lists stored on the connection's terminal
                        // settings.
                        break;
                }
            }

            // Environment variables
            if (!connection.Terminal.SSHTerminalEnvironmentVariables.IsNullOrEmpty())
            {
                // When a variable name repeats, the first value wins and later entries are
                // skipped, so Dictionary.Add never sees a duplicate key. Env is assigned only when
                // the list is non-empty.
                var environment = new Dictionary<string, string>();
                foreach (var variable in connection.Terminal.SSHTerminalEnvironmentVariables)
                {
                    if (!environment.ContainsKey(variable.Variable))
                    {
                        environment.Add(variable.Variable, variable.Value);
                    }
                }
                terminal.Env = environment;
            }
            
            // Key maps
            SetTerminalKeyMaps(connection, terminal);
            
            // ZModem download directory
            terminal.ZModemDownloadDirectory = connection.Terminal.ZmodemDownloadDirectory;
            
            // Recording format
            SetTerminalRecordingFormat(terminal);
        }

        /// <summary>
        /// Creates a new algorithm list based on the parameters provided.
        /// </summary>
        public static SshAlgorithms SshAlgorithmList(string cipherList, string hostKeyList, string kexList, string macList)
        {
            // Each list holds ';'-separated "name=bool" entries, for example
            // "aes256-ctr=true;3des-cbc=false" enables the first and disables the second. A null
            // list is skipped. Algorithms not mentioned keep whatever SshAlgorithms sets by
            // default.
            var newAlgorithms = new SshAlgorithms();

            foreach (var cipher in cipherList?.Split(';') ?? Array.Empty<string>())
            {
                try
                {
                    // An entry without '=' fails on the index and a non-boolean value fails in
                    // bool.Parse. Both are swallowed, so one bad or empty entry, such as the empty
                    // piece after a trailing ';', skips only that entry.
                    var algorithmString = cipher.Split('=');
                    newAlgorithms.SetCipherEnable(algorithmString[0], bool.Parse(algorithmString[1]));
                }
                catch
                {
                    //Unable to parse setting from terminal.
                }
            }

            // Host-key entries use the same "name=bool" format and skip rule as ciphers.
            foreach (var hostKey in hostKeyList?.Split(';') ?? Array.Empty<string>())
            {
                try
                {
                    var algorithmString = hostKey.Split('=');
                    newAlgorithms.SetHostKeyEnable(algorithmString[0], bool.Parse(algorithmString[1]));
                }
                catch
                {
                    //Unable to parse setting from terminal.
                }
            }

            // Key-exchange entries follow the same format and skip rule.
            foreach (var kex in kexList?.Split(';') ?? Array.Empty<string>())
            {
                try
                {
                    var algorithmString = kex.Split('=');
                    newAlgorithms.SetKexEnable(algorithmString[0], bool.Parse(algorithmString[1]));
                }
                catch
                {
                    //Unable to parse setting from terminal.
                }
            }

            // MAC entries follow the same format and skip rule.
            foreach (var mac in macList?.Split(';') ?? Array.Empty<string>())
            {
                try
                {
                    var algorithmString = mac.Split('=');
                    newAlgorithms.SetMacEnable(algorithmString[0], bool.Parse(algorithmString[1]));
                }
                catch
                {
                    //Unable to parse setting from terminal.
                }
            }

            return newAlgorithms;
        }

        /// <summary>
        /// Returns null for a null connection; otherwise it parses the four stored lists with the
        /// string overload.
        /// </summary>
        public static SshAlgorithms SshAlgorithmList(TerminalConnection terminalConnection)
        {
            if (terminalConnection == null)
            {
                return null;
            }

            return SshAlgorithmList(terminalConnection.SshAlgorithmCipherList, terminalConnection.SshAlgorithmHostKeyList, terminalConnection.SshAlgorithmKexList, terminalConnection.SshAlgorithmMacList);
        }

        /// <summary>
        /// Converts a TerminalConnection back into a PuttyConnection, mostly undoing
        /// FromPuttyConnection. Values meaning "default" on the terminal side are folded into
        /// concrete settings, so a round trip may not give back the same enum values.
        /// </summary>
        public static PuttyConnection ToPuttyConnection(TerminalConnection terminalConnection)
        {
            PuttyConnection connection = new PuttyConnection();
            connection.UseSession = false;
            connection.Host = terminalConnection.Host;
            // Port and SessionPort both receive HostPort, so FromPuttyConnection recovers HostPort
            // whichever of the two it prefers.
            connection.Port = terminalConnection.HostPort;
            connection.SessionPort = terminalConnection.HostPort;
            connection.InternetProtocol = terminalConnection.InternetProtocol;
            connection.Password = terminalConnection.Password;
            connection.AlwaysAskForPassword = terminalConnection.AlwaysAskForPassword;

            if (!terminalConnection.PortForwards.IsNullOrEmpty())
            {
                List<string> newForwards = new List<string>();

                // Each forward is written with PortForward.ToString, and that text is what
                // FromPuttyConnection later splits on ':'.
                foreach (PortForward forward in terminalConnection.PortForwards)
                {
                    newForwards.Add(forward.ToString());
                }

                connection.PortFowardingArray = newForwards.ToArray();
            }

            connection.SetPrivateKey(terminalConnection.ToPrivateKey());
            // The prompt flag survives only when no passphrase is stored, matching the rule in the
            // forward conversion.
            connection.PrivateKeyPromptForPassPhrase = terminalConnection.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(terminalConnection.PrivateKeyPassPhrase);
            connection.ProxyUrl = terminalConnection.ProxyHost;
            // A proxy port of 0 becomes 3128, undoing the 3128-to-0 mapping in
            // FromPuttyConnection.
            connection.ProxyPort = (terminalConnection.ProxyHostPort == 0) ? 3128 : terminalConnection.ProxyHostPort;
            connection.ProxyPassword = terminalConnection.ProxyPassword;

            // Wrap and Telnet proxy types have no counterpart, so the PuttyConnection keeps its
            // default ProxyType for them while UseProxy is still set to true.
            switch (terminalConnection.ProxyType)
            {
                case TelnetTerminalProxyType.Disabled:
                    connection.ProxyType = TelnetProxyType.None;
                    break;
                case TelnetTerminalProxyType.HttpConnect:
                    connection.ProxyType = TelnetProxyType.HTTPConnect;
                    break;
                case TelnetTerminalProxyType.Socks5:
                    connection.ProxyType = TelnetProxyType.Socks5;
                    break;
                case TelnetTerminalProxyType.Socks4:
                    connection.ProxyType = TelnetProxyType.Socks4;
                    break;
                case TelnetTerminalProxyType.Wrap:
                    break;
                case TelnetTerminalProxyType.Telnet:
                    break;
            }

            // A disabled proxy turns UseProxy off and stores HTTPConnect as the type, replacing
            // the None set in the switch above.
            if (terminalConnection.ProxyType == TelnetTerminalProxyType.Disabled)
            {
                connection.UseProxy = false;
                connection.ProxyType = TelnetProxyType.HTTPConnect;
            }
            else
            {
                connection.UseProxy = true;
            }

            connection.ProxyUserName = terminalConnection.ProxyUsername;
            connection.LoginName = terminalConnection.Username;
            connection.Verbose = terminalConnection.VerboseLevel > 0;
            connection.FontName = terminalConnection.Font;
            connection.FontSize = terminalConnection.FontSize;

            connection.Scripting = terminalConnection.AfterConnectMacros;
            connection.ScriptingMore = terminalConnection.AfterConnectMacrosMore;
            connection.ScriptingDelay = terminalConnection.AfterConnectMacroDelay;
            connection.ScriptingEnterAfterCommand = terminalConnection.AfterConnectMacroEnterAfterCommand;

            connection.TerminalName = terminalConnection.OverrideTerminalName;

            if (terminalConnection.Encoding == TerminalEncoding.Utf8)
            {
                connection.TelnetEncoding = "UTF-8";
            }

            // Both Wrap and DefaultWrap become On; only NoWrap and other values become Off.
            connection.AutoWrap = (terminalConnection.AutoWrap == TerminalAutoWrap.Wrap || terminalConnection.AutoWrap == TerminalAutoWrap.DefaultWrap) ? TelnetAutoWrapMode.On : TelnetAutoWrapMode.Off;
            // Default and On give local echo; DefaultOn and Off do not.
            connection.LocalEcho = (terminalConnection.LocalEcho == TerminalLocalEcho.Default || terminalConnection.LocalEcho == TerminalLocalEcho.On);
            connection.ForceNonDestructiveBackspace = terminalConnection.ForceNonDestructiveBackspace;
            connection.ImplicitCarriageReturnInLineFeed = terminalConnection.ImplicitCRinLF;
            // 2000 scrollback lines become a history of 256 and other values are kept, undoing the
            // forward mapping.
            connection.HistoryMaxLength = (terminalConnection.MaxScrollbackLines == 2000) ? 256 : terminalConnection.MaxScrollbackLines;
            // The "default" variants of cursor and backspace modes count as their named mode, and
            // a Default home/end mode counts as Standard.
            connection.CursorKeyMode = (terminalConnection.CursorKeyMode == TerminalCursorKeyMode.DefaultApplication || terminalConnection.CursorKeyMode == TerminalCursorKeyMode.Application) ? TelnetCursorKeyMode.Application : TelnetCursorKeyMode.Normal;
            connection.BackspaceSequence = (terminalConnection.BackspaceKeyMode == TerminalBackspaceKeyMode.ControlH || terminalConnection.BackspaceKeyMode == TerminalBackspaceKeyMode.DefaultControlH) ? TelnetBackspaceSequence.ControlH : TelnetBackspaceSequence.Del;
            connection.HomeEndKeysMode = (terminalConnection.HomeEndKeyMode == TerminalHomeEndKeyMode.Default || terminalConnection.HomeEndKeyMode == TerminalHomeEndKeyMode.Standard) ? TelnetHomeEndKeysMode.Standard : TelnetHomeEndKeysMode.Rxvt;

            // Function-key modes without a counterpart leave the PuttyConnection default
            // unchanged.
            switch (terminalConnection.FunctionKeysMode)
            {
                case TerminalFunctionKeysMode.Xterm:
                    connection.FunctionKeysMode = TelnetFunctionKeysMode.Xterm;
                    break;
                case TerminalFunctionKeysMode.VT220:
                    connection.FunctionKeysMode = TelnetFunctionKeysMode.Vt220;
                    break;
                case TerminalFunctionKeysMode.SCOAnsi:
                    connection.FunctionKeysMode = TelnetFunctionKeysMode.Sco;
                    break;
                case TerminalFunctionKeysMode.Linux:
                    connection.FunctionKeysMode = TelnetFunctionKeysMode.Linux;
                    break;
                case TerminalFunctionKeysMode.ESC:
                    connection.FunctionKeysMode = TelnetFunctionKeysMode.Esc;
                    break;
                default:
                    break;
            }

            // In connection font mode the font is assigned again with the same values as above, so
            // the copied font is kept either way.
            if (terminalConnection.FontMode == TerminalFontMode.ConnectionFont)
            {
                connection.FontName = terminalConnection.Font;
                connection.FontSize = terminalConnection.FontSize;
            }

            if (terminalConnection.EnableTCPKeepalives)
            {
                // Integer division by 60, so 300 becomes 5 and 90 becomes 1.
                connection.KeepAliveInterval = terminalConnection.TCPKeepaliveInterval / 60;
            }

            if (terminalConnection.EnableLogging && terminalConnection.LogMode == TerminalLogMode.File)
            {
                // File logging always becomes raw-terminal recording.
                connection.RecordingMode = TelnetRecordingMode.RawTerminal;
                connection.RecordingFileName = terminalConnection.LogPath;
            }

            return connection;
        }

        /// <summary>
        /// Gets the application cursor keys.
        /// </summary>
        private static bool GetApplicationCursorKeys(Connection connection)
        {
            // Application cursor key states the cursor keys changes like Full application modes
            switch (connection.Terminal.CursorKeyMode)
            {
                // Only Application enables application cursor keys; DefaultApplication and unknown
                // values stay in normal mode, and no global option is consulted.
                case TerminalCursorKeyMode.Normal:
                    return false;
                case TerminalCursorKeyMode.DefaultApplication:
                    return false;
                case TerminalCursorKeyMode.Application:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the application keypad value state.
        /// </summary>
        private static bool GetApplicationKeypad(Connection connection)
        {
            // A Default connection value defers to the global keypad option, and Default at both
            // levels means normal keypad. An unlisted global value reaches the break and also ends
            // in false.
            var mode = connection.Terminal.KeypadMode;
            switch (mode)
            {
                case TerminalKeypadMode.Default:
                    switch (OptionManager.Options.Terminal.KeypadMode)
                    {
                        case TerminalKeypadMode.Default:
                            return false;
                        case TerminalKeypadMode.Application:
                            return true;
                        case TerminalKeypadMode.Normal:
                            return false;
                    }

                    break;
                case TerminalKeypadMode.Application:
                    return true;
                case TerminalKeypadMode.Normal:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// No global fallback applies here; every value except NoWrap, including unknown ones,
        /// enables auto-wrap.
        /// </summary>
        private static bool GetAutoWrapMode(Connection connection)
        {
            switch (connection.Terminal.AutoWrap)
            {
                case TerminalAutoWrap.DefaultWrap:
                    return true;
                case TerminalAutoWrap.Wrap:
                    return true;
                case TerminalAutoWrap.NoWrap:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// A Default connection value defers to the global option. Only ControlH makes backspace
        /// send ^H; Del, DefaultControlH, and a value still Default after the fallback all make
        /// backspace send DEL.
        /// </summary>
        private static bool GetBackspaceIsDelete(Connection connection)
        {
            var backspaceKey = connection.Terminal.BackspaceKeyMode;
            if (backspaceKey == TerminalBackspaceKeyMode.Default)
            {
                backspaceKey = OptionManager.Options.Terminal.BackspaceKeyMode;
            }
            switch (backspaceKey)
            {
                case TerminalBackspaceKeyMode.ControlH:
                    return false;
                case TerminalBackspaceKeyMode.Del:
                    return true;
                case TerminalBackspaceKeyMode.DefaultControlH:
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Maps the stored encoding to the code page text assigned to terminal.CodePage. Default
        /// and unknown values return null. The strings are passed as they stand, so editing their
        /// spelling changes what the terminal receives.
        /// </summary>
        private static string GetCodePage(Connection connection)
        {
            switch (connection.Terminal.Encoding)
            {
                case TerminalEncoding.Default:
                    return null;
                case TerminalEncoding.UseFontEncoding:
                    return "Use font encoding";
                case TerminalEncoding.Utf8:
                    return "UTF-8";
                case TerminalEncoding.ISO8859_1Latin1WestEurope1998:
                    return "ISO-8859-1:1998 (Latin-1, West Europe)";
                case TerminalEncoding.ISO8859_2Latin2EastEurope1999:
                    return "ISO-8859-2:1999 (Latin-2, East Europe)";
                case TerminalEncoding.ISO8859_3Latin3SouthEurope1999:
                    return "ISO-8859-3:1999 (Latin-3, South Europe)";
                case TerminalEncoding.ISO8859_4Latin4NorthEurope1998:
                    return "ISO-8859-4:1998 (Latin-4, North Europe)";
                case TerminalEncoding.ISO8859_5LatinOrCyrillic1999:
                    return "ISO-8859-5:1999 (Latin/Cyrillic)";
                case TerminalEncoding.ISO8859_6LatinOrArabic1999:
                    return "ISO-8859-6:1999 (Latin/Arabic)";
                case TerminalEncoding.ISO8859_7Latin1987:
                    return "ISO-8859-7:1987 (Latin/Greek)";
                case TerminalEncoding.ISO8859_8LatinHebrew1999:
                    return "ISO-8859-8:1999 (Latin/Hebrew)";
                case TerminalEncoding.ISO8859_9Latin5Turkish1999:
                    return "ISO-8859-9:1999 (Latin-5, Turkish)";
                case TerminalEncoding.ISO8859_10Latin6Nordic1998:
                    return "ISO-8859-10:1998 (Latin-6, Nordic)";
                case TerminalEncoding.ISO8859_11Latin2001:
                    return "ISO-8859-11:2001 (Latin/Thai)";
                case TerminalEncoding.ISO8859_13Latin7Baltic1998:
                    return "ISO-8859-13:1998 (Latin-7, Baltic)";
                case TerminalEncoding.ISO8859_14Latin8Celtic1998:
                    return "ISO-8859-14:1998 (Latin-8, Celtic)";
                case TerminalEncoding.ISO8859_15Latin9Euro1999:
                    return "ISO-8859-15:1999 (Latin-9, \"euro\")";
                case TerminalEncoding.ISO8859_16Latin102001:
                    return "ISO-8859-16:2001 (Latin-10, Balkan)";
                case TerminalEncoding.KOI8_U:
                    return "KOI8-U";
                case TerminalEncoding.KOI8_R:
                    return "KOI8-R";
                case TerminalEncoding.HP_ROMAN8:
                    return "HP-ROMAN8";
                case TerminalEncoding.VSCII:
                    return "VSCII";
                case TerminalEncoding.DEC_MCS:
                    return "DEC-MCS";
                case TerminalEncoding.Win1250:
                    return "Win1250 (Central European)";
                case TerminalEncoding.Win1251:
                    return "Win1251 (Cyrillic)";
                case TerminalEncoding.Win1252:
                    return "Win1252 (Western)";
                case TerminalEncoding.Win1253:
                    return "Win1253 (Greek)";
                case TerminalEncoding.Win1254:
                    return "Win1254 (Turkish)";
                case TerminalEncoding.Win1255:
                    return "Win1255 (Hebrew)";
                case TerminalEncoding.Win1256:
                    return "Win1256 (Arabic)";
                case TerminalEncoding.Win1257:
                    return "Win1257 (Baltic)";
                case TerminalEncoding.Win1258:
                    return "Win1258 (Vietnamese)";
                case TerminalEncoding.CP437:
                    return "CP437";
                case TerminalEncoding.CP620:
                    return "CP620 (Mazovia)";
                case TerminalEncoding.CP819:
                    return "CP819";
                case TerminalEncoding.CP852:
                    return "CP852";
                case TerminalEncoding.CP878:
                    return "CP878";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The connection's delimiters win when non-empty, then the global ones; null when neither
        /// is set.
        /// </summary>
        private static string GetDoubleClickDelimiters(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.Terminal.DoubleClickDelimiters))
            {
                return connection.Terminal.DoubleClickDelimiters;
            }
            
            if (!string.IsNullOrEmpty(OptionManager.Options.Terminal.DoubleClickDelimiters))
            {
                return OptionManager.Options.Terminal.DoubleClickDelimiters;
            }
            return null;
        }

        /// <summary>
        /// Default and unknown modes use xterm function keys, and the ESC mode is sent as the Linux
        /// key type.
        /// </summary>
        private static KeyType GetFunctionKeys(Connection connection)
        {
            switch (connection.Terminal.FunctionKeysMode)
            {
                case TerminalFunctionKeysMode.Default:
                    return KeyType.Xterm;
                case TerminalFunctionKeysMode.Xterm:
                    return KeyType.Xterm;
                case TerminalFunctionKeysMode.VT220:
                    return KeyType.VT220;
                case TerminalFunctionKeysMode.Linux:
                    return KeyType.Linux;
                case TerminalFunctionKeysMode.SCOAnsi:
                    return KeyType.SCOAnsi;
                case TerminalFunctionKeysMode.SCOAnsiAltNum:
                    return KeyType.SCOAnsiAltNum;
                case TerminalFunctionKeysMode.Rxvt:
                    return KeyType.Rxvt;
                case TerminalFunctionKeysMode.Msmfkh:
                    return KeyType.Msmfkh;
                case TerminalFunctionKeysMode.SunType5:
                    return KeyType.SunType5;
                case TerminalFunctionKeysMode.SunType4:
                    return KeyType.SunType4;
                case TerminalFunctionKeysMode.IBM35021_2:
                    return KeyType.IBM35021_2;
                case TerminalFunctionKeysMode.IBM35021_3:
                    return KeyType.IBM35021_3;
                case TerminalFunctionKeysMode.IBM35021_4:
                    return KeyType.IBM35021_4;
                case TerminalFunctionKeysMode.PuTTYSpecific:
                    return KeyType.PuTTYSpecific;
                case TerminalFunctionKeysMode.ESC:
                    return KeyType.Linux;
                default:
                    return KeyType.Xterm;
            }
        }

        /// <summary>
        /// Only On returns TriState.True; Default, DefaultOn, Off and unknown values all return
        /// TriState.False, so no other TriState value is ever produced.
        /// </summary>
        private static TriState GetLocalEcho(Connection connection)
        {
            switch (connection.Terminal.LocalEcho)
            {
                case TerminalLocalEcho.Default:
                    return TriState.False;
                case TerminalLocalEcho.DefaultOn:
                    return TriState.False;
                case TerminalLocalEcho.On:
                    return TriState.True;
                case TerminalLocalEcho.Off:
                    return TriState.False;
                default:
                    return TriState.False;
            }
        }
        
        /// <summary>
        /// Only Remote asks the proxy to resolve names; Auto, Local and unknown values resolve
        /// locally.
        /// </summary>
        private static ProxyResolveHint GetProxyDns(Connection connection)
        {
            switch (connection.Terminal.ProxyDnsLookupType)
            {
                case TelnetTerminalDnsLookupType.Local:
                    return ProxyResolveHint.Local;
                case TelnetTerminalDnsLookupType.Auto:
                    return ProxyResolveHint.Local;
                case TelnetTerminalDnsLookupType.Remote:
                    return ProxyResolveHint.Remote;
                default:
                    return ProxyResolveHint.Local;
            }
        }

        /// <summary>
        /// Only the Rxvt mode enables rxvt-style Home/End; Default and Standard do not.
        /// </summary>
        private static bool GetRXVTHomeEnd(Connection connection)
        {
            switch (connection.Terminal.HomeEndKeyMode)
            {
                case TerminalHomeEndKeyMode.Default:
                    return false;
                case TerminalHomeEndKeyMode.Standard:
                    return false;
                case TerminalHomeEndKeyMode.Rxvt:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unknown flow-control values fall back to None.
        /// </summary>
        private static SerialFlowControl GetSerialFlowControl(Connection connection)
        {
            switch (connection.Terminal.SerialFlowControl)
            {
                case SerialFlowControlMode.Xon_Xoff:
                    return SerialFlowControl.Xon_Xoff;
                case SerialFlowControlMode.None:
                    return SerialFlowControl.None;
                case SerialFlowControlMode.CST_CTS:
                    return SerialFlowControl.CST_CTS;
                case SerialFlowControlMode.CST_DSR:
                    return SerialFlowControl.CST_DSR;
                case SerialFlowControlMode.CST_DTR:
                    return SerialFlowControl.CST_DSR;
                default:
                    return SerialFlowControl.None;
            }
        }

        /// <summary>
        /// Default and None both mean no parity; unknown values also fall back to None.
        /// </summary>
        private static SerialParity GetSerialParity(Connection connection)
        {
            switch (connection.Terminal.SerialParity)
            {
                case SerialParityMode.None:
                    return SerialParity.None;
                case SerialParityMode.Default:
                    return SerialParity.None;
                case SerialParityMode.Odd:
                    return SerialParity.Odd;
                case SerialParityMode.Even:
                    return SerialParity.Even;
                case SerialParityMode.Mark:
                    return SerialParity.Mark;
                case SerialParityMode.Space:
                    return SerialParity.Space;
                default:
                    return SerialParity.None;
            }
        }

        /// <summary>
        /// Parses "#RRGGBB" or "#AARRGGBB" text with Android's parser, which throws for malformed
        /// or null input.
        /// </summary>
        private static Android.Graphics.Color GetTerminalColorValue(String hexColor)
        {
            return Android.Graphics.Color.ParseColor(hexColor);
        }
        
        /// <summary>
        /// The connection's explicit True or False always wins; Default defers to the option.
        /// Example: (Default, True) gives true, (False, True) gives false, and Default at both
        /// levels gives false.
        /// </summary>
        private static bool LoadConnectionOptionSetting(DefaultBoolean connectionBoolean, DefaultBoolean optionBoolean)
        {
            switch (connectionBoolean)
            {
                case DefaultBoolean.Default:
                    switch (optionBoolean)
                    {
                        case DefaultBoolean.Default:
                            return false;
                        case DefaultBoolean.True:
                            return true;
                        case DefaultBoolean.False:
                            return false;
                        default:
                            return false;
                    }
                case DefaultBoolean.True:
                    return true;
                case DefaultBoolean.False:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Take variables from PortForwards and expand them to convert them into mask values.
        /// </summary>
        private static void ResolvePortForwards(Connection connection)
        {
            // Rebuilds the connection's port-forward list with variables expanded and replaces the
            // stored array, so the connection afterwards holds expanded values instead of the
            // variable text.
            var parsedPortForwards = new List<PortForward>();

            foreach (var portForwards in connection.Terminal.PortForwards)
            {
                var source = VariableManager.ExpandVariables(portForwards.Source);

                if (string.IsNullOrEmpty(source))
                {
                    // An empty expanded source binds to "localhost".
                    source = "localhost";
                }

                var sourcePort = portForwards.SourcePort;
                // -1 is passed as the fallback; only a positive extracted port is treated as a
                // port written inside the host text.
                var sourceInnerPort = ConnectionBusinessHelper.ExtractPort(source, -1);

                source = ConnectionBusinessHelper.TrimPort(source);

                // Example: when the source text "gw:2222" yields 2222 and the stored SourcePort is
                // 22, the forward uses 2222 with the port stripped from the host by TrimPort.
                if (sourceInnerPort > 0)
                {
                    // If ":x" is in the variable, then give priority to that value instead
                    sourcePort = sourceInnerPort;
                }

                // The destination gets the same expansion and embedded-port rule, but no fallback
                // host is supplied when it is empty.
                var destination = VariableManager.ExpandVariables(portForwards.Destination);
                var destinationPort = portForwards.DestinationPort;
                
                var destinationInnerPort = ConnectionBusinessHelper.ExtractPort(destination, -1);

                destination = ConnectionBusinessHelper.TrimPort(destination);

                if (destinationInnerPort > 0)
                {
                    // If ":x" is in the variable, then give priority to that value instead
                    destinationPort = destinationInnerPort;
                }

                // Forwards whose source port ends up below 1 are dropped, so a forward with no
                // source port never reaches SetPortforwards.
                if (!string.IsNullOrEmpty(source) && sourcePort >= 1)
                {
                    parsedPortForwards.Add(new PortForward(source, sourcePort, destination, destinationPort, portForwards.Mode, portForwards.Description));
                }
            }

            connection.Terminal.PortForwards = parsedPortForwards.ToArray();
        }

        /// <summary>
        /// Take the SpecialKeys from the Macro and convert them to their appropriate representation for the terminal.
        /// Please note: This function will happily replace invalid special keys without displaying message or otherwise 
        /// changing the returned value.
        /// </summary>
        private static string ResolveSpecialKeys(string toConvert)
        {
            //We want to seperate the macro into individual commands and send them one at the time
            var splittedString = Regex.Split(toConvert, @"(?<={CTRL}\w{1})|(?={CTRL}\w{1})", RegexOptions.IgnoreCase);

            //Let's do the CTRL+some key
            for (int i = 0; i < splittedString.Length; i++)
            {
                // The first split uses lookarounds, so "ab{CTRL}cde" becomes "ab", "{CTRL}c",
                // "de", and each control combination is isolated with exactly one following word
                // character.
                var macro = splittedString[i];
                if (macro.ToLowerInvariant().Contains("{ctrl}"))
                {
                    //CTRL string constant
                    macro = Regex.Replace(macro, "{ctrl}", string.Empty, RegexOptions.IgnoreCase);

                    //Program is currently x64char, while terminal expect UTF8
                    char keyChar = macro[0];
                    // After the marker is removed, only the first remaining character is used, and
                    // the whole piece is replaced by one control character.
                    int keyValue = Convert.ToInt32(keyChar);

                    //So between certain ranges y = x - 64
                    if (keyValue >= 64 && keyValue <= 95)
                    {
                        // Example: 'C' is 67, giving 3, the Ctrl+C character; '[' is 91, giving
                        // 27, the escape character.
                        keyValue -= 64;
                    }
                    else if (keyValue >= 97 && keyValue <= 122)
                    {
                        // Lower-case letters map to the same codes as upper case: 'c' is 99,
                        // giving 3.
                        keyValue -= 96;
                    }
                    else if (keyValue == 32 || keyValue == 50) //Space bar or 2 is NULL
                    {
                        // Characters outside every range listed here are sent unchanged, for
                        // example '1' stays '1'.
                        keyValue = 0;
                    }
                    else if (keyValue == 63) // ? (Question Mark) is DELETE
                    {
                        keyValue = 127;
                    }

                    keyChar = Convert.ToChar(keyValue);
                    splittedString[i] = keyChar.ToString();
                }
            }

            var macroString = string.Empty;
            //Rejoin the CTRL subelements into its Micro string
            foreach (var t in splittedString)
            {
                // Pieces are joined in order, so text between tokens keeps its position.
                macroString += t;
            }

            //Let's do now the F1-F12 x other stuff (would rather do a longer series of if with string.contains)
            splittedString = Regex.Split(macroString, @"(?<={f\d+})|(?={f\d+})", RegexOptions.IgnoreCase);
            // The second split isolates {f} tokens with any number of digits; only f1 to f12 are
            // rewritten, and other braced pieces keep their original text because the trimmed
            // value is not written back.
            for (int i = 0; i < splittedString.Length; i++)
            {
                var macro = splittedString[i];
                if (macro.StartsWith("{") && macro.EndsWith("}"))
                {
                    //Remove curly braces
                    macro = macro.TrimStart('{');
                    // Braces are stripped only into the local variable used for the switch.
                    macro = macro.TrimEnd('}');

                    switch (macro.ToLowerInvariant())
                    {
                        case "f1":
                            // F1 to F4 use the ESC O P to ESC O S form and F5 to F12 use the ESC [
                            // n ~ form, skipping 16 and 22, matching xterm function-key output.
                            splittedString[i] = Esc + "OP";
                            break;
                        case "f2":
                            splittedString[i] = Esc + "OQ";
                            break;
                        case "f3":
                            splittedString[i] = Esc + "OR";
                            break;
                        case "f4":
                            splittedString[i] = Esc + "OS";
                            break;
                        case "f5":
                            splittedString[i] = Esc + "[15~";
                            break;
                        case "f6":
                            splittedString[i] = Esc + "[17~";
                            break;
                        case "f7":
                            splittedString[i] = Esc + "[18~";
                            break;
                        case "f8":
                            splittedString[i] = Esc + "[19~";
                            break;
                        case "f9":
                            splittedString[i] = Esc + "[20~";
                            break;
                        case "f10":
                            splittedString[i] = Esc + "[21~";
                            break;
                        case "f11":
                            splittedString[i] = Esc + "[23~";
                            break;
                        case "f12":
                            splittedString[i] = Esc + "[24~";
                            break;
                    }
                }
            }

            macroString = string.Empty;
            //Rejoin the F1-F12 x other stuff subelements into its Micro string
            foreach (var t in splittedString)
            {
                // The rejoined text is split again on every {word} token for the named keys.
                macroString += t;
            }

            //Let interpret all the other special keys
            splittedString = Regex.Split(macroString, @"(?<={\w+})|(?={\w+})", RegexOptions.IgnoreCase);
            // Because each token is now its own piece, the Contains checks match only whole
            // tokens; the order of checks decides nothing for a single isolated token.
            for (int i = 0; i < splittedString.Length; i++)
            {
                var macro = splittedString[i];
                if (macro.ToLowerInvariant().Contains("{backspace}") || macro.ToLowerInvariant().Contains("{bs}") || macro.ToLowerInvariant().Contains("{bksp}"))
                {
                    // All three backspace spellings send the DEL character, 127, not ^H.
                    splittedString[i] = Convert.ToChar(127).ToString(); //127
                }
                else if (macro.ToLowerInvariant().Contains("{delete}") || macro.ToLowerInvariant().Contains("{del}"))
                {
                    splittedString[i] = Esc + "[3~"; ////Esc[3~
                }
                else if (macro.ToLowerInvariant().Contains("{up}"))
                {
                    splittedString[i] = Esc + "[A"; ////Esc[A
                }
                else if (macro.ToLowerInvariant().Contains("{down}"))
                {
                    splittedString[i] = Esc + "[B"; ////Esc[B
                }
                else if (macro.ToLowerInvariant().Contains("{right}"))
                {
                    splittedString[i] = Esc + "[C"; ////Esc[C
                }
                else if (macro.ToLowerInvariant().Contains("{left}"))
                {
                    splittedString[i] = Esc + "[D"; ////Esc[D
                }
                else if (macro.ToLowerInvariant().Contains("{home}"))
                {
                    splittedString[i] = Esc + "[H"; ////Esc[H
                }
                else if (macro.ToLowerInvariant().Contains("{end}"))
                {
                    splittedString[i] = Esc + "[F"; ////Esc[F
                }
                else if (macro.ToLowerInvariant().Contains("{pgdn}"))
                {
                    splittedString[i] = Esc + "[6~"; ////Esc[6~
                }
                else if (macro.ToLowerInvariant().Contains("{pgup}"))
                {
                    splittedString[i] = Esc + "[5~"; ////Esc[5~
                }
                else if (macro.ToLowerInvariant().Contains("{add}"))
                {
                    // The numeric-keypad plus and minus keys use their application-keypad
                    // sequences.
                    splittedString[i] = Esc + "Ol"; ////EscOl
                }
                else if (macro.ToLowerInvariant().Contains("{subtract}"))
                {
                    splittedString[i] = Esc + "Om"; ////EscOm
                }
                else if (macro.ToLowerInvariant().Contains("{tab}"))
                {
                    splittedString[i] = Convert.ToChar(9).ToString(); //09
                }
                else if (macro.ToLowerInvariant().Contains("{esc}"))
                {
                    splittedString[i] = Convert.ToChar(27).ToString(); //1B
                }
            }

            //Done! We now have an array of strings containing all the "programs" to send
            macroString = string.Empty;

            // The final join yields one string with every recognised token replaced.
            foreach (var t in splittedString)
            {
                macroString += t;
            }

            return macroString;
        }

        /// <summary>
        /// Clears every existing tunnel first, so repeated Setup calls do not stack tunnels. It
        /// then re-resolves the connection's forwards and adds one tunnel per entry according to
        /// its mode.
        /// </summary>
        private static void SetPortforwards(XtermSsh terminal, Connection connection)
        {
            terminal.ClearAllTunnels();
            // Must run after clearing and before the loop, because it replaces
            // connection.Terminal.PortForwards with the expanded and filtered list read below.
            ResolvePortForwards(connection);

            if (connection.Terminal.PortForwards != null)
            {
                foreach (var portforward in connection.Terminal.PortForwards)
                {
                    string src = portforward.Source;
                    int src_port = portforward.SourcePort;
                    string dst = portforward.Destination;
                    int dst_port = portforward.DestinationPort;

                    // Entries whose text form is empty are skipped; unknown modes add nothing.
                    if (!string.IsNullOrEmpty(portforward.ToString()))
                    {
                        switch (portforward.Mode)
                        {
                            case PortForwardMode.Local:
                                terminal.AddForwardTunnel(src_port, src, dst_port, dst);
                                break;
                            case PortForwardMode.Remote:
                                terminal.AddReverseTunnel(src_port, src, dst_port, dst);
                                break;
                            case PortForwardMode.Dynamic:
                                // Dynamic tunnels use only the source side; the destination fields
                                // are ignored.
                                terminal.AddDynamicTunnel(src_port, src);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one private key either to the terminal, when no jump is given, or to one jump
        /// host. The agent flags are copied onto the terminal on every call, including calls for
        /// jump hosts.
        /// </summary>
        private static void SetPrivateKey(Xterm terminal, Connection connection, DataPrivateKey privateKey, SshJump sshJump = null)
        {
            if (connection == null || terminal == null)
            {
                return;
            }

            terminal.UseAgent = connection.Terminal.TryAgent;
            terminal.AgentForwarding = connection.Terminal.AllowAgentForwarding;

            // When the agent is tried, no key data or passphrase is applied at all, to the
            // terminal or to the jump.
            if (connection.Terminal.TryAgent)
            {
                return;
            }

            if (privateKey == null || privateKey.PrivateKeyType == PrivateKeyType.None)
            {
                return;
            }

            var keyData = privateKey.PrivateKeyData;
            // A file-based key is read as text from its path; any read failure is logged and the
            // method returns without setting key data or passphrase.
            if (privateKey.PrivateKeyType == PrivateKeyType.File)
            {
                try
                {
                    keyData = System.IO.File.ReadAllText(privateKey.PrivateKeyFileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    return;
                }
            }

            // Empty key data is stored as null on whichever target receives it.
            if (sshJump == null)
            {
                terminal.KeyData = (!string.IsNullOrEmpty(keyData)) ? keyData : null;
            }
            else
            {
                sshJump.KeyData = (!string.IsNullOrEmpty(keyData)) ? keyData : null;
            }

            // The passphrase is assigned only when non-empty, so an empty passphrase leaves any
            // previous value in place.
            if (!string.IsNullOrEmpty(privateKey.PrivateKeyPassPhrase))
            {
                if (sshJump == null)
                {
                    terminal.KeyFilePassword = (!string.IsNullOrEmpty(privateKey.PrivateKeyPassPhrase)) ? privateKey.PrivateKeyPassPhrase.FromString() : null;
                }
                else
                {
                    sshJump.KeyFilePassword = (!string.IsNullOrEmpty(privateKey.PrivateKeyPassPhrase)) ? privateKey.PrivateKeyPassPhrase.FromString() : null;
                }
            }
        }

        /// <summary>
        /// Same flow as SetPrivateKey for certificates: nothing happens for a missing or None
        /// certificate, file contents are read as text, read failures are logged and skipped, and
        /// empty data becomes null on the chosen target.
        /// </summary>
        private static void SetPrivateKeyCertificate(Xterm terminal, Connection connection, DataPrivateKeyCertificate certificate, SshJump sshJump = null)
        {
            if (connection == null || terminal == null)
            {
                return;
            }

            if (certificate == null || certificate.PrivateKeyCertificateType == PrivateKeyCertificateType.None)
            {
                return;
            }

            var keyData = certificate.PrivateKeyCertificateData;
            if (certificate.PrivateKeyCertificateType == PrivateKeyCertificateType.File)
            {
                try
                {
                    keyData = System.IO.File.ReadAllText(certificate.PrivateKeyCertificateFileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    return;
                }
            }

            if (sshJump == null)
            {
                terminal.CertificateData = (!string.IsNullOrEmpty(keyData)) ? keyData : null;
            }
            else
            {
                sshJump.CertificateData = (!string.IsNullOrEmpty(keyData)) ? keyData : null;
            }
        }

        /// <summary>
        /// Chooses a set of syntax-highlighting items from the connection's configuration mode and
        /// adds one coloring rule per non-empty keyword line of each enabled item. Rules are
        /// appended to the terminal's existing list; nothing here removes earlier ones.
        /// </summary>
        private static void SetSyntaxColoring(Xterm terminal, Connection connection)
        {
            if (terminal == null || connection == null)
            {
                return;
            }

            var syntaxHighlightingItems = Array.Empty<SyntaxHighlightingItem>();
            var dataSourceSettings = ConnectionManager.DataSourceSettings;
            switch (connection.Terminal.SyntaxHighlightingConfigurationMode)
            {
                case TerminalSyntaxHighlightingConfigurationMode.Unknown:
                default:
                {
                    // Unknown or unrecognised modes prefer the global item array; when that is
                    // empty they fall back to the global default profile. No match leaves the item
                    // array empty.
                    if (!OptionManager.Options.Terminal.SyntaxHighlightingItemArray.IsNullOrEmpty())
                    {
                        syntaxHighlightingItems = OptionManager.Options.Terminal.SyntaxHighlightingItemArray;
                    }
                    else if (!OptionManager.Options.Terminal.SyntaxHighlightingProfileArray.IsNullOrEmpty())
                    {
                        var defaultId = OptionManager.Options.Terminal.SyntaxhighlightingDefaultProfileID;
                        var profile = OptionManager.Options.Terminal.SyntaxHighlightingProfileArray
                            .FirstOrDefault(p => p.ID == defaultId);

                        if (profile != null)
                        {
                            syntaxHighlightingItems = profile.SyntaxHighlightingItemArray;
                        }
                    }

                    break;
                }
                case TerminalSyntaxHighlightingConfigurationMode.UseDefault:
                {
                    // UseDefault looks up the default profile stored in the data-source settings.
                    if (!dataSourceSettings.SyntaxHighlightingProfileArray.IsNullOrEmpty())
                    {
                        var defaultId = dataSourceSettings.SyntaxhighlightingDefaultProfileID;
                        var profile = dataSourceSettings.SyntaxHighlightingProfileArray
                            .FirstOrDefault(p => p.ID == defaultId);

                        if (profile != null)
                        {
                            syntaxHighlightingItems = profile.SyntaxHighlightingItemArray;
                        }
                    }

                    break;
                }
                case TerminalSyntaxHighlightingConfigurationMode.UseLink:
                {
                    if (!dataSourceSettings.SyntaxHighlightingProfileArray.IsNullOrEmpty())
                    {
                        // UseLink looks up the connection's linked profile ID among the
                        // data-source profiles; no match adds no rules.
                        var linkedProfileId = connection.Terminal.SyntaxHighlightingLinkedProfileID;
                        var profile = dataSourceSettings.SyntaxHighlightingProfileArray
                            .FirstOrDefault(p => p.ID == linkedProfileId);

                        if (profile != null)
                        {
                            syntaxHighlightingItems = profile.SyntaxHighlightingItemArray;
                        }
                    }

                    break;
                }
                case TerminalSyntaxHighlightingConfigurationMode.UseCustom:
                {
                    if (!connection.Terminal.SyntaxHighlightingProfileArray.IsNullOrEmpty())
                    {
                        // UseCustom reads only the first profile stored on the connection.
                        syntaxHighlightingItems = connection.Terminal.SyntaxHighlightingProfileArray[0].SyntaxHighlightingItemArray;
                    }

                    break;
                }
            }


            foreach (var item in syntaxHighlightingItems)
            {
                if (item.IsEnabled)
                {
                    // Each line of an item's Keyword text becomes a separate rule that shares the
                    // item's colors and flags.
                    foreach (var keyword in item.Keyword.Split(Separators.CrLFCrAndLf))
                    {
                        if (!string.IsNullOrEmpty(keyword))
                        {
                            // A case-insensitive regex gets an inline "(?i)" prefix, so keyword
                            // "error" becomes "(?i)error". Plain keywords and case-sensitive
                            // regexes are passed unchanged.
                            var syntaxColoring = new SyntaxColoring.Item($"{(item.IsRegex && !item.IsCaseSensitive ? "(?i)" : "")}{keyword}", (int)item.ForegroundColor, (int)item.BackgroundColor, item.IsCompleteWord, item.IsCaseSensitive, item.IsUnderlined, item.IsRegex)
                            {
                                IsBold = item.IsBold,
                            };

                            // A custom RGB color is parsed from HTML color text; Transparent sets
                            // the color to null. Other values keep the color derived from the enum
                            // in the constructor.
                            if (item.BackgroundColor == TerminalSyntaxHighlightingColorValue.CustomRgb)
                            {
                                syntaxColoring.BackColor = (Android.Graphics.Color)ColorTranslator.FromHtml(item.BackColorString);
                            }
                            else if (item.BackgroundColor == TerminalSyntaxHighlightingColorValue.Transparent)
                            {
                                syntaxColoring.BackColor = null;
                            }

                            if (item.ForegroundColor == TerminalSyntaxHighlightingColorValue.CustomRgb)
                            {
                                syntaxColoring.TextColor = (Android.Graphics.Color)ColorTranslator.FromHtml(item.TextColorString);
                            }
                            else if (item.ForegroundColor == TerminalSyntaxHighlightingColorValue.Transparent)
                            {
                                syntaxColoring.TextColor = null;
                            }

                            terminal.SyntaxColoring.Items.Add(syntaxColoring);
                        }
                    }
                }
            }
        }

        private static void SetTerminalFontHeight(Connection connection, Xterm terminal)
        {
            // Default font mode uses the global height only when the global override is on,
            // otherwise 12; connection mode uses the connection's size; any other mode also uses
            // 12.
            switch (connection.Terminal.FontMode)
            {
                // Since we're using the option, let's override with those otherwise
                case TerminalFontMode.DefaultFont:
                    if (OptionManager.Options.Terminal.OverrideFont)
                    {
                        terminal.FontSize = OptionManager.Options.Terminal.FontHeight;
                    }
                    else 
                    { 
                        terminal.FontSize = 12;
                    }
                    break;

                case TerminalFontMode.ConnectionFont:
                    terminal.FontSize = connection.Terminal.FontSize;
                    break;

                default:
                    terminal.FontSize = 12;
                    break;
            }
        }

        private static void SetTerminalFontName(Connection connection, Xterm terminal)
        {
            // The name is set only when non-empty in the chosen source, so an empty name keeps the
            // terminal's current font.
            switch (connection.Terminal.FontMode)
            {
                // Since we're using the option, let's override with those otherwise
                case TerminalFontMode.DefaultFont:
                    if (OptionManager.Options.Terminal.OverrideFont && !string.IsNullOrEmpty(OptionManager.Options.Terminal.Font))
                    {
                        terminal.FontName = OptionManager.Options.Terminal.Font;
                    }

                    break;

                case TerminalFontMode.ConnectionFont:

                    if (!string.IsNullOrEmpty(connection.Terminal.Font))
                    {
                        terminal.FontName = connection.Terminal.Font;
                    }

                    break;
            }
        }

        private static void SetTerminalFontQuality(Connection connection, Xterm terminal)
        {
            switch (connection.Terminal.FontMode)
            {
                // Since we're using the option, let's override with those otherwise
                case TerminalFontMode.DefaultFont:
                    if (OptionManager.Options.Terminal.OverrideFont)
                    {
                        _ = OptionManager.Options.Terminal.FontQuality;
                    }

                    break;

                case TerminalFontMode.ConnectionFont:
                    _ = connection.Terminal.FontQuality;
                    break;
            }
        }

        private static void SetTerminalKeyMaps(Connection connection, Xterm terminal)
        {
            // A null key-map list leaves the terminal's key maps unchanged.
            var keyMaps = connection.Terminal.CustomKeyMaps;
            if (keyMaps == null)
            {
                return;
            }

            var terminalKeyMaps = new SortableBindingList<TerminalKeyMap>();

            foreach (var keyMap in keyMaps)
            {
                // Each stored map is translated through GetTerminalKey and GetTerminalModifier,
                // and its sequence text is converted with SequenceFromString. Order is preserved.
                terminalKeyMaps.Add(new TerminalKeyMap(GetTerminalKey(keyMap.Key), GetTerminalModifier(keyMap.Modifier), keyMap.Sequence.SequenceFromString()));
            }

            terminal.KeyMaps = terminalKeyMaps.ToArray();
        }
    }
}
