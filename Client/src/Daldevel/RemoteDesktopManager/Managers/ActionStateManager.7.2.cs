/*
 * Builds the action states for a group of commands: the per-provider "my account settings"
 * dialogs, exit and log viewing, document update and export, viewing or copying passwords, OTPs
 * and custom fields, support tickets, and password and master-key management. Each property fills
 * its backing field with `??=` on first access, so later reads return that same ActionState. An
 * ActionState bundles Visible and Enabled predicates, evaluated against a (source, states) pair,
 * with a Command that receives the source. The predicates combine flags on `states` with shared
 * helpers such as AllowEnabled, IsNotLimitedMode and IsActionAllowedByCheckOut. Several commands
 * re-check registration, policy or role before calling UIManager, ActionManager or
 * PamVaultManager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Shown only for enterprise data sources, and enabled when the engine is ready or offline
        /// and not in limited mode. The policy flag is not part of Enabled, so the command checks
        /// it itself.
        /// </summary>
        public static ActionState PleasantPasswordMyAccountSettingsState
        {
            get
            {
                // The `??=` builds the ActionState only while the field is null, so these lambdas
                // are created once and then reused.
                return pleasantPasswordMyAccountSettingsState ??= new ActionState
                {
                    Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,
                    Command = source =>
                    {
                        // A failed enterprise validation or the DisableMyAccountSettings policy
                        // makes the command return silently, with no message to the user.
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                        {
                            return;
                        }

                        // Unlike its sibling states, this one opens the dialog through
                        // Kernel.UIService rather than UIManager.
                        Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.PleasantPassword, EngineCurrencyManager.CurrentUIEngine);
                    }
                };
            }
        }

        /// <summary>
        /// Same Visible, Enabled and guard as the PleasantPassword state; only the
        /// MyAccountSettingsType passed to the dialog differs.
        /// </summary>
        public static ActionState PMProMyAccountSettingsState
        {
            get
            {
                return pmProMyAccountSettingsState ??= new ActionState
                {
                    Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,
                    Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                        {
                            return;
                        }

                        UIManager.ShowMyAccountSettings(MyAccountSettingsType.PMPro, EngineCurrencyManager.CurrentUIEngine);
                    }
                };
            }
        }

        /// <summary>
        /// Same gating pattern, opening the settings dialog for the SecretServer type.
        /// </summary>
        public static ActionState SecretServerMyAccountSettingsState
        {
            get
            {
                return secretServerMyAccountSettingsState ??= new ActionState
                {
                    Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,
                    Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                        {
                            return;
                        }

                        UIManager.ShowMyAccountSettings(MyAccountSettingsType.SecretServer, EngineCurrencyManager.CurrentUIEngine);
                    }
                };
            }
        }

        /// <summary>
        /// Same gating pattern, opening the settings dialog for the TeamPass type.
        /// </summary>
        public static ActionState TeamPassMyAccountSettingsState
        {
            get
            {
                return teamPassMyAccountSettingsState ??= new ActionState
                {
                    Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,
                    Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                        {
                            return;
                        }

                        UIManager.ShowMyAccountSettings(MyAccountSettingsType.TeamPass, EngineCurrencyManager.CurrentUIEngine);
                    }
                };
            }
        }

        /// <summary>
        /// Same gating pattern, opening the DaldevelPasswordHub settings dialog for the current UI
        /// engine.
        /// </summary>
        public static ActionState DaldevelPasswordHubState
        {
            get
            {
                return daldevelPasswordHubState ??= new ActionState
                {
                    Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,
                    Command = source => 
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                        {
                            return;
                        }

                        UIManager.ShowMyAccountSettings(MyAccountSettingsType.DaldevelPasswordHub, EngineCurrencyManager.CurrentUIEngine);
                    },
                };
            }
        }

        /// <summary>
        /// Same gating pattern; the personal variant differs only in its MyAccountSettingsType.
        /// </summary>
        public static ActionState DaldevelPasswordHubPersonalState
        {
            get
            {
                return daldevelPasswordHubPersonalState ??= new ActionState
                {
                    Enabled = (source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
                    Visible = (source, states) => states.Engine.DataSource.IsEnterpriseDataSource,
                    Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                        {
                            return;
                        }

                        UIManager.ShowMyAccountSettings(MyAccountSettingsType.DaldevelPasswordHubPersonal, EngineCurrencyManager.CurrentUIEngine);
                    },
                };
            }
        }

        /// <summary>
        /// Sets only Command, so visibility and enablement come from whatever ActionState does when
        /// those predicates are absent.
        /// </summary>
        public static ActionState ExitState
        {
            get
            {
                return exitState ??= new ActionState
                {
                    Command = source =>
                    {
                        ActionManager.QuitApplication(true);
                    }
                };
            }
        }

        /// <summary>
        /// Like ExitState, this supplies only a command, which opens the application logs.
        /// </summary>
        public static ActionState ViewLogState
        {
            get
            {
                return viewLogState ??= new ActionState
                {
                    Command = source =>
                    {
                        ActionManager.ApplicationLogs();
                    }
                };
            }
        }

        /// <summary>
        /// Shown for a single selected document when AllowEnabled passes, and enabled only under
        /// the further conditions below; Command is bound directly to the
        /// ActionManager.UpdateDocument method group.
        /// </summary>
        public static ActionState UpdateDocumentState
        {
            get
            {
                return updateDocumentState ??= new ActionState
                {
                    Visible = (source, states) => AllowEnabled(states) && states.IsSingle && states.IsDocument,
                    Enabled = (source, states) =>
                    {
                        // Requires edit rights and a single selection. When offline, the action
                        // must be allowed offline and the document must be openable offline. The
                        // document must not be embedded and its Filename must be non-empty, and
                        // the check-out must allow the action. For example, a visible document
                        // stored as Embedded stays disabled.
                        return AllowEnabled(states) && states.CanEdit && states.IsSingle
                            && (!states.Engine.IsOffline || (IsActionAllowedInOfflineMode(states) && OfflineManager.CanOpenDocumentInOfflineMode(states.CurrentConnection, states.Engine)))
                            && states.Connection is { Document: { DocumentDataMode: not DocumentDataMode.Embedded, Filename.Length: > 0 } }
                            && IsActionAllowedByCheckOut(states);
                    },
                    Command = ActionManager.UpdateDocument
                };
            }
        }

        /// <summary>
        /// Visible needs attachment support, a single document with a non-empty filename, and
        /// either DocumentAllowExport or an admin or vault owner.
        /// </summary>
        public static ActionState SaveDocumentAsState
        {
            get
            {
                return saveDocumentAsState ??= new ActionState
                {
                    Visible = (source, states) => states.Engine.DataSource.Attachment.IsSupported && states.IsSingle && states.IsDocument && (states.SingleConnection.DocumentAllowExport || states.Engine.IsAdminOrVaultOwner) && !string.IsNullOrEmpty(states.SingleConnection.Document.Filename),
                    Enabled = (source, states) => 
                    {
                        // True when the document is a Keeper document or the selection is
                        // credentials, and DocumentAllowExport is set; it is false when there is
                        // no connection.
                        bool AllowExportCredentialType = states.Connection is { } && (states.Connection.Document.DocumentType == DocumentConnectionType.Keeper || states.IsCredentials) && states.Connection.DocumentAllowExport;
                        // True when export is allowed for everyone or the engine's role grants
                        // AccessExportDocument on the single connection.
                        bool AllowExportFlag = states.Connection is { } && (states.Connection.Document.AllowExportForEveryone || states.Engine.Role.HasAccess(states.SingleConnection, SecurityRoleRight.AccessExportDocument));

                        // Because && binds tighter than ||, IsReady applies only to the export
                        // checks, and IsAdminOrVaultOwner bypasses both. For example, an admin
                        // with a data source that is not ready still passes the first group, but
                        // still needs a single selection and, when offline, a document that can be
                        // opened offline.
                        return (states.Engine.DataSource.IsReady 
                            && (CanExport(states) || AllowExportCredentialType || AllowExportFlag) || states.Engine.IsAdminOrVaultOwner)
                            && states.IsSingle
                            && (!states.Engine.IsOffline || OfflineManager.CanOpenDocumentInOfflineMode(states.CurrentConnection, states.Engine));
                    },
                    Command = source => 
                    {
                        // Enabled does not consult CanExecute, so the command asks the role of the
                        // current connection's engine (or the default engine) before exporting,
                        // and shows an error message if it is refused.
                        if (!EngineCurrencyManager.EngineOrDefault(source.CurrentConnection).Role.CanExecute(source.CurrentConnection))
                        {
                            UIManager.ShowErrorMessage(Properties.MsgResources.UnableToExecuteAction);
                            return;
                        }

                        // Starts the export of the current connection's document, passing true as
                        // the second argument.
                        ActionManager.ExportDocumentAs(source.CurrentConnection, true);
                    }
                };
            }
        }

        /// <summary>
        /// Hidden when a group or the root is selected. Enabled also requires the current
        /// connection type to be supported and AllowEnabledEvenOffline to pass. The command opens
        /// the entry in Preview mode.
        /// </summary>
        public static ActionState ViewState
        {
            get
            {
                return viewState ??= new ActionState
                {
                    Visible = (source, states) => (states.IsDataEntry || states.IsContact) && !states.IsGroupSelected && !states.IsRootSelected,
                    Enabled = (source, states) => (states.IsDataEntry || states.IsGroupSelected || states.IsContact) && AllowEnabledEvenOffline(states) && states.CurrentConnectionSupported,
                    Command = source => ActionManager.ExecuteEntry(source.CurrentConnection, OpenConnectionMode.Preview)
                };
            }
        }

        /// <summary>
        /// A menu group with no command of its own. It is shown when macro or script tools apply to
        /// the selection or the entry, and only for non-data-entry, non-PAM, non-global-vault
        /// selections where the Tools feature is supported.
        /// </summary>
        public static ActionState ToolsGroupState
        {
            get
            {
                return toolsGroupState ??= new ActionState
                {
                    Visible = (source, states) => (SupportMacroScriptTools(states) || SupportMacroScriptToolsEntry(states)) && !states.IsDataEntry && !states.IsPam && !IsGlobalVault(states) && states.Feature.Tools.IsSupported,
                    Enabled = (source, states) => states.CurrentConnectionSupported && AllowEnabledEvenOffline(states) && !states.IsPam,
                };
            }
        }

        /// <summary>
        /// Visible when the password can be viewed on a non-data-entry, non-OTP-credential
        /// connection, or when the PAM password can be copied. Enabled additionally needs the
        /// check-out and offline checks.
        /// </summary>
        public static ActionState ViewPasswordState
        {
            get
            {
                return viewPasswordState ??= new ActionState
                {
                    Visible = (source, states) => (CanViewPass(states) && !states.IsDataEntry && !IsOTPCredentialConnection(states)) || states.CanCopyPasswordPam,
                    Enabled = (source, states) => (CanViewPass(states) || states.CanCopyPasswordPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states),
                    Command = source =>
                    {
                        // PAM connections are handed to PamVaultManager, but nothing happens when
                        // the connection root is selected.
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection, false))
                        {
                            if (source.IsConnectionRootSelected)
                            {
                                return;
                            }

                            PamVaultManager.ViewPassword(source.CurrentConnection);
                        }
                        else
                        {
                            // For non-PAM connections, a root selection uses the global root
                            // connection; otherwise it uses the current connection, with its
                            // group.
                            Connection connection = source.IsConnectionRootSelected ?
                                RootConnectionManager.RootConnection :
                                source.CurrentConnectionWithGroup;

                            // No connection was resolved, so there is nothing to show.
                            if (connection is null)
                            {
                                return;
                            }

                            // The engine is resolved from CurrentConnection rather than from the
                            // connection chosen above, falling back to the default engine.
                            ActionManager.ViewPassword(connection, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection), true);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Visibility and enablement mirror ViewPasswordState but use the OTP checks. The PAM root
        /// guard works the same way.
        /// </summary>
        public static ActionState ViewOTPState
        {
            get
            {
                return viewOTPState ??= new ActionState
                {
                    Visible = (source, states) => CanViewOTP(states) || states.CanCopyOTPPam,
                    Enabled = (source, states) => (CanViewOTP(states) || states.CanCopyOTPPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states),
                    Command = source => 
                    {
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection, false))
                        {
                            if (source.IsConnectionRootSelected)
                            {
                                return;
                            }

                            PamVaultManager.ViewOTP(source.CurrentConnection);
                        }
                        else
                        {
                            // Non-PAM OTPs are shown for the current connection with its group,
                            // and the engine is resolved from that same connection.
                            ActionManager.ViewOTPPassword(source.CurrentConnectionWithGroup, EngineCurrencyManager.EngineOrDefault(source.CurrentConnectionWithGroup));
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Visible whenever a connection exists; enablement depends on whether a custom field can
        /// be copied.
        /// </summary>
        public static ActionState ViewCustomFieldsState
        {
            get
            {
                return viewCustomFieldsState ??= new ActionState
                {
                    Visible = (source, states) => states.HasConnection,
                    Enabled = (source, states) => ClipboardCustomFieldCanCopy(states),
                    Command = source => ActionManager.ViewCustomFields(source.CurrentConnectionWithGroup, EngineCurrencyManager.EngineOrDefault(source.CurrentConnectionWithGroup)),
                };
            }
        }

        /// <summary>
        /// Visible uses StatesCanCopyOtp, while Enabled repeats the ViewOTPState condition. The
        /// command copies instead of displaying.
        /// </summary>
        public static ActionState ClipboardOTPState
        {
            get
            {
                return clipboardOTPState ??= new ActionState
                {
                    Visible = (source, states) => StatesCanCopyOtp(states),
                    Enabled = (source, states) => (CanViewOTP(states) || states.CanCopyOTPPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states),
                    Command = source =>
                    {
                        // The PAM test uses CurrentConnection, but the copy below receives
                        // CurrentConnectionWithGroup.
                        if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection, false))
                        {
                            if (source.IsConnectionRootSelected)
                            {
                                return;
                            }

                            PamVaultManager.CopyOTP(source.CurrentConnectionWithGroup);
                        }
                        else
                        {
                            // The engine is resolved from CurrentConnection, while the copied OTP
                            // comes from CurrentConnectionWithGroup.
                            ActionManager.CopyOTP(source.CurrentConnectionWithGroup, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                        }
                    }
                };
            }
        }

        public static ActionState EmailSupportState
        {
            get
            {
                return emailSupportState ??= new ActionState
                {
                    Command = source =>
                    {
                        // The confirmation appears only when OpenTicket returns true; any other
                        // result shows nothing here.
                        if (CloudManager.OpenTicket("Ticket"))
                        {
                            UIManager.ShowMessage(Properties.MsgResources.YourTicketHasBeenSubmittedThankYou);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Visible is SupportUsers OR-ed with the same condition used for Enabled. When
        /// SupportUsers is true but, for example, the engine is offline, the item is shown but
        /// disabled.
        /// </summary>
        public static ActionState ChangePasswordState
        {
            get
            {
                return changePasswordState ??= new ActionState
                {
                    Visible = (source, states) => SupportUsers(states) || 
                        (AllowEnabled(states)
                        && states.Engine.DataSource is { IsAdvancedDataSource: true, IsLogged: true }
                        && states.Engine.DataSource.Security.IsChangePasswordAllowed
                        && !states.Engine.IsOffline
                        && IsNotReadOnlyMode(states)),
                    Enabled = (source, states) => AllowEnabled(states)
                        && states.Engine.DataSource is { IsAdvancedDataSource: true, IsLogged: true }
                        && states.Engine.DataSource.Security.IsChangePasswordAllowed
                        && !states.Engine.IsOffline
                        && IsNotReadOnlyMode(states),
                    Command = source => ActionManager.ChangePassword()
                };
            }
        }

        /// <summary>
        /// Visible null-checks DataSource before reading SupportMasterKey; enablement depends only
        /// on AllowEnabled.
        /// </summary>
        public static ActionState ChangeMasterKeyState
        {
            get
            {
                return changeMasterKeyState ??= new ActionState
                {
                    Visible = (source, states) => states.Engine.DataSource is { } && states.Engine.DataSource.SupportMasterKey,
                    Enabled = (source, states) => AllowEnabled(states),
                    Command = source => ActionManager.ChangeMasterKey(),
                };
            }
        }

        /// <summary>
        /// Shown only for SQLite data sources. The command passes ConnectionManager.DataSource, not
        /// the data source of the engine in `states`.
        /// </summary>
        public static ActionState ManagePasswordState
        {
            get
            {
                return managePasswordState ??= new ActionState
                {
                    Visible = (source, states) => states.Engine.DataSource.IsSQLite,
                    Enabled = (source, states) => AllowEnabled(states),
                    Command = source => SQLiteConnectionDataSource.ManagePassword(ConnectionManager.DataSource),
                };
            }
        }
    }
}
