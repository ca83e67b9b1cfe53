/*
 * Decides whether copy and view actions are available for a selected entry, and runs the user
 * actions for changing repository or master key, checking for updates, check-in and check-out,
 * clearing the offline cache and closing connections. Most copy checks follow one pattern: they
 * reject null entries and external-repository entries, and for credential copies they also reject
 * the fixed no-credential ID. They then consult the credential type descriptor and branch on the
 * data entry subtype before falling back to a role or security right. Check-out and check-in read
 * checkout info from ConnectionStateManager and make the change through the data source State
 * object. They then log the change, add the entry to the SELROVIA list and refresh states and the
 * view. CheckInAutomatically reuses the single-entry CheckIn in automatic mode for the entry, its
 * credential entry and its prompt-credential entry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using ResponseType = Gtk.ResponseType;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// The OTP, password and user name checks compare the entry's CredentialConnectionID
        /// against this value, and each of them returns false on a match.
        /// </summary>
        private const string NoCredentialConnectionID = "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";

        /// <summary>
        /// Returns true only when the entry passes the shared filters, uses OTP, and both the entry
        /// and its linked OTP entry can be executed or have a viewable password. Example: if the
        /// current entry is executable but its linked OTP entry is neither executable nor has a
        /// viewable password, canUseCurrent is true and canUseLinked is false, so the result is
        /// false.
        /// </summary>
        public static bool CanCopyOTP(ConnectionEngine engine, Connection currentConnection)
        {
            // The engine is passed by ref, so this call can put a different instance in engine,
            // and every later check in the method uses whatever engine holds afterwards.
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (currentConnection is null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == NoCredentialConnectionID)
            {
                return false;
            }

            CredentialResolverConnectionTypeDescriptor descriptor = CredentialTypeManager.Find(engine, currentConnection);
            // A missing descriptor does not block the action; only a descriptor that exists and
            // turns off credential copying does.
            if (descriptor is not null && !descriptor.SupportCopyCredentials)
            {
                return false;
            }

            if (!OtpHelper.UsesOTP(engine, currentConnection, false))
            {
                return false;
            }

            bool canUseCurrent = engine.Role.CanExecute(currentConnection) || engine.Security.CanViewPassword(currentConnection, false, false);
            // When the linked OTP entry is the current entry itself, its permission is already
            // known and is reused. With no linked entry, the current entry's permission decides
            // alone.
            Connection linkedEntry = OtpHelper.GetLinkedOTPEntry(ref engine, currentConnection, true);
            bool canUseLinked;
            if (linkedEntry is not null)
            {
                if (ReferenceEquals(linkedEntry, currentConnection))
                {
                    canUseLinked = canUseCurrent;
                }
                else
                {
                    canUseLinked = engine.Role.CanExecute(linkedEntry) || engine.Security.CanViewPassword(linkedEntry, false, false);
                }
            }
            else
            {
                canUseLinked = canUseCurrent;
            }

            // Both flags are already computed, so the non-short-circuit & gives the same result as
            // &&.
            return canUseCurrent & canUseLinked;
        }

        /// <summary>
        /// Uses the same opening filters as CanCopyOTP, adds a rejection for unsupported
        /// credential-type entries, then picks the password fields that matter for each data entry
        /// subtype. Types other than data entries fall through to the role's view-password right.
        /// </summary>
        public static bool CanCopyPassword(ConnectionEngine engine, Connection currentConnection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (currentConnection is null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == NoCredentialConnectionID)
            {
                return false;
            }

            // Only entries that are both unsupported and of credential type are rejected; an
            // unsupported entry of any other type continues to the later checks.
            if (!ConnectionTypeService.IsSupported(engine, currentConnection) && ConnectionDefinitionManager.IsCredentialType(currentConnection, false))
            {
                return false;
            }

            CredentialResolverConnectionTypeDescriptor descriptor = CredentialTypeManager.Find(engine, currentConnection);
            if (descriptor is not null && !descriptor.SupportCopyCredentials)
            {
                return false;
            }

            // Subtypes are tested in the order Web, Password, Email, Wifi, and the first match
            // returns, so an entry carrying several subtypes is judged by the earliest one.
            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                DataEntryConnection dataEntry = currentConnection.DataEntry;
                if (dataEntry.HasType(DataEntryConnectionType.Web))
                {
                    if (engine.Security.CanViewPassword(currentConnection, false, false))
                    {
                        // A web password can be stored on the entry or reached through a
                        // referenced credential or personal entry, so any one of the three IDs or
                        // values being non-empty is enough.
                        if (!string.IsNullOrEmpty(dataEntry.WebPassword) || !string.IsNullOrEmpty(dataEntry.CredentialConnectionID) || !string.IsNullOrEmpty(dataEntry.PersonalConnectionID))
                        {
                            // A password flagged for administrators is copyable only by an admin
                            // or vault owner.
                            return !dataEntry.WebPasswordForAdministrator || engine.IsAdminOrVaultOwner;
                        }
                    }
                    return false;
                }

                if (dataEntry.HasType(DataEntryConnectionType.Password))
                {
                    // Unlike the Web branch, this uses the role's view-password right and the
                    // context's administrator flag rather than IsAdminOrVaultOwner.
                    return engine.Role.CanViewPassword(currentConnection) && !string.IsNullOrEmpty(dataEntry.Password) && (!dataEntry.PasswordForAdministrator || engine.Context.IsAdministrator);
                }

                if (dataEntry.HasType(DataEntryConnectionType.Email))
                {
                    // Any one of the POP3, IMAP or SMTP passwords being set is enough.
                    return engine.Security.CanViewPassword(currentConnection, false, false) && (!string.IsNullOrEmpty(dataEntry.EmailPOP3Password) || !string.IsNullOrEmpty(dataEntry.EmailIMAPPassword) || !string.IsNullOrEmpty(dataEntry.EmailSMTPPassword));
                }

                // Data entries of any subtype not matched above get false.
                return dataEntry.HasType(DataEntryConnectionType.Wifi) && engine.Security.CanViewPassword(currentConnection, false, false) && (!string.IsNullOrEmpty(dataEntry.WifiWirelessNetworkPassword) || !string.IsNullOrEmpty(dataEntry.WifiBaseStationPassword));
            }

            return engine.Role.CanViewPassword(currentConnection);
        }

        /// <summary>
        /// Among data entries, only Software entries with a non-empty serial qualify. Every other
        /// supported type depends only on the role's view-sensitive-information right.
        /// </summary>
        public static bool CanCopySerial(ConnectionEngine engine, Connection currentConnection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (currentConnection is null || currentConnection.IsExternalRepository)
            {
                return false;
            }

            // Unlike the password and user name checks, any unsupported type is rejected here,
            // whether or not it is a credential type.
            if (!ConnectionTypeService.IsSupported(engine, currentConnection))
            {
                return false;
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                DataEntryConnection dataEntry = currentConnection.DataEntry;
                return dataEntry.HasType(DataEntryConnectionType.Software) && !string.IsNullOrEmpty(dataEntry.SoftwareSerial) && engine.Role.CanViewSensitiveInformation(currentConnection);
            }

            return engine.Role.CanViewSensitiveInformation(currentConnection);
        }

        /// <summary>
        /// Makes no permission check. After the null, external and support filters, only
        /// credential, document and contact entries are excluded.
        /// </summary>
        public static bool CanCopyUrl(ConnectionEngine engine, Connection currentConnection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (currentConnection is null || currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(engine, currentConnection))
            {
                return false;
            }

            return currentConnection.ConnectionType != ConnectionType.Credential
                && currentConnection.ConnectionType != ConnectionType.Document
                && currentConnection.ConnectionType != ConnectionType.Contact;
        }

        /// <summary>
        /// Shares its first three filters with CanCopyPassword. Every supported type other than a
        /// data entry then returns true without a permission check.
        /// </summary>
        public static bool CanCopyUserName(ConnectionEngine engine, Connection currentConnection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (currentConnection is null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == NoCredentialConnectionID)
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(engine, currentConnection) && ConnectionDefinitionManager.IsCredentialType(currentConnection, false))
            {
                return false;
            }

            CredentialResolverConnectionTypeDescriptor descriptor = CredentialTypeManager.Find(engine, currentConnection);
            if (descriptor is not null && !descriptor.SupportCopyCredentials)
            {
                return false;
            }

            if (currentConnection.ConnectionType != ConnectionType.DataEntry)
            {
                return true;
            }

            // The user name field checked depends on the subtype: web user name, generic user name
            // or email address, and the first match in that order decides.
            DataEntryConnection dataEntry = currentConnection.DataEntry;
            if (dataEntry.HasType(DataEntryConnectionType.Web))
            {
                return !string.IsNullOrEmpty(dataEntry.WebUserName);
            }

            if (dataEntry.HasType(DataEntryConnectionType.Password))
            {
                return !string.IsNullOrEmpty(dataEntry.UserName);
            }

            if (dataEntry.HasType(DataEntryConnectionType.Email))
            {
                return !string.IsNullOrEmpty(dataEntry.Email);
            }

            return (currentConnection.ConnectionType == ConnectionType.Group
                    || currentConnection.ConnectionType == ConnectionType.Folder
                    || currentConnection.ConnectionType == ConnectionType.Credential
                    || currentConnection.ConnectionType == ConnectionType.RootEntry)
                && (engine.Security.CanEdit(currentConnection).Result || engine.Security.CanViewPassword(currentConnection, false, false));
        }

        /// <summary>
        /// Gated only on the role's execute right for the entry.
        /// </summary>
        public static bool CanUseCustomSensitiveFields(ConnectionEngine engine, Connection currentConnection)
        {
            return engine.Role.CanExecute(currentConnection);
        }

        /// <summary>
        /// Passing false for checkSupportCopyCredentials skips the descriptor lookup, so a
        /// descriptor that disables copying no longer hides the password. Both paths end with the
        /// same security check.
        /// </summary>
        public static bool CanViewPassword(ConnectionEngine engine, Connection currentConnection, bool checkSupportCopyCredentials = true)
        {
            if (currentConnection is null || currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (!checkSupportCopyCredentials)
            {
                return engine.Security.CanViewPassword(currentConnection, false, false);
            }

            CredentialResolverConnectionTypeDescriptor descriptor = CredentialTypeManager.Find(engine, currentConnection);
            if (descriptor is not null && !descriptor.SupportCopyCredentials)
            {
                return false;
            }

            return engine.Security.CanViewPassword(currentConnection, false, false);
        }

        /// <summary>
        /// Does nothing while data source and repository changes are disabled. Otherwise it offers
        /// the context's repositories with the current one passed in, and switches only when one
        /// comes back.
        /// </summary>
        public static void ChangeCurrentRepository(ConnectionEngine engine)
        {
            if (DataSourceManager.DisableDataSourceAndRepositoryChanging)
            {
                return;
            }

            ContextSubDataSource context = engine.Context;
            RepositoryEntity repository = SelectRepository(engine, engine.Repository, context.Repositories, true, false, null);
            // A null result leaves the current repository in place.
            if (repository is not null)
            {
                RepositoryManager.ChangeRepository(engine, repository.ID);
            }
        }

        /// <summary>
        /// Only XML-backed data sources are handled; any other data source returns false without
        /// showing the window. Returns true only after the data source and options have been saved.
        /// </summary>
        public static bool ChangeMasterKey(ConnectionEngine engine)
        {
            var dataSource = ConnectionManager.DataSource as BaseXmlConnectionDataSource;
            if (dataSource is null)
            {
                return false;
            }

            using (var window = new ChangeMasterKeyWindow())
            {
                // Ok applies the new key and Reject (no master key) removes it. Cancel or closing
                // the window keeps the current key.
                var response = window.Run();
                if (response == (int)ResponseType.Ok || response == (int)ResponseType.Reject)
                {
                    // OldMasterKey holds the previous key only while SaveConnection runs and is
                    // set back to null right after the save returns.
                    dataSource.OldMasterKey = dataSource.MasterKey;
                    dataSource.MasterKey = StringUtils.ToSecureString(window.MasterKey);
                    // When the user is not prompted for the master key password, a plain-string
                    // copy of the new key is stored in MasterKeyPassword.
                    if (!dataSource.PromptForMasterKeyPassword)
                    {
                        dataSource.MasterKeyPassword = StringUtils.FromSecureString(dataSource.MasterKey);
                    }

                    dataSource.SaveConnection(engine, null);
                    dataSource.OldMasterKey = null;
                    // Options are saved after the data source has been written.
                    OptionManager.SaveOptions(false);
                    return true;
                }

                return false;
            }
        }

        public static bool CheckTypeSupported(ConnectionType connectionType)
        {
            // Allowed while the subscription is not expired; once it is expired, the outcome is
            // whatever ShowExpiredSubscriptionMessage returns.
            return !ConnectionManager.DataSource.IsExpired || UIManager.ShowExpiredSubscriptionMessage();
        }

        /// <summary>
        /// With redirect, opens the download page tagged with the check-update campaign and
        /// swallows any exception from opening it. Without redirect, holding Control shows the
        /// latest version info instead of starting the asynchronous update check.
        /// </summary>
        public static void CheckForUpdate(bool redirect)
        {
            if (redirect)
            {
                try
                {
                    TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteDownload, TrackingManager.CampaignCheckUpdate, null, null, null);
                }
                catch
                {
                }
            }
            else
            {
                if (UIService.ControlPressed)
                {
                    UpdateManager.ShowLatestVersionInfo();
                    return;
                }

                UpdateManager.CheckForUpdateAsync(false, false);
            }
        }

        /// <summary>
        /// Checks in every selected entry the user may check in. Force check-in applies only to a
        /// single selection with the ForceCheckIn right; it then releases every user holding the
        /// entry, after a confirmation when more than one user holds it.
        /// </summary>
        public static void CheckIn(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (source is null)
            {
                return;
            }

            if (!engine.IsConnectionStateManagerSupported)
            {
                return;
            }

            // A null or empty selection returns before any checkout info is read.
            if ((source.CurrentConnections?.Length ?? 0) == 0)
            {
                return;
            }

            CheckoutInfo[] checkoutInfos = source.CurrentConnections.Select(c => ConnectionStateManager.GetCheckoutInfo(engine, c, false, false)).ToArray();
            // Example: with three entries selected, canForceCheckIn is false even for a role with
            // ForceCheckIn. Each entry then needs hub force-checkin permission or a checkout held
            // by the current user.
            bool canForceCheckIn = source.CurrentConnections.Length == 1 && engine.Role.HasAccess(SecurityRoleDataSourceRight.ForceCheckIn);
            Guid? userID = engine.Context.User.UserID;
            Guid[] userIDs = null;

            // The force path runs only when the current user does not hold the entry; for the
            // user's own checkout, userIDs ends up holding just the current user.
            if (canForceCheckIn && !checkoutInfos[0].IsCheckedOutByMe(userID))
            {
                int count = checkoutInfos[0].GetCurrentCount(null);
                // Example: if four users hold the entry, count is 4 and the user must confirm.
                // With a single holder, no prompt appears.
                if (count > 1 && !UIManager.ShowConfirmationMessage(string.Format(MsgResources.ThisEntryIsCurrentlyCheckedOutByXUsers, count), false, MessageBoxIcon.Warning))
                {
                    return;
                }

                // Distinct drops repeated user IDs when one user has several states.
                userIDs = checkoutInfos[0].States.Select(s => s.UserID).Distinct().ToArray();
            }

            // Without a force check-in, only the current user's checkout is released. If the user
            // ID is null, userIDs stays null.
            if (userIDs == null && userID.HasValue)
            {
                userIDs = new[] { userID.Value };
            }

            bool checkedIn = false;
            foreach (CheckoutInfo checkoutInfo in checkoutInfos)
            {
                // && binds tighter than ||. An entry therefore qualifies through the force right,
                // through hub force-checkin permission on a hub data source, or by being checked
                // out by the current user.
                if (canForceCheckIn || (engine.DataSource.IsHub && checkoutInfo.Connection.Hub.AggregatedUserPermissions.ForceCheckin || checkoutInfo.IsCheckedOutByMe(engine.Context.User.UserID)))
                {
                    Connection connection = checkoutInfo.Connection;
                    // Legacy child entries are checked in through their parent, so the parent's ID
                    // is sent to State.
                    if (checkoutInfo.Connection.IsChildLegacy)
                    {
                        connection = checkoutInfo.Connection.ParentLegacy;
                    }

                    if (engine.DataSource.State is not null && engine.DataSource.State.CheckIn(connection.ID, userIDs))
                    {
                        LogManager.LogConnectionCheckedIn(engine, connection);
                        // The SELROVIA list is updated only for a single selected entry.
                        if (source.CurrentConnections.Length == 1)
                        {
                            SELROVIAConnectionManager.Add(engine, connection);
                        }
                    }

                    // checkedIn is set even when State is null or its CheckIn returns false, so
                    // states and the view still refresh after any qualifying entry.
                    checkedIn = true;
                }
            }

            if (!checkedIn)
            {
                return;
            }

            ConnectionStateManager.RefreshConnectionStates(engine);
            UIManager.RefreshView();
        }

        /// <summary>
        /// Single-entry check-in, called directly and by CheckInAutomatically. In automatic mode
        /// the entry is skipped while it or one of its sub-connections is still open.
        /// </summary>
        public static void CheckIn(ConnectionEngine engine, Connection connection, bool isAutomaticCheckIn, Guid[] userIDs = null)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (!engine.IsConnectionStateManagerSupported)
            {
                return;
            }

            if (connection is null)
            {
                return;
            }

            bool canCheckIn = true;
            if (connection.IsChildLegacy)
            {
                connection = connection.ParentLegacy;
            }

            if (isAutomaticCheckIn)
            {
                canCheckIn = !OpenedConnectionManager.HasOpenedSubConnection(engine, connection) && !OpenedConnectionManager.IsOpened(engine, connection, false);
            }

            bool checkedIn = false;
            // Here ConnectionStateManager.CanCheckIn decides the rights, unlike the
            // multi-selection overload, which tests force and ownership itself.
            if (canCheckIn && ConnectionStateManager.CanCheckIn(engine, connection))
            {
                if (engine.DataSource.State is not null && engine.DataSource.State.CheckIn(connection.ID, userIDs))
                {
                    LogManager.LogConnectionCheckedIn(engine, connection);
                    SELROVIAConnectionManager.Add(engine, connection);
                }

                checkedIn = true;
            }

            if (!checkedIn)
            {
                return;
            }

            ConnectionStateManager.RefreshConnectionStates(engine);
            ((IMainForm)UIManager.FrmMain)?.RefreshDashboard();
            UIManager.RefreshView();
        }

        /// <summary>
        /// Checks in, in automatic mode, the entry itself, its credential entry and the entry named
        /// by PromptOnConnectionCredentialConnectionID, each only when its checkout mode is
        /// Automatic.
        /// </summary>
        public static void CheckInAutomatically(ConnectionEngine engine, Connection connection, ConnectionWatcher connectionWatcherClosed = null)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (connection is null)
            {
                return;
            }

            CheckoutInfo checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection, false, true);
            Guid? userID = engine.Context.User.UserID;
            // The entry must belong to the engine's current data source and be checked out by the
            // current user.
            if (checkoutInfo.CheckoutMode == CheckOutMode.Automatic && checkoutInfo.IsCheckedOutByMe(userID) && engine.DataSource.ID == connection.DataSourceID)
            {
                CheckIn(engine, connection, true, userID.HasValue ? new[] { userID.Value } : null);
            }

            // The credential used by the given watcher is preferred; the inherited credential is
            // the fallback when no watcher or credential result is given.
            Connection credentialConnection = connectionWatcherClosed?.CredentialsResult?.CredentialsConnection;
            if (credentialConnection is null)
            {
                credentialConnection = CredentialTypeManager.GetInheritedCredentialConnection(engine, connection, null, false);
            }

            if (credentialConnection is not null)
            {
                CheckoutInfo credentialCheckoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, credentialConnection, false, true);
                if (credentialCheckoutInfo.CheckoutMode == CheckOutMode.Automatic && engine.DataSource.ID == credentialConnection.DataSourceID)
                {
                    bool isUnused = true;
                    // A credential still used by another open connection's watcher stays checked
                    // out. The watcher for this same entry is excluded by the ID comparison.
                    foreach (ConnectionWatcher watcher in OpenedConnectionManager.ConnectionWatchers)
                    {
                        Connection watchedCredential = watcher.CredentialsResult?.CredentialsConnection;
                        if (watchedCredential is not null && watchedCredential.ID == credentialConnection.ID && watcher.ConnectionResult.Connection.ID != connection.ID)
                        {
                            isUnused = false;
                        }
                    }

                    if (isUnused)
                    {
                        // Admins and vault owners check in the credential even when another user
                        // holds it, though the user ID array still holds only the current user.
                        if (engine.IsAdminOrVaultOwner || credentialCheckoutInfo.IsCheckedOutByMe(userID))
                        {
                            CheckIn(engine, credentialConnection, true, userID.HasValue ? new[] { userID.Value } : null);
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(connection.PromptOnConnectionCredentialConnectionID))
            {
                return;
            }

            Connection promptCredentialConnection = engine.FindConnection(connection.PromptOnConnectionCredentialConnectionID);
            if (promptCredentialConnection is not null && ConnectionStateManager.GetCheckoutInfo(engine, promptCredentialConnection, false, true).CheckoutMode == CheckOutMode.Automatic)
            {
                CheckIn(engine, promptCredentialConnection, true, userID.HasValue ? new[] { userID.Value } : null);
            }

            // The prompt-credential ID is cleared even when no check-in happened, so a later call
            // returns early at the empty check.
            connection.PromptOnConnectionCredentialConnectionID = string.Empty;
        }

        /// <summary>
        /// Checks out every selected entry that the engine can find and that is ready for checkout.
        /// It asks once for a comment and an expiration and applies them to every entry.
        /// </summary>
        public static void CheckOut(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (source is null)
            {
                return;
            }

            if (!engine.IsConnectionStateManagerSupported)
            {
                return;
            }

            var connections = new System.Collections.Generic.List<Connection>();
            foreach (Connection connection in source.CurrentConnections)
            {
                // Entries the engine cannot find are dropped before checkout info is read.
                if (connection is not null && engine.FindConnection(connection.ID, null) is not null)
                {
                    connections.Add(connection);
                }
            }

            if (connections.Count > 0)
            {
                CheckoutInfo[] checkoutInfos = connections
                    .Select(c => ConnectionStateManager.GetCheckoutInfo(engine, c, true, false))
                    .Where(c => c.CheckoutMode != CheckOutMode.Disabled && c.IsConnectionTypeAllowed && c.IsReadyToCheckout(engine.Context.User.UserID))
                    .ToArray();
                int count = checkoutInfos.Length;

                // A confirmation appears for more than one entry unless don't-ask-again was ticked
                // earlier. The tick is stored whatever the answer.
                if (count > 1 && !OptionManager.OptionExtension.DontAskForCheckoutConfirmation)
                {
                    (bool dontAskAgain, DialogResult result) = UIManager.ShowDontAskAgainYesNoQuestion(string.Format(MsgResources.YouAreAboutToCheckoutMultipleEntriesXDoYouWantToContinue, count));
                    OptionManager.OptionExtension.DontAskForCheckoutConfirmation = dontAskAgain;
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                }

                // One legacy sub-connection in the selection is enough to require the parent
                // warning.
                if (checkoutInfos.Any(c => c.Connection.IsChildLegacy) && !UIManager.ShowYesNoQuestionMessage(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue))
                {
                    return;
                }

                // The settings window opens when any entry needs a comment prompt, and the comment
                // is marked required if any entry requires it. The first entry is the one passed
                // to the window.
                bool promptForSettings = checkoutInfos.Any(c => c.CheckoutCommentMode != CheckOutCommentMode.NoPrompt);
                DateTime? expiration = null;
                string comment = string.Empty;

                if (promptForSettings)
                {
                    using (var window = new CheckOutSettingsPromptWindow(engine, checkoutInfos[0].Connection, checkoutInfos.Any(c => c.CheckoutCommentMode == CheckOutCommentMode.Required)))
                    {
                        if (window.Run() != (int)ResponseType.Ok)
                        {
                            return;
                        }

                        // Zero or negative minutes leaves expiration null. Example: 30 minutes
                        // sets expiration to the current UTC time plus 30 minutes.
                        if (window.ExpirationMinutes > 0)
                        {
                            expiration = DateTime.UtcNow.AddMinutes(window.ExpirationMinutes);
                        }

                        comment = window.Comment;
                    }
                }
                else if (engine.DataSourceSettings.IsAutoCheckIn)
                {
                    // Without a prompt, the data source's auto check-in setting sets expiration to
                    // AutoCheckInAfter minutes from now; otherwise expiration stays null.
                    expiration = DateTime.UtcNow.AddMinutes(engine.DataSourceSettings.AutoCheckInAfter);
                }

                foreach (CheckoutInfo checkoutInfo in checkoutInfos)
                {
                    // A feature event is recorded for each entry attempted, whether or not State
                    // accepts the checkout.
                    AnalyticsManager.AddFeatureEvent(FeatureType.CheckOut, "", "", "");
                    if (engine.DataSource.State.CheckOut(engine, checkoutInfo, comment, expiration))
                    {
                        LogManager.LogConnectionCheckedOut(engine, checkoutInfo.Connection, comment, expiration);
                        // The SELROVIA list is updated only when exactly one entry is checked out.
                        if (count == 1)
                        {
                            SELROVIAConnectionManager.Add(engine, checkoutInfo.Connection);
                        }
                    }
                }
            }

            // Also reached when no selected entry was found, so states and the view refresh even
            // if nothing was checked out.
            ConnectionStateManager.RefreshConnectionStates(engine);
            UIManager.RefreshView();
        }

        /// <summary>
        /// Single-entry checkout. Unlike the multi-selection overload, declining the legacy-parent
        /// warning throws UserCancelConnectionException. Cancelling the settings window also throws
        /// it when checkout is required.
        /// </summary>
        public static void CheckOut(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (connection is null)
            {
                return;
            }

            if (engine.FindConnection(connection.ID, null) is null)
            {
                return;
            }

            if (!engine.IsConnectionStateManagerSupported)
            {
                return;
            }

            // The checkout info is read for the entry as given, before a legacy child is replaced
            // by its parent, and that info is what State.CheckOut receives.
            CheckoutInfo checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection, true, false);
            if (!checkoutInfo.IsConnectionTypeAllowed || checkoutInfo.CheckoutMode == CheckOutMode.Disabled)
            {
                return;
            }

            if (connection.IsChildLegacy)
            {
                if (!UIManager.ShowYesNoQuestionMessage(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue))
                {
                    throw new UserCancelConnectionException();
                }

                connection = connection.ParentLegacy;
            }

            if (checkoutInfo.IsReadyToCheckout(engine.Context.User.UserID))
            {
                string comment = string.Empty;
                DateTime? expiration = null;

                if (checkoutInfo.CheckoutCommentMode != CheckOutCommentMode.NoPrompt)
                {
                    // The required-comment flag comes from the connection's own security settings,
                    // which after the replacement are the parent's.
                    using (var window = new CheckOutSettingsPromptWindow(engine, connection, connection.Security.CheckOutCommentMode == CheckOutCommentMode.Required))
                    {
                        if (window.Run() != (int)ResponseType.Ok)
                        {
                            if (checkoutInfo.IsCheckoutRequired)
                            {
                                throw new UserCancelConnectionException();
                            }

                            return;
                        }

                        if (window.ExpirationMinutes > 0)
                        {
                            expiration = DateTime.UtcNow.AddMinutes(window.ExpirationMinutes);
                        }

                        comment = window.Comment;
                    }
                }
                else if (engine.DataSourceSettings.IsAutoCheckIn)
                {
                    // Without a prompt, auto check-in sets the expiration to AutoCheckInAfter
                    // minutes from now.
                    expiration = DateTime.UtcNow.AddMinutes(engine.DataSourceSettings.AutoCheckInAfter);
                }

                AnalyticsManager.AddFeatureEvent(FeatureType.CheckOut, "", "", "");
                if (engine.DataSource.State.CheckOut(engine, checkoutInfo, comment, expiration))
                {
                    LogManager.LogConnectionCheckedOut(engine, connection, comment, expiration);
                    SELROVIAConnectionManager.Add(engine, connection);
                }
            }

            // Also reached when the entry was not ready for checkout, so states, the dashboard and
            // the view refresh in that case too.
            ConnectionStateManager.RefreshConnectionStates(engine);
            ((IMainForm)UIManager.FrmMain).RefreshDashboard();
            UIManager.RefreshView();
        }

        public static void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource, Action<string> report = null)
        {
            // The boolean result of ClearCache picks the success or failure message; report is
            // forwarded unchanged.
            UIManager.ShowMessage(OfflineManager.ClearCache(baseConnectionDataSource, report)
                ? MsgResources.TheOfflineCacheWasSuccessfullyCleared
                : MsgResources.TheOfflineCacheCouldNotBeCleared);
        }

        /// <summary>
        /// With several entries selected, each is closed through ConnectionManager. With one, an
        /// entry shown in the embedded view is closed by closing that view instead.
        /// </summary>
        public static void CloseConnection(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            Connection[] connections = source.CurrentConnections;
            if (connections.Length > 1)
            {
                foreach (Connection connection in connections)
                {
                    ConnectionManager.CloseConnection(engine, connection);
                }

                return;
            }

            // Matching is by ID, so the embedded view is closed only when it shows the selected
            // entry.
            if (EmbeddedViewManager.CurrentConnection is not null && source.CurrentConnection is not null && EmbeddedViewManager.CurrentConnection.ID == source.CurrentConnection.ID)
            {
                EmbeddedViewManager.Close(EmbeddedViewManager.CurrentEmbeddedView);
                return;
            }

            ConnectionManager.CloseConnection(engine, source.CurrentConnection);
        }
    }
}
