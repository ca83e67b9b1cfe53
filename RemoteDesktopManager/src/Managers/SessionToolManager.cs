/*
 * Holds the table of built-in session tools and a list of registered tool add-ons, decides whether
 * a tool is shown for an entry, and launches the ping, trace, inventory, terminal-session and
 * wake-on-LAN tools. The tool table is built lazily on first read, and every visibility check
 * reads it. A stored option override comes first, then the tool's default visibility, and the
 * result is matched against the entry's platform. Launchers go through PrepareConnection, which
 * chains ConnectionManager.Prepare, PrepareCommandLine, PrepareVPN and, when asked,
 * PrepareCredentials; any false or null stops the chain. PrepareCredentials writes the
 * Tools.Prepared* fields, and the launchers read those first and fall back to the entry's host
 * credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static class, so both lists below live for the whole process and every caller shares them.
    /// </summary>
    public static class SessionToolManager
    {
        /// <summary>
        /// These IDs are the keys of the built-in tool table. GetSessionTool compares them with
        /// string ==, which is an ordinal, case-sensitive match, and the same text is passed to
        /// FindSessionTool and IsExcludedType.
        /// </summary>
        public const string NativeSessionToolCheckIsOnline = "SINGLE_IS_ONLINE";
        public const string NativeSessionToolComputerManagement = "COMPUTER_MANAGEMENT";
        /// <summary>
        /// The string text, not the constant name, is what gets compared and passed on, so the
        /// spelling inside the quotes is what counts.
        /// </summary>
        public const string NativeSessionToolContinuousPing = "CONTINIOUS_PING";
        public const string NativeSessionToolEventViewer = "EVENTVIEWER";
        public const string NativeSessionToolInventoryReport = "INVENTORY_REPORT";
        public const string NativeSessionToolNetStat = "NETSTAT";
        public const string NativeSessionToolPing = "SINGLE_PING";
        public const string NativeSessionToolPortScan = "SINGLE_PORT_SCAN";
        public const string NativeSessionToolServerHomePage = "SERVER_HOME_PAGE";
        public const string NativeSessionToolServerRemoteManagement = "SERVER_REMOTE_MANAGEMENT";
        public const string NativeSessionToolSNMPReport = "SNMP_REPORT";
        public const string NativeSessionToolTerminalSessions = "TERMINAL_SESSIONS";
        public const string NativeSessionToolTraceRoute = "TRACE_ROUTE";
        public const string NativeSessionToolWakeOnLan = "WOL";
        public const string NativeSessionToolWindowsServices = "WINDOWS_SERVICES";

        /// <summary>
        /// InitializeSessionTools registers none of these system IDs. GetSessionTool therefore
        /// returns null for them, and the visibility checks take their "no registered tool"
        /// branches.
        /// </summary>
        public const string SystemSessionToolConfluence = "CONFLUENCE";
        public const string SystemSessionToolDocumentation = "DOCUMENTATION";
        public const string SystemSessionToolHomePage = "HOMEPAGE";
        public const string SystemSessionToolInventoryManagement = "INVENTORYMANAGEMENT";
        public const string SystemSessionToolRemoteManagement = "REMOTEMANAGEMENT";

        /// <summary>
        /// This ID is not registered in the tool table either, so visibility checks on it behave
        /// the same way as for the system IDs.
        /// </summary>
        public const string ThirdPartySessionToolIntelAmt = "INTEL_AMT";

        // All IDs for SessionTool defined must be unique

        public static ISessionToolAddOn[] SessionToolAddOns
        {
            // ToArray returns a new array on each read, so callers can't add to or remove from the
            // registered list through this property.
            get { return SessionToolManager.sessionToolAddOns.ToArray(); }
        }

        /// <summary>
        /// Filled only by RegisterAddOn, in call order. Nothing checks for duplicates, so
        /// registering the same add-on twice lists it twice.
        /// </summary>
        private static readonly List<ISessionToolAddOn> sessionToolAddOns = new List<ISessionToolAddOn>();

        public static SessionTool[] SessionTools
        {
            get
            {
                // An empty list doubles as the "not built yet" flag. InitializeSessionTools
                // appends fifteen tools, so after the first read the count is nonzero and the
                // build does not run again.
                if (SessionToolManager.sessionTools.Count == 0)
                {
                    SessionToolManager.InitializeSessionTools();
                }
                // Each read returns a fresh copy. GetSessionTool goes through this property, so it
                // also triggers the lazy build.
                return SessionToolManager.sessionTools.ToArray();
            }
        }

        private static readonly List<SessionTool> sessionTools = new List<SessionTool>();

        private static readonly List<SessionTool> systemTools = new List<SessionTool>();

        /// <summary>
        /// A null entry gives false. Otherwise the service decides from the tool subtype stored in
        /// Tools.ConnectionType, not from the entry's own ConnectionType.
        /// </summary>
        public static bool CanExecuteMacroScriptTool(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return Kernel.SessionToolTypeService.CanExecute(connection.Tools.ConnectionType);
        }

        /// <summary>
        /// An ID with no registered tool counts as Visible. That covers system IDs, add-on IDs and
        /// unknown text, so these are shown unless something else hides them.
        /// </summary>
        public static MacroScriptToolVisibility GetDefaultVisibility(string id)
        {
            SessionTool sessionTool = GetSessionTool(id);
            if (sessionTool == null)
            {
                return MacroScriptToolVisibility.Visible;
            }
            else
            {
                return sessionTool.DefaultVisibility;
            }
        }

        /// <summary>
        /// Returns string.Empty for a null entry but null when it can't produce a host. Callers can
        /// tell "no entry" from "no host" by that difference.
        /// </summary>
        public static string GetHost(Connection connection, bool useTemplate = false)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            // && binds tighter than ||, so this reads as (empty host AND PowerShell entry) OR
            // useTemplate. When useTemplate is true the template path runs even if the entry has a
            // host.
            if (string.IsNullOrEmpty(connection.Host) && connection.ConnectionType == ConnectionType.PowerShell || useTemplate)
            {
                // The host prompt wins over the template. With PromptForHost set, whatever the
                // user types is returned and the template is never read.
                if (connection.HostDetails.PromptForHost)
                {
                    return Kernel.UIService.PromptForHostName();
                }

                // Example: a PowerShell entry with an empty host, no prompt and useTemplate false
                // lands here and gets null, not the empty Host.
                if (!useTemplate)
                {
                    return null;
                }

                Connection template = null;

                // The template is used only when exactly one template ID is listed. With none or
                // several, template stays null and the error below is shown.
                if (connection.HostDetails.TemplateIDList.Length > 0 && connection.HostDetails.TemplateIDList.Length == 1)
                {
                    template = TemplateManager.FindTemplate(connection.HostDetails.TemplateIDList[0].ToString());
                }

                if (template == null)
                {
                    UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings, null, false);
                    return null;
                }

                // The copy receives the template values, so the stored entry is never overwritten
                // by them.
                Connection clone = connection.Clone(true);
                // Each of the three flags works on its own. A clone with only
                // UseTemplateCredentials keeps its own host and takes only user, domain and
                // password.
                if (clone.HostDetails.UseTemplateHost)
                {
                    clone.Host = template.Host;
                }

                if (clone.HostDetails.UseTemplateCredentials)
                {
                    clone.HostUserName = template.HostUserName;
                    clone.HostDomain = template.HostDomain;
                    clone.HostPassword = template.HostPassword;
                }

                if (clone.HostDetails.UseTemplateInformation)
                {
                    clone.MetaInformation = template.MetaInformation;
                }

                // Variables in the merged copy are resolved and only its Host is returned.
                // Credentials copied onto the clone are dropped with it.
                return VariableManager.ApplyVariables(false, false, clone).Host;
            }

            // For all other entries the raw Host is returned, with no variable resolution and no
            // template.
            return connection.Host;
        }

        /// <summary>
        /// Either the PowerShell or the Script settings can satisfy this. An embedded flag with
        /// empty script text counts as no embedded script.
        /// </summary>
        public static bool HasEmbeddedScript(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            return (connection.PowerShell.IsEmbeddedScript && !String.IsNullOrEmpty(connection.PowerShell.EmbeddedScript)) ||
                (connection.Script.IsEmbeddedScript && !String.IsNullOrEmpty(connection.Script.EmbeddedScript));
        }

        /// <summary>
        /// Both conditions are needed: the entry must be a session script, and its tool subtype
        /// must be Macro.
        /// </summary>
        public static bool IsMacro(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return connection.ConnectionType == ConnectionType.SessionScript && connection.Tools.ConnectionType == SessionToolConnectionType.Macro;
        }

        /// <summary>
        /// Same pattern as IsMacro, but the tool subtype must be Report.
        /// </summary>
        public static bool IsReport(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return connection.ConnectionType == ConnectionType.SessionScript && connection.Tools.ConnectionType == SessionToolConnectionType.Report;
        }

        /// <summary>
        /// Only the entry type is checked, so a session script of any tool subtype, a dashboard or
        /// a composite entry all give true.
        /// </summary>
        public static bool IsScriptDashboardItems(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return connection.ConnectionType == ConnectionType.SessionScript || connection.ConnectionType == ConnectionType.Dashboard || connection.ConnectionType == ConnectionType.Composite;
        }

        /// <summary>
        /// A session script matches only for the eight tool subtypes listed. A Report subtype, for
        /// example, gives false here.
        /// </summary>
        public static bool IsMacroOrScriptOnly(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return
                connection.ConnectionType == ConnectionType.SessionScript
                && (connection.Tools.ConnectionType == SessionToolConnectionType.Macro || connection.Tools.ConnectionType == SessionToolConnectionType.ScriptFile || connection.Tools.ConnectionType == SessionToolConnectionType.TemplateSource || connection.Tools.ConnectionType == SessionToolConnectionType.Script || connection.Tools.ConnectionType == SessionToolConnectionType.PowerShell || connection.Tools.ConnectionType == SessionToolConnectionType.PowerShellRemoting || connection.Tools.ConnectionType == SessionToolConnectionType.Native || connection.Tools.ConnectionType == SessionToolConnectionType.Cli);
        }

        /// <summary>
        /// No null guard here; the entry is passed straight to the service, so null handling is up
        /// to it.
        /// </summary>
        public static bool IsMacroScriptTool(Connection connection)
        {
            return Kernel.ConnectionDefinitionService.IsSessionScriptToolType(connection);
        }

        /// <summary>
        /// The repository check comes first. An entry outside the global repository gives false
        /// without checking its type.
        /// </summary>
        public static bool IsGlobalMacroScriptTool(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            if (!ConnectionDefinitionManager.IsGlobalRepository(connection))
            {
                return false;
            }
            return ConnectionDefinitionManager.IsSessionScriptToolType(connection);
        }

        /// <summary>
        /// The checks run in a fixed order: null entry, empty ID, data-source exclusion, option
        /// override, registered default, then the platform match. An empty ID counts as visible
        /// here, unlike the single-argument IsSessionToolVisible.
        /// </summary>
        public static bool IsNativeSessionToolVisible(Connection connection, string id)
        {
            if (connection == null)
            {
                return false;
            }
            if (String.IsNullOrEmpty(id))
            {
                return true;
            }

            // An exclusion in the data source settings hides the tool before any user override is
            // read.
            if (ConnectionManager.DataSourceSettings.IsExcludedType(id))
            {
                return false;
            }
            
            Daldevel.RemoteDesktopManager.Business.Options.OptionSessionTool sessionToolOverride = Kernel.OptionService.Options.FindSessionTool(id);

            MacroScriptToolVisibility visibility = MacroScriptToolVisibility.Unknown;
            if (sessionToolOverride != null)
            {
                // An override set to visible does not force Visible; it falls back to the tool's
                // default. Example: COMPUTER_MANAGEMENT with Visible=true resolves to
                // VisibleWindows and is shown only for Windows or unknown-platform entries. An
                // override of false always hides.
                visibility = sessionToolOverride.Visible ? GetDefaultVisibility(id) : MacroScriptToolVisibility.Hidden;
            }

            // Still Unknown here means no override was found, so the registered default applies.
            // An ID with no registered tool is shown right away.
            if (visibility == MacroScriptToolVisibility.Unknown)
            {
                SessionTool sessionTool = GetSessionTool(id);
                if (sessionTool == null)
                {
                    return true;
                }
                visibility = sessionTool.DefaultVisibility;
            }

            switch (visibility)
            {
                case MacroScriptToolVisibility.Visible:
                    return true;
                case MacroScriptToolVisibility.Hidden:
                    return false;
                case MacroScriptToolVisibility.VisibleWindows:
                    // Entries whose platform is unknown are treated as Windows for Windows-only
                    // tools.
                    return connection.IsWindowsOrUnknown();
                case MacroScriptToolVisibility.VisibleMac:
                    return connection.IsMac();
                case MacroScriptToolVisibility.VisibleLinux:
                    return connection.IsLinux();
                case MacroScriptToolVisibility.VisibleMacWindows:
                    return connection.IsMac() || connection.IsWindows();
            }
            // Any value the switch does not list, such as Unknown, ends up shown.
            return true;
        }

        /// <summary>
        /// Checks a tool defined as an entry, not one of the built-in IDs. The tool's own
        /// Visibility setting wins, and only Unknown asks the service for a default.
        /// </summary>
        public static bool IsSessionToolVisible(Connection connection, Connection sessionToolConnection)
        {
            if (connection == null || sessionToolConnection == null)
            {
                return false;
            }

            MacroScriptToolVisibility visibility = sessionToolConnection.Tools.Visibility;
            if (visibility == MacroScriptToolVisibility.Unknown)
            {
                visibility = Kernel.SessionToolTypeService.GetDefaultVisibility(sessionToolConnection);
            }

            // VisibleMacWindows is shown only for Mac or Windows entries, as in the native-tool
            // check.
            switch (visibility)
            {
                case MacroScriptToolVisibility.Visible:
                    return true;
                case MacroScriptToolVisibility.Hidden:
                    return false;
                case MacroScriptToolVisibility.VisibleWindows:
                    return connection.IsWindowsOrUnknown();
                case MacroScriptToolVisibility.VisibleMac:
                    return connection.IsMac();
                case MacroScriptToolVisibility.VisibleLinux:
                    return connection.IsLinux();
                case MacroScriptToolVisibility.VisibleMacWindows:
                    return connection.IsMac() || connection.IsWindows();
            }
            // Values not listed in the switch count as visible.
            return true;
        }

        /// <summary>
        /// There is no entry here, so no platform match is done. An override's Visible flag is
        /// returned as is. Example: SNMP_REPORT (default Hidden) with an override of Visible=true
        /// gives true here, while IsNativeSessionToolVisible gives false because it falls back to
        /// the Hidden default.
        /// </summary>
        public static bool IsSessionToolVisible(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return false;
            }

            // Check if there is an override
            Daldevel.RemoteDesktopManager.Business.Options.OptionSessionTool sessionToolOverride = OptionManager.Options.FindSessionTool(id);
            if (sessionToolOverride != null)
            {
                return sessionToolOverride.Visible;
            }

            // Check if should always be hidden
            return GetDefaultVisibility(id) != MacroScriptToolVisibility.Hidden;
        }

        /// <summary>
        /// applyCredentials is false, so PrepareCredentials does not run here. The Prepared fields
        /// are read as the copy from PrepareConnection carries them.
        /// </summary>
        public static void OpenInventoryReport(IConnectionSource source)
        {
            if (source == null || source.CurrentConnection == null)
            {
                return;
            }

            Connection connection = PrepareConnection(source.CurrentConnection, false);
            if (connection == null)
            {
                return;
            }

            // The user is the full name built from the prepared domain and user name, not the bare
            // user name. That full name is what StartInventoryReport stores.
            var user = Kernel.DomainService.GetUserFullName(connection.Tools.PreparedDomain, connection.Tools.PreparedUserName);
            var domain = connection.Tools.PreparedDomain;
            var password = connection.Tools.PreparedPassword;

            // if no prepared credential try normal credential
            if (string.IsNullOrEmpty(user))
            {
                user = Kernel.DomainService.GetUserFullName(connection.HostDomain, connection.HostUserName);
                password = connection.HostPassword;
            }

            // The report is opened as a non-dynamic instance, and the entry's ID is stored as its
            // parent.
            StartInventoryReport(connection.Name, connection.Host, user, domain, password, connection.IDString, false);
        }

        /// <summary>
        /// Opens the terminal sessions view of the selected entry's host, with the tool credentials
        /// prepared on the entry, or else the host credentials (as OpenInventoryReport takes them).
        /// </summary>
        public static void OpenTerminalSessions(IConnectionSource source)
        {
            if (source == null || source.CurrentConnection == null)
            {
                return;
            }

            Connection connection = PrepareConnection(source.CurrentConnection, false);
            if (connection == null)
            {
                return;
            }

            // Unlike OpenInventoryReport, the bare prepared user name is passed, not a full name.
            var user = connection.Tools.PreparedUserName;
            var domain = connection.Tools.PreparedDomain;
            var password = connection.Tools.PreparedPassword;

            // Only an empty user name triggers the fallback. Domain and password are then replaced
            // together, even if a prepared password existed.
            if (string.IsNullOrEmpty(user))
            {
                user = connection.HostUserName;
                domain = connection.HostDomain;
                password = connection.HostPassword;
            }

            Kernel.UIService.ShowEmbeddedTerminalSessions(connection, connection.Host, domain, user, password);
        }

        /// <summary>
        /// Opens the embedded ping view for a single entry. Continuous and single ping share this
        /// path, told apart by continuousPing and pingMode.
        /// </summary>
        public static void Ping(Connection connection, PingMode pingMode, bool continuousPing)
        {
            if (connection == null)
            {
                return;
            }

            // Runs on the passed entry itself, before any copy is made, so the template branch
            // below also sees the domain-only credentials.
            CredentialTypeManager.PrepareCredentialsDomainOnly(connection, connection.CredentialConnectionID, CredentialRepositoryDestination.Session);
            // no need to clone if using template
            var cnn = connection.HostDetails.UseTemplateHost
                        || connection.HostDetails.UseTemplateCredentials
                        || connection.HostDetails.UseTemplateInformation
                ? connection
                : PrepareConnection(connection, false);
            if (cnn == null)
            {
                return;
            }

            // A missing host stops the ping, except for web browser and PowerShell entries. Those
            // two are checked separately below.
            if (String.IsNullOrEmpty(cnn.Host) && cnn.ConnectionType != ConnectionType.WebBrowser && cnn.ConnectionType != ConnectionType.PowerShell)
            {
                return;
            }

            if (cnn.ConnectionType == ConnectionType.WebBrowser && String.IsNullOrEmpty(cnn.WebBrowserUrl))
            {
                return;
            }

            string psOutput = null;

            // For PowerShell entries the Host text is the ping target, and only a null Host stops
            // here. ?? below replaces only null, so an empty Host text is passed as is.
            if (cnn.ConnectionType == ConnectionType.PowerShell)
            {
                psOutput = cnn.Host;
                if (psOutput == null)
                {
                    return;
                }
            }

            Daldevel.RemoteDesktopManager.Business.IsOnlineParameter p = cnn.ToIsOnlineParameter();
            // The target is the PowerShell host if present, otherwise the host from the online
            // parameters. Port and timeout always come from those parameters.
            Kernel.UIService.ShowEmbeddedPing(psOutput ?? p.Host, p.Port, p.PingTimeout, continuousPing, pingMode, cnn);
        }

        /// <summary>
        /// The guard checks only the single current entry, but the loop runs over every selected
        /// entry and starts one external process each.
        /// </summary>
        public static void Ping(IConnectionSource source, bool ping, bool continuousPing)
        {
            if (source == null || source.CurrentConnection == null)
            {
                return;
            }

            foreach (Connection connection in source.CurrentConnections)
            {
                CredentialTypeManager.PrepareCredentialsDomainOnly(connection, connection.CredentialConnectionID, CredentialRepositoryDestination.Session);
                Connection cnn = PrepareConnection(connection, false);
                // The empty-host test reads the original entry, while the argument below uses the
                // prepared copy's Host.
                if (cnn != null && !String.IsNullOrEmpty(connection.Host))
                {
                    // Example with host srv01: a single ping runs "ping -c 4 -w 4 srv01" (four
                    // echo requests, stopping after four seconds). A continuous ping runs "ping
                    // srv01". With ping false it runs "tracepath srv01", and continuousPing has no
                    // effect.
                    string executable = (ping ? "ping" : "tracepath");
                    StringBuilder sb = new StringBuilder();
                    if (ping && !continuousPing)
                    {
                        sb.Append("-c 4 ");
                        sb.Append("-w 4 ");
                    }
                    sb.Append(cnn.Host);

                    // Passing true starts the command through TerminalHelper instead of a direct
                    // Process.Start.
                    StartExecutable(executable, sb.ToString(), true);
                }
            }
        }

        /// <summary>
        /// Example: KeepOpen with "ipconfig" becomes "cmd /k ipconfig", so the console stays open
        /// after the command. A null entry, such as a failed Prepare result, makes the preparation
        /// chain return null.
        /// </summary>
        public static bool PrepareCommandLine(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (connection.Cmd.ExecutionMode == CommandLineExecutionMode.KeepOpen)
            {
                // Changes the entry it is given. The prepare methods call it on the copy returned
                // by ConnectionManager.Prepare, and each call adds the prefix again.
                connection.CommandLine = "cmd /k " + connection.CommandLine;
            }
            return true;
        }

        public static Connection PrepareConnectionForMacroScriptTool(
            Connection connection,
            bool applyCredentials,
            ConnectionUserNameFormat usernameFormatOverride,
            SessionToolsPrepareCredentialsContext prepareCredentialsContext = SessionToolsPrepareCredentialsContext.Unknown)
        {
            if (connection == null)
            {
                return null;
            }

            // The caller's format is swapped in only for the duration of Prepare, so the prepared
            // copy is built with the override. The finally block puts it back on every exit path,
            // including the early null returns and exceptions.
            ConnectionUserNameFormat userNameFormat = connection.UserNameFormat;
            connection.UserNameFormat = usernameFormatOverride;
            try
            {
                var resolveParameters = new CredentialResolveParameters() { ApplicationContext = PamAvailableApplicationContext.Launch};

                // The steps run in order: prepare a copy, command line, VPN, then credentials. A
                // failed step returns null, so a declined VPN prompt stops the tool before any
                // credential lookup or prompt.
                Connection connection2 = ConnectionManager.Prepare(connection, applyCredentials, true, true, true, true, false, CredentialResolveMode.DisableInsecureButCanPromptForPrivileged, resolveParameters);
                if (!SessionToolManager.PrepareCommandLine(connection2))
                {
                    return null;
                }
                if (!SessionToolManager.PrepareVPN(connection2))
                {
                    return null;
                }
                // PrepareCredentials is called with a null source, so it fills the Prepared fields
                // with what ReplaceDomain makes of null user name, domain and password.
                if (applyCredentials && !SessionToolManager.PrepareCredentials(connection2, null, usernameFormatOverride, string.Empty, prepareCredentialsContext, false, resolveParameters))
                {
                    return null;
                }
                return connection2;
            }
            finally
            {
                connection.UserNameFormat = userNameFormat;
            }
        } 
        
        /// <summary>
        /// Same chain as PrepareConnectionForMacroScriptTool, without the format swap. openContext
        /// travels in resolveParameters to both Prepare and PrepareCredentials.
        /// </summary>
        public static Connection PrepareConnection(
            Connection connection,
            bool applyCredentials,
            SessionToolsPrepareCredentialsContext sessionToolsPrepareCredentialsContext = SessionToolsPrepareCredentialsContext.Unknown,
            PamAvailableApplicationContext openContext = PamAvailableApplicationContext.Launch)
        {
            if (connection == null)
            {
                return null;
            }

            var resolveParameters = new CredentialResolveParameters() { ApplicationContext = openContext};

            Connection connection2 = ConnectionManager.Prepare(connection, applyCredentials, true, true, true, true, false, CredentialResolveMode.DisableInsecureButCanPromptForPrivileged, resolveParameters);
            if (!SessionToolManager.PrepareCommandLine(connection2))
            {
                return null;
            }
            if (!SessionToolManager.PrepareVPN(connection2))
            {
                return null;
            }
            // 0 is passed as the user name format here instead of the parameter default, and a
            // null source again means no credential source is read.
            if (applyCredentials && !SessionToolManager.PrepareCredentials(connection2, null, 0, string.Empty, sessionToolsPrepareCredentialsContext, false, resolveParameters))
            {
                return null;
            }
            return connection2;
        }

        /// <summary>
        /// Picks user name, domain and password from the source chosen by source, then writes them
        /// to Tools.PreparedUserName, PreparedDomain and PreparedPassword. A false result leaves
        /// those fields as they were.
        /// </summary>
        public static bool PrepareCredentials(
            Connection connection,
            ToolCredentialSource? source = null,
            ConnectionUserNameFormat usernameFormatOverride = ConnectionUserNameFormat.UserPrincipalDomain,
            string originalConnectionID = "",
            SessionToolsPrepareCredentialsContext sessionToolsPrepareCredentialsContext = SessionToolsPrepareCredentialsContext.Unknown,
            bool isResolvingVariables = false,
            CredentialResolveParameters resolveParameters = null)
        {
            if (connection == null)
            {
                return false;
            }

            string host = connection.Host;
            // With no host it returns true without writing the Prepared fields, so values from an
            // earlier call stay in place.
            if (string.IsNullOrEmpty(host))
            {
                return true;
            }

            string userName = null;
            string domain = null;
            string encodedPassword = null;
            string email = connection.MetaInformation.AssociatedEmail;
            string upn = connection.MetaInformation.UPN;

            // The context only matters when the caller passes no resolveParameters. Callers that
            // pass their own keep that ApplicationContext.
            var context = GetPamContextFromSessionToolsPrepareCredentialsContext(sessionToolsPrepareCredentialsContext);

            if (resolveParameters == null)
            {
                resolveParameters = new CredentialResolveParameters { ApplicationContext = context };
            }

            // A null source skips the switch, so all three locals stay null and the Prepared
            // fields are overwritten from null values.
            if (source != null)
            {
                switch (source.Value)
                {
                    case ToolCredentialSource.SelectedEntry:
                    {
                        if (connection.Tools.PromptForCredentials)
                        {
                            if (!SessionToolManager.PromptForToolCredentials(connection.Tools, connection.Tools))
                            {
                                return false;
                            }
                        }
                        // Tool credentials are taken if either the user name or the password is
                        // set. A blank user with a set password still copies the user and domain
                        // fields.
                        if (!(String.IsNullOrEmpty(connection.Tools.UserName) && String.IsNullOrEmpty(connection.Tools.Password)))
                        {
                            userName = connection.Tools.UserName;
                            domain = connection.Tools.Domain;
                            // The password is copied unless variables are being resolved. In that
                            // case the entry found by originalConnectionID decides, or this entry
                            // if no ID was given. Example: resolving with no ID and
                            // AllowPasswordVariable false leaves the password null while the user
                            // and domain are still set.
                            if (!isResolvingVariables)
                            {
                                encodedPassword = connection.Tools.Password;
                            }
                            
                            else if (!String.IsNullOrEmpty(originalConnectionID))
                            {
                                Connection originalConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(originalConnectionID);
                                if (originalConnection != null && originalConnection.AllowPasswordVariable)
                                {
                                    encodedPassword = connection.Tools.Password;
                                }
                            }
                            else if (connection.AllowPasswordVariable)
                            {
                                encodedPassword = connection.Tools.Password;
                            }
                        }
                        break;
                    }
                    case ToolCredentialSource.MyDefaultCredentials:
                    {
                        CredentialMyPersonalCredentialResolver personalCredential = Kernel.TemplateService.ResolveMyDefaultCredentials(EngineCurrencyManager.DataSourceEngine, resolveParameters);
                        // A missing default credential, or one that may not be used in plain form,
                        // fails the whole preparation.
                        if (personalCredential == null || !personalCredential.CanUseInsecure)
                        {
                            return false;
                        }

                        userName = personalCredential.UserName;
                        domain = personalCredential.Domain;
                        encodedPassword = personalCredential.Password;
                        break;
                    }
                    case ToolCredentialSource.MyPrivilegedAccount:
                    {
                        var privilegedAccount = Kernel.TemplateService.ResolveMyPrivilegedAccount(EngineCurrencyManager.DataSourceEngine, resolveParameters);
                        if (privilegedAccount == null || !privilegedAccount.CanUseInsecure)
                        {
                            return false;
                        }

                        userName = privilegedAccount.UserName;
                        domain = privilegedAccount.Domain;
                        encodedPassword = privilegedAccount.Password;
                        break;
                    }

                    case ToolCredentialSource.HostConnection:
                    {
                        // The entry is prepared again, this time with credentials applied. The
                        // copy must allow both plain use and password copying, or the method
                        // fails.
                        Connection hostConnection = ConnectionManager.Prepare(connection, true, false, false, true, true, false, CredentialResolveMode.DisableInsecureButCanPromptForPrivileged, resolveParameters);

                        if (hostConnection == null || !hostConnection.Credentials.CanUseInsecure || !hostConnection.Credentials.CanCopyPassword)
                        {
                            return false;
                        }
                         
                        // With an original ID, that entry's overrides are applied to the copy.
                        // Otherwise the copy's own overrides are used. Both skip inheritance
                        // switches.
                        if (!string.IsNullOrEmpty(originalConnectionID))
                        {
                            BaseConnectionOverride conn = Kernel.ConnectionOverrideService.GetConnectionOverride((EngineCurrencyManager.DataSourceEngine.FindConnection(originalConnectionID)), OverrideMode.DoNotApplyInheritanceSwitches);
                            hostConnection.ApplyOverride(conn, true);
                        }
                        else
                        {
                            Kernel.ConnectionOverrideService.ApplyOverride(hostConnection, OverrideMode.DoNotApplyInheritanceSwitches);
                        }

                        userName = hostConnection.HostUserName;
                        domain = hostConnection.HostDomain;
                        // The same password-variable rule as for the selected entry, judged on the
                        // prepared host copy.
                        if (!isResolvingVariables || hostConnection.AllowPasswordVariable)
                        {
                            encodedPassword = hostConnection.HostPassword;
                        }
                        break;

                    }
                    case ToolCredentialSource.CredentialConnection:
                    {
                        // The copy is turned into a credential entry whose credential references
                        // are taken from the tool settings, so PrepareCredentials resolves the
                        // tool's credential source, not the entry's.
                        Connection privateCredentialConnection = connection.Clone(false);
                        privateCredentialConnection.ConnectionType = ConnectionType.CredentialEntry;
                        privateCredentialConnection.ConnectionSubType = null;
                        privateCredentialConnection.PersonalConnectionID = privateCredentialConnection.Tools.PersonalConnectionID;
                        privateCredentialConnection.CredentialDynamicDescription = privateCredentialConnection.Tools.CredentialDynamicDescription;
                        privateCredentialConnection.CredentialDynamicValue = privateCredentialConnection.Tools.CredentialDynamicValue;
                        privateCredentialConnection.CredentialConnectionID = privateCredentialConnection.Tools.CredentialConnectionID;
                        privateCredentialConnection.CredentialConnectionGroup = privateCredentialConnection.Tools.CredentialConnectionGroup;

                        // Looked up before preparing, only to gate the password and to supply
                        // email and UPN. A missing entry allows the password and sets both to
                        // null, overwriting the entry's own values.
                        Connection v = EngineCurrencyManager.DataSourceEngine.FindConnection(privateCredentialConnection.Tools.CredentialConnectionID);

                        CredentialTypeManager.PrepareCredentials(privateCredentialConnection, privateCredentialConnection.Tools.CredentialConnectionID, CredentialRepositoryDestination.All, null, CredentialResolveMode.DisableInsecureButCanPromptForPrivileged, resolveParameters);
                        // The result is read back from the copy's Tools fields, and it must allow
                        // plain use and password copying.
                        if (!privateCredentialConnection.Credentials.CanUseInsecure || !privateCredentialConnection.Credentials.CanCopyPassword)
                        {
                            return false;
                        }

                        userName = privateCredentialConnection.Tools.UserName;
                        domain = privateCredentialConnection.Tools.Domain;
                        if (v == null || !isResolvingVariables || v.AllowPasswordVariable)
                        {
                            encodedPassword = privateCredentialConnection.Tools.Password;
                        }

                        email = v?.MetaInformation.AssociatedEmail;
                        upn = v?.MetaInformation.UPN;
                        break;
                    }

                    case ToolCredentialSource.PersonalCredential:
                    {
                        // Unlike the credential-entry case, the copy keeps its own credential
                        // fields, and only the personal entry ID from the tool settings is used
                        // for resolution.
                        Connection privateCredentialConnection = connection.Clone(false);
                        privateCredentialConnection.ConnectionType = ConnectionType.CredentialEntry;
                        privateCredentialConnection.ConnectionSubType = null;

                        // Same rule as above: a missing personal entry still lets the password
                        // through and clears email and UPN.
                        Connection v = EngineCurrencyManager.DataSourceEngine.FindConnection(privateCredentialConnection.Tools.PersonalConnectionID);

                        CredentialTypeManager.PrepareCredentials(privateCredentialConnection, privateCredentialConnection.Tools.PersonalConnectionID, CredentialRepositoryDestination.All, null, CredentialResolveMode.DisableInsecureButCanPromptForPrivileged, resolveParameters);
                        if (!privateCredentialConnection.Credentials.CanUseInsecure || !privateCredentialConnection.Credentials.CanCopyPassword)
                        {
                            return false;
                        }

                        userName = privateCredentialConnection.Tools.UserName;
                        domain = privateCredentialConnection.Tools.Domain;
                        if (v == null || !isResolvingVariables || v.AllowPasswordVariable)
                        {

                            encodedPassword = privateCredentialConnection.Tools.Password;
                        }

                        email = v?.MetaInformation.AssociatedEmail;
                        upn = v?.MetaInformation.UPN;
                        break;
                    }
                }
            }

            // ReplaceDomain builds the stored user name from user, domain, email and UPN in the
            // requested format. The domain is also stored separately, unchanged.
            connection.Tools.PreparedUserName = DomainManager.ReplaceDomain(userName, domain, email, upn, usernameFormatOverride);
            connection.Tools.PreparedDomain = domain;
            connection.Tools.PreparedPassword = encodedPassword;
            return true;
        }

        public static bool PrepareVPN(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Without the flag the tool runs with no VPN step, and the result is true.
            if (!connection.Tools.OpenVPNBeforeExecutingTool)
            {
                return true;
            }

            VpnResult isOpened = Kernel.VPNService.OpenVPN(connection);
            // A null result counts as a failed open.
            if (isOpened == null || !isOpened.Opened)
            {
                // The generic message is replaced for the communicator-type applications tested in
                // the two conditions below, and both conditions set the same text.
                string message = Kernel.LocalizationService.UnableToOpenVPNContinue;

                if (connection.VPN.Application == VPNApplication.EvolioCommunicator || connection.VPN.Application == VPNApplication.EvolioCommunicatorQuickConnect)
                {
                    message = Kernel.LocalizationService.UnableToOpenCommunicationSessionContinue;
                }


                if (connection.VPN.Application == VPNApplication.EvolioCommunicator || connection.VPN.Application == VPNApplication.SofteliaCommunicator)
                {
                    message = Kernel.LocalizationService.UnableToOpenCommunicationSessionContinue;
                }

                // Answering Yes continues without the VPN. Only No stops the tool.
                if (Kernel.UIService.ShowYesNoQuestionMessage(message) == System.Windows.Forms.DialogResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ScriptWindow hands focus back to the previous windows. EmbeddedTerminal focuses the
        /// process entry's view, or the current one when none is given. Other modes do nothing.
        /// </summary>
        public static void ProcessExecuteScriptMode(ExecuteMacroScriptMode mode, Connection processConnection = null, Connection currentConnection = null)
        {
            switch (mode)
            {
                case ExecuteMacroScriptMode.ScriptWindow:
                    Kernel.SendKeyService.SendFocusPreviousWindows();
                    break;

                case ExecuteMacroScriptMode.EmbeddedTerminal:
                {
                    if (processConnection != null)
                    {
                        Kernel.EmbeddedViewService.FocusEmbeddedView(Kernel.EmbeddedViewService.GetEmbeddedView(processConnection));
                    }
                    else
                    {
                        Kernel.EmbeddedViewService.FocusEmbeddedView(Kernel.EmbeddedViewService.CurrentEmbeddedFormView);
                    }
                    // Moves focus into the view's content after the view itself is focused.
                    Kernel.EmbeddedViewService.FocusContent(true);

                    // need to bypass connection event on close because the close is not executed as an embedded tab
                    // add a little pause to let close execute in client async mode
                    if (currentConnection == null || currentConnection.ConnectionType != ConnectionType.EmbeddedApplication)
                    {
                        // Ten rounds of 100 ms is about one second. Events are pumped between
                        // sleeps so the UI keeps handling messages while the close completes.
                        for (int i = 0; i < 10; i++)
                        {
                            ApplicationManager.DoEvents();
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    break;
                }
            }                   
        }

        /// <summary>
        /// A null destination means the result is written back onto source. A cancelled or null
        /// dialog result returns false and writes nothing.
        /// </summary>
        public static bool PromptForIntelAMTCredentials(ToolConnection source, ToolConnection destination, bool kvm = false)
        {
            if (source == null)
            {
                return false;
            }
            if (destination == null)
            {
                destination = source;
            }

            // The user name argument is null for the KVM prompt and empty otherwise, and it is the
            // only input to the dialog that changes with kvm.
            string maskLabelUserName = kvm ? null : string.Empty;

            Services.IUserLoginResult result = Kernel.UIService.ShowLoginUsernamePassword(maskLabelUserName, string.Empty, UIResources.gbIntelAMTLogin, null, true);

            if (result == null || result.Cancel)
            {
                return false;
            }

            if (kvm)
            {
                // Update only password
                destination.IntelAMTKVMPassword = result.Password;
            }
            else
            {
                // Outside KVM mode both the user name and the password are replaced.
                destination.IntelAMTUserName = result.UserName;
                destination.IntelAMTPassword = result.Password;
            }

            return true;
        }
        
        public static bool PromptForToolCredentials(ToolConnection toolConnection, ToolConnection destination)
        {
            return true;
        }

        /// <summary>
        /// Null add-ons and add-ons with an empty Guid are ignored without error. Others are
        /// appended with no duplicate check.
        /// </summary>
        public static void RegisterAddOn(ISessionToolAddOn sessionToolAddOn)
        {
            if (sessionToolAddOn == null || sessionToolAddOn.AddOnID == Guid.Empty)
            {
                return;
            }
            SessionToolManager.sessionToolAddOns.Add(sessionToolAddOn);
        }

        /// <summary>
        /// Builds a dynamic inventory-report instance from the arguments and the inventory options,
        /// then opens it. An empty host does nothing.
        /// </summary>
        public static void StartInventoryReport(string name, string host, string username, string domain, string password, string parentConnectionID, bool isDynamic)
        {
            if (String.IsNullOrEmpty(host))
            {
                return;
            }
            Connection connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.InventoryReport);
            connection.Name = name;
            connection.InventoryReport.Host = host;
            connection.IsDynamic = isDynamic;
            connection.InventoryReport.UserName = username;
            connection.InventoryReport.Domain = domain;
            connection.InventoryReport.Password = password;
            connection.InventoryReport.PromptForOptions = true;
            connection.InventoryReport.ParentConnectionID = parentConnectionID;
            // The value from the inventory options is what remains, because it is assigned after
            // the true above.
            connection.InventoryReport.PromptForOptions = Kernel.OptionService.Options.Inventory.PromptForOptions;

            var options = Kernel.OptionService.Options.Inventory;
            // CustomDefault always shows system information, drives, network adapters and local
            // accounts, and nothing else. Custom and LastUsed copy every flag from the options.
            // Any other mode leaves the flags as the dynamic instance created them.
            switch (Kernel.OptionService.Options.Inventory.Mode)
            {
                case InventoryOptionMode.CustomDefault:
                    connection.InventoryReport.ShowSystemInformations = true;
                    connection.InventoryReport.ShowLogicalDrives = true;
                    connection.InventoryReport.ShowNetworkAdapters = true;
                    connection.InventoryReport.ShowLocalAccounts = true;
                    connection.InventoryReport.ShowProducts = false;
                    connection.InventoryReport.ShowPrinters = false;
                    connection.InventoryReport.ShowWindowsHotFixs = false;
                    connection.InventoryReport.ShowShares = false;
                    connection.InventoryReport.ShowServices = false;
                    connection.InventoryReport.ShowStartUp = false;
                    break;
                case InventoryOptionMode.Custom:
                case InventoryOptionMode.LastUsed:
                    connection.InventoryReport.ShowSystemInformations = options.ShowSystemInformation;
                    connection.InventoryReport.ShowLogicalDrives = options.ShowLogicalDrive;
                    connection.InventoryReport.ShowNetworkAdapters = options.ShowNetworkAdapter;
                    connection.InventoryReport.ShowLocalAccounts = options.ShowLocalAccounts;
                    connection.InventoryReport.ShowProducts = options.ShowProducts;
                    connection.InventoryReport.ShowPrinters = options.ShowPrinters;
                    connection.InventoryReport.ShowWindowsHotFixs = options.ShowWindowsHotfix;
                    connection.InventoryReport.ShowShares = options.ShowShares;
                    connection.InventoryReport.ShowServices = options.ShowServices;
                    connection.InventoryReport.ShowStartUp = options.ShowStartUp;
                    break;
            }

            ConnectionManager.OpenConnection(connection, OpenConnectionMode.Default);
        }

        /// <summary>
        /// Each selected entry is handled in turn. An entry that fails preparation is skipped, and
        /// one without a MAC gets its own validation message. Example: three entries, one without a
        /// MAC, give one validation message and up to two sent notices.
        /// </summary>
        public static void WakeOnLan(IConnectionSource source)
        {
            if (source.CurrentConnection == null)
            {
                return;
            }

            foreach (Connection connection in source.CurrentConnections)
            {
                Connection cnn = PrepareConnection(connection, false);
                if (cnn == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(cnn.MetaInformation.MAC))
                {
                    Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.NoMACAddressSpecified);
                }
                else if (Kernel.PingService.WakeUp(cnn))
                {
                    // The notice either closes itself after the configured seconds or waits to be
                    // dismissed.
                    if (Kernel.OptionService.Options.WakeOnLanAutoCloseMessage)
                    {
                        Kernel.UIService.ShowTimedMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.MagicPacketSent, Kernel.OptionService.Options.WakeOnLanAutoCloseMessageSeconds);
                    }
                    else
                    {
                        Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.MagicPacketSent);
                    }
                }
            }
        }

        /// <summary>
        /// Reads through the SessionTools property, so it builds the table on first use and scans a
        /// fresh copy. It returns the first ID match, or null.
        /// </summary>
        private static SessionTool GetSessionTool(string id)
        {
            return SessionTools.FirstOrDefault(sessionTool => sessionTool.ID == id);
        }

        /// <summary>
        /// The order of these calls is the order of the SessionTools array. Port scan, SNMP and
        /// netstat default to Hidden, and computer management, event viewer, services and terminal
        /// sessions are limited to Windows.
        /// </summary>
        private static void InitializeSessionTools()
        {
            sessionTools.Add(new SessionTool(UIResources.lblCheckIsOnline, NativeSessionToolCheckIsOnline, SvgNames.CheckIsOnline, MacroScriptToolVisibility.Visible, true));

            sessionTools.Add(new SessionTool(UIResources.mnuComputerManagement, NativeSessionToolComputerManagement, SvgNames.ComputerManagement, MacroScriptToolVisibility.VisibleWindows, true));
            sessionTools.Add(new SessionTool(UIResources.mnuInventoryReport, NativeSessionToolInventoryReport, SvgNames.InventoryReport, MacroScriptToolVisibility.Visible, true));
            sessionTools.Add(new SessionTool(UIResources.mnuSNMPReport, NativeSessionToolSNMPReport, SvgNames.SNMP, MacroScriptToolVisibility.Hidden, true));
            sessionTools.Add(new SessionTool(UIResources.mnuEventViewer, NativeSessionToolEventViewer, SvgNames.EventViewer, MacroScriptToolVisibility.VisibleWindows, true));
            sessionTools.Add(new SessionTool(UIResources.lblServices, NativeSessionToolWindowsServices, SvgNames.Services, MacroScriptToolVisibility.VisibleWindows, true));
            sessionTools.Add(new SessionTool(UIResources.mnuServerHomePage, NativeSessionToolServerHomePage, SvgNames.Home, MacroScriptToolVisibility.Visible, true));
            sessionTools.Add(new SessionTool(UIResources.mnuServerRemoteManagement, NativeSessionToolServerRemoteManagement, SvgNames.HomeManagement, MacroScriptToolVisibility.Visible, true));
            sessionTools.Add(new SessionTool(UIResources.gbTerminalSessions, NativeSessionToolTerminalSessions, SvgNames.TerminalServices, MacroScriptToolVisibility.VisibleWindows, true));
            sessionTools.Add(new SessionTool(UIResources.mnuWakeOnLan, NativeSessionToolWakeOnLan, SvgNames.WakeOnLan, MacroScriptToolVisibility.Visible, true));

            sessionTools.Add(new SessionTool(UIResources.mnuContinuousPingConnection, NativeSessionToolContinuousPing, SvgNames.PingContinuously, MacroScriptToolVisibility.Visible, true));
            sessionTools.Add(new SessionTool(Daldevel.RemoteDesktopManager.Properties.StaticResources.Ping, NativeSessionToolPing, SvgNames.Ping, MacroScriptToolVisibility.Visible, true));
            sessionTools.Add(new SessionTool(UIResources.mnuPortScanConnection, NativeSessionToolPortScan, SvgNames.PortScan, MacroScriptToolVisibility.Hidden, true));
            sessionTools.Add(new SessionTool(UIResources.mnuTraceRouteConnection, NativeSessionToolTraceRoute, SvgNames.TraceRoute, MacroScriptToolVisibility.Visible, true));

            sessionTools.Add(new SessionTool(UIResources.mnuNetStatConnection, NativeSessionToolNetStat, SvgNames.Network, MacroScriptToolVisibility.Hidden, true));
        }

        /// <summary>
        /// Unknown, Macro and Script all map to Launch, as does any value not listed.
        /// </summary>
        private static PamAvailableApplicationContext GetPamContextFromSessionToolsPrepareCredentialsContext(SessionToolsPrepareCredentialsContext sessionToolsPrepareCredentialsContext)
        {
            switch (sessionToolsPrepareCredentialsContext)
            {
                case SessionToolsPrepareCredentialsContext.Unknown:
                case SessionToolsPrepareCredentialsContext.Macro:
                case SessionToolsPrepareCredentialsContext.Script:
                    return PamAvailableApplicationContext.Launch;
                case SessionToolsPrepareCredentialsContext.Cli:
                    return PamAvailableApplicationContext.Cli;
                case SessionToolsPrepareCredentialsContext.MacroContext:
                    return PamAvailableApplicationContext.TriggerOfMacro;
            }

            return  PamAvailableApplicationContext.Launch;
        }

        /// <summary>
        /// Any exception from starting the process, such as a missing executable, is caught and
        /// shown as an error detail instead of escaping to the caller. The started process is
        /// neither kept nor waited for.
        /// </summary>
        private static void StartExecutable(string fileName, string arguments, bool shellExecute)
        {
            try
            {
                if (shellExecute)
                {
                    var process = global::Services.Helpers.TerminalHelper.CreateExternalProcess(fileName, arguments);
                    process.Start();
                }
                else
                {
                    System.Diagnostics.Process.Start(fileName, arguments);
                }
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowErrorDetailMessage(ex);
            }
        }
    }
}
