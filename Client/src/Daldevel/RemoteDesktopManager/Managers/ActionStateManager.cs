/*
 * Defines the application's actions, such as unsealing, going offline or online, adding items,
 * searching and approving, as lazily created ActionState singletons. Each property builds its
 * ActionState on first read, stores it in a static field and returns that stored instance
 * afterwards. An ActionState carries up to three delegates. Visible and Enabled receive a states
 * object describing the engine and the current selection, and Command receives the engine and a
 * source and performs the work, mostly by handing off to ActionManager, ConnectionManager,
 * OfflineManager or PamVaultManager. Visible and Enabled read the states passed to them on each
 * call, so the result follows the current engine mode and selection rather than values fixed at
 * creation.
 */
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Extension;
using Client.Windows.Settings;
using Client.Views.Controls;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers;

internal static partial class ActionStateManager
{
    /// <summary>
    /// Backing fields for the cached action states. Each stays null until its property is first
    /// read; the ??= in that property then assigns it, so every later read returns the same
    /// ActionState instance.
    /// </summary>
    static ActionState? privilegeSessionMonitoringState;
    static ActionState? whatsNewState;
    static ActionState? requestFeatureState;
    static ActionState? blogState;
    static ActionState? academyState;
    static ActionState? unsealState;
    static ActionState? goOfflineState;
    static ActionState? goOnlineState;
    static ActionState? aboutState;
    static ActionState? addConnectionState;
    static ActionState? addEntryState;
    static ActionState? addGroupState;
    static ActionState? addCredentialState;
    static ActionState? addDataEntryState;
    static ActionState? addDocumentEntryState;
    static ActionState? allConnectionState;
    static ActionState? checkVersionState;
    static ActionState? clipboardState;
    static ActionState? clipboardCustom1State;
    static ActionState? clipboardCustom2State;
    static ActionState? clipboardCustom3State;
    static ActionState? clipboardCustomField1State;
    static ActionState? clipboardCustomField2State;
    static ActionState? clipboardCustomField3State;
    static ActionState? clipboardDomainState;
    static ActionState? clipboardHostState;
    static ActionState? clipboardPasswordState;
    static ActionState? clipboardUrlState;
    static ActionState? clipboardUserNameState;
    static ActionState? clipboardUserNameAndPasswordState;
    static ActionState? deleteConnectionState;
    static ActionState? emailSupportState;
    static ActionState? executeMacroScriptState;
    static ActionState? executeMacroScriptInCurrentTabState;
    static ActionState? forumState;
    static ActionState? helpOnlineState;
    static ActionState? homePageState;
    static ActionState? navigateToConnection;
    static ActionState? openSessionState;
    static ActionState? openWithParametersState;
    static ActionState? openDirectSessionState;
    static ActionState? openedConnectionState;
    static ActionState? favoriteConnectionState;
    static ActionState? selroviaConnectionState;
    static ActionState? closeSessionState;
    static ActionState? openFullscreenState;
    static ActionState? openEmbeddedState;
    static ActionState? openExternalState;
    static ActionState? openFromCredentialEntry;
    static ActionState? passwordGeneratorState;
    static ActionState? personalConnectionState;
    static ActionState? editConnectionState;
    static ActionState? renameConnectionState;
    static ActionState? statusConnectionState;
    static ActionState? removeStatusConnectionState;
    static ActionState? lockedStatusConnectionState;
    static ActionState? disabledStatusConnectionState;
    static ActionState? warningStatusConnectionState;
    static ActionState? expiredStatusConnectionState;
    static ActionState? archivedStatusConnectionState;
    static ActionState? brokenStatusConnectionState;
    static ActionState? editStatusConnectionState;
    static ActionState? resetLayoutState;
    static ActionState? importState;
    static ActionState? importConnectionState;
    static ActionState? importRDPState;
    static ActionState? importJsonState;
    static ActionState? importSessionFromOtherApplicationState;
    static ActionState? importRemminaState;
    static ActionState? importFromSSHConfigFileState;
    static ActionState? importFromAsbruState;
    static ActionState? importFromRoyalTSState;
    static ActionState? importFromRDCMState;
    static ActionState? importFromCSVState;
    static ActionState? exportState;
    static ActionState? exportSelectionState;
    static ActionState? exportRDPState;
    static ActionState? exportRDMConnectionJsonState;
    static ActionState? exportConnectionListJsonState;
    static ActionState? exportSelectionXmlState;
    static ActionState? exportSelectionCsvState;
    static ActionState? exportSelectionHtmlState;
    static ActionState? exportSelectionMdState;
    static ActionState? exportAllConnectionMdState;
    static ActionState? exportAllConnectionsState;
    static ActionState? exportAllConnectionsXmlState;
    static ActionState? exportAllConnectionsCsvState;
    static ActionState? exportAllConnectionsHtmlState;
    static ActionState? refreshState;
    static ActionState? logOffDataSourceState;
    static ActionState? dataSourcesState;
    static ActionState? optionsState;
    static ActionState? myAccountInfoState;
    static ActionState? myPersonalCredentialsState;
    static ActionState? myPrivilegedAccountState;
    static ActionState? networkScanState;
    static ActionState? importNetworkScanState;
    static ActionState? azureKeyVaultMyAccountSettingsState;
    static ActionState? beyondTrustPasswordSafeMyAccountSettingsState;
    static ActionState? bitwardenMyAccountSettingsState;
    static ActionState? cyberArkMyAccountSettingsState;
    static ActionState? cyberArkAimMyAccountSettingsState;
    static ActionState? dashlaneMyAccountSettingsState;
    static ActionState? dpsMyAccountSettingsState;
    static ActionState? brarovanPrivilegedAccountMyAccountSettings;
    static ActionState? googleDriveMyAccountSettingsState;
    static ActionState? hashiCorpVaultMyAccountSettingsState;
    static ActionState? kasperskyMyAccountSettingsState;
    static ActionState? keePassMyAccountSettingsState;
    static ActionState? keeperMyAccountSettingsState;
    static ActionState? onePasswordMyAccountSettingsState;
    static ActionState? passwordStateMyAccountSettingsState;
    static ActionState? pleasantPasswordMyAccountSettingsState;
    static ActionState? pmProMyAccountSettingsState;
    static ActionState? secretServerMyAccountSettingsState;
    static ActionState? teamPassMyAccountSettingsState;
    static ActionState? daldevelPasswordHubState;
    static ActionState? daldevelPasswordHubPersonalState;
    static ActionState? exitState;
    static ActionState? viewLogState;
    static ActionState? updateDocumentState;
    static ActionState? saveDocumentAsState;
    static ActionState? viewPasswordState;
    static ActionState? editRootState;
    static ActionState? reportsState;
    static ActionState? administrationLogsState;
    static ActionState? viewDeletedState;
    static ActionState? backupLogoutState;
    static ActionState? backupConfigurationState;
    static ActionState? backupExecuteState;
    static ActionState? backupViewHistoryState;
    static ActionState? backupRestoreState;
    static ActionState? viewState;
    static ActionState? toolsGroupState;
    static ActionState? openFromTemplateState;
    static ActionState? checkInState;
    static ActionState? checkOutState;
    static ActionState? grantCheckOutState;
    static ActionState? changeMasterKeyState;
    static ActionState? viewOTPState;
    static ActionState? clipboardOTPState;
    static ActionState? viewDocumentState;
    static ActionState? viewScriptState;
    static ActionState? changeSavedHostNameState;
    static ActionState? changeSavedCredentialState;
    static ActionState? resetAllSavedCredentialsState;
    static ActionState? resetAllSavedPasswordsState;
    static ActionState? batchEditMenuState;
    static ActionState? editEntriesGeneralSettingsState;
    static ActionState? editEntriesSessionTypeSettingsState;
    static ActionState? editEntriesAssetState;
    static ActionState? editEntriesUserSpecificSettingsState;
    static ActionState? changePasswordState;
    static ActionState? managePasswordState;
    static ActionState? viewPasswordHistoryState;
    static ActionState? addApplicationPassword;
    static ActionState? clearApplicationPasswordState;
    static ActionState? advancedSearchState;
    static ActionState? multiVaultSearchState;
    static ActionState? securityProviderState;
    static ActionState? rsaSecurIDMyAccountSettingsState;
    static ActionState? editDataSourceMFAState;
    static ActionState? unParentState;
    static ActionState? parentState;
    static ActionState? renameFavoriteCustomFolderState;
    static ActionState? deleteFavoriteCustomFolderState;
    static ActionState? openWithoutVPNState;
    static ActionState? openVPNState;
    static ActionState? closeVPNState;
    static ActionState? editCertificates;
    static ActionState? approveState;
    static ActionState? cancelRequestState;
    static ActionState? pamVaultState;
    static ActionState? globalVaultState;
    static ActionState? viewPamDashboard;
    static ActionState? reportAnIssueState;
    static ActionState? selectConnectionVaultState;
    static ActionState? selectAndOpenState;
    static ActionState? switchToConnectionRepositoryState;
    static ActionState? imagesState;
    static ActionState? moveToAnotherGroupState;
    static ActionState? diagnosticState;
    static ActionState? profilerState;
    static ActionState? viewKeyAgentManager;
    static ActionState? viewHandbook;
    static ActionState? migrateCustomImagesState;
    static ActionState? editTemplatesState;
    static ActionState? terminalPlaybackTrpState;
    static ActionState? tlsDiagnosticsState;
    static ActionState? portGeneratorState;
    static ActionState? sshKeyGeneratorState;
    static ActionState? viewCustomFieldsState;
    static ActionState? typeClipboardState;

    /// <summary>
    /// Unseals the focused entry. Visible and Enabled both require a valid connection whose
    /// SealState is Sealed, and Enabled also requires the engine to be online, so a sealed entry
    /// seen while offline shows the action disabled. Because of the &amp;&amp; order,
    /// CurrentFocusedConnection is read only after HasValidConnection is true.
    /// </summary>
    internal static ActionState UnsealState
    {
        get
        {
            return unsealState ??= new ActionState()
            {
                Visible = (_, states) => states.HasValidConnection && states.CurrentFocusedConnection!.SealState == SealState.Sealed,
                Enabled = (_, states) => !states.Engine.IsOffline && states.HasValidConnection && states.CurrentFocusedConnection!.SealState == SealState.Sealed,
                Command = (engine, source) =>
                {
                    // Asks for confirmation with the entry name placed in the warning text; any
                    // dialog result other than Yes returns at once and leaves the entry sealed.
                    if (UIManager.ShowYesNoWarningMessage(string.Format(MsgResources.SealedEntryXIsAboutToBeUnsealedAndNotifyAllAdministratorsAreYouSureYouWantToProceed, source.CurrentConnection!.Name)) != System.Windows.Forms.DialogResult.Yes)
                    {
                        return;
                    }
                    // The view is refreshed only when UnsealEntry returns true; on false nothing
                    // is redrawn here.
                    if (ConnectionManager.UnsealEntry(engine, source.CurrentConnection))
                    {
                        UIManager.RefreshView();
                    }
                }
            };
        }
    }

    /// <summary>
    /// Shown only while offline use is allowed and the engine is online. GoOnlineState uses the
    /// same AllowOffline test with the opposite IsOffline test, so at most one of the two is
    /// visible at a time. Example: with offline allowed and IsOffline false, Go Offline shows and
    /// Go Online is hidden; once the engine is offline, the two swap.
    /// </summary>
    internal static ActionState GoOfflineState
    {
        get
        {
            return goOfflineState ??= new ActionState()
            {
                Visible = (_, states) => AllowOffline(states) == true && states.Engine.IsOffline == false,
                Enabled = (_, states) => IsNotLimitedMode(states),
                Command = (engine, _) =>
                {
                    // Only the engine is used; the source argument is ignored, and true is passed
                    // as the second argument of GoOffline.
                    OfflineManager.GoOffline(engine, true);
                }
            };
        }
    }

    /// <summary>
    /// Counterpart of GoOfflineState: visible only when offline use is allowed and the engine is
    /// already offline, and disabled in limited mode through the same IsNotLimitedMode check.
    /// </summary>
    internal static ActionState GoOnlineState
    {
        get
        {
            return goOnlineState ??= new ActionState()
            {
                Visible = (_, states) => AllowOffline(states) == true && states.Engine.IsOffline == true,
                Enabled = (_, states) => IsNotLimitedMode(states),
                Command = (engine, _) =>
                {
                    OfflineManager.GoOnline(engine);
                }
            };
        }
    }

    /// <summary>
    /// Only Command is assigned here. It records a Profile feature event named About before the
    /// about dialog is shown, so the event is logged even when the dialog is simply closed.
    /// </summary>
    internal static ActionState AboutState
    {
        get
        {
            return aboutState ??= new ActionState()
            {
                Command = (_, _) =>
                {
                    AnalyticsManager.AddFeatureEvent(FeatureType.Profile, "About", "", "");
                    ActionManager.ShowAbout();
                }
            };
        }
    }

    /// <summary>
    /// Only Command is assigned; it calls ActionManager.AddApplicationPassword without using the
    /// engine or source arguments.
    /// </summary>
    internal static ActionState AddApplicationPasswordState
    {
        get
        {
            return addApplicationPassword ??= new ActionState()
            {
                Command = (_, _) =>
                {
                    ActionManager.AddApplicationPassword();
                }
            };
        }
    }

    /// <summary>
    /// Visibility ignores the states argument and depends only on whether PamVaultManager is
    /// current, so the action is hidden for every selection while that vault is active. Enablement
    /// depends on AllowEnabled for the given states.
    /// </summary>
    internal static ActionState AdvancedSearchState
    {
        get
        {
            return advancedSearchState ??= new ActionState()
            {
                Visible = (_, _) => PamVaultManager.IsCurrent == false,
                Enabled = (_, states) => AllowEnabled(states) == true,
                Command = (engine, _) =>
                {
                    ActionManager.ShowAdvancedSearch(engine);
                }
            };
        }
    }

    /// <summary>
    /// Visible only when the data source supports multi-vault search and there is more than one
    /// place to search: two or more repositories, or private vault support. With one repository and
    /// no private vault support it stays hidden. It is disabled in limited mode and while
    /// FavoriteManager or SELROVIAConnectionManager is current.
    /// </summary>
    internal static ActionState MultiVaultAdvancedSearchState
    {
        get
        {
            return multiVaultSearchState ??= new ActionState()
            {
                Visible = (_, states) => (ConnectionManager.DataSource.SupportMultiVaultSearch == true && (RepositoryManager.Repositories.Length > 1 || PrivateConnectionManager.IsSupported(states.Engine))),
                Enabled = (_, states) => (!RegistrationManager.IsLimitedMode(states.Engine) && !FavoriteManager.IsCurrent && !SELROVIAConnectionManager.IsCurrent),
                Command = (engine, _) =>
                {
                    // Unlike AdvancedSearchState, the engine received by Command is not passed on;
                    // ShowMultiVaultAdvancedSearch takes no arguments.
                    ActionManager.ShowMultiVaultAdvancedSearch();
                }
            };
        }
    }

    /// <summary>
    /// Adds a connection. Enabled requires all four checks at once: AllowEnabledEvenOffline, an
    /// engine that is online or writable while offline, CanAdd on the selection, and the private
    /// vault credential policy for the engine. Unlike AddEntryState and AddGroupState, it does not
    /// test IsChildLegacyOrSubConnectionSelected.
    /// </summary>
    internal static ActionState AddConnectionState
    {
        get
        {
            return addConnectionState ??= new ActionState()
            {
                Visible = (_, states) => AreSessionAvailable(states),
                Enabled = (_, states) => AllowEnabledEvenOffline(states) == true && states.Engine.IsOnlineOrWritableOffline && states.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine),
                Command = (engine, source) =>
                {
                    // The three add actions share ActionManager.AddEntry and differ only in the
                    // AddConnectionType they pass: Connection here, Entry and Folder in the next
                    // two.
                    ActionManager.AddEntry(engine, source, AddConnectionType.Connection);
                }
            };
        }
    }

    /// <summary>
    /// Visible only outside an external repository, when IsAddSupported holds and the favorites
    /// vault is not the one shown. IsFavoritesVault is read without the states argument. Enabled
    /// matches AddGroupState and refuses while a child legacy or sub connection is selected.
    /// </summary>
    internal static ActionState AddEntryState
    {
        get
        {
            return addEntryState ??= new ActionState()
            {
                Visible = (_, states) => states.IsExternalRepository == false && IsAddSupported(states) == true && !IsFavoritesVault,
                Enabled = (_, states) => AllowEnabledEvenOffline(states) == true && states.Engine.IsOnlineOrWritableOffline && states.CanAdd && !states.IsChildLegacyOrSubConnectionSelected,
                Command = (engine, source) =>
                {
                    ActionManager.AddEntry(engine, source, AddConnectionType.Entry);
                }
            };
        }
    }

    /// <summary>
    /// Visibility depends only on AreFoldersAvailable, which is a different test from the
    /// AreSessionAvailable check used by AddConnectionState. The enable rule is the same as for
    /// AddEntryState.
    /// </summary>
    internal static ActionState AddGroupState
    {
        get
        {
            return addGroupState ??= new ActionState()
            {
                Visible = (_, states) => AreFoldersAvailable(states) == true,
                Enabled = (_, states) => AllowEnabledEvenOffline(states) == true && states.Engine.IsOnlineOrWritableOffline && states.CanAdd && !states.IsChildLegacyOrSubConnectionSelected,
                Command = (engine, source) =>
                {
                    ActionManager.AddEntry(engine, source, AddConnectionType.Folder);
                }
            };
        }
    }

    /// <summary>
    /// Visible only when CanApprovePam is true in the states, and no Enabled delegate is assigned
    /// here. The command passes source.CurrentConnection with the null-forgiving operator, so a
    /// current connection is expected to be set whenever the action runs.
    /// </summary>
    internal static ActionState ApproveState
    {
        get
        {
            return approveState ??= new ActionState()
            {
                Visible = (_, states) => states.CanApprovePam == true,
                Command = (engine, source) =>
                {
                    PamVaultManager.Approve(engine, source.CurrentConnection!);
                }
            };
        }
    }
}
