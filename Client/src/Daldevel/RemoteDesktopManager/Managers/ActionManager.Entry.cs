/*
 * Entry-level actions behind the main form: copying a password or serial to the clipboard, opening
 * a data entry as a generated web browser session, opening one or more entries, refreshing an
 * entry from its data source before use, closing the application, and building group-path and
 * delete-confirmation text. Most paths first pass the entry through
 * ConnectionStatusUIManager.ProcessStatus and bail out with false or null when it refuses, so
 * callers must handle those results. The refresh helpers form a chain: DoRefreshConnection with a
 * mode picks a "refresh before" check, which calls the refreshing overload only when a policy or
 * data source setting asks for it. State is shared through static managers (options, the main
 * form, the current data source engine) rather than passed between methods.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Services;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;
using Client.Helpers;
using Daldevel.Cadeau.Models;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Forms.CredentialsHandling;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Microsoft.Win32;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Returns true once the entry passed every check and a password was read, even if the
        /// clipboard copy itself failed; false means the copy was refused, cancelled or could not
        /// be resolved. Only Credential, DataEntry and Group entries are handled, and the copy
        /// permission is checked against the engine owning the entry.
        /// </summary>
        private static bool DoCopyEntryPassword(Connection connection)
        {
            if (CanCopyPassword(connection, EngineCurrencyManager.EngineOrDefault(connection)))
            {
                if (connection.ConnectionType == ConnectionType.Credential || connection.ConnectionType == ConnectionType.DataEntry || connection.ConnectionType == ConnectionType.Group)
                {
                    OpenSessionComment prompt;
                    try
                    {
                        // The viewed-password prompt is gathered before anything is read so its
                        // answer can be passed to TouchCopyPassword; a user cancel here ends the
                        // action with false and nothing copied.
                        prompt = ConnectionManager.GetMessagePasswordViewed(connection);
                    }
                    catch (UserCancelConnectionException)
                    {
                        return false;
                    }

                    if (!ConnectionStatusUIManager.ProcessStatus(connection, false))
                    {
                        return false;
                    }

                    // Data entries flagged for administrators only are refused unless the owning
                    // engine's context is an administrator; other entry types skip this rule.
                    if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !EngineCurrencyManager.EngineOrDefault(connection).Context.IsAdministrator)
                    {
                        UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                        return false;
                    }

                    string password;
                    // Stays empty except for credential entries, where it receives the resolved
                    // credential's description for TouchCopyPassword.
                    string msg = string.Empty;

                    if (connection.ConnectionType == ConnectionType.Credential)
                    {
                        CredentialInfo cred = null;

                        try
                        {
                            // Resolution works on a deep clone keyed by the entry ID string; any
                            // exception is only logged at debug level and turns into the null
                            // check below, so a failing resolver ends the action silently with
                            // false.
                            cred = CredentialTypeManager.GetCredentialResolved(connection.Clone(true), connection.ID.ToString());
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebug(ex);
                        }

                        if (cred == null)
                        {
                            return false;
                        }

                        // A resolved credential that cannot be used insecurely is never put on the
                        // clipboard; the user gets a tray warning instead and the method returns
                        // false.
                        if (!cred.CanUseInsecure)
                        {
                            TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UnableToCopyToTheClipboardTheValueIsProtected, ImageResources.WarningLarge);
                            return false;
                        }

                        msg = cred.Description;
                        password = cred.Password;
                    }
                    else
                    {
                        // Data entries and groups take the password straight from the entry rather
                        // than through credential resolution.
                        password = connection.ExtractPassword();
                    }

                    if (ClipboardManager.Copy(password))
                    {
                        // The copy is recorded and the tray notice shown only when the clipboard
                        // accepted the value.
                        DataEntryConnectionTypeService.TouchCopyPassword(connection, prompt, msg);
                        TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                    }

                    // An entry that checks out automatically is checked back in right after the
                    // copy, whether or not the clipboard copy succeeded.
                    if (connection.IsAutomaticCheckOut() && connection.IsCheckedOut())
                    {
                        CheckIn(connection, true);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies a data entry's serial to the clipboard, silently doing nothing when the
        /// permission check fails, the entry is not a DataEntry, the status check refuses, or the
        /// serial is null or empty.
        /// </summary>
        private static void DoCopyEntrySerial(Connection connection)
        {
            if (!CanCopySerial(connection, EngineCurrencyManager.EngineOrDefault(connection)))
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.DataEntry)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, false))
            {
                return;
            }

            var serial = connection.ExtractSerial();

            if (string.IsNullOrEmpty(serial))
            {
                return;
            }

            // The recording call and the tray notice only run when the copy succeeded.
            if (ClipboardManager.Copy(serial, true))
            {
                DataEntryConnectionTypeManager.TouchCopySerial(connection);
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.SerialWasCopiedInTheClipboard, SvgNames.CopySerial, false);
            }
        }

        /// <summary>
        /// Opens a data entry by building a transient WebBrowser connection from its fields and
        /// handing that to ConnectionManager.OpenConnection; the data entry itself is never opened.
        /// When useSpecifiedOpenMode is false, parameter.Mode is overwritten from the entry's
        /// display mode, so the caller's parameter object is changed.
        /// </summary>
        private static void DoDataEntryOpen(Connection currentConnection, OpenConnectionParameter parameter, bool useSpecifiedOpenMode = false)
        {
            if (!ConnectionStatusUIManager.ProcessStatus(currentConnection, true))
            {
                return;
            }

            var newConnection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser);
            // The generated connection reuses the entry's ID, name, group and tab settings so it
            // shows and groups like the entry it came from.
            newConnection.ID = currentConnection.ID;
            newConnection.ConnectionType = ConnectionType.WebBrowser;
            newConnection.Name = currentConnection.Name;
            newConnection.IsPrivate = currentConnection.IsPrivate;
            newConnection.GroupMain = currentConnection.GroupMain;
            newConnection.TabTitle = currentConnection.TabTitle;
            newConnection.GroupTab = currentConnection.GroupTab;

            newConnection.Color = currentConnection.Color;

            newConnection.UserNameFormat = currentConnection.UserNameFormat;

            // Host variables in the URL are substituted in turn; a null URL is passed on
            // unchanged. For example, if Url contains the host variable and DataEntry.Host is
            // srv01, that variable is replaced with srv01 before the parent and without-domain
            // variables are checked.
            var url = currentConnection.DataEntry.Url;
            if (url != null)
            {
                if (url.Contains(VariableManager.HostVariable))
                {
                    url = currentConnection.DataEntry.Url.Replace(VariableManager.HostVariable, currentConnection.DataEntry.Host);
                }
                if (url.Contains(VariableManager.HostParentVariable))
                {
                    // When the entry has no legacy parent the replacement value is null, and
                    // string.Replace with a null new value removes the variable from the URL.
                    url = url.Replace(VariableManager.HostParentVariable, currentConnection.ParentLegacy?.Host);
                }
                if (url.Contains(VariableManager.HostWithoutDomainVariable))
                {
                    url = url.Replace(VariableManager.HostWithoutDomainVariable, VariableManager.GetHostWithoutDomain(currentConnection.DataEntry.Host));
                }
            }
            newConnection.WebBrowserUrl = url;

            // The sub type records the entry's own BrowserApplication even when it is Default,
            // while the application actually used falls back to WebBrowserApplication in that
            // case.
            newConnection.ConnectionSubType = currentConnection.DataEntry.BrowserApplication.ToString();

            var applicationToUse = currentConnection.DataEntry.BrowserApplication != WebBrowserApplication.Default ? currentConnection.DataEntry.BrowserApplication : currentConnection.DataEntry.WebBrowserApplication;
            newConnection.WebBrowserApplication = applicationToUse;

            newConnection.CredentialConnectionID = currentConnection.DataEntry.CredentialConnectionID;
            newConnection.PersonalConnectionID = currentConnection.DataEntry.PersonalConnectionID;
            newConnection.CredentialConnectionGroup = currentConnection.DataEntry.CredentialConnectionGroup;
            newConnection.CredentialDynamicDescription = currentConnection.DataEntry.CredentialDynamicDescription;
            newConnection.CredentialDynamicValue = currentConnection.DataEntry.CredentialDynamicValue;
            newConnection.CredentialPrivateVaultSearchString = currentConnection.DataEntry.PrivateVaultSearchString;

            newConnection.Web.UserName = currentConnection.DataEntry.WebUserName;
            newConnection.Web.Domain = currentConnection.DataEntry.WebDomain;
            newConnection.Web.Password = currentConnection.DataEntry.WebPassword;
            newConnection.Web.ClearCache = currentConnection.DataEntry.WebClearCache;
            newConnection.Web.PrivateSession = currentConnection.DataEntry.PrivateSession;
            newConnection.Web.UserNameControlId = currentConnection.DataEntry.WebUsernameHtmlElementName;
            newConnection.Web.DomainControlId = currentConnection.DataEntry.WebDomainHtmlElementName;
            newConnection.Web.PasswordControlId = currentConnection.DataEntry.WebPasswordHtmlElementName;
            newConnection.Web.OTPControlId = currentConnection.DataEntry.WebOTPHtmlElementName;
            newConnection.Web.FormId = currentConnection.DataEntry.WebFormIdHtmlElementName;
            newConnection.Web.SubmitControlId = currentConnection.DataEntry.WebSubmitHtmlElementName;
            // Auto-fill is always turned on for the generated connection, whatever the entry
            // holds.
            newConnection.Web.AutoFillLogin = true;
            newConnection.Web.CustomAutoFillHtmlItems = currentConnection.DataEntry.CustomAutoFillHtmlItems;
            newConnection.Web.OTPKey = currentConnection.DataEntry.WebOTPKey;
            newConnection.Web.OTPTimeStep = currentConnection.DataEntry.WebOTPTimeStep;
            newConnection.Web.OTPHashAlgorithm = currentConnection.DataEntry.WebOTPHashAlgorithm;
            newConnection.Web.OTPCodeSize = currentConnection.DataEntry.WebOTPCodeSize;
            newConnection.Web.OTPCredentialId = currentConnection.DataEntry.WebOTPCredentialId;
            newConnection.Web.OTPPrivateVaultSearchString = currentConnection.DataEntry.WebOTPPrivateVaultSearchString;

            // Placeholder control ids are filled in only when no user name control id is set;
            // password and submit defaults are applied only inside that case and only if they are
            // empty too, so an entry with a user name id keeps empty password or submit ids as
            // they are.
            if (string.IsNullOrEmpty(newConnection.Web.UserNameControlId))
            {
                newConnection.Web.UserNameControlId = "[USERNAME]";

                if (string.IsNullOrEmpty(newConnection.Web.PasswordControlId))
                {
                    newConnection.Web.PasswordControlId = "[PASSWORD]";
                }

                if (string.IsNullOrEmpty(newConnection.Web.SubmitControlId))
                {
                    newConnection.Web.SubmitControlId = "[SUBMIT]";
                }
            }

            newConnection.Web.EnableWebBrowserExtension = currentConnection.DataEntry.WebEnableWebBrowserExtension;
            newConnection.Web.UseRegularExpression = currentConnection.DataEntry.WebUrlUseRegularExpression;
            newConnection.Web.BrowserExtensionLinkerCompareType = currentConnection.DataEntry.BrowserExtensionLinkerCompareTypeWeb;

            newConnection.OTP = currentConnection.OTP;

            if (!useSpecifiedOpenMode)
            {
                // Display modes other than the three listed map to OpenConnectionMode.Default.
                switch (currentConnection.DisplayMode)
                {
                    case ConnectionDisplayMode.EmbeddedInNewTab:
                        parameter.Mode = OpenConnectionMode.ViewEmbedded;
                        break;
                    case ConnectionDisplayMode.External:
                        parameter.Mode = OpenConnectionMode.OpenExternal;
                        break;
                    case ConnectionDisplayMode.EmbeddedInNewTabWithToolbarAndTab:
                        parameter.Mode = OpenConnectionMode.ViewEmbeddedToolbarAndTab;
                        break;
                    default:
                        parameter.Mode = OpenConnectionMode.Default;
                        break;
                }
            }

            // Events are cloned so the generated connection can change them without touching the
            // entry, while MetaInformation is assigned as the same reference.
            newConnection.Events = currentConnection.Events.Clone();

            newConnection.MetaInformation = currentConnection.MetaInformation;

            // Session recording is set to OverrideEntry on the generated connection before it is
            // opened.
            newConnection.Recording.Mode = SessionRecordingMode.OverrideEntry;

            ConnectionManager.OpenConnection(newConnection, parameter);

            // The original data entry, not the generated web connection, is registered with
            // SELROVIAConnectionManager after the open call returns.
            SELROVIAConnectionManager.Add(currentConnection);
        }

        /// <summary>
        /// Returns the open result, or null when nothing was opened: an empty or null array, a data
        /// source not ready after the token checks, any unsupported entry, an already open entry
        /// that was focused or reconnected instead, or a user cancel. The source argument is not
        /// read here.
        /// </summary>
        private static ConnectionResult DoOpenConnection(Connection[] currentConnections, OpenConnectionParameter openConnectionParameter, IConnectionSource source)
        {
            if (currentConnections.IsNullOrEmpty())
            {
                return null;
            }

            if (openConnectionParameter == null)
            {
                // A missing parameter is replaced by a default one so later lines can set
                // FocusApplication safely.
                openConnectionParameter = new OpenConnectionParameter();
            }

            // The application is brought to the front only when exactly one entry is being opened.
            openConnectionParameter.FocusApplication = currentConnections.Length == 1;

            var dataSource = ConnectionManager.DataSource;

            // Two-factor handling only runs online; a failed token validation shows an error but
            // does not stop the open by itself, the readiness check below decides.
            if (!OfflineManager.IsOffline && dataSource.Security.IsTwoFactorSupported)
            {
                if (dataSource.SupportValidateToken)
                {
                    if (!dataSource.ValidateToken())
                    {
                        UIManager.ShowErrorMessage(MsgResources.InvalidToken, null);
                    }
                }
                else if (dataSource.SupportIntelligentCaching && dataSource.SessionCachingType == SessionCachingType.BrokeredPassword)
                {
                    // With brokered-password caching each array slot is replaced by a clone, which
                    // also changes the caller's array since arrays are passed by reference, and
                    // the connection list is then refreshed.
                    for (var i = 0; i < currentConnections.Length; i++)
                    {
                        currentConnections[i] = currentConnections[i].Clone(true, true);
                    }

                    RefreshConnections(false, false, true, false, null, RefreshConnectionsMode.Default);
                }

                if (!DataSourceManager.IsReadyOrOffline)
                {
                    return null;
                }
            }

            var unsupportedConnectionType = false;

            // A single unsupported entry cancels the whole batch, nothing is opened.
            foreach (var connection in currentConnections)
            {
                if (!connection.IsSupported())
                {
                    unsupportedConnectionType = true;
                    break;
                }
            }

            if (unsupportedConnectionType)
            {
                return null;
            }

            // Only the first entry's AllowMultipleConnection is checked; when it disallows a
            // second session and the entries can be focused, the existing session is reconnected
            // or focused and null is returned.
            if (
                !currentConnections[0].AllowMultipleConnection() &&
                ConnectionManager.CanFocusConnection(currentConnections, true))
            {
                // With ReconnectOnDoubleClick on, an open session that can be closed is
                // reconnected rather than focused.
                if (OptionManager.Options.ReconnectOnDoubleClick && currentConnections[0].CanCloseConnection())
                {
                    Reconnect(currentConnections[0]);
                }
                else
                {
                    if (OptionManager.Options.ClearFilterOnOpenConnection)
                    {
                        ((IMainForm)UIManager.FrmMain).Filter = string.Empty;
                        ((IMainForm)UIManager.FrmMain).ApplyFilter();
                    }
                    if (OptionManager.Options.AutoFocusTabOnItemSelect)
                    {
                        ConnectionManager.FocusConnection(currentConnections[0]);
                    }
                }

                return null;
            }

            try
            {
                return ConnectionManager.OpenConnections(currentConnections, openConnectionParameter);
            }
            catch (UserCancelConnectionException ex)
            {
                // A user cancel during opening is logged at debug level and yields null instead of
                // propagating.
                LogManager.LogDebug(ex);
            }

            return null;
        }

        /// <summary>
        /// Refreshes the entry only when the policy forces it or the current data source setting
        /// asks for it; otherwise the entry is returned as given.
        /// </summary>
        private static Connection DoRefreshBeforeExecuteEntry(IConnectionSource source, Connection connection)
        {
            if (!PolicyManager.Policy.ForceRefreshBeforeExecuteEntry && !ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeExecuteEntry)
            {
                return connection;
            }

            return DoRefreshConnection(source, connection);
        }

        /// <summary>
        /// Same rule as the execute variant but driven by the view-password policy and setting.
        /// </summary>
        private static Connection DoRefreshBeforeViewPassword(IConnectionSource source, Connection connection)
        {
            if (!PolicyManager.Policy.ForceRefreshBeforeViewPassword && !ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeViewPassword)
            {
                return connection;
            }

            return DoRefreshConnection(source, connection);
        }

        /// <summary>
        /// Chooses the refresh rule by open mode: ViewPassword, CopyFromEntry and PrepareToSave
        /// have their own checks and every other mode uses the execute rule.
        /// </summary>
        private static Connection DoRefreshConnection(IConnectionSource source, Connection connection, OpenConnectionMode openConnectionMode)
        {
            switch (openConnectionMode)
            {
                case OpenConnectionMode.ViewPassword:
                    connection = DoRefreshBeforeViewPassword(source, connection);
                    break;
                case OpenConnectionMode.CopyFromEntry:
                    connection = DoRefreshBeforeCopyFromEntry(source, connection);
                    break;
                case OpenConnectionMode.PrepareToSave:
                    // For PrepareToSave a null result from the edit check falls back to the entry
                    // passed in, so this overload returns null only if a check returned null for
                    // another mode or the input was null.
                    connection = DoRefreshBeforeEditEntry(source, connection, true) ?? connection;
                    break;
                default:
                    connection = DoRefreshBeforeExecuteEntry(source, connection);
                    break;
            }

            return connection;
        }

        /// <summary>
        /// With no entry given, the source's current entry is used. Offline this returns that entry
        /// unchanged, even if it is null, before the null check; private entries are never
        /// refreshed.
        /// </summary>
        private static Connection DoRefreshConnection(IConnectionSource source, Connection connection = null)
        {
            if (connection == null)
            {
                connection = source?.CurrentConnection;
            }
            
            if (OfflineManager.IsOffline)
            {
                return connection;
            }
            
            if (connection == null)
            {
                return null;
            }

            if (connection.IsPrivate)
            {
                return connection;
            }

            var refreshConnectionResult = ConnectionManager.RefreshConnections(connection);

            var refreshedConnection = refreshConnectionResult.Connection;

            // override the current user control view when the connection has been refresh so the editor of the entry will be displayed by the new connection properties.
            if (refreshConnectionResult.HasRefreshed)
            {
                try
                {
                    // The flag is cleared in finally so a failing view refresh cannot leave the
                    // main form forcing every later connection view refresh.
                    UIManager.FrmMain.ForceRefreshConnectionView = true;
                    ((IConnectionSource)UIManager.FrmMain).RefreshView(false);
                }
                finally
                {
                    UIManager.FrmMain.ForceRefreshConnectionView = false;
                }
            }

            // The refreshed entry is looked up again in the data source engine by ID and main
            // group so the caller gets the engine's instance; if none is found the refresh result
            // itself is returned.
            return EngineCurrencyManager.DataSourceEngine.FindConnection(refreshedConnection.ID, refreshedConnection.GroupMain) ?? refreshedConnection;
        }

        /// <summary>
        /// True only when the ForceFullReconnectWithRDPGateway option is on, the entry is a
        /// RemoteDesktop connection and its RDP gateway host name is not null or empty.
        /// </summary>
        private static bool ForceFullReconnect(Connection connection)
        {
            if (!OptionManager.Options.ForceFullReconnectWithRDPGateway)
                return false;

            if (connection == null || connection.ConnectionType != ConnectionType.RemoteDesktop)
                return false;

            return !string.IsNullOrEmpty(connection.RDP.GatewayHostname);
        }
        
        /// <summary>
        /// Returns false only when the user answers No to the close prompt; otherwise state is
        /// saved, sessions are terminated and true is returned, with the application shut down as
        /// well when exit is true.
        /// </summary>
        private static bool ForceClose(bool exit = true, bool saveOpenedConnections = true)
        {
            // The prompt appears only when an enabled check finds something: opened sessions, or
            // entries checked out by the current user.
            var checkOpened = OptionManager.Options.CheckOpenedConnectionOnClose && OpenedConnectionManager.HasOpenedConnectionOnClose();
            var checkCheckedOut = OptionManager.Options.CheckCheckedOutConnectionOnClose && ConnectionStateManager.HasCheckedOutEntriesByUser(EngineCurrencyManager.CurrentUIEngine.Context.User.UserID);
            if (checkOpened || checkCheckedOut)
            {
                var detail = string.Empty;
                if (checkOpened)
                {
                    detail += UIResources.lblSessionsAreOpened;
                }

                if (checkCheckedOut)
                {
                    if (!string.IsNullOrEmpty(detail))
                    {
                        // The two detail lines are joined with a newline only when both checks
                        // fired.
                        detail += "\n";
                    }

                    detail += UIResources.lblSessionsAreCheckedOut;
                }
                var result = UIManager.ShowYesNoCancelMessage(null, UIResources.lblDoYouReallyWantToCloseTheApplication, UIResources.lblYes, UIResources.lblNo, UIResources.butCloseAndDontAskAgain, detail);

                // The Cancel result is the close-and-don't-ask-again button: it turns both checks
                // off, saves options and continues closing rather than aborting.
                if (result == System.Windows.Forms.DialogResult.Cancel)
                {
                    OptionManager.Options.CheckOpenedConnectionOnClose = false;
                    OptionManager.Options.CheckCheckedOutConnectionOnClose = false;
                    OptionManager.SaveOptions(false);
                } 
                else if (result == System.Windows.Forms.DialogResult.No)
                {
                    return false;
                }
            }

            // Closing waits in 500 ms steps on the calling thread until any token refresh in
            // progress has finished, logging each wait.
            while (Business.LucidAuthentication.LucidAuthentication.IsRefreshing)
            {
                LogManager.LogDebug("Waiting lucid token refresh");
                System.Threading.Thread.Sleep(500);
            }

            // save the states of the treeview
            ((IMainForm)UIManager.FrmMain).CurrentAllConnectionViewFrame?.SaveStates(true);

            // Save the layout before closing
            UIManager.FrmMain.SaveLayout();

            UIManager.FrmMain.SaveColumns();

            // This version keeps no list of the sessions open at the last close (PlayListManager.OpenPlayListOnStartup
            // opens none), so saveOpenedConnections saves nothing here.

            //Reopen the last datasource on the next open application
            if (OptionManager.Options.ReOpenLastDatasource)
            {
                SetDefaultDatasource();
            }

            // Options are saved after the default data source has been marked so the closing state
            // is persisted together.
            OptionManager.SaveOptions(false);

            // Embedded views are closed before opened connections are terminated, and both happen
            // before IsClosing is set and shutdown is requested.
            EmbeddedViewManager.CloseAllEmbeddedView();

            OpenedConnectionManager.Terminate();

            if (exit)
            {
                IsClosing = true;
                Application.Shutdown();
            }

            return true;
        }

        /// <summary>
        /// Expands a backslash path into every ancestor path followed by the path itself. For
        /// "A\B\C" it returns "A", "A\B" and "A\B\C"; an empty string gives one empty entry.
        /// </summary>
        private static string[] GenerateAllGroups(string group)
        {
            var listGroups = new System.Collections.Generic.List<string>();

            var groupCategories = group.Split(new[] { "\\" }, System.StringSplitOptions.None);
            var s = groupCategories[0];

            listGroups.Add(s);

            foreach (var addGroup in groupCategories.Skip(1))
            {
                s = s + "\\" + addGroup;
                listGroups.Add(s);
            }

            return listGroups.ToArray();
        }

        private static string GetConnectionsContain(bool includeConnections, Connection[] connectionsToDelete)
        {
            var subConnections = 0;
            var todoCount = 0;
            var attachmentCount = 0;
            var attachmentPrivateCount = 0;
            var uniqueChildIds = new System.Collections.Generic.HashSet<Guid>();

            foreach (var connection in connectionsToDelete)
            {
                // We want to count the nested child only once with the current way to add child id during a search for children
                if (connection.IsChildLegacy)
                {
                    uniqueChildIds.Add(connection.ID);
                }
                else
                {
                    // For a non-child entry all its children's IDs go into the set, so a child
                    // reached from two selected parents is still counted once.
                    foreach (var child in connection.Children)
                    {
                        uniqueChildIds.Add(child.ID);
                    }
                }

                todoCount += connection.Stats.TodoOpenCount;
                attachmentCount += connection.Stats.AttachmentCount;
                attachmentPrivateCount += connection.Stats.AttachmentPrivateCount;
            }

            subConnections = uniqueChildIds.Count;

            var components = new System.Collections.Generic.List<string>();

            if (includeConnections)
            {
                // Folders are counted separately from other entries, and legacy children are left
                // out of the connection count since they are already in the sub connection count.
                var count = connectionsToDelete.Count(c => c.ConnectionType != ConnectionType.Group && !c.IsChildLegacy);
                var count2 = connectionsToDelete.Count(c => c.ConnectionType == ConnectionType.Group);

                if (count2 == 1)
                {
                    components.Add(UIResources.lblOneFolder);
                }

                if (count2 > 1)
                {
                    components.Add(string.Format(MsgResources.PamXFolders, count2));
                }

                if (count == 1)
                {
                    components.Add(UIResources.lblOneConnection);
                }

                if (count > 1)
                {
                    components.Add(string.Format(MsgResources.XConnections, count));
                }
            }

            // Each count uses a singular label for 1, a formatted plural for more than 1 and adds
            // nothing for 0.
            if (subConnections == 1)
            {
                components.Add(UIResources.lblOneSubConnection);
            }
            if (subConnections > 1)
            {
                components.Add(string.Format(MsgResources.XSubConnections, subConnections));
            }

            if (todoCount == 1)
            {
                components.Add(UIResources.lblOneOpenedTodo);
            }
            if (todoCount > 1)
            {
                components.Add(string.Format(MsgResources.XOpenedTodos, todoCount));
            }

            if (attachmentCount == 1)
            {
                components.Add(UIResources.lblOneAttachment);
            }

            if (attachmentCount > 1)
            {
                components.Add(string.Format(MsgResources.XAttachments, attachmentCount));
            }

            if (attachmentPrivateCount == 1)
            {
                components.Add(UIResources.lblOnePrivateAttachment);
            }

            if (attachmentPrivateCount > 1)
            {
                components.Add(string.Format(MsgResources.XPrivateAttachments, attachmentPrivateCount));
            }

            if (components.Count == 0)
            {
                return string.Empty;
            }

            if (components.Count == 1)
            {
                return components[0] + ".";
            }

            if (components.Count == 2)
            {
                return components[0] + MsgResources.AndWithSpaces + components[1] + ".";
            }

            var sCount = components[0];

            for (var i = 1; i < components.Count - 1; i++)
            {
                sCount += ", " + components[i];
            }

            sCount += MsgResources.AndWithSpaces + components[components.Count - 1] + ".";

            return sCount;
        }

        /// <summary>
        /// Picks the confirmation text by selection: a selected group, a single entry, or several
        /// entries. Only the group case counts folders and connections; the other cases count
        /// contents only.
        /// </summary>
        private static string GetExtendedConfirmationMessage(IConnectionSource source, Connection[] connectionsToDelete)
        {
            string message;
            string containstStr;

            if (source.IsGroupSelected)
            {
                message = string.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, source.CurrentGroup);
                containstStr = GetConnectionsContain(true, connectionsToDelete);

                if (!string.IsNullOrEmpty(containstStr))
                {
                    message += Environment.NewLine + Environment.NewLine + MsgResources.ThisGroupContains + containstStr;
                }

                return message;
            }
            else
            {
                if (connectionsToDelete.Length == 1)
                {
                    // The single-entry text is built from the source's current entry, not from the
                    // array, so the two are expected to refer to the same entry.
                    message = string.Format(MsgResources.DoYouReallyWantToDeleteX, source.CurrentConnection.GetNameExpanded());
                    containstStr = GetConnectionsContain(false, connectionsToDelete);

                    if (!string.IsNullOrEmpty(containstStr))
                    {
                        message += Environment.NewLine + Environment.NewLine + MsgResources.ThisSessionContains + containstStr;
                    }

                    return message;
                }
                else
                {
                    message = MsgResources.DoYouReallyWantToDeleteAll_TheSelectedSessionsAndGroups;

                    containstStr = GetConnectionsContain(false, connectionsToDelete);

                    if (!string.IsNullOrEmpty(containstStr))
                    {
                        message += Environment.NewLine + Environment.NewLine + MsgResources.YourSelectionContains + containstStr;
                    }

                    return message;
                }
            }
        }

        /// <summary>
        /// Maps each old group path to its new path when a group is moved or renamed; a null value
        /// means the root. ToDictionary throws if groupNames holds duplicates in the branches that
        /// do not go through Except.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> GroupMappings(string newGroupName, bool newGroupMode, System.Collections.Generic.List<string> groupNames, string groupToReplace, string baseGroup)
        {
            System.Collections.Generic.Dictionary<string, string> groupMappings;
            if (newGroupName == null)
            {
                if (!newGroupMode)
                {
                    // With no new name and not in new-group mode, the replaced group itself maps
                    // to null and its descendants lose the prefix: for groupToReplace "A", "A"
                    // maps to null and "A\B" to "B".
                    groupMappings = groupNames.ToDictionary(t => t, g => g == groupToReplace ? null : g.ReplaceFirst(groupToReplace + "\\", null));
                }
                else
                {
                    // New-group mode without a name keeps every path as it is.
                    groupMappings = groupNames.ToDictionary(t => t);
                }
            }
            else if (newGroupMode)
            {
                // New-group mode with a name nests everything under it; Except drops the empty
                // root and any duplicate names before the root is added back mapped to the new
                // name itself. For newGroupName "N", "" maps to "N" and "A" to "N\A".
                groupMappings = groupNames.Except(new[] { string.Empty }).ToDictionary(t => t, g => newGroupName + "\\" + g);
                groupMappings.Add(string.Empty, newGroupName);
            }
            else
            {
                // Renaming swaps the prefix: for groupToReplace "A" and newGroupName "N", "A" maps
                // to "N" and "A\B" to "N\B"; the empty root has no entry in this branch.
                groupMappings = groupNames.Except(new[] { string.Empty }).ToDictionary(t => t, g => g == groupToReplace ? newGroupName : g.ReplaceFirst(groupToReplace + "\\", newGroupName + "\\"));
            }

            // A base group is prefixed to every target afterwards, and null or empty targets
            // become the base group itself. With base "X", "B" becomes "X\B" and null becomes "X".
            if (!string.IsNullOrEmpty(baseGroup))
            {
                // Keys are copied to an array first because the loop writes to the dictionary it
                // iterates.
                foreach (var key in groupMappings.Keys.ToArray())
                {
                    if (string.IsNullOrEmpty(groupMappings[key]))
                    {
                        groupMappings[key] = baseGroup;
                    }
                    else
                    {
                        groupMappings[key] = baseGroup + "\\" + groupMappings[key];
                    }
                }
            }

            return groupMappings;
        }

        /// <summary>
        /// Marks only the data source whose ID matches the current one as default and clears the
        /// flag on all others, then saves the sensitive options; if no ID matches, none stays
        /// default. Does nothing when no data source is loaded.
        /// </summary>
        private static void SetDefaultDatasource()
        {
            if (ConnectionManager.DataSource == null)
                return;

            foreach (var dataSource in OptionManager.OptionSensitive.DataSources)
            {
                dataSource.IsDefault = dataSource.ID == ConnectionManager.DataSource.ID;
            }
            OptionManager.SaveOptionsSensitive();
        }
    }
}
