/*
 * Decides whether an entry may be opened and applies status changes chosen in the UI.
 * ProcessStatus is the entry point for opening: it runs the check-out state checks, then
 * time-based access, then approval or confirmation, then the entry's own status, and stops at the
 * first check that returns false. StatusClick and StatusEdit set a status or message on one or
 * several entries, asking for the message through TryGetStatusMessage. HandleNewEntryOverride
 * applies a forced default status to new entries. ResolveTimeBasedUsageSettings walks the group
 * chain with FindConfiguredTimeBasedGroup to work out inherited time-based usage settings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using StringUtils = Daldevel.Utils.StringUtils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionStatusUIManager
    {
        /// <summary>
        /// A new or duplicated entry takes the status (and message) that the data source's settings,
        /// or else its vault, force on entries; with none forced it keeps its own.
        /// </summary>
        public static void HandleNewEntryOverride(ConnectionEngine engine, Connection connection)
        {
            if (engine == null || connection == null)
            {
                return;
            }

            var settings = engine.DataSource?.Context?.DataSourceSettings;
            var root = engine.RootConnection?.Root;
            // The source is picked by null, not by emptiness. If the settings hold an empty
            // string, they still win over the vault, the status becomes empty, and the early
            // return below leaves the entry unchanged.
            bool fromSettings = settings?.ForceDefaultStatus != null;
            string status = fromSettings ? settings.ForceDefaultStatus : root?.ForceDefaultStatus;
            if (string.IsNullOrEmpty(status))
            {
                return;
            }

            connection.Status = status;
            // When fromSettings is false, root is never null here, because a null root would have
            // given a null status and returned above.
            connection.StatusMessage = fromSettings ? settings.ForceDefaultStatusMessage : root.ForceDefaultStatusMessage;
        }

        public static bool ShowConnectionApprovalConfirmationPrompt(ConnectionApprovalConfirmationType approvalType, Connection connection, ConnectionEngine engine)
        {
            return UIService.ShowConnectionApprovalConfirmationPrompt(approvalType, connection);
        }

        /// <summary>
        /// Shows the status message dialog prefilled with initialMessage. On cancel it yields an
        /// empty message and false, so callers can leave entries untouched.
        /// </summary>
        private static bool TryGetStatusMessage(out string message, Connection connection, string initialMessage)
        {
            var result = UIService.ShowConnectionStatusMessage(connection, initialMessage);
            if (result.Canceled)
            {
                message = string.Empty;
                return false;
            }

            message = result.Message;
            return true;
        }

        public static bool ProcessConnectionState(Connection connection, ConnectionEngine engine, bool automaticCheckOutPossible = true)
        {
            // An entry this engine cannot find gets no state checks and passes.
            if (engine.FindConnection(connection.ID) == null)
            {
                return true;
            }

            var credentialConnection = CredentialTypeManager.GetInheritedCredentialConnection(connection, engine: engine);

            // With no linked credential entry, a private entry, or one whose legacy parent is
            // private, skips every check-out and offline rule.
            if (credentialConnection == null)
            {
                if (connection.IsPrivate || connection.ParentLegacy is { IsPrivate: true })
                {
                    return true;
                }
            }

            // A private credential entry, or one with a private legacy parent, also skips all
            // remaining checks, including those on the entry itself.
            if (credentialConnection is { IsPrivate: true } || credentialConnection?.ParentLegacy is { IsPrivate: true })
            {
                return true;
            }

            // Check on linked credentials

            if (credentialConnection != null && !ConnectionStateManager.IsAllowedOffline(credentialConnection, engine) && engine.IsOffline)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.CantDoTheSelectedActionOnASessionLinkedToTheCredentialEntryXWhileInOfflineMode, VariableManager.ReplaceVariables(credentialConnection.Name, credentialConnection, engine: engine)));
                return false;
            }

            if (credentialConnection != null && ConnectionStateManager.IsCheckOutRequired(credentialConnection, engine) && engine.IsOffline)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.CantOpenASessionUsingTheCredentialEntryXInOfflineModeWhenACheckOutIsRequired, VariableManager.ReplaceVariables(credentialConnection.Name, credentialConnection, engine: engine)));
                return false;
            }

            ConnectionStateInformationDetail linkedCredentialConnectionStateInformation = null;

            if (credentialConnection != null)
            {
                // The credential's check-out record is kept. When it is null, the check-out step
                // further down may check the credential out automatically.
                linkedCredentialConnectionStateInformation = engine.DataSource.State.GetCheckOut(credentialConnection.IDString, true);

                if (ConnectionStateManager.IsCheckedOutByOtherUser(linkedCredentialConnectionStateInformation, engine))
                {
                    // An admin or vault owner may override another user's check-out after
                    // confirming. Anyone else is told who holds it and is refused.
                    if (engine.DefaultEngine.IsAdminOrVaultOwner)
                    {
                        var result = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.TheCredentialEntryXIsCheckedOutByAnotherUseDoYouStillWantToProceed, VariableManager.ReplaceVariables(credentialConnection.Name, credentialConnection, engine: engine)));
                        if (result != DialogResult.Yes)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        UIManager.ShowWarningMessage(string.Format(MsgResources.TheCredentialEntryXIsCurrentlyCheckedOutByY, VariableManager.ReplaceVariables(credentialConnection.Name, credentialConnection, engine:engine), linkedCredentialConnectionStateInformation.CreationLoggedUserName));
                        return false;
                    }
                }
            }

            // Check on our connection

            if (!ConnectionStateManager.IsAllowedOffline(connection, engine) && engine.IsOffline)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.CantDoTheSelectedActionOnXWhileInOfflineMode, VariableManager.ReplaceVariables(connection.Name, connection, engine: engine)));
                return false;
            }

            // When the engine does not support the state manager, only the offline-allowed rule
            // above applies to the entry itself, and no check-out logic runs.
            if (!engine.IsConnectionStateManagerSupported)
            {
                return true;
            }

            if (ConnectionStateManager.IsCheckOutRequired(connection, engine) && engine.IsOffline)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.CantOpenXInOfflineModeWhenACheckOutIsRequired, VariableManager.ReplaceVariables(connection.Name, connection, engine: engine)));
                return false;
            }

            // A legacy child entry shares its parent's check-out, so the state is read under the
            // parent's ID.
            var connectionStateInformation = engine.DataSource.State.GetCheckOut(connection.IsChildLegacy && connection.ParentLegacy != null ? connection.ParentLegacy.IDString : connection.IDString, true);

            // VNC entries are exempt from the check-out-by-another-user block.
            if (ConnectionStateManager.IsCheckedOutByOtherUser(connectionStateInformation, engine) && connection.ConnectionType != ConnectionType.VNC)
            {
                if (engine.DefaultEngine.IsAdminOrVaultOwner)
                {
                    var result = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.TheSessionXIsCheckedOutByAnotherUseDoYouStillWantToProceed, VariableManager.ReplaceVariables(connection.Name, connection, engine: engine)));
                    if (result != DialogResult.Yes)
                    {
                        return false;
                    }
                }
                else
                {
                    UIManager.ShowWarningMessage(string.Format(MsgResources.TheSessionXIsCurrentlyCheckedOutByY, VariableManager.ReplaceVariables(connection.Name, connection, engine: engine), connectionStateInformation.CreationLoggedUserName));
                    return false;
                }
            }

            // dualCheckIn records that this method itself checked out the credential. If the user
            // later declines the entry's own required check-out, that credential check-out is
            // undone.
            var dualCheckIn = false;

            if (credentialConnection != null && linkedCredentialConnectionStateInformation == null)
            {
                // The automatic check-out needs an online engine and a caller that allows it
                // through automaticCheckOutPossible.
                if ((ConnectionStateManager.IsAutomaticCheckOut(credentialConnection, engine) && !engine.IsOffline) && automaticCheckOutPossible)
                {
                    if (!ConnectionStateManager.IsCheckedOut(credentialConnection, true, engine: engine))
                    {
                        dualCheckIn = true;
                    }

                    ActionManager.CheckOut(credentialConnection, engine);
                }

                // If a required check-out is still missing after the automatic step, the user is
                // asked. Yes checks out, No aborts, and any other answer continues without a
                // check-out.
                if (!ConnectionStateManager.IsRequiredCheckOutFulfilled(credentialConnection, engine))
                {
                    var result = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.TheCredentialEntryXRequiresACheckOutDoYouWantToProceedByCheckingItOut, VariableManager.ReplaceVariables(credentialConnection.Name, credentialConnection, engine: engine)));

                    if (result == DialogResult.Yes)
                    {
                        ActionManager.CheckOut(credentialConnection, engine);
                    }

                    if (result == DialogResult.No)
                    {
                        return false;
                    }
                }
            }

            // Do the same IN THIS ORDER on the connection

            if (connectionStateInformation == null)
            {
                // Same automatic-then-required sequence as for the credential. The credential must
                // be handled first so that dualCheckIn is known before a refusal here.
                if ((ConnectionStateManager.IsAutomaticCheckOut(connection, engine) && !engine.IsOffline) && automaticCheckOutPossible)
                {
                    ActionManager.CheckOut(connection, engine);
                }

                if (!ConnectionStateManager.IsRequiredCheckOutFulfilled(connection, engine))
                {
                    var result = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.TheSessionXRequiresACheckOutDoYouWantToProceedByCheckingItOut, VariableManager.ReplaceVariables(connection.Name, connection, engine: engine)));

                    if (result == DialogResult.Yes)
                    {
                        ActionManager.CheckOut(connection, engine);
                    }

                    if (result == DialogResult.No)
                    {
                        // Rolls back only the credential check-out made above. A credential that
                        // was already checked out beforehand stays checked out.
                        if (dualCheckIn)
                        {
                            ActionManager.CheckIn(credentialConnection, true, engine);
                        }

                        return false;
                    }
                }
            }

            return true;
        }

        public static bool ProcessStatus(Connection connection, bool automaticCheckOutPossible = true, ConnectionEngine engine = null)
        {
            if (connection == null)
            {
                return false;
            }

            // Without an explicit engine, the engine owning the entry is used.
            engine ??= EngineCurrencyManager.EngineOrDefault(connection);

            if (!ProcessConnectionState(connection, engine, automaticCheckOutPossible))
            {
                return false;
            }

            if (!ProcessTimeBasedAccess(connection, engine))
            {
                return false;
            }

            if (!ProcessConnectionApprovalConfirmation(connection, false, engine))
            {
                return false;
            }

            // An expired entry that is otherwise plain (not disabled, locked, warning or default)
            // opens when the global policy allows use after expiration. This is checked before the
            // data source setting used below.
            if (!ConnectionStatusManager.IsDisabled(connection) &&
                !ConnectionStatusManager.IsLocked(connection, engine.Context.User.CurrentLoggedUserName, engine.DefaultEngine.IsAdminOrVaultOwner) &&
                !ConnectionStatusManager.IsWarning(connection) &&
                ConnectionStatusManager.IsExpired(connection) &&
                PolicyManager.Policy.EnableConnectionAfterExpiration &&
                !ConnectionStatusManager.IsDefault(connection))
            {
                return true;
            }

            // A disabled linked credential entry blocks the open just as a disabled entry would.
            var linkedCredentialsAreDisabled = ConnectionStatusManager.IsDisabled(engine.DefaultEngine.FindConnection(connection.CredentialConnectionID.ToGuid()));

            // Blocking cases: disabled entry or credential, locked (for users other than the lock
            // holder unless admin or vault owner), warning, expired without the data source
            // setting, or a default status carrying a message.
            if (ConnectionStatusManager.IsDisabled(connection) ||
                linkedCredentialsAreDisabled ||
                ConnectionStatusManager.IsLocked(connection, engine.Context.User.CurrentLoggedUserName, engine.DefaultEngine.IsAdminOrVaultOwner) ||
                ConnectionStatusManager.IsWarning(connection) ||
                ((ConnectionStatusManager.IsExpired(connection) &&
                    !engine.DataSourceSettings.EnableConnectionAfterExpiration)) ||
                !string.IsNullOrEmpty(connection.StatusMessage) && ConnectionStatusManager.IsDefault(connection))
            {
                var message = connection.StatusMessage;

                // A disabled credential with no message of the entry's own gets a dedicated
                // warning and is refused.
                if (linkedCredentialsAreDisabled && message.IsNullOrEmpty())
                {
                    UIManager.ShowWarningMessage(MsgResources.TheLinkedCredentialsAreDisabled);
                    return false;
                }

                if (string.IsNullOrEmpty(message))
                {
                    // Without a message of its own, a generic text naming the status text is
                    // shown.
                    message = string.Format(MsgResources.ThisSessionCantBeOpenedWithTheStatus, ConnectionStatusManager.GetConnectionStatusText(connection.Status));
                }

                if (ConnectionStatusManager.IsLocked(connection)) message += "\r\n\r\n" + MsgResources.LockedBy + connection.StatusLockedBy;

                if (ConnectionStatusManager.IsDefault(connection))
                {
                    // A default status with a message only asks for confirmation: OK opens, Cancel
                    // refuses.
                    return UIManager.ShowOKCancelConfirmationMessage(message);
                }

                if (ConnectionStatusManager.IsWarning(connection))
                {
                    // A warning status whose own message is blank opens silently, even though a
                    // generic text was built above.
                    if (string.IsNullOrWhiteSpace(connection.StatusMessage))
                    {
                        return true;
                    }

                    return UIManager.ShowOKCancelWarningMessage(message) == DialogResult.OK;
                }

                // Every other blocking case, such as disabled, locked or expired, shows the
                // message and refuses.
                UIManager.ShowWarningMessage(message);
                return false;
            }

            return true;
        }

        public static void StatusClick(ConnectionStatusDescriptor connectionStatusDescriptor, Connection connection)
        {
            // Applies one status to one entry in memory only; nothing is saved here. Information
            // entries are ignored.
            if (connection == null) return;

            if (connection.ConnectionType == ConnectionType.Information) return;

            // A descriptor with this fixed ID clears status, message and lock owner without asking
            // for a message.
            if (connectionStatusDescriptor.ID == "{B299F468-BC24-43cb-9417-4FEDFC813E7C}")
            {
                connection.Status = string.Empty;
                connection.StatusMessage = string.Empty;
                connection.StatusLockedBy = string.Empty;
            }
            else
            {
                string statusMessage;
                // If the entry has no message, or still has the default message of its current
                // status, the dialog is prefilled with the new status's default message; otherwise
                // the user's custom message is kept.
                if (connection.StatusMessage == string.Empty || (connection.StatusMessage == ConnectionStatusManager.GetConnectionStatusDefaultMessage(connection.Status)))
                {
                    statusMessage = StringUtils.ReplaceXmlLine(ConnectionStatusManager.GetConnectionStatusDefaultMessage(connectionStatusDescriptor.ID));
                }
                else
                {
                    statusMessage = StringUtils.ReplaceXmlLine(connection.StatusMessage);
                }

                // Cancelling the dialog leaves the entry exactly as it was.
                if (!TryGetStatusMessage(out var message, connection, statusMessage))
                {
                    return;
                }

                statusMessage = message;

                connection.Status = connectionStatusDescriptor.ID;
                connection.StatusMessage = statusMessage;

                switch (connectionStatusDescriptor.Behavior)
                {
                    case ConnectionStatusBehavior.Locked:
                        // A Locked behavior records the current user as lock owner, which
                        // ProcessStatus later compares against.
                        connection.StatusLockedBy = EngineCurrencyManager.EngineOrDefault(connection).Context.User.CurrentLoggedUserName;
                        break;
                    case ConnectionStatusBehavior.Deleted:
                        // set the expiration date to now
                        connection.MetaInformation.Expiration ??= DateTime.Now;
                        break;
                }
            }
        }

        /// <summary>
        /// Edit rights are checked on the first entry only, and its engine serves the whole batch.
        /// Entries other than legacy children are cloned before they are changed and saved.
        /// </summary>
        public static void StatusClick(ConnectionStatusDescriptor connectionStatusDescriptor, Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections)) return;

            var engine = EngineCurrencyManager.EngineOrDefault(connections[0]);

            if (!engine.Security.EnableEdit(connections[0])) return;

            string statusMessage = null;
            var filteredConnections = connections.Select(c => c.IsChildLegacy ? c : c.Clone(true, true)).ToArray();

            BaseConnectionDataSource dataSource = engine.DataSource;
            try
            {
                // BeginBatch is paired with EndBatch in finally, so the batch closes even when the
                // user cancels and the method returns early.
                dataSource.BeginBatch();
                foreach (var connection in filteredConnections)
                {
                    if (connection.ConnectionType == ConnectionType.Information)
                    {
                        continue;
                    }

                    if (connectionStatusDescriptor.ID == "{B299F468-BC24-43cb-9417-4FEDFC813E7C}")
                    {
                        // When clearing an entry with the Deleted status, an expiration already in
                        // the past is removed so that the entry is not left expired. A future
                        // expiration stays.
                        if (connection.Status == "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}") // the "Deleted" status
                        {
                            if (connection.MetaInformation.Expiration != null && connection.MetaInformation.Expiration < DateTime.Now)
                            {
                                connection.MetaInformation.Expiration = null;
                            }

                        }

                        connection.Status = string.Empty;
                        connection.StatusMessage = string.Empty;
                        connection.StatusLockedBy = string.Empty;
                    }
                    else
                    {
                        // The message is asked for only once, using the first non-clearing entry
                        // to prefill it, and then reused for every later entry. For example, five
                        // entries give one dialog.
                        if (statusMessage is null)
                        {
                            if (connection.StatusMessage == string.Empty || (connection.StatusMessage == ConnectionStatusManager.GetConnectionStatusDefaultMessage(connection.Status)))
                            {
                                statusMessage = StringUtils.ReplaceXmlLine(ConnectionStatusManager.GetConnectionStatusDefaultMessage(connectionStatusDescriptor.ID));
                            }
                            else
                            {
                                statusMessage = StringUtils.ReplaceXmlLine(connection.StatusMessage);
                            }

                            if (!TryGetStatusMessage(out var message, connection, statusMessage))
                            {
                                // A cancel here skips the refresh. Entries handled earlier in the
                                // loop, which can only be clearing ones, are already saved.
                                return;
                            }

                            statusMessage = message;

                        }

                        connection.Status = connectionStatusDescriptor.ID;
                        connection.StatusMessage = statusMessage;

                        switch (connectionStatusDescriptor.Behavior)
                        {
                            case ConnectionStatusBehavior.Locked:
                                connection.StatusLockedBy = engine.Context.User.CurrentLoggedUserName;
                                break;
                            case ConnectionStatusBehavior.Deleted:
                                // set the expiration date to now
                                connection.MetaInformation.Expiration ??= DateTime.Now;
                                break;
                        }
                    }

                    // Each entry, cleared or set, is saved inside the batch.
                    engine.SaveConnection(connection);
                }
            }
            finally
            {
                dataSource.EndBatch();
            }

            UIManager.RefreshView();
        }

        /// <summary>
        /// Edits only the status message, never the status. Entries are saved through the current
        /// UI engine's data source, even though edit rights are checked against each entry's own
        /// engine.
        /// </summary>
        public static void StatusEdit(Connection[] connections, bool isGroupSelected)
        {
            if (ArrayUtils.IsNullOrEmpty(connections)) return;

            string statusMessage = string.Empty;
            bool alreadyRepeated = false;

            BaseConnectionDataSource dataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;
            foreach (Connection connection in connections)
            {
                if (connection.ConnectionType == ConnectionType.Information)
                {
                    continue;
                }

                if (!EngineCurrencyManager.EngineOrDefault(connection).Security.EnableEdit(connection))
                {
                    continue;
                }

                // With isGroupSelected, the first editable entry prompts and its answer is reused
                // for the rest. Otherwise every entry prompts, prefilled with its own message.
                if (!(isGroupSelected && alreadyRepeated))
                {
                    if (!TryGetStatusMessage(out var message, connection, connection.StatusMessage))
                    {
                        // Cancelling stops the loop without refreshing. Entries saved before the
                        // cancel keep their new message.
                        return;
                    }

                    statusMessage = message;
                    alreadyRepeated = true;
                }

                connection.StatusMessage = statusMessage;
                ConnectionManager.SaveConnection(dataSource, connection, doSaveAttachment: false);
            }

            UIManager.RefreshView();
        }

        /// <summary>
        /// Steps from startIndex back toward index 0 and returns the first group whose days setting
        /// is neither Inherited nor Default, leaving startIndex on that group. With none found it
        /// returns the engine root, and startIndex ends at -1.
        /// </summary>
        private static Connection FindConfiguredTimeBasedGroup(ref int startIndex, Connection[] groups, ConnectionEngine engine)
        {
            while (startIndex > -1)
            {
                var group = groups[startIndex];

                if (group != null &&
                    group.Security.TimeBasedUsageDays != TimeBasedConnectionUsageDays.Inherited &&
                    group.Security.TimeBasedUsageDays != TimeBasedConnectionUsageDays.Default)
                {
                    return group;
                }

                startIndex--;
            }

            return engine.RootConnection;
        }

        private static bool ProcessConnectionApprovalConfirmation(Connection connection, bool isLinkedCredentialCheck, ConnectionEngine engine)
        {
            if (!engine.DataSource.IsConnectionApprovalConfirmationSupported)
            {
                return true;
            }

            if (connection == null)
            {
                return false;
            }

            // Check on linked credentials
            var credentialConnection = CredentialTypeManager.GetInheritedCredentialConnection(connection, engine: engine);

            // The linked credential's approval is checked first, with isLinkedCredentialCheck set,
            // so recursion stops after one level and a credential's own credential is not
            // followed.
            if (!isLinkedCredentialCheck && credentialConnection != null && !ProcessConnectionApprovalConfirmation(credentialConnection, true, engine))
            {
                return false;
            }

            var approvalMode = ConnectionApprovalConfirmationManager.ResolveConnectionApprovalConfirmationMode(connection, engine);

            // Only the Required mode prompts; any other mode passes.
            if (approvalMode != ConnectionApprovalConfirmationMode.Required)
            {
                return true;
            }

            var approvalType = ConnectionApprovalConfirmationManager.ResolveConnectionApprovalConfirmationType(connection, engine);

            switch (approvalType)
            {
                // A resolved type should never be Default or Inherited. If it is, this is logged
                // and the open is refused.
                case ConnectionApprovalConfirmationType.Default:
                case ConnectionApprovalConfirmationType.Inherited:
                    LogManager.LogDebug("Error : Resolving connection approval confirmation type returned default or inherited");
                    return false;
                case ConnectionApprovalConfirmationType.Approval:
                case ConnectionApprovalConfirmationType.ApprovalAndConfirmation:
                    return ShowConnectionApprovalConfirmationPrompt(approvalType, connection, engine);
            }

            // Any approval type not handled above is refused.
            return false;
        }

        private static bool ProcessTimeBasedAccess(Connection connection, ConnectionEngine engine)
        {
            if (connection is null)
            {
                return false;
            }

            if (!engine.DataSource.SupportTimeBasedAccess)
            {
                return true;
            }

            // Admins and vault owners are never limited by time-based usage.
            if (engine.DefaultEngine.IsAdminOrVaultOwner)
            {
                return true;
            }

            bool hasAccess;
            bool isOfflineRestricted;

            (hasAccess, isOfflineRestricted) = TimeBasedConnectionUsageManager.HasAccess(ResolveTimeBasedUsageSettings(connection, engine), engine.DataSourceSettings.ToTimeBasedUsageSettings(), engine.DataSource.CurrentUtcTime, engine.IsOffline);

            if (!hasAccess)
            {
                if (isOfflineRestricted)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.XIsNotAvailableInOfflineModeDueToTheTimeBasedUsageConfiguration, connection.Name));
                }
                else
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.XCannotBeOpenedAtThisTime, connection.Name));
                }
            }

            return hasAccess;
        }

        private static TimeBasedUsageSettings ResolveTimeBasedUsageSettings(Connection connection, ConnectionEngine engine)
        {
            // Settings set directly on the entry win outright, with no merging of hours from
            // groups.
            if (connection.Security.TimeBasedUsageDays != TimeBasedConnectionUsageDays.Inherited)
            {
                return connection.Security.ToTimeBasedUsageSettings();
            }

            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);

            TimeBasedUsageSettings resolved = new TimeBasedUsageSettings();

            // The search starts at the last element of the inherited groups array and moves toward
            // index 0.
            var startIndex = groups.Length - 1;

            var group = FindConfiguredTimeBasedGroup(ref startIndex, groups, engine);

            if (group is not null)
            {
                // The root is returned as a fallback even when its days are Inherited. In that
                // case the data source settings serve as the top of the chain.
                if (group.Security.TimeBasedUsageDays == TimeBasedConnectionUsageDays.Inherited && group == engine.RootConnection)
                {
                    resolved = engine.DataSourceSettings.ToTimeBasedUsageSettings();
                }
                else
                {
                    resolved = group.Security.ToTimeBasedUsageSettings();
                }
                // Moves past the group just used so that the hours search below starts at the next
                // group along the chain.
                startIndex--;
            }

            // Days and hours are inherited separately. For example, with three groups where index
            // 2 is Inherited, index 1 sets days but Inherited hours, and index 0 sets days, the
            // days come from index 1 and the hours from index 0.
            if (resolved.TimeBasedUsageHours == TimeBasedConnectionUsageHours.Inherited)
            {
                // This search again matches groups by their days setting. If nothing is left,
                // startIndex is below zero and the root's hours are copied.
                group = FindConfiguredTimeBasedGroup(ref startIndex, groups, engine);
                if (group != null)
                {
                    var timeBasedsecuritySettings = group.Security.ToTimeBasedUsageSettings();
                    resolved.TimeBasedUsageHours = timeBasedsecuritySettings.TimeBasedUsageHours;
                    resolved.TimeBasedUsageStartTime = timeBasedsecuritySettings.TimeBasedUsageStartTime;
                    resolved.TimeBasedUsageEndTime = timeBasedsecuritySettings.TimeBasedUsageEndTime;
                }
            }

            return resolved;
        }
    }
}
