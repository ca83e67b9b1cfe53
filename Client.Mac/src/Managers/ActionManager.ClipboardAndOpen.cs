/*
 * Copies connection secrets to the clipboard and opens connections for ActionManager. Each copy
 * method runs a chain of early-return gates: a Can* check, a connection-type support check, a
 * ConnectionStatusUIManager.ProcessStatus call, and, for the password copies of data entries, an
 * administrator check. Only after these gates does it extract values through ConnectionManager and
 * copy them with CopySecure. The access is recorded through the Touch* calls and a status tooltip
 * is shown only when the clipboard call reports success. The open helpers turn a data entry into a
 * temporary web browser connection, show a connection view embedded or as a sheet, run a batch
 * action over several connections, and decide whether a request opens new sessions or only focuses
 * an existing one.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using System.Windows.Forms;
using CW = Daldevel.RemoteDesktopManager.Managers.ControlWithSelectionManager;
using MessageBox = Client.MessageBox;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        
        /// <summary>
        /// Copies the domain of a data entry to the clipboard. Connections of any other type pass
        /// the Can check and then fall through without doing anything.
        /// </summary>
        private static void CopyDomainToClipboard(Connection connection)
        {
            if (!CanCopyDomain(connection))
            {
                return;
            }

            // The null-conditional makes a null connection fail this test instead of throwing,
            // once CanCopyDomain has let it through.
            if (connection?.ConnectionType == ConnectionType.DataEntry)
            {
                if (!ConnectionTypeService.IsSupported(connection))
                {
                    return;
                }

                // The comment is fetched before the status prompt, so it exists even if
                // ProcessStatus then cancels; it is passed to TouchCopyDomain only after a
                // successful copy.
                OpenSessionComment comment = ConnectionManager.GetMessagePasswordViewed(connection);

                if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                {
                    return;
                }

                // Nothing is logged and no tooltip appears when CopySecure returns false.
                if (ClipboardManager.CopySecure(ConnectionManager.ExtractDomain(connection, true)))
                {
                    DataEntryConnectionTypeService.TouchCopyDomain(connection, comment, null);

                    UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification,
                        MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
                }
            }
        }

        /// <summary>
        /// Copies the user name of a data entry, formatted by its UserNameFormat. A caller may pass
        /// an OpenSessionComment it already holds; when it passes null, one is fetched here.
        /// </summary>
        private static void CopyUserNameToClipboard(Connection connection, OpenSessionComment openSessionComment)
        {
            if (!CanCopyUserName(connection))
            {
                return;
            }

            if (connection?.ConnectionType == ConnectionType.DataEntry)
            {
                if (!ConnectionTypeService.IsSupported(connection))
                {
                    return;
                }

                // The ?? keeps a caller-supplied comment, so the password-viewed message is not
                // requested a second time.
                openSessionComment = openSessionComment ?? ConnectionManager.GetMessagePasswordViewed(connection);

                if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                {
                    return;
                }

                // The domain is extracted only for the two XDomain formats. For every other
                // format, ReplaceDomain receives an empty domain together with the associated
                // email and UPN.
                bool includeDomain = connection.UserNameFormat == ConnectionUserNameFormat.XDomain ||
                                 connection.UserNameFormat == ConnectionUserNameFormat.XDomain2;
                string userName = ConnectionManager.ExtractUserName(connection, true);
                string domain = includeDomain ? ConnectionManager.ExtractDomain(connection, true) : string.Empty;
                userName = DomainManager.ReplaceDomain(userName, domain, connection.MetaInformation.AssociatedEmail,
                    connection.MetaInformation.UPN, connection.UserNameFormat);

                if (ClipboardManager.CopySecure(userName))
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(connection,openSessionComment);

                    UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification,
                        MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
                }

                // This step runs whether or not the copy succeeded: if the entry uses automatic
                // check-out and is currently checked out, copying the user name checks it back in.
                if (ConnectionStateManager.IsAutomaticCheckOut(connection))
                {
                    if (ConnectionStateManager.IsCheckedOut(connection))
                    {
                        CheckIn(connection);
                    }
                }
            }
        }

        /// <summary>
        /// Copies user name and password together. It goes on only when both values may be
        /// copied.
        /// </summary>
        private static void CopyDataEntryUserNameAndPassword(Connection connection)
        {
            // Unlike the single-value copies, this method returns on null before any Can check
            // runs, so the later member accesses need no null-conditional.
            if (connection == null) return;
            if (!CanCopyUserName(connection) || !CanCopyPassword(connection))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                if (!ConnectionTypeService.IsSupported(connection))
                {
                    return;
                }

                // Here ProcessStatus runs before the comment is fetched, so a cancelled status
                // prompt never requests the password-viewed message.
                if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                {
                    return;
                }

                OpenSessionComment comment = ConnectionManager.GetMessagePasswordViewed(connection);

                if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    // Blocks non-administrators from a password flagged as administrator-only.
                    // They see a message box and nothing is copied.
                    if (connection.DataEntry.PasswordForAdministrator &&
                        !SecurityManager.IsAdministrator)
                    {
                        MessageBox.Show(MsgResources
                            .ThePasswordIsOnlyAvailableForAnAdministrator);

                        return;
                    }
                }

                string userName = ConnectionManager.ExtractUserName(connection, true);
                string password = ConnectionManager.ExtractPassword(connection, true);

                // Both values go to CopySecure as one array. On success, the user name access and
                // the password access are each recorded under the same comment.
                if (ClipboardManager.CopySecure(new[] { userName, password }))
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(connection,comment);
                    DataEntryConnectionTypeManager.TouchCopyPassword(connection,comment);

                    UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification,
                        MsgResources.UserNameAndPasswordWereCopiedToTheClipboard,
                        ImageResources.RibbonCopyUserNamePasswordLarge);
                }
            }
        }

        /// <summary>
        /// Copies the user name and password of a Credential or Group connection. For a Credential,
        /// the password comes from the resolved credential rather than from the connection itself.
        /// </summary>
        private static void CopyCredentialUserNameAndPassword(Connection connection)
        {
            if (connection == null) return;
            if (!CanCopyUserName(connection) || !CanCopyPassword(connection))
            {
                return;
            }

            // Data entries are handled by CopyDataEntryUserNameAndPassword, so for any type other
            // than these two this method does nothing.
            if (connection.ConnectionType == ConnectionType.Credential ||
                connection.ConnectionType == ConnectionType.Group)
            {
                if (!ConnectionTypeService.IsSupported(connection))
                {
                    return;
                }

                OpenSessionComment comment = ConnectionManager.GetMessagePasswordViewed(connection);

                if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                {
                    return;
                }

                if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    if (connection.DataEntry.PasswordForAdministrator &&
                        !SecurityManager.IsAdministrator)
                    {
                        MessageBox.Show(MsgResources
                            .ThePasswordIsOnlyAvailableForAnAdministrator);

                        return;
                    }
                }

                // The description stays empty for Group connections. For Credential connections it
                // takes the resolved credential's description and is passed to both Touch calls.
                string password;
                string description = string.Empty;

                if (connection.ConnectionType == ConnectionType.Credential)
                {
                    // Resolution works on a clone of the connection, keyed by its ID string, with
                    // Memory as the destination and Password as the resolve mode.
                    CredentialInfo credential = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, false), connection.ID.ToString(),
                        CredentialRepositoryDestination.Memory, CredentialResolveMode.Password);
                    // A null credential ends the action silently, with no message and nothing
                    // copied.
                    if (credential == null)
                    {
                        return;
                    }

                    password = credential.Password;
                    description = credential.Description;
                }
                else
                {
                    password = ConnectionManager.ExtractPassword(connection, true);
                }

                // The user name is always read from the connection itself, even when the password
                // came from the resolved credential.
                string userName = ConnectionManager.ExtractUserName(connection, true);

                if (ClipboardManager.CopySecure(new[] { userName, password }))
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(connection,comment, description);
                    DataEntryConnectionTypeManager.TouchCopyPassword(connection,comment, description);

                    UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification,
                        MsgResources.UserNameAndPasswordWereCopiedToTheClipboard,
                        ImageResources.RibbonCopyUserNamePasswordLarge);
                }
            }
        }

        /// <summary>
        /// Tries to delete a file up to 20 times, sleeping 100 ms before each attempt. For example,
        /// a file locked throughout costs 20 sleeps, about 2 seconds, and returns false; one that
        /// unlocks on the third try returns true after about 300 ms.
        /// </summary>
        private static bool DeleteFileWithRetry(string path)
        {
            string strPath = path; int intAttempts = 20; bool success = false;
            while (intAttempts > 0)
            {
                try
                {
                    // The sleep comes before the first attempt as well, so even an unlocked file
                    // waits 100 ms.
                    System.Threading.Thread.Sleep(100);
                    System.IO.File.Delete(strPath);
                    LogManager.LogInfo("DeleteFileWithRetry (success)");
                    // Setting the counter to zero is what ends the loop on success.
                    intAttempts = 0; success = true;
                }
                catch (System.IO.IOException)
                {
                    LogManager.LogInfo("DeleteFileWithRetry (retry)");
                    intAttempts--;
                }
            }
            return success;
        }
        
        /// <summary>
        /// Copies a single password from a Credential, DataEntry or Group connection; any other
        /// type returns without effect.
        /// </summary>
        private static void CopyPasswordToClipboard(Connection connection)
        {
            if (!CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.Credential &&
                connection.ConnectionType != ConnectionType.DataEntry &&
                connection.ConnectionType != ConnectionType.Group)
            {
                return;
            }

            OpenSessionComment comment = ConnectionManager.GetMessagePasswordViewed(connection);

            // Unlike the user name copies, this passes false as ProcessStatus's second argument.
            if (!ConnectionStatusUIManager.ProcessStatus(connection, false))
            {
                return;
            }

            // The administrator restriction applies only to data entries; Credential and Group
            // passwords are never checked against it here.
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                if (connection.DataEntry.PasswordForAdministrator)
                {
                    if (!SecurityManager.IsAdministrator)
                    {
                        MessageBox.Show(MsgResources
                            .ThePasswordIsOnlyAvailableForAnAdministrator);

                        return;
                    }
                }
            }

            string password;
            string description = string.Empty;

            // Credential passwords are resolved on a clone, as in
            // CopyCredentialUserNameAndPassword, and a null result ends the action silently.
            // DataEntry and Group passwords are extracted directly.
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialInfo credential = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, false), connection.ID.ToString(),
                    CredentialRepositoryDestination.Memory, CredentialResolveMode.Password);
                if (credential == null)
                {
                    return;
                }

                description = credential.Description;
                password = credential.Password;
            }
            else
            {
                password = ConnectionManager.ExtractPassword(connection, true);
            }

            if (ClipboardManager.CopySecure(password))
            {
                // The credential description, which is empty for non-credentials, travels with the
                // access record.
                DataEntryConnectionTypeManager.TouchCopyPassword(connection,comment, description);

                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification,
                    MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }
        }

        
        /// <summary>
        /// Copies the serial of a data entry; other types and empty serials stop the action before
        /// the clipboard is touched.
        /// </summary>
        private static void CopySerialToClipboard(Connection connection)
        {
            if (!CanCopySerial(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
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

            string serial = ConnectionManager.ExtractSerial(connection);

            // A null or empty serial returns here, so neither the access record nor the tooltip is
            // produced for it.
            if (string.IsNullOrEmpty(serial))
            {
                return;
            }

            if (ClipboardService.CopySecure(serial))
            {
                // The serial access is recorded with a null comment, since this path never asks
                // for a password-viewed message.
                DataEntryConnectionTypeManager.TouchCopySerial(connection, null);

                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification,
                    MsgResources.SerialWasCopiedInTheClipboard, ImageResources.RibbonCopySerialLarge);
            }
        }

        /// <summary>
        /// Opens a data entry's URL by building a fresh WebBrowser connection from the entry's web
        /// fields, which leaves the data entry itself unchanged. Callers may force an open mode;
        /// otherwise the mode follows the entry's DisplayMode.
        /// </summary>
        private static void OpenWebDataEntry(Connection dataEntryConnection, bool useSpecifiedOpenMode = false, OpenConnectionMode openMode = OpenConnectionMode.Normal)
        {
            // A cancelled status prompt returns before the web connection is built.
            if (!ConnectionStatusUIManager.ProcessStatus(dataEntryConnection, true))
            {
                return;
            }

            //Open a copy so we preserve the original connection.
            Connection webConnection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser);
            // The copy reuses the data entry's ID, so the web session is tied to the same item.
            webConnection.ID = dataEntryConnection.ID;
            webConnection.ConnectionType = ConnectionType.WebBrowser;
            webConnection.Name = dataEntryConnection.Name;
            webConnection.IsPrivate = dataEntryConnection.IsPrivate;
            webConnection.WebBrowserUrl = dataEntryConnection.DataEntry.Url;
            webConnection.ConnectionSubType = dataEntryConnection.DataEntry.BrowserApplication.ToString();

            // Set Browser Mode
            WebBrowserApplication browserApplication =
                dataEntryConnection.DataEntry.BrowserApplication != WebBrowserApplication.Default
                    ? dataEntryConnection.DataEntry.BrowserApplication
                    : dataEntryConnection.DataEntry.WebBrowserApplication;
            // An explicit BrowserApplication wins. For example, a value of Default falls back to
            // the entry's WebBrowserApplication, while any other value is used as is.
            webConnection.WebBrowserApplication = browserApplication;
            // Handle credential extension
            webConnection.CredentialConnectionID = dataEntryConnection.DataEntry.CredentialConnectionID;
            webConnection.PersonalConnectionID = dataEntryConnection.DataEntry.PersonalConnectionID;
            webConnection.CredentialConnectionGroup =
                dataEntryConnection.DataEntry.CredentialConnectionGroup;
            webConnection.CredentialDynamicDescription =
                dataEntryConnection.DataEntry.CredentialDynamicDescription;
            webConnection.CredentialDynamicValue =
                dataEntryConnection.DataEntry.CredentialDynamicValue;

            webConnection.CredentialPrivateVaultSearchString =
                dataEntryConnection.DataEntry.PrivateVaultSearchString;

            webConnection.Web.UserName = dataEntryConnection.DataEntry.WebUserName;
            webConnection.Web.Domain = dataEntryConnection.DataEntry.WebDomain;
            webConnection.Web.Password = dataEntryConnection.DataEntry.WebPassword;
            webConnection.Web.UserNameControlId =
                dataEntryConnection.DataEntry.WebUsernameHtmlElementName;
            webConnection.Web.DomainControlId = dataEntryConnection.DataEntry.WebDomainHtmlElementName;
            webConnection.Web.PasswordControlId =
                dataEntryConnection.DataEntry.WebPasswordHtmlElementName;
            webConnection.Web.OTPControlId = dataEntryConnection.DataEntry.WebOTPHtmlElementName;
            webConnection.Web.SubmitControlId = dataEntryConnection.DataEntry.WebSubmitHtmlElementName;
            // Auto-fill is always switched on for the copy, whatever the entry holds.
            webConnection.Web.AutoFillLogin = true;
            webConnection.Web.CustomAutoFillHtmlItems =
                dataEntryConnection.DataEntry.CustomAutoFillHtmlItems;

            webConnection.Web.OTPKey = dataEntryConnection.DataEntry.WebOTPKey;
            webConnection.Web.OTPTimeStep = dataEntryConnection.DataEntry.WebOTPTimeStep;
            webConnection.Web.OTPHashAlgorithm = dataEntryConnection.DataEntry.WebOTPHashAlgorithm;
            webConnection.Web.OTPCodeSize = dataEntryConnection.DataEntry.WebOTPCodeSize;

            // Defaults are filled only when the user name element id is empty. For example, with
            // an empty user name id and a password id of "pwd", the result is "username", "pwd"
            // and "submit". A set user name id with an empty password id stays as it is.
            if (string.IsNullOrEmpty(webConnection.Web.UserNameControlId))
            {
                webConnection.Web.UserNameControlId = "username";
                if (string.IsNullOrEmpty(webConnection.Web.PasswordControlId))
                {
                    webConnection.Web.PasswordControlId = "password";
                }

                if (string.IsNullOrEmpty(webConnection.Web.SubmitControlId))
                {
                    webConnection.Web.SubmitControlId = "submit";
                }
            }

            webConnection.Web.EnableWebBrowserExtension =
                dataEntryConnection.DataEntry.WebEnableWebBrowserExtension;
            webConnection.Web.UseRegularExpression =
                dataEntryConnection.DataEntry.WebUrlUseRegularExpression;
            webConnection.Web.BrowserExtensionLinkerCompareType =
                dataEntryConnection.DataEntry.BrowserExtensionLinkerCompareTypeWeb;

            // Embedded, External and IncognitoPopup map to their matching open modes; any other
            // display mode opens Normal.
            var openConnectionMode = useSpecifiedOpenMode
                ? openMode
                : dataEntryConnection.DisplayMode switch
                {
                    ConnectionDisplayMode.Embedded => OpenConnectionMode.Embedded,
                    ConnectionDisplayMode.External => OpenConnectionMode.External,
                    ConnectionDisplayMode.IncognitoPopup => OpenConnectionMode.IncognitoPopup,
                    _ => OpenConnectionMode.Normal,
                };

            // The events are cloned, so changes made through the web copy do not reach the data
            // entry's events.
            webConnection.Events = dataEntryConnection.Events.Clone();

            var result = ConnectionManager.OpenConnection(webConnection, openConnectionMode);

            // The data entry, not the web copy, is what gets passed to
            // SELROVIAConnectionManager.Add.
            SELROVIAConnectionManager.Add(dataEntryConnection);
        }

        
        /// <summary>
        /// Shows a connection in a ConnectionHostViewController with the sidebar visible. The
        /// controller is hosted embedded or shown as a sheet, depending on OpenEmbedded.
        /// </summary>
        private static void OpenConnectionView(Connection connection, OpenSessionComment openSessionComment)
        {
            SELROVIAConnectionManager.Add(connection);

            BaseConnectionViewController viewController = Daldevel.RemoteDesktopManager.ViewControllerFactories.ConnectionView.CreateController(connection);
            ConnectionHostViewController controller = new ConnectionHostViewController(viewController, connection, ConnectionOverrideMode.None, ConnectionEditMode.LaunchConnection, false);
            controller.ShowSidebar = true;

            // In the embedded path, the controllers are handed to EmbeddedViewManager and are not
            // released here.
            if (connection.OpenEmbedded)
            {
                EmbeddedViewManager.OpenEmbeddedForm(connection, controller);
            }
            else
            {
                // The sheet call returns only after the sheet ends, so both controllers are
                // released afterwards, the host first and the inner view controller second.
                DialogResult result = DialogHelper.RunSheetForController(controller);

                controller.Release();
                viewController.Release();
            }
        }

        /// <summary>
        /// Runs a batch action over the given connections. It returns true only when setup
        /// succeeded and at least one result was collected, and only then commits and refreshes the
        /// main view.
        /// </summary>
        private static bool ExecuteBatchActionOnConnections(BaseBatchAction batchAction, Connection[] connections)
        {
            var results = new BatchActionResults();

            // A null from Setup means the batch was abandoned, so nothing executes and false is
            // returned.
            var parameter = batchAction.Setup(connections);
            if (parameter == null)
            {
                return false;
            }
            results.Parameter = parameter;

            // The parameter holds the full list while CurrentConnection moves through it, so each
            // execution sees both the whole batch and its own item.
            parameter.Connections.AddRange(connections);
            foreach (Connection connection in connections)
            {
                parameter.CurrentConnection = connection;

                var result = BatchActionManager.ExecuteBatchAction(batchAction, connection, parameter);

                results.Add(result);
            }

            // With no results, Commit and RefreshView are both skipped.
            if (results.ResultCount == 0)
            {
                return false;
            }

            batchAction.Commit(results);

            CW.MainForm.RefreshView();

            return true;
        }
        
        /// <summary>
        /// Opens connections or, when multiple sessions are not allowed, only focuses or reconnects
        /// an existing one. It returns null on every path except the final OpenConnections call.
        /// </summary>
        private static ConnectionResult OpenConnectionsCore(Connection[] connections, OpenConnectionMode openMode, IConnectionSource connectionSource)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return null;
            }

            //if offline, don't validate security.
            if (!OfflineManager.IsOffline)
            {
                // When the data source supports two-factor authentication and is online, each
                // element of the caller's array is replaced in place with a clone before
                // RefreshConnections. If the data source is then neither ready nor offline, the
                // open is abandoned.
                if (DataSourceService.DataSource.Security.IsTwoFactorSupported)
                {
                    for (var i = 0; i < connections.Length; i++)
                    {
                        connections[i] = connections[i].Clone(true, true);
                    }

                    RefreshConnections();

                    if (!DataSourceService.IsReadyOrOffline)
                    {
                        return null;
                    }
                }
            }

            bool showError = false;
            
            // A single unsupported connection stops the whole request; none of the others are
            // opened.
            foreach (var t in connections)
            {
                if (!ConnectionTypeService.IsSupported(t))
                {
                    showError = true;
                    break;
                }
            }

            if (showError)
            {
                return null;
            }
            
            // Only the first connection's setting counts. Enabled allows multiple sessions and
            // Disabled forbids them. Default defers to the AllowMultipleConnectionPerSession
            // option, so Default with the option off forbids them.
            var allowMultiple = (OptionManager.Options.AllowMultipleConnectionPerSession && connections[0].MetaInformation.AllowMultipleConnections == DefaultBoolean.Default) ||
                                (connections[0].MetaInformation.AllowMultipleConnections == DefaultBoolean.Enabled);

            if (allowMultiple == false)
            {
                // When a session can be focused instead, a double-click reconnect takes precedence
                // if enabled and the first connection can be closed. Otherwise the filter may be
                // cleared and the tab focused, and nothing new is opened.
                if (ConnectionManager.CanFocusConnection(connections))
                {
                    if (OptionManager.Options.ReconnectOnDoubleClick)
                    {
                        if (ConnectionManager.CanCloseConnection(connections[0]))
                        {
                            Reconnect(connections[0]);
                            return null;
                        }
                    }

                    if (OptionManager.Options.ClearFilterOnOpenConnection)
                    {
                        CW.MainForm.Filter = string.Empty;
                        CW.MainForm.ApplyFilter();
                    }

                    if (OptionManager.Options.AutoFocusTabOnItemSelect)
                    {
                        ConnectionManager.FocusConnection(connections[0]);
                    }

                    return null;
                }
            }

            OpenConnectionParameter param = new OpenConnectionParameter(openMode);
            // The application is brought to the front only when a single connection is being
            // opened.
            param.FocusApplication = connections.Length == 1;

            return ConnectionManager.OpenConnections(connections, param);
        }
    }
}
