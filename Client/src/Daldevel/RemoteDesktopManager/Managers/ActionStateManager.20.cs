/*
 * Lazily builds and caches one ActionState per user-interface action, each pairing a Visible
 * predicate, an Enabled predicate and a Command delegate. Every property follows the same pattern:
 * it checks its static backing field, builds the ActionState on the first read with lambdas that
 * take a source and a states object, stores it, and returns that same instance on every later
 * read. The predicates are not run here; they read the current connection, engine, offline and
 * vault state each time they are called, so one cached instance reflects changing conditions.
 * Shared rules come from helpers such as AllowOffline, IsNotLimitedMode, AllowEnabled and
 * AllowEnabledEvenOffline.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Each field caches one ActionState for the property of matching name. It stays null until
        /// that property is first read, and none of the properties in this file resets it
        /// afterward.
        /// </summary>
        private static ActionState unsealState;
        private static ActionState goOfflineState;
        private static ActionState goOnlineState;
        private static ActionState aboutState;
        private static ActionState addConnectionState;
        private static ActionState addEntryState;
        private static ActionState addGroupState;
        private static ActionState addCredentialState;
        private static ActionState addDataEntryState;
        private static ActionState addDocumentEntryState;
        private static ActionState allConnectionState;
        private static ActionState checkVersionState;
        private static ActionState clipboardState;
        private static ActionState clipboardCustom1State;
        private static ActionState clipboardCustom2State;
        private static ActionState clipboardCustom3State;
        private static ActionState clipboardCustomField1State;
        private static ActionState clipboardCustomField2State;
        private static ActionState clipboardCustomField3State;
        private static ActionState clipboardDomainState;
        private static ActionState clipboardHostState;
        private static ActionState clipboardPasswordState;
        private static ActionState clipboardUrlState;
        private static ActionState clipboardUserNameState;
        private static ActionState clipboardUserNameAndPasswordState;
        private static ActionState clipboardCopyState;
        private static ActionState clipboardPasteState;
        private static ActionState viewConnectionHistoryState;
        private static ActionState cloneConnectionState;
        private static ActionState collapseAllState;
        private static ActionState databaseSettingsState;
        private static ActionState dataEntryOpenUrlState;
        private static ActionState dataEntryCopySerialState;
        private static ActionState deleteConnectionState;
        private static ActionState daldevelSignInState;
        private static ActionState daldevelCreateAccountState;
        private static ActionState daldevelSignOutState;
        private static ActionState daldevelEditAccountState;
        private static ActionState emailSupportState;
        private static ActionState executeMacroScriptState;
        private static ActionState executeMacroScriptInCurrentTabState;
        private static ActionState executeMacroScriptInPreviousWindowState;
        private static ActionState expandAllState;
        private static ActionState forumState;
        private static ActionState helpOnlineState;
        private static ActionState homePageState;
        private static ActionState lockApplicationState;
        private static ActionState navigateToConnection;
        private static ActionState openSessionState;
        private static ActionState openDirectSessionState;
        private static ActionState openedConnectionState;
        private static ActionState favoriteConnectionState;
        private static ActionState selroviaConnectionState;
        private static ActionState closeSessionState;
        private static ActionState openFullscreenState;
        private static ActionState openEmbeddedState;
        private static ActionState openExternalState;
        private static ActionState openFromCredentialEntry;
        private static ActionState passwordGeneratorState;
        private static ActionState personalConnectionState;
        private static ActionState propertiesState;
        private static ActionState editConnectionState;
        private static ActionState renameConnectionState;
        private static ActionState statusConnectionState;
        private static ActionState removeStatusConnectionState;
        private static ActionState lockedStatusConnectionState;
        private static ActionState disabledStatusConnectionState;
        private static ActionState warningStatusConnectionState;
        private static ActionState expiredStatusConnectionState;
        private static ActionState archivedStatusConnectionState;
        private static ActionState brokenStatusConnectionState;
        private static ActionState editStatusConnectionState;
        private static ActionState resetLayoutState;
        private static ActionState quickSearchState;
        private static ActionState showQuickConnectState;
        private static ActionState activityLogsState;
        private static ActionState broadcastCommandsState;
        private static ActionState removeFromBroadcastState;
        private static ActionState addToBroadcastState;
        private static ActionState importState;
        private static ActionState importConnectionState;
        private static ActionState importRDPState;
        private static ActionState importSessionFromOtherApplicationState;
        private static ActionState importRemminaState;
        private static ActionState importFromSSHConfigFileState;
        private static ActionState importFromAsbruState;
        private static ActionState importFromRoyalTSState;
        private static ActionState importFromRDCMState;
        private static ActionState importFromCSVState;
        private static ActionState exportState;
        private static ActionState exportSelectionState;
        private static ActionState exportRDPState;
        private static ActionState exportSelectionXmlState;
        private static ActionState exportSelectionMdState;
        private static ActionState exportAllConnectionMdState;
        private static ActionState exportAllConnectionsState;
        private static ActionState exportAllConnectionsXmlState;
        private static ActionState refreshState;
        private static ActionState logOffDataSourceState;
        private static ActionState dataSourcesState;
        private static ActionState optionsState;
        private static ActionState myAccountInfoState;
        private static ActionState myPersonalCredentialsState;
        private static ActionState myPrivilegedAccountState;
        private static ActionState networkScanState;
        private static ActionState importNetworkScanState;
        private static ActionState azureKeyVaultMyAccountSettingsState;
        private static ActionState beyondTrustPasswordSafeMyAccountSettingsState;
        private static ActionState bitwardenMyAccountSettingsState;
        private static ActionState cyberArkMyAccountSettingsState;
        private static ActionState cyberArkAimMyAccountSettingsState;
        private static ActionState dashlaneMyAccountSettingsState;
        private static ActionState dpsMyAccountSettingsState;
        private static ActionState brarovanPrivilegedAccountMyAccountSettings;
        private static ActionState googleDriveMyAccountSettingsState;
        private static ActionState hashiCorpVaultMyAccountSettingsState;
        private static ActionState kasperskyMyAccountSettingsState;
        private static ActionState keePassMyAccountSettingsState;
        private static ActionState keeperMyAccountSettingsState;
        private static ActionState onePasswordMyAccountSettingsState;
        private static ActionState passwordStateMyAccountSettingsState;
        private static ActionState pleasantPasswordMyAccountSettingsState;
        private static ActionState pmProMyAccountSettingsState;
        private static ActionState secretServerMyAccountSettingsState;
        private static ActionState teamPassMyAccountSettingsState;
        private static ActionState daldevelPasswordHubState;
        private static ActionState daldevelPasswordHubPersonalState;
        private static ActionState exitState;
        private static ActionState viewLogState;
        private static ActionState updateDocumentState;
        private static ActionState saveDocumentAsState;
        private static ActionState viewPasswordState;
        private static ActionState editRootState;
        private static ActionState databasePermissionsState;
        private static ActionState addToLocalFavoritesState;
        private static ActionState removeFromLocalFavoritesState;
        private static ActionState reportsState;
        private static ActionState administrationLogsState;
        private static ActionState viewDeletedState;
        private static ActionState backupState;
        private static ActionState backupLoginState;
        private static ActionState backupLogoutState;
        private static ActionState backupConfigurationState;
        private static ActionState backupExecuteState;
        private static ActionState backupViewHistoryState;
        private static ActionState backupRestoreState;
        private static ActionState revokeTemporaryAccess;
        private static ActionState requestTemporaryAccessState;
        private static ActionState grantTemporaryAccessState;
        private static ActionState viewState;
        private static ActionState toolsGroupState;
        private static ActionState openFromTemplateState;
        private static ActionState checkInState;
        private static ActionState checkOutState;
        private static ActionState grantCheckOutState;
        private static ActionState changeMasterKeyState;
        private static ActionState usersState;
        private static ActionState userGroupsState;
        private static ActionState licensesState;
        private static ActionState viewOTPState;
        private static ActionState clipboardOTPState;
        private static ActionState viewDocumentState;
        private static ActionState viewScriptState;
        private static ActionState createGroupShortcutState;
        private static ActionState changeSavedHostNameState;
        private static ActionState changeSavedCredentialState;
        private static ActionState resetAllSavedCredentialsState;
        private static ActionState resetAllSavedPasswordsState;
        private static ActionState batchEditMenuState;
        private static ActionState editEntriesGeneralSettingsState;
        private static ActionState editEntriesSessionTypeSettingsState;
        private static ActionState editEntriesAssetState;
        private static ActionState editEntriesUserSpecificSettingsState;
        private static ActionState changePasswordState;
        private static ActionState managePasswordState;
        /// <summary>
        /// Backs AddApplicationPasswordState further down, even though the name has no State
        /// suffix.
        /// </summary>
        private static ActionState addApplicationPassword;
        private static ActionState clearApplicationPasswordState;
        private static ActionState advancedSearchState;
        private static ActionState securityProviderState;
        private static ActionState vaultsManagementState;
        private static ActionState rsaSecurIDMyAccountSettingsState;
        private static ActionState editDataSourceMFAState;
        private static ActionState unParentState;
        private static ActionState parentState;
        private static ActionState renameFavoriteCustomFolderState;
        private static ActionState deleteFavoriteCustomFolderState;
        private static ActionState openWithoutVPNState;
        private static ActionState openVPNState;
        private static ActionState closeVPNState;
        private static ActionState editCertificates;
        private static ActionState connectState;
        private static ActionState approveState;
        private static ActionState cancelRequestState;
        private static ActionState editState;
        private static ActionState pamVaultState;
        private static ActionState globalVaultState;
        private static ActionState viewPamDashboard;
        private static ActionState reportAnIssueState;
        private static ActionState selectConnectionVaultState;
        private static ActionState selectAndOpenState;
        private static ActionState switchToConnectionRepositoryState;
        private static ActionState imagesState;
        private static ActionState moveToAnotherGroupState;
        private static ActionState diagnosticState;
        private static ActionState profilerState;
        private static ActionState viewKeyAgentManager;
        private static ActionState viewHandbook;
        private static ActionState migrateCustomImagesState;
        private static ActionState editTemplatesState;
        private static ActionState terminalPlaybackTrpState;
        private static ActionState viewConnectionRecordingState;
        private static ActionState unlockConnectionState;
        private static ActionState pendingCheckoutsState;
        private static ActionState saveAsTemplateState;
        private static ActionState addFromTemplateState;
        private static ActionState reconnectState;
        private static ActionState logOffState;
        private static ActionState pingConnectionState;
        private static ActionState continuousPingConnectionState;
        private static ActionState traceRouteConnectionState;
        private static ActionState checkIsOnlineState;
        private static ActionState editConnectionOverrideState;
        private static ActionState editConnectionLocalOverrideState;
        private static ActionState sendViaMessageState;
        private static ActionState personalPrivateKeyState;
        private static ActionState moveToVaultState;
        private static ActionState sshKeyGeneratorState;
        private static ActionState businessUnitsState;
        private static ActionState viewCustomFieldsState;

        #region Unseal

        /// <summary>
        /// Offers unsealing only for a sealed entry. Visible needs a valid connection whose
        /// SealState is Sealed. Enabled adds the check that OfflineManager is not offline, so while
        /// offline a sealed entry shows the item but it stays disabled.
        /// </summary>
        public static ActionState UnsealState
        {
            get
            {
                // On the first read the field is null and the instance is built. Every later read
                // skips the block and returns the stored object.
                if (unsealState == null)
                {
                    // The predicates test states.CurrentFocusedConnection, but the Command works
                    // on source.CurrentConnection. Because && short-circuits, SealState is only
                    // read after HasValidConnection returns true.
                    unsealState = new ActionState()
                    {
                        Visible = (source, states) => { return states.HasValidConnection && states.CurrentFocusedConnection.SealState == SealState.Sealed; },
                        Enabled = (source, states) => { return OfflineManager.IsOffline == false && states.HasValidConnection && states.CurrentFocusedConnection.SealState == SealState.Sealed; },
                        Command = (source) =>
                        {
                            // Asks the user to confirm, with the entry's name placed into the
                            // resource message. Any result other than Yes, such as No or the
                            // dialog being closed, stops the action before anything changes.
                            if (UIManager.ShowYesNoWarningMessage(string.Format(MsgResources.SealedEntryXIsAboutToBeUnsealedAndNotifyAllAdministratorsAreYouSureYouWantToProceed, source.CurrentConnection.Name)) != System.Windows.Forms.DialogResult.Yes)
                            {
                                // Returning here leaves the entry sealed and skips the refresh.
                                return;
                            }

                            // The view is refreshed only when UnsealEntry returns true. A false
                            // result leaves the displayed tree as it was.
                            if (ConnectionManager.UnsealEntry(source.CurrentConnection))
                            {
                                UIManager.RefreshView();
                            }
                        }
                    };
                }

                // Returns the cached instance, so every caller shares the same predicate and
                // command delegates.
                return unsealState;
            } 
        }
        #endregion

        /// <summary>
        /// GoOffline and GoOnline use opposite tests on states.Engine.IsOffline and the same
        /// AllowOffline gate. For a given states object, at most one of the two items is visible.
        /// Both are enabled only when IsNotLimitedMode returns true.
        /// </summary>
        public static ActionState GoOfflineState
        {
            get
            {
                if (goOfflineState == null)
                {
                    goOfflineState = new ActionState()
                    {
                        Visible = (source, states) => { return AllowOffline(states) && states.Engine.IsOffline == false; },
                        Enabled = (source, states) => { return IsNotLimitedMode(states); },
                        Command = (source) =>
                        {
                            // Takes the engine from EngineCurrencyManager.DataSourceEngine rather
                            // than from the states object the predicates looked at, and passes
                            // true as the second argument.
                            OfflineManager.GoOffline(EngineCurrencyManager.DataSourceEngine, true);
                        }
                    };
                }

                return goOfflineState;
            }
        }

        /// <summary>
        /// The counterpart of GoOfflineState. It is visible only while AllowOffline holds and the
        /// engine is already offline.
        /// </summary>
        public static ActionState GoOnlineState
        {
            get
            {
                if (goOnlineState == null)
                {
                    goOnlineState = new ActionState()
                    {
                        Visible = (source, states) => { return AllowOffline(states) && states.Engine.IsOffline; },
                        Enabled = (source, states) => { return IsNotLimitedMode(states);  },
                        Command = (source) =>
                        {
                            // Calls GoOnline with no arguments, unlike GoOffline, which is given
                            // an engine.
                            OfflineManager.GoOnline();
                        }
                    };
                }

                return goOnlineState;
            }
        }
        #region ViewAbout

        /// <summary>
        /// Only Command is set. Visible and Enabled keep whatever value ActionState has when they
        /// are not assigned, so no state is checked before the about dialog is shown.
        /// </summary>
        public static ActionState AboutState
        {
            get
            {
                if (aboutState == null)
                {
                    aboutState = new ActionState()
                    {
                        Command = (source) => { UIManager.ShowAbout(); }
                    };
                }

                return aboutState;
            }
        }
        #endregion
        #region AddApplicationPassword

        /// <summary>
        /// Like AboutState, this sets only Command, so no predicate here limits when the item can
        /// be shown or used.
        /// </summary>
        public static ActionState AddApplicationPasswordState
        {
            get
            {
                if (addApplicationPassword == null)
                {
                    addApplicationPassword = new ActionState()
                    {
                        Command = (source) =>
                        {
                            // Passes no source or selection. ActionManager handles the whole
                            // operation.
                            ActionManager.AddApplicationPassword();
                        }
                    };
                }

                return addApplicationPassword;
            }
        }
        #endregion

        #region AdvancedSearch

        /// <summary>
        /// Visibility ignores both arguments and depends only on PamVaultManager.IsCurrent, so the
        /// item is hidden whenever the PAM vault is the current one, whatever is selected.
        /// </summary>
        public static ActionState AdvancedSearchState
        {
            get
            {
                if (advancedSearchState == null)
                {
                    // Enabled is decided entirely by the shared AllowEnabled helper. Unlike the
                    // add actions, it does not use the even-offline variant.
                    advancedSearchState = new ActionState()
                    {
                        Visible = (source, states) => { return PamVaultManager.IsCurrent == false; },
                        Enabled = (source, states) => { return AllowEnabled(states); },
                        Command = (source) =>
                        {
                            ActionManager.ShowAdvancedSearch();
                        }
                    };
                }

                return advancedSearchState;
            }
        }
        #endregion
        #region AddConnection

        /// <summary>
        /// Adds a session entry. Enabled is a chain of four checks joined by &amp;&amp; and
        /// evaluated left to right. If any check is false, the later ones are not evaluated. For
        /// example, with CanAdd false the private vault policy is never consulted.
        /// </summary>
        public static ActionState AddConnectionState
        {
            get
            {
                if (addConnectionState == null)
                {
                    // In addition to the checks that AddEntryState and AddGroupState share, this
                    // item requires the private vault credential policy for states.Engine. It does
                    // not test IsChildLegacyOrSubConnectionSelected, which those two do.
                    addConnectionState = new ActionState()
                    {
                        Visible = (source, states) => { return AreSessionAvailable(states); },
                        Enabled = (source, states) => { return AllowEnabledEvenOffline(states) && states.Engine.DefaultEngine.IsOnlineOrWritableOffline && states.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine); },
                        Command = (source) =>
                        {
                            // AddConnectionType.Session sets which kind of entry
                            // ActionManager.AddEntry creates. The sibling actions call the same
                            // method and pass Connection, Group or Credential instead.
                            ActionManager.AddEntry(source, AddConnectionType.Session);
                        }
                    };
                }

                return addConnectionState;
            }
        }
        #endregion

        #region AddEntry

        /// <summary>
        /// Visible requires three things: the repository is not external, IsAddSupported returns
        /// true, and the current vault is not the favorites vault. If any one fails, the item is
        /// hidden even when adding would otherwise be allowed.
        /// </summary>
        public static ActionState AddEntryState
        {
            get
            {
                if (addEntryState == null)
                {
                    // Enabled is the same expression as AddGroupState's. It refuses to add when a
                    // child legacy entry or a sub-connection is selected.
                    addEntryState = new ActionState()
                    {
                        Visible = (source, states) => { return !states.IsExternalRepository && IsAddSupported(states) && !IsFavoritesVault; },
                        Enabled = (source, states) => { return AllowEnabledEvenOffline(states) && states.Engine.DefaultEngine.IsOnlineOrWritableOffline && states.CanAdd && !states.IsChildLegacyOrSubConnectionSelected; },
                        Command = (source) => { ActionManager.AddEntry(source, AddConnectionType.Connection); }
                    };
                }

                return addEntryState;
            }
        }

        #endregion

        #region AddGroup

        /// <summary>
        /// Adds a group. Visibility is decided only by AreFoldersAvailable, while the enabling
        /// rules match AddEntryState's.
        /// </summary>
        public static ActionState AddGroupState
        {
            get
            {
                if (addGroupState == null)
                {
                    // If the group and entry enabling rules are meant to stay the same, a change
                    // to one of these expressions must also be made in the other.
                    addGroupState = new ActionState()
                    {
                        Visible = (source, states) => { return AreFoldersAvailable(states); },
                        Enabled = (source, states) => { return AllowEnabledEvenOffline(states) && states.Engine.DefaultEngine.IsOnlineOrWritableOffline && states.CanAdd && !states.IsChildLegacyOrSubConnectionSelected; },
                        Command = (source) => { ActionManager.AddEntry(source, AddConnectionType.Group); }
                    };
                }

                return addGroupState;
            }
        }

        #endregion
        #region Approve

        /// <summary>
        /// Only Visible and Command are set. The item appears when states.CanApprovePam is true,
        /// and its command approves source.CurrentConnection through PamVaultManager.
        /// </summary>
        public static ActionState ApproveState
        {
            get
            {
                if (approveState == null)
                {
                    approveState = new ActionState()
                    {
                        Visible = (source, states) => { return states.CanApprovePam; },
                        Command = (source) => { PamVaultManager.Approve(source.CurrentConnection); },
                    };
                }

                return approveState;
            }
        }
        #endregion

        #region NavigateToConnection

        /// <summary>
        /// Jumps from a shortcut entry to the entry it points at. Visible limits the item to
        /// shortcut types through IsShortcutType.
        /// </summary>
        public static ActionState NavigateToConnection
        {
            get
            {
                if (navigateToConnection == null)
                {
                    // The Command reads CurrentConnection.Shortcut.SourceID without a null check.
                    // It therefore relies on being invoked only for an entry whose Shortcut is
                    // set, which is the case that the Visible predicate lets through.
                    navigateToConnection = new ActionState()
                    {
                        Visible = (source, states) => { return IsShortcutType(states); },
                        Command = (source) => { ActionManager.SelectConnection(source.CurrentConnection.Shortcut.SourceID); }
                    };
                }

                return navigateToConnection;
            }
        }

        #endregion
        #region CheckVersion

        /// <summary>
        /// Starts an update check from the menu. The false argument sets CheckForUpdate's mode, and
        /// this item always passes that same value.
        /// </summary>
        public static ActionState CheckVersionState
        {
            get
            {
                if (checkVersionState == null)
                {
                    checkVersionState = new ActionState()
                    {
                        Command = (source) => { ActionManager.CheckForUpdate(false); }
                    };
                }

                return checkVersionState;
            }
        }
        #endregion

        #region ClearApplicationPassword
        /// <summary>
        /// Shows the clear command only when an account username and an application password are
        /// both stored. string.IsNullOrWhiteSpace treats null, empty and whitespace-only values as
        /// missing. For example, a username of "a" with a password of "   " hides the item.
        /// </summary>
        public static ActionState ClearApplicationPasswordState
        {
            get
            {
                if (clearApplicationPasswordState == null)
                {
                    // No Enabled predicate is set, so once the item is visible, nothing here gates
                    // its use.
                    clearApplicationPasswordState = new ActionState()
                    {
                        Visible = (source, states) => { return (string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername) == false && string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountApplicationPassword) == false); },
                        Command = (source) => { ActionManager.ClearApplicationPasswordState(); }
                    };
                }

                return clearApplicationPasswordState;
            }
        }

        #endregion

        #region AddCredential

        /// <summary>
        /// Visible follows AreCredentialsAvailable, so this item shows only when that
        /// helper returns true. Enabled omits the child-selection and private-vault checks used by
        /// the other add actions.
        /// </summary>
        public static ActionState AddCredentialState
        {
            get
            {
                // The same first-read pattern as the other properties: the first call builds the
                // instance and later calls reuse it.
                if (addCredentialState == null)
                {
                    // Passes AddConnectionType.Credential to the shared AddEntry path used by the
                    // session, entry and group add actions.
                    addCredentialState = new ActionState()
                    {
                        Visible = (source, states) => { return AreCredentialsAvailable(states); },
                        Enabled = (source, states) => { return AllowEnabledEvenOffline(states) && states.Engine.DefaultEngine.IsOnlineOrWritableOffline && states.CanAdd; },
                        Command = (source) => { ActionManager.AddEntry(source, AddConnectionType.Credential); }
                    };
                }

                // Returns the single cached instance that every caller shares.
                return addCredentialState;
            }
        }

        #endregion
    }
}
