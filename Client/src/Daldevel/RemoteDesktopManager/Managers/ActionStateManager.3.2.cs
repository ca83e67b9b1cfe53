namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Manages action states for various UI actions within the application.
/// Provides centralized logic for determining visibility, enabled state, and command execution for actions such as clipboard copy, database settings, and user management.
/// </summary>
public static partial class ActionStateManager
{
    /// <summary>
    /// Gets the ActionState for copying connection information to the clipboard.
    /// Defines visibility, enabled state, and command execution for clipboard copy actions.
    /// </summary>
    public static Client.Views.Controls.ActionState ClipboardCopyState => clipboardCopyState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => !states.IsPam,
        Enabled = (_, states) => CanExport(states) && CanExportSelectedEntry(states) && ConnectionStateManager.IsActionAllowedByCheckOut(states.CurrentConnections, states.CurrentConnection, states.IsGroupSelected, states.IsRootSelected, states.Engine) && IsNotLimitedMode(states),
        Command = source =>
{
    // The selection includes groups, so copying a folder takes its children with it.
    var connections = source.CurrentConnectionsWithGroups;

    if (connections.Length == 0)
    {
        return;
    }

    UIManager.ShowWaitProgress($"{MsgResources.Copying}...");

    try
    {
        var notCopiableConnections = new List<(Business.Connection, SecurityRoleRight)>();
        var copiableConnections = new List<Business.Connection>();

        // The checks run in a fixed order and each blocked entry is listed under the first right
        // it lacks: view password, then view sensitive information, then edit. An entry that lacks
        // several rights is reported only once.
        foreach (var connection in connections)
        {
            if (!ActionManager.CanViewPassword(connection, EngineCurrencyManager.EngineOrDefault(connection)))
            {
                // Blocked entries are cloned with their ids and children. The clone serves only to
                // build the name list shown in the result window; copiable entries are cloned too,
                // so the copy never changes the stored objects.
                notCopiableConnections.Add((connection.Clone(copyId: true, copyChildren: true), SecurityRoleRight.CanViewPassword));
            }
            else if (!EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection))
            {
                notCopiableConnections.Add((connection.Clone(copyId: true, copyChildren: true), SecurityRoleRight.CanViewSensitiveInformation));
            }
            else if (!EngineCurrencyManager.EngineOrDefault(connection).Security.EnableEdit(connection))
            {
                notCopiableConnections.Add((connection.Clone(copyId: true, copyChildren: true), SecurityRoleRight.CanEdit));
            }
            else
            {
                copiableConnections.Add(connection.Clone(copyId: true, copyChildren: true));
            }
        }

        // Empty input returns quietly before any progress is shown. If entries were selected but
        // every one is blocked, the user gets a permissions message instead of an empty copy.
        if (copiableConnections.Count == 0)
        {
            UIManager.ShowMessage(MsgResources.ThereIsNothingToCopyToTheClipboardMakeSureYouHaveTheAppropriatePermissionsToPerformThisActionOrContactYourAdministrator);
            return;
        }

        // When only some entries can be copied, the user must answer Yes before the copiable ones
        // are copied. Any other answer cancels the whole copy.
        if (notCopiableConnections.Count > 0)
        {
            // Each blocked entry is listed on its own line as its full name followed by the
            // missing right, for example "Folder\Server (Can view password)".
            var notCopiableStr = string.Join("\r\n", notCopiableConnections.Select(c => $"{c.Item1.GetNameFull()} ({LocalizationManager.GetEnumText(c.Item2)})"));

            using var notCopiableWindow = new Windows.Result.GenericResultWindow(ImageResources.RibbonClipboardLarge, UIResources.lblClipboard, MsgResources.TheFollowingEntriesAreUnableToBeCopiedDueToALackOfPermissionsDoYouWantToContinue, copiableConnections.Count, notCopiableConnections.Count, notCopiableStr);

            if (notCopiableWindow.Run() != AdsResponse.Yes)
            {
                return;
            }
        }

        foreach (Business.Connection connection in copiableConnections)
        {
            // Entries that passed the view-password check can still be barred from revealing it.
            // Their credentials are cleared on the cloned copy before sensitive
            // values are resolved, so nothing that cannot be revealed is put on the clipboard.
            if (!EngineCurrencyManager.EngineOrDefault(connection).Security.AllowRevealPassword(connection))
            {
                connection.ClearCredential();
            }
        }

        // This step resolves only the entries that passed every permission check, after the
        // credentials that cannot be revealed have been cleared.
        ActionManager.ResolveSensitivesAndPasswords(copiableConnections);

        var initialParams = OptionManager.Options.CopyOptionParameters;
        using var window = new Windows.CopyOptionsWindow(copiableConnections.ToArray());

        // The wait indicator is hidden before the options dialog opens so the dialog can take
        // input. It is shown again just before the copy, and the finally block hides it on every
        // path out, including the early returns.
        UIManager.HideWaitProgress();

        if (!initialParams.DontShowAgain && window.Run() != AdsResponse.Ok)
        {
            return;
        }

        UIManager.ShowWaitProgress($"{MsgResources.Copying}...");

        // Each entry is logged as copied only once the user has confirmed the copy.
        copiableConnections.ForEach(LogManager.LogConnectionCopied);

        ClipboardManager.Copy(items: copiableConnections.ToArray(), parameters: window.CopyParameters);
    }
    finally
    {
        UIManager.HideWaitProgress();
    }
}
    };

    /// <summary>
    /// Gets the ActionState for cloning the selected connection.
    /// Determines if the clone action should be available, enabled, and what command to run when invoked.
    /// </summary>
    public static Client.Views.Controls.ActionState CloneConnectionState => cloneConnectionState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => !states.IsRootSelected && states.ConnectionWithGroup != null && states.CanAdd && states.CanEdit && !states.HasCrossDepartmentGroup && states.IsTypeAvailable && !states.IsSealed,
        Enabled = (_, states) => IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states) && !states.IsPam,
        Command = ActionManager.DuplicateConnection
    };

    /// <summary>
    /// Gets the ActionState for connecting to a PAM (Privileged Access Management) connection.
    /// </summary>
    public static Client.Views.Controls.ActionState ConnectState => connectState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => states.CanConnectPam,
        Command = source => PamVaultManager.Connect(source.CurrentConnection)
    };

    /// <summary>
    /// Gets the ActionState for opening the database (data source) settings dialog.
    /// </summary>
    public static Client.Views.Controls.ActionState DatabaseSettingsState => databaseSettingsState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => SupportDataSourceSettings(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanManageDataSourceSettings),
        Enabled = (_, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
        Command = source => ActionManager.DataSourceSystemSettings(EngineCurrencyManager.EngineOrDefault(source.CurrentConnection))
    };

    /// <summary>
    /// Gets the ActionState for opening the URL of a data entry or password list connection.
    /// </summary>
    public static Client.Views.Controls.ActionState DataEntryOpenUrlState => dataEntryOpenUrlState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => states.CanOpenUrl || IsPasswordList(states),
        Enabled = (_, states) =>
        {
            // Password lists skip the URL test, so they can be enabled with an empty Url. Data
            // entries need exactly one selected entry with a non-empty Url.
            if ((states.IsDataEntry || IsPasswordList(states)) &&
                states.IsSingle &&
                (!string.IsNullOrEmpty(states.SingleConnection.DataEntry.Url) || IsPasswordList(states)) &&
                IsActionAllowedByCheckOut(states) &&
                AllowEnabledEvenOffline(states))
            {
                // The checkout rules must allow the action and also be fulfilled. The second check
                // runs only after every cheaper condition has passed.
                return ConnectionStateManager.IsRequiredCheckOutFulfilled(states.CurrentConnections, states.CurrentConnection, states.IsGroupSelected, states.Engine);
            }
                
            return false;
        },
        Command = source =>
        {
            var connection = source.CurrentConnection;
            // Enabled requires a single selection, but the command can still run with no current
            // connection; in that case it does nothing.
            if (connection == null)
            {
                return;
            }
            if (EngineCurrencyManager.EngineOrDefault(connection).Role.CanExecute(connection))
            {
                // Entries whose display mode resolves to Web open embedded. All others open in the
                // default mode. A user without execute rights gets an error instead.
                if (DataEntryConnectionTypeService.GetDataEntryDisplayMode(connection.DisplayMode) == ConnectionDisplayMode.Web)
                    ActionManager.ExecuteEntry(connection, OpenConnectionMode.Embedded);
                else
                {
                    ActionManager.ExecuteEntry(connection, OpenConnectionMode.Default);
                }
            }
            else
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
            }
        }
    };

    /// <summary>
    /// Gets the ActionState for copying the serial number of a data entry connection.
    /// </summary>
    public static Client.Views.Controls.ActionState DataEntryCopySerialState => dataEntryCopySerialState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => states.CanCopySerial && AllowEnabledEvenOffline(states),
        Command = source => ActionManager.CopySerial(source.CurrentConnectionWithGroup)
    };

    /// <summary>
    /// Gets the ActionState for managing data source (database) permissions.
    /// </summary>
    public static Client.Views.Controls.ActionState DatabasePermissionsState => databasePermissionsState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => SupportSecurity(states) && states.Engine.Context.IsAdministrator && states.Engine.DataSource.Security.IsDataSourcePermissionsSupported,
        Enabled = (_, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
        Command = _ => ActionManager.DataSourceSystemPermissions()
    };

    /// <summary>
    /// Gets the ActionState for creating a new RDM cloud account.
    /// </summary>
    public static Client.Views.Controls.ActionState DaldevelCreateAccountState => daldevelCreateAccountState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => !CloudManager.IsLogged,
        Command = _ => ActionManager.CreateRDMOAccount()
    };

    /// <summary>
    /// Gets the ActionState for signing in to an RDM cloud account.
    /// </summary>
    public static Client.Views.Controls.ActionState DaldevelSignInState => daldevelSignInState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => !CloudManager.IsLogged,
        Command = _ =>
        {
            try
            {
                // This flag stays set only while sign-in runs. The finally block clears it on
                // success, failure, cancellation or any other exception, so it never outlives this
                // call.
                CloudManager.DisableGoOfflineFromLucidLogin = true;
                if (!ActionManager.SignInRDMOAccount(false))
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
                }
            }
            catch (Business.UserCancelConnectionException)
            {
                // The user cancelled the sign-in.
            }
            finally
            {
                CloudManager.DisableGoOfflineFromLucidLogin = false;
            }
        }
    };
    
    /// <summary>
    /// Gets the ActionState for signing out of an RDM cloud account.
    /// </summary>
    public static Client.Views.Controls.ActionState DaldevelSignOutState => daldevelSignOutState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => CloudManager.IsLogged,
        Command = _ => ActionManager.SignOutRDMOAccount()
    };

    /// <summary>
    /// Gets the ActionState for editing an RDM cloud account.
    /// </summary>
    public static Client.Views.Controls.ActionState DaldevelEditAccountState => daldevelEditAccountState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => CloudManager.IsLogged,
        Command = _ => ActionManager.EditRDMOAccount()
    };

    /// <summary>
    /// Gets the ActionState for opening the forum.
    /// </summary>
    public static Client.Views.Controls.ActionState ForumState => forumState ??= new Client.Views.Controls.ActionState
    {
        Command = _ => ActionManager.ShowForum()
    };

    /// <summary>
    /// Gets the ActionState for opening the online help resource.
    /// </summary>
    public static Client.Views.Controls.ActionState HelpOnlineState => helpOnlineState ??= new Client.Views.Controls.ActionState
    {
        Command = _ => ActionManager.ShowHelp()
    };

    /// <summary>
    /// Gets the ActionState for opening the home page resource.
    /// </summary>
    public static Client.Views.Controls.ActionState HomePageState => homePageState ??= new Client.Views.Controls.ActionState
    {
        Command = _ => ActionManager.ShowHome()
    };

    /// <summary>
    /// Gets the ActionState for showing opened connections in tab.
    /// </summary>
    public static Client.Views.Controls.ActionState OpenedConnectionState => openedConnectionState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabOpenedConnections && !ShowOnlySharedVault(states),
        Command = _ => UIManager.ViewMode = ViewMode.Opened
    };
    
    /// <summary>
    /// Gets the ActionState for deleting the selected connection.
    /// Determines if the delete action should be available, enabled, and what command to run when invoked.
    /// </summary>
    public static Client.Views.Controls.ActionState DeleteConnectionState => deleteConnectionState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => (!states.IsPam || states.Engine.DataSource.Pam.IsDeleteSupported) && states.Feature.Delete.IsSupported && !IsFavoritesVault,
        Enabled = (source, states) => AllowEnabledEvenOffline(states) &&
                                 !IsFavoritesVault &&
                                 (states.CurrentConnections.Length > 0 || source.CurrentGroupConnection != null) &&
                                 states.Engine.Security.EnableDelete(states.ConnectionWithGroup) &&
                                 !states.Engine.IsReadOnly &&
                                 !states.HasCrossDepartmentGroup &&
                                 (!ConnectionStateManager.ContainsCheckedOutByOtherUser(states.CurrentConnections, states.Engine) ||
                                  states.IsGroupSelected ||
                                  states.IsRootSelected) &&
                                 IsActionAllowedByCheckOut(states),
        Command = ActionManager.DeleteConnections
    };

    /// <summary>
    /// Gets the ActionState for managing data source users.
    /// </summary>
    public static Client.Views.Controls.ActionState UsersState => usersState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => SupportUsers(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanManageUsers),
        Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
        Command = _ => ActionManager.UsersManagement()
    };

    /// <summary>
    /// Gets the ActionState for managing data source user groups.
    /// </summary>
    public static Client.Views.Controls.ActionState UserGroupsState => userGroupsState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => SupportRoles(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanManageRoles),
        Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
        Command = _ => ActionManager.UserGroupsManagement()
    };

    /// <summary>
    /// Gets the ActionState for managing licenses
    /// </summary>
    public static Client.Views.Controls.ActionState LicensesState => licensesState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => RegistrationManager.CanShowLicenses(states.Engine),
        Enabled = (_, states) => IsNotReadOnlyMode(states) && !RepositoryManager.IsLocked,
        Command = _ => ActionManager.ManageLicenses()
    };

    /// <summary>
    /// Gets the ActionState for managing vaults (repositories) on the data source.
    /// </summary>
    public static Client.Views.Controls.ActionState VaultsManagementState => vaultsManagementState ??= new Client.Views.Controls.ActionState
    {
        Visible = (_, states) => SupportRepository(states) && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.CanManageVaultsRepositories) && states.Engine.DataSource != null && states.Engine.DataSource.Security.IsRepositoryManagementSupported,
        Enabled = (_, states) => AllowEnabled(states) && SupportSecurity(states) && IsNotReadOnlyMode(states),
        Command = _ => ActionManager.VaultsManagement()
    };

    /// <summary>
    /// Gets the ActionState for editing a connection.
    /// </summary>
    public static Client.Views.Controls.ActionState EditState => editState ??= new Client.Views.Controls.ActionState
    {
        Visible = (source, states) => IsEditSupported(states) && !IsFavoriteFolder(source),
        Enabled = (_, states) =>
        {
            // This repeats IsEditSupported from Visible so the action stays disabled even when it
            // is shown by another path. Vault lock, limited mode and the engine's read-only state
            // each disable it on their own.
            return !RepositoryManager.IsLocked && IsNotLimitedMode(states) && !states.Engine.IsReadOnly && IsEditSupported(states);
        }
    };
}
