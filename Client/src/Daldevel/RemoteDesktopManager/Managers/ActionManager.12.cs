/*
 * Runs connection actions behind the UI: it creates missing group folders, deletes a locked file
 * with retries, copies an entry's password or serial to the clipboard, opens a data entry as a web
 * browser session, opens or refocuses connections, refreshes entries before use, shuts the
 * application down, and builds delete-confirmation text. Most helpers take a ConnectionEngine and
 * a Connection, run a chain of checks that each return early on failure, and then hand the work to
 * managers such as ConnectionManager, ClipboardManager or OptionManager. The refresh helpers chain
 * together: the mode-based DoRefreshConnection picks a DoRefreshBefore… gate, and only when policy
 * or a data source setting asks does that gate call the core DoRefreshConnection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using TrayNotifierService = Daldevel.RemoteDesktopManager.Kernel.TrayNotifierService;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Walks the backslash path one level at a time and adds a group connection for each prefix
        /// that FindConnectionGroup does not find. For "A\B\C" it checks "A", then "A\B", then
        /// "A\B\C", so parents are always handled before their children. A null data source or
        /// group does nothing.
        /// </summary>
        private static void CreateMissingGroups(BaseConnectionDataSource dataSource, string group)
        {
            if (dataSource == null)
                return;

            if (group == null)
                return;

            // StringSplitOptions.None keeps empty segments, so the loop sees every piece between
            // backslashes exactly as written.
            var split = group.Split(new string[] { "\\" }, StringSplitOptions.None);
            // The parameter is reused as the accumulator for the rebuilt path; its original value
            // now lives only in split.
            group = null;
            foreach (string grp in split)
            {
                // The first segment starts the path and each later segment is appended after a
                // backslash, giving the cumulative prefix for this level.
                if (string.IsNullOrEmpty(group))
                    group = grp;
                else
                    group += "\\" + grp;

                // Create group name if missing
                if (dataSource.Engine.FindConnectionGroup(group, true) != null)
                    continue;

                // Because prefixes are visited in order, the parent level was found or created on
                // an earlier pass before this child is added.
                var con = ConnectionManager.CreateGroupConnection(dataSource.Engine, group);
                ConnectionManager.AddConnection(dataSource.Engine, con);
            }
        }

        /// <summary>
        /// Retries File.Delete up to 20 times with a 100 ms pause before each try, so it waits
        /// about two seconds at most for a lock to clear. It returns true on the first successful
        /// delete and false if every try hit an IOException. Other exception types are not caught
        /// and reach the caller. A file that does not exist counts as deleted, because File.Delete
        /// does not throw in that case.
        /// </summary>
        private static bool DeleteOnlineDriveFile(string path)
        {
            string strFileName = path;
            int remaining = 20;
            bool deleted = false;
            while (remaining > 0)
            {
                try
                {
                    // The pause comes before the first attempt too, so even an unlocked file costs
                    // 100 ms.
                    UIManager.Sleep(100);
                    File.Delete(strFileName);
                    LogManager.LogInfo("Offline file - file has been deleted");
                    // Zeroing the counter ends the loop after a success.
                    remaining = 0;
                    deleted = true;
                }
                catch (IOException)
                {
                    LogManager.LogInfo("Offline file - file is locked");
                    // Only a locked or in-use file (IOException) uses up one of the 20 attempts.
                    remaining--;
                }
            }

            return deleted;
        }

        /// <summary>
        /// Runs permission, type, view-prompt, status and admin checks in order, and any failure
        /// returns false without touching the clipboard. Once the checks pass it returns true even
        /// if the clipboard copy itself fails. After copying, an entry that the current user holds
        /// in an exclusive checkout is checked back in.
        /// </summary>
        private static bool DoCopyEntryPassword(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!CanCopyPassword(engine, connection))
                return false;

            // Only credential entries, data entries and groups can have their password copied
            // here. Every other type is refused even if CanCopyPassword allowed it.
            if (connection.ConnectionType != ConnectionType.CredentialEntry && connection.ConnectionType != ConnectionType.DataEntry && connection.ConnectionType != ConnectionType.Group)
                return false;

            OpenSessionComment prompt;
            // The prompt gathered here is passed to TouchCopyPassword later, so the copy is
            // recorded with the user's comment. Declining the prompt cancels the whole action.
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out prompt))
                return false;

            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection))
                return false;

            // Data entries marked as administrator-only refuse non-administrators with a warning
            // instead of copying.
            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !engine.Context.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return false;
            }

            string password;
            string description = string.Empty;
            if (connection.ConnectionType == ConnectionType.CredentialEntry)
            {
                CredentialInfo credentialInfo = null;
                try
                {
                    // Credential entries are resolved from a clone with ForceRead rather than read
                    // from the connection directly. Any exception is logged at debug level and
                    // treated the same as a missing credential.
                    credentialInfo = CredentialTypeManager.GetCredentialResolved(engine, connection.Clone(true), connection.ID.ToString(), CredentialRepositoryDestination.ConnectionAndCache, CredentialResolveMode.ForceRead);
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                }
                if (credentialInfo == null)
                    return false;
                // When the resolved value is protected, the user gets a tray warning and the
                // clipboard is left untouched.
                if (!credentialInfo.CanUseInsecure)
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Warning));
                    return false;
                }

                description = credentialInfo.Description;
                password = credentialInfo.Password;
            }
            else
            {
                password = ConnectionManager.ExtractPassword(engine, connection);
            }

            // The usage record and the success tooltip depend on Copy returning true. The check-in
            // below runs either way.
            if (ClipboardManager.Copy(engine, password, false))
            {
                DataEntryConnectionTypeService.TouchCopyPassword(engine, connection, prompt, description);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.UserInterface));
            }

            CheckoutInfo checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection, false);
            Guid? userId = engine.Context.User.UserID;
            // UserID can be null. The check-in then gets a null user list instead of a one-element
            // array.
            if (checkoutInfo.CheckoutMode == CheckOutMode.Exclusive && checkoutInfo.IsCheckedOutByMe(userId))
                CheckIn(engine, connection, true, userId.HasValue ? new[] { userId.Value } : null);

            return true;
        }

        /// <summary>
        /// Copies a data entry's serial to the clipboard. Non-data entries, failed permission or
        /// status checks, and an empty or null serial all return silently with no message.
        /// </summary>
        private static void DoCopyEntrySerial(ConnectionEngine engine, Connection connection)
        {
            if (!CanCopySerial(engine, connection))
                return;

            if (connection.ConnectionType != ConnectionType.DataEntry)
                return;

            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection))
                return;

            string serial = ConnectionManager.ExtractSerial(engine, connection);

            if (string.IsNullOrEmpty(serial))
                return;

            // On success, the copy is recorded through DataEntryConnectionTypeManager and a
            // tooltip is shown through TrayNotifierManager. The password path uses differently
            // named services for these steps.
            if (ClipboardManager.Copy(engine, serial, true))
            {
                DataEntryConnectionTypeManager.TouchCopySerial(engine, connection);
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.SerialWasCopiedInTheClipboard, SvgNames.CopySerial, false);
            }
        }

        /// <summary>
        /// Builds a temporary WebBrowser connection from the data entry's web fields and opens it.
        /// The entry itself is never opened directly, and the status check must pass first.
        /// </summary>
        private static void DoDataEntryOpen(ConnectionEngine engine, Connection currentConnection, OpenConnectionParameter parameter,
            bool useSpecifiedOpenMode = false)
        {
            if (!ConnectionStatusUIManager.ProcessStatus(engine, currentConnection, true))
                return;

            Connection conn = ConnectionManager.CreateConnectionDynamicInstance(engine, ConnectionType.WebBrowser, false);
            // The temporary connection takes the entry's ID, so the opened session is tied to the
            // original entry.
            conn.ID = currentConnection.ID;
            conn.ConnectionType = ConnectionType.WebBrowser;
            conn.Name = currentConnection.Name;
            conn.IsPrivate = currentConnection.IsPrivate;
            conn.GroupMain = currentConnection.GroupMain;
            conn.TabTitle = currentConnection.TabTitle;
            conn.TabGroupMode = currentConnection.TabGroupMode;
            conn.GroupTab = currentConnection.GroupTab;
            conn.ColorMode = currentConnection.ColorMode;
            conn.Color = currentConnection.Color;
            conn.UserNameFormat = currentConnection.UserNameFormat;

            // Replaces URL variables one after another on the running result. For example, if Url
            // contains HostVariable and DataEntry.Host is "srv01.corp.local", that token becomes
            // "srv01.corp.local", and the host-without-domain token is filled from
            // GetHostWithoutDomain of the same host. A null Url is passed through as null.
            string webUrl = currentConnection.DataEntry.Url;
            if (webUrl != null)
            {
                // Each replacement continues from the already replaced webUrl.
                if (webUrl.Contains(VariableManager.HostVariable))
                {
                    webUrl = webUrl.Replace(VariableManager.HostVariable, currentConnection.DataEntry.Host);
                }
                if (webUrl.Contains(VariableManager.HostParentVariable))
                {
                    // With no legacy parent, null is passed as the replacement, and string.Replace
                    // then removes the token from the URL.
                    webUrl = webUrl.Replace(VariableManager.HostParentVariable, currentConnection.ParentLegacy?.Host);
                }
                if (webUrl.Contains(VariableManager.HostWithoutDomainVariable))
                {
                    webUrl = webUrl.Replace(VariableManager.HostWithoutDomainVariable, VariableManager.GetHostWithoutDomain(currentConnection.DataEntry.Host));
                }
            }
            conn.WebBrowserUrl = webUrl;
            conn.ConnectionSubType = currentConnection.DataEntry.BrowserApplication.ToString();
            // An explicit BrowserApplication wins. Only when it is Default does the entry's
            // WebBrowserApplication value decide.
            WebBrowserApplication webBrowserApplication = currentConnection.DataEntry.BrowserApplication != WebBrowserApplication.Default ? currentConnection.DataEntry.BrowserApplication : currentConnection.DataEntry.WebBrowserApplication;
            conn.WebBrowserApplication = webBrowserApplication;
            conn.CredentialConnectionID = currentConnection.DataEntry.CredentialConnectionID;
            conn.PersonalConnectionID = currentConnection.DataEntry.PersonalConnectionID;
            conn.CredentialConnectionGroup = currentConnection.DataEntry.CredentialConnectionGroup;
            conn.CredentialDynamicDescription = currentConnection.DataEntry.CredentialDynamicDescription;
            conn.CredentialDynamicValue = currentConnection.DataEntry.CredentialDynamicValue;
            conn.CredentialPrivateVaultSearchString = currentConnection.DataEntry.PrivateVaultSearchString;
            conn.Web.UserName = currentConnection.DataEntry.WebUserName;
            conn.Web.Domain = currentConnection.DataEntry.WebDomain;
            conn.Web.Password = currentConnection.DataEntry.WebPassword;
            conn.Web.ClearCache = currentConnection.DataEntry.WebClearCache;
            conn.Web.PrivateSession = currentConnection.DataEntry.PrivateSession;
            conn.Web.PrivateSessionMode = currentConnection.DataEntry.PrivateSessionMode;
            conn.Web.UserNameControlId = currentConnection.DataEntry.WebUsernameHtmlElementName;
            conn.Web.DomainControlId = currentConnection.DataEntry.WebDomainHtmlElementName;
            conn.Web.PasswordControlId = currentConnection.DataEntry.WebPasswordHtmlElementName;
            conn.Web.OTPControlId = currentConnection.DataEntry.WebOTPHtmlElementName;
            conn.Web.FormId = currentConnection.DataEntry.WebFormIdHtmlElementName;
            conn.Web.SubmitControlId = currentConnection.DataEntry.WebSubmitHtmlElementName;
            // Auto-fill is always switched on for this session, whatever the entry holds.
            conn.Web.AutoFillLogin = true;
            conn.Web.CustomAutoFillHtmlItems = currentConnection.DataEntry.CustomAutoFillHtmlItems;
            conn.Web.OTPKey = currentConnection.DataEntry.WebOTPKey;
            conn.Web.OTPTimeStep = currentConnection.DataEntry.WebOTPTimeStep;
            conn.Web.OTPHashAlgorithm = currentConnection.DataEntry.WebOTPHashAlgorithm;
            conn.Web.OTPCodeSize = currentConnection.DataEntry.WebOTPCodeSize;
            conn.Web.OTPCredentialId = currentConnection.DataEntry.WebOTPCredentialId;
            conn.Web.OTPPrivateVaultSearchString = currentConnection.DataEntry.WebOTPPrivateVaultSearchString;
            // Without a username element name, placeholder tokens fill the username id, and also
            // the password and submit ids when those are empty. If a username id is set, empty
            // password and submit ids stay empty.
            if (string.IsNullOrEmpty(conn.Web.UserNameControlId))
            {
                conn.Web.UserNameControlId = "[USERNAME]";
                if (string.IsNullOrEmpty(conn.Web.PasswordControlId))
                {
                    conn.Web.PasswordControlId = "[PASSWORD]";
                }

                if (string.IsNullOrEmpty(conn.Web.SubmitControlId))
                {
                    conn.Web.SubmitControlId = "[SUBMIT]";
                }
            }

            conn.Web.EnableWebBrowserExtension = currentConnection.DataEntry.WebEnableWebBrowserExtension;
            conn.Web.WebBrowserExtensionMode = currentConnection.DataEntry.WebBrowserExtensionMode;
            conn.Web.UseRegularExpression = currentConnection.DataEntry.WebUrlUseRegularExpression;
            conn.Web.BrowserExtensionLinkerCompareType = currentConnection.DataEntry.BrowserExtensionLinkerCompareTypeWeb;
            conn.OTP = currentConnection.OTP;

            // Unless the caller forces its own mode, the entry's DisplayMode decides the mode, and
            // any unlisted value falls back to OpenAsNeeded. The caller's parameter object is
            // changed in place.
            if (!useSpecifiedOpenMode)
            {
                switch (currentConnection.DisplayMode)
                {
                    case ConnectionDisplayMode.New:
                        parameter.Mode = OpenConnectionMode.OpenOnNewWindow;
                        break;
                    case ConnectionDisplayMode.Popup:
                        parameter.Mode = OpenConnectionMode.OpenOnPopupWindow;
                        break;
                    case ConnectionDisplayMode.Embedded:
                        parameter.Mode = OpenConnectionMode.OpenInEmbeddedView;
                        break;
                    default:
                        parameter.Mode = OpenConnectionMode.OpenAsNeeded;
                        break;
                }
            }

            // Events are cloned for the temporary connection, and session recording is forced off
            // for it.
            conn.Events = currentConnection.Events.Clone();
            conn.MetaInformation = currentConnection.MetaInformation;
            conn.Recording.Mode = SessionRecordingMode.Off;
            ConnectionManager.OpenConnection(engine, conn, parameter);
            // The original entry, not the temporary browser connection, is passed to
            // SELROVIAConnectionManager.Add after opening.
            SELROVIAConnectionManager.Add(engine, currentConnection);
        }

        /// <summary>
        /// Passes the entry to SELROVIAConnectionManager.Add. Only when the entry opens embedded
        /// does it then log the view with the prompt and show a view-only editor in the embedded
        /// view. Otherwise nothing else happens here.
        /// </summary>
        private static void DoEntryView(ConnectionEngine engine, Connection currentConnection, OpenSessionComment prompt)
        {
            SELROVIAConnectionManager.Add(engine, currentConnection);

            if (currentConnection.OpenEmbedded)
            {
                BaseConnectionSettingsWindow editor = ConnectionEditorManager.GetEditor(engine, currentConnection, ConnectionOverrideMode.Global, mode: ConnectionEditMode.View);
                LogManager.LogConnectionViewed(engine, currentConnection, BusinessResources.ConnectionLogMessage_ConnectionViewed, prompt, ConnectionLogMessage.ConnectionView);
                EmbeddedViewManager.OpenEmbeddedForm(engine, currentConnection, editor);
            }
        }

        /// <summary>
        /// Returns the result of ConnectionManager.OpenConnections, or null on every path that does
        /// not open anything: empty input, a failed token or readiness check, an unsupported type,
        /// a refocus or reconnect of an already-open entry, or user cancellation.
        /// </summary>
        private static ConnectionResult DoOpenConnection(ConnectionEngine engine, IConnectionSource source, Connection[] currentConnections, OpenConnectionParameter openConnectionParameter)
        {
            if (currentConnections.IsNullOrEmpty())
                return null;

            if (openConnectionParameter == null)
                openConnectionParameter = new OpenConnectionParameter();

            // The application is brought to the front only when exactly one connection is opened.
            openConnectionParameter.FocusApplication = currentConnections.Length == 1;

            var dataSource = ConnectionManager.DataSource;

            // Only online engines on data sources that support two-factor run these token checks.
            if (!engine.IsOffline && dataSource.Security.IsTwoFactorSupported)
            {
                if (dataSource.SupportValidateToken)
                {
                    // An invalid token shows an error but does not return. The readiness check
                    // below decides whether to go on.
                    if (!dataSource.ValidateToken())
                        UIManager.ShowErrorMessage(MsgResources.InvalidToken);
                }
                else if (dataSource.SupportIntelligentCaching)
                {
                    if (dataSource.SessionCachingType == SessionCachingType.WithExpirationCheck)
                    {
                        // Each element of the caller's array is replaced with a clone before the
                        // refresh, so the caller sees the clones afterwards.
                        for (int i = 0; i < currentConnections.Length; i++)
                            currentConnections[i] = currentConnections[i].Clone(true, true);

                        RefreshConnections(engine);
                    }
                }

                // After the token handling, the engine must be ready or offline, or nothing is
                // opened.
                if (!engine.IsReadyOrOffline)
                    return null;
            }

            // A single unsupported connection cancels the whole batch.
            bool notAllowed = false;
            foreach (Connection currentConnection in currentConnections)
            {
                if (!ConnectionTypeService.IsSupported(engine, currentConnection))
                {
                    notAllowed = true;
                    break;
                }
            }

            if (notAllowed)
                return null;

            // Only the first connection decides whether multiple instances are allowed. If it is
            // already open and can be focused, one of the branches below reconnects or focuses it
            // instead of opening a second instance.
            if (!openConnectionParameter.Reconnecting && !OpenedConnectionManager.AllowMultipleConnection(currentConnections[0]) && ConnectionManager.CanFocusConnection(engine, currentConnections))
            {
                // With reconnect-on-double-click enabled and a closable session, the entry is
                // reconnected and null is returned.
                if (OptionManager.Options.ReconnectOnDoubleClick && ConnectionManager.CanCloseConnection(engine, currentConnections[0]))
                {
                    Reconnect(engine, currentConnections[0]);
                    return null;
                }

                if (OptionManager.Options.ClearFilterOnOpenConnection)
                {
                    // The main window filter is emptied and reapplied before the optional focus
                    // step.
                    UIManager.FrmMain.Filter = string.Empty;
                    UIManager.FrmMain.ApplyFilter();
                }

                if (OptionManager.Options.AutoFocusTabOnItemSelect)
                {
                    ConnectionManager.FocusConnection(currentConnections[0]);
                }
                return null;
            }

            try
            {
                // A UserCancelConnectionException is only logged, so cancelling behaves like any
                // other path that opens nothing.
                ConnectionResult connectionResult = ConnectionManager.OpenConnections(engine, currentConnections, openConnectionParameter);
                return connectionResult;
            }
            catch (UserCancelConnectionException exception)
            {
                LogManager.LogDebug(exception);
                return null;
            }
        }

        /// <summary>
        /// Refreshes the entry only when the policy forces it or the data source setting asks for
        /// it. Otherwise the connection is returned unchanged.
        /// </summary>
        private static Connection DoRefreshBeforeExecuteEntry(ConnectionEngine engine, IConnectionSource source, Connection connection)
        {
            if (!(PolicyManager.Policy.ForceRefreshBeforeExecuteEntry || engine.DataSourceSettings.RefreshBeforeExecuteEntry))
                return connection;

            return DoRefreshConnection(engine, source, connection);
        }

        private static Connection DoRefreshBeforeViewPassword(ConnectionEngine engine, IConnectionSource source, Connection connection)
        {
            if (!(PolicyManager.Policy.ForceRefreshBeforeViewPassword || engine.DataSourceSettings.RefreshBeforeViewPassword))
                return connection;

            return DoRefreshConnection(engine, source, connection);
        }

        /// <summary>
        /// Picks the refresh gate that matches the open mode, and every unlisted mode uses the
        /// execute gate. For EditSession, a null result falls back to the original connection.
        /// </summary>
        private static Connection DoRefreshConnection(ConnectionEngine engine, IConnectionSource source, Connection connection, OpenConnectionMode openConnectionMode)
        {
            switch (openConnectionMode)
            {
                case OpenConnectionMode.ViewPassword:
                    connection = DoRefreshBeforeViewPassword(engine, source, connection);
                    break;
                case OpenConnectionMode.CopyFrom:
                    connection = DoRefreshBeforeCopyFromEntry(engine, source, connection);
                    break;
                case OpenConnectionMode.EditSession:
                    connection = DoRefreshBeforeEditEntry(engine, source, connection, true) ?? connection;
                    break;
                default:
                    connection = DoRefreshBeforeExecuteEntry(engine, source, connection);
                    break;
            }
            return connection;
        }

        /// <summary>
        /// When no connection is given, it uses the source's current connection. Offline engines,
        /// and refreshes that report nothing changed, return the input unchanged. Otherwise it
        /// returns the refreshed connection from the result.
        /// </summary>
        private static Connection DoRefreshConnection(ConnectionEngine engine, IConnectionSource source, Connection connection = null)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, source);

            if (connection == null)
                connection = source?.CurrentConnection;

            if (engine.IsOffline)
                return connection;

            RefreshConnectionResult result = ConnectionManager.RefreshConnections(engine, connection);
            if (!result.HasRefreshed)
                return connection;

            //Value won't be refresh if not needed
            if (EngineCurrencyManager.CurrentUIEngine == engine)
            {
                UIManager.FrmMain.ForceRefreshConnectionView = true;
                try
                {
                    (source ?? UIManager.FrmMain).RefreshView();
                }
                finally
                {
                    UIManager.FrmMain.ForceRefreshConnectionView = false;
                }
            }

            return result.Connection;
        }

        /// <summary>
        /// Returns true only when the RDP-gateway option is on, the connection is RDPConfigured,
        /// and a gateway hostname is set. A null connection gives false.
        /// </summary>
        private static bool ForceFullReconnect(Connection connection)
        {
            if (!(OptionManager.Options.ForceFullReconnectWithRDPGateway))
                return false;

            if (connection == null || connection.ConnectionType != ConnectionType.RDPConfigured)
                return false;

            return !string.IsNullOrEmpty(connection.RDP.GatewayHostname);
        }

        /// <summary>
        /// Returns false only when the user answers No at the close prompt. Every other path saves
        /// state and terminates the opened connections, and it shuts the application down only when
        /// exit is true.
        /// </summary>
        private static bool ForceClose(bool exit = true, bool saveOpenedConnections = true)
        {
            bool promptCloseWithConnection = OptionManager.Options.CheckOpenedConnectionOnClose && OpenedConnectionManager.HasOpenedConnectionOnClose();
            bool promptCloseWithCheckout = OptionManager.Options.CheckCheckedOutConnectionOnClose && ConnectionStateManager.HasCheckedOutEntriesByUser(EngineCurrencyManager.CurrentUIEngine.Context.User.UserID);

            if (promptCloseWithConnection || promptCloseWithCheckout)
            {
                string promptMessage = string.Empty;

                if (promptCloseWithConnection)
                    promptMessage += UIResources.lblSessionsAreOpened;

                if (promptCloseWithCheckout)
                {
                    // The two warnings are separated by a newline only when both apply.
                    if (!string.IsNullOrEmpty(promptMessage))
                        promptMessage += "\n";

                    promptMessage += UIResources.lblSessionsAreCheckedOut;
                }

                DialogResult result = UIManager.ShowYesNoCancelMessage(null, UIResources.lblDoYouReallyWantToCloseTheApplication,
                UIResources.lblYes, UIResources.lblNo, UIResources.lblCloseAndDontAskAgain, promptMessage);

                switch (result)
                {
                    case DialogResult.Yes:
                        break;

                    // The Cancel result is the third button, labelled close-and-don't-ask-again.
                    // It turns off both close checks, saves the options and then goes on closing.
                    case DialogResult.Cancel:
                        OptionManager.Options.CheckOpenedConnectionOnClose = false;
                        OptionManager.Options.CheckCheckedOutConnectionOnClose = false;
                        OptionManager.SaveOptions(false);
                        break;

                    case DialogResult.No:
                        return false;
                }
            }

            // Blocks the calling thread, polling every 500 ms with no time limit, until any token
            // refresh finishes.
            while (Business.LucidAuthentication.LucidAuthentication.IsRefreshing)
            {
                LogManager.LogDebug("Waiting lucid token refresh");
                Thread.Sleep(500);
            }

            UIManager.FrmMain.CurrentAllConnectionViewFrame?.SaveStates(true);
            UIManager.FrmMain.SaveLayout();
            UIManager.FrmMain.SaveColumns();

            if (saveOpenedConnections)
                PlayListManager.SaveOpenedConnections();

            // The default data source is set before the options are saved on the next line.
            if (OptionManager.Options.ReOpenLastDatasource)
                SetDefaultDatasource();
            OptionManager.SaveOptions(false);

            // Close only after layout has being saved
            // To handle user action on window size and position
            EmbeddedViewManager.CloseAllEmbeddedView();

            // Close opened connection
            OpenedConnectionManager.Terminate();

            // With exit false, state is saved and connections are terminated, but the application
            // keeps running.
            if (exit)
            {
                ApplicationManager.IsClosing = true;
                Services.Application.Shutdown();
            }

            return true;
        }

        /// <summary>
        /// Returns every cumulative prefix of the path. For example, "A\B\C" gives ["A", "A\B",
        /// "A\B\C"] and "" gives [""]. The group must not be null, because Split is called on it.
        /// </summary>
        private static string[] GenerateAllGroups(string group)
        {
            List<string> splitString = new List<string>();

            string[] split = group.Split(new string[] { "\\" }, StringSplitOptions.None);

            string group2 = split[0];
            splitString.Add(group2);
            foreach (string item in split.Skip(1))
            {
                group2 = group2 + "\\" + item;
                splitString.Add(group2);
            }

            return splitString.ToArray();
        }

        /// <summary>
        /// Builds a summary sentence of what the selection holds. Sub-connections are counted by
        /// distinct ID: a legacy child counts itself, and any other item counts its Children.
        /// To-dos and attachments are summed over all items. Zero counts are left out, a count of
        /// one uses the singular label, and larger counts use the formatted plural.
        /// </summary>
        private static string GetConnectionsContain(bool includeConnections, Connection[] connectionsToDelete)
        {
            int totalSubConnectionCount = 0;
            int totalTodo = 0;
            int totalAttachment = 0;
            int totalPrivateAttachment = 0;

            // The set removes duplicates, so a child selected together with its parent is counted
            // once.
            HashSet<Guid> idSessionInFolders = new HashSet<Guid>();
            foreach (var conn in connectionsToDelete)
            {
                if (conn.IsChildLegacy)
                {
                    idSessionInFolders.Add(conn.ID);
                }
                else
                {
                    foreach (var children in conn.Children)
                    {
                        idSessionInFolders.Add(children.ID);
                    }
                }
                totalTodo += conn.Stats.TodoOpenCount;
                
                totalAttachment += conn.Stats.AttachmentCount;
                totalPrivateAttachment += conn.Stats.AttachmentPrivateCount;
            }

            totalSubConnectionCount = idSessionInFolders.Count;
            var containList = new List<string>();
            if (includeConnections)
            {
                // Connection count excludes groups and legacy children, and folder count includes
                // only groups. Both appear only when includeConnections is true.
                var count = connectionsToDelete.Count((Connection c) => c.ConnectionType != ConnectionType.Group && !c.IsChildLegacy);
                var countFolder = connectionsToDelete.Count((Connection c) => c.ConnectionType == ConnectionType.Group);

                if (countFolder == 1)
                {
                    containList.Add(UIResources.lblOneFolder);
                }
                if (countFolder > 1)
                {
                    containList.Add(string.Format(MsgResources.PamXFolders, countFolder));
                }

                if (count == 1)
                {
                    containList.Add(UIResources.lblOneConnection);
                }
                if (count > 1)
                {
                    containList.Add(string.Format(MsgResources.XConnections, count));
                }
            }
            if (totalSubConnectionCount == 1)
            {
                containList.Add(UIResources.lblOneSubConnection);
            }
            if (totalSubConnectionCount > 1)
            {
                containList.Add(string.Format(MsgResources.XSubConnections, totalSubConnectionCount));
            }

            if (totalTodo == 1)
            {
                containList.Add(UIResources.lblOneOpenedTodo);
            }
            if (totalTodo > 1)
            {
                containList.Add(string.Format(MsgResources.XOpenedTodos, totalTodo));
            }

            if (totalAttachment == 1)
            {
                containList.Add(UIResources.lblOneAttachment);
            }
            if (totalAttachment > 1)
            {
                containList.Add(string.Format(MsgResources.XAttachments, totalAttachment));
            }

            if (totalPrivateAttachment == 1)
            {
                containList.Add(UIResources.lblOnePrivateAttachment);
            }
            if (totalPrivateAttachment > 1)
            {
                containList.Add(string.Format(MsgResources.XPrivateAttachments, totalPrivateAttachment));
            }

            // Phrases are joined as "a.", "a and b.", or "a, b and c.", with the "and" text coming
            // from MsgResources.AndWithSpaces.
            if (containList.Count == 0)
            {
                return string.Empty;
            }
            if (containList.Count == 1)
            {
                return containList[0] + ".";
            }
            if (containList.Count == 2)
            {
                return containList[0] + MsgResources.AndWithSpaces + containList[1] + ".";
            }

            // With four phrases, for example, this builds "p1, p2, p3" and then appends the "and"
            // text, "p4" and a period.
            string result = containList[0];
            for (int i = 1; i < containList.Count - 1; i++)
            {
                result = result + ", " + containList[i];
            }
            result = result + MsgResources.AndWithSpaces + containList[containList.Count - 1] + ".";
            return result;
        }

        /// <summary>
        /// Picks one of three prompts: one for a selected group, whose summary also counts folders
        /// and connections; one for a single item, named from source.CurrentConnection; and a
        /// generic prompt for several items. The summary is added after a blank line only when it
        /// is not empty.
        /// </summary>
        private static string GetExtendedConfirmationMessage(ConnectionEngine engine, IConnectionSource source, Connection[] connectionsToDelete)
        {
            string message;
            if (source.IsGroupSelected)
            {
                message = string.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, source.CurrentGroup);
                var contain = GetConnectionsContain(true, connectionsToDelete);
                if (!string.IsNullOrEmpty(contain))
                {
                    message += Environment.NewLine + Environment.NewLine + MsgResources.ThisGroupContains + contain;
                }
                return message;
            }

            if (connectionsToDelete.Length == 1)
            {
                message = string.Format(MsgResources.DoYouReallyWantToDeleteX, source.CurrentConnection.GetNameExpanded(engine));
                var contain = GetConnectionsContain(false, connectionsToDelete);
                if (!string.IsNullOrEmpty(contain))
                {
                    message += Environment.NewLine + Environment.NewLine + MsgResources.ThisSessionContains + contain;
                }
                return message;
            }

            message = MsgResources.DoYouReallyWantToDeleteAll_TheSelectedSessionsAndGroups;
            var contain2 = GetConnectionsContain(false, connectionsToDelete);
            if (!string.IsNullOrEmpty(contain2))
            {
                message += Environment.NewLine + Environment.NewLine + MsgResources.YourSelectionContains + contain2;
            }

            return message;
        }
    }
}
