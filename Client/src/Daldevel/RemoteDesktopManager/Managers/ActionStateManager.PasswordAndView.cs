/*
 * Builds cached ActionState objects for the master key, password, document export and view, OTP,
 * support ticket and macro actions. Each ActionState pairs Visible and Enabled predicates,
 * evaluated against a states snapshot, with a Command delegate that receives the engine and a
 * connection source. Every property uses ??= on its own field, so the first read creates the
 * instance and later reads return that same object. The predicates combine shared helpers of this
 * partial class, such as AllowEnabled, AllowEnabledEvenOffline and IsActionAllowedByCheckOut.
 * Several commands test for PAM connections first and route those to PamVaultManager instead of
 * ActionManager.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        /// <summary>
        /// The null test short-circuits, so SupportMasterKey is never read when the engine has no
        /// data source.
        /// </summary>
        internal static ActionState ChangeMasterKeyState => changeMasterKeyState ??= new ActionState()
        {
            Visible = (_, states) => states.Engine.DataSource != null && states.Engine.DataSource.SupportMasterKey,
            Enabled = (_, states) => AllowEnabled(states),
            Command = (engine, _) => ActionManager.ChangeMasterKey(engine)
        };


        /// <summary>
        /// The action can be visible yet disabled, because Enabled also requires a logged-in user,
        /// an online engine and a mode that is not read-only.
        /// </summary>
        internal static ActionState ChangePasswordState => changePasswordState ??= new ActionState()
        {
            Visible = (_, states) => states.Engine.DataSource != null && states.Engine.DataSource.Security.IsChangePasswordAllowed && SupportUsers(states),
            Enabled = (_, states) => AllowEnabled(states) && states.Engine.DataSource != null && states.Engine.DataSource.IsLogged && !states.Engine.IsOffline && IsNotReadOnlyMode(states),
            Command = (_, _) => ActionManager.ChangePassword()
        };

        /// <summary>
        /// The Command ignores its engine argument and hands ConnectionManager.DataSource to the
        /// SQLite password dialog, not the engine's data source.
        /// </summary>
        internal static ActionState ManagePasswordState => managePasswordState ??= new ActionState()
        {
            Visible = (_, states) => states.Engine.DataSource.IsSQLite,
            Enabled = (_, states) => AllowEnabled(states),
            Command = (engine, _) => SQLiteConnectionDataSource.ManagePassword(ConnectionManager.DataSource)
        };


        /// <summary>
        /// A PasswordHistory setting of 0 hides the action even when the role has the right,
        /// because Visible requires a value greater than 0.
        /// </summary>
        internal static ActionState ViewPasswordHistoryState => viewPasswordHistoryState ??= new ActionState()
        {
            Enabled = (_, states) => ActionManager.CanViewPasswordHistory(states.Engine, states.ConnectionWithGroup) && IsNotLimitedMode(states),
            Visible = (_, states) => states.Engine.Role.CanViewPasswordHistory(states.Connection) && states.Engine.Context.DataSourceSettings.PasswordHistory > 0,
            Command = (engine, source) =>
            {
                var connection = source.CurrentConnectionWithGroup;
                // With no connection selected the command returns quietly and shows no message.
                if (connection == null)
                {
                    return;
                }

                UIService.ShowPasswordHistory(connection, false);
            }
        };

        /// <summary>
        /// Opens on EngineCurrencyManager.CurrentUIEngine rather than the engine passed to the
        /// Command, which this lambda discards.
        /// </summary>
        internal static ActionState DaldevelPasswordHubState => daldevelPasswordHubState ??= new ActionState()
        {
            Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
            Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
            Command = (_, _) =>
            {
                // Exits without feedback when enterprise validation fails or the policy disables
                // My Account settings.
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }
                else
                {
                    UIManager.ShowMyAccountSettings(MyAccountSettingsType.DaldevelPasswordHub, EngineCurrencyManager.CurrentUIEngine);
                }
            }
        };

        /// <summary>
        /// Same gating as DaldevelPasswordHubState; only the MyAccountSettingsType passed to the
        /// settings page differs.
        /// </summary>
        internal static ActionState DaldevelPasswordHubPersonalState => daldevelPasswordHubPersonalState ??= new ActionState()
        {
            Enabled = (_, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states),
            Visible = (_, states) => states.Engine.DataSource.IsEnterpriseDataSource,
            Command = (_, _) =>
            {
                if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                {
                    return;
                }
                else
                {
                    UIManager.ShowMyAccountSettings(MyAccountSettingsType.DaldevelPasswordHubPersonal, EngineCurrencyManager.CurrentUIEngine);
                }
            }
        };

        /// <summary>
        /// No Visible or Enabled delegates are set here, so display of this action and ViewLogState
        /// rests on ActionState's defaults.
        /// </summary>
        internal static ActionState ExitState => exitState ??= new ActionState()
        {
            Command = (_, _) => ActionManager.QuitApplication()
        };

        internal static ActionState ViewLogState => viewLogState ??= new ActionState()
        {
            Command = (_, _) => ActionManager.ViewApplicationLog()
        };

        /// <summary>
        /// Visible asks only for a single selected document. Enabled adds edit rights, offline
        /// rules, storage mode and check-out state.
        /// </summary>
        internal static ActionState UpdateDocumentState => updateDocumentState ??= new ActionState()
        {
            Visible = (_, states) => AllowEnabled(states) && states.IsSingle && states.IsDocument,
            Enabled = (_, states) =>
            {
                if (AllowEnabled(states) && states.CanEdit && states.IsSingle)
                {
                    // When offline, both the offline action rule and the document's offline
                    // availability must pass.
                    if (!states.Engine.IsOffline || (IsActionAllowedInOfflineMode(states) && OfflineManager.CanOpenDocumentInOfflineMode(states.Engine, states.CurrentConnection)))
                    {
                        // Documents stored in File mode and documents with an empty filename are
                        // excluded; for the rest, check-out state decides the result.
                        if (states.Connection != null && states.Connection.Document.DocumentDataMode != DocumentDataMode.File
                        && !string.IsNullOrEmpty(states.Connection.Document.Filename))
                        {
                            return IsActionAllowedByCheckOut(states);
                        }
                    }
                }
                return false;
            },
            Command = (engine, source) => ActionManager.UpdateDocument(engine, source)
        };

        internal static ActionState SaveDocumentAsState => saveDocumentAsState ??= new ActionState()
        {
            Visible = (_, states) =>
            {
                // Admins and vault owners see this without Document.AllowExport, but an
                // attachment-capable data source and a document filename are still required.
                if (states.Engine.DataSource.Attachment.IsSupported && states.IsSingle && states.IsDocument
                && (states.SingleConnection.Document.AllowExport || states.Engine.IsAdminOrVaultOwner))
                {
                    return !string.IsNullOrEmpty(states.SingleConnection.Document.Filename);
                }
                return false;
            },
            Enabled = (_, states) =>
            {
                // The null check inside the parentheses runs before Document.AllowExport is read,
                // so a null Connection yields false rather than throwing.
                var canExport = (states.Connection != null && (states.Connection.Document.DocumentType == DocumentConnectionType.Credital || states.IsCredentials)) && states.Connection.Document.AllowExport;
                // Export counts as allowed when the document permits it or the role holds
                // ExportDocumentAs on the single selected connection.
                var exportAllowed = states.Connection != null && (states.Connection.Document.AllowExport || states.Engine.Role.HasAccess(states.SingleConnection, SecurityRoleRight.ExportDocumentAs));
                // Admins and vault owners skip the readiness and export checks but still need a
                // single selection. For example, an admin who is offline with a document that
                // cannot open offline gets false.
                if (((states.Engine.DataSource.IsReady && (CanExport(states) || canExport || exportAllowed)) || states.Engine.IsAdminOrVaultOwner)
                    && states.IsSingle && (!states.Engine.IsOffline || OfflineManager.CanOpenDocumentInOfflineMode(states.Engine, states.CurrentConnection)))
                {
                    return true;
                }
                return false;
            },
            Command = (engine, source) =>
            {
                // Even after Enabled passed, the command checks execute rights again and shows an
                // error instead of exporting when the role lacks them.
                if (!engine.Role.CanExecute(source.CurrentConnection))
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources.UnableToExecuteAction);
                    return;
                }

                ActionManager.ExportDocumentAs(engine, source.CurrentConnection);
            }
        };

        /// <summary>
        /// Enabled accepts a selected group, but Visible excludes groups and the root, so a group
        /// selection leaves the action hidden.
        /// </summary>
        internal static ActionState ViewState => viewState ??= new ActionState()
        {
            Visible = (_, states) => (states.IsDataEntry || states.IsContact) && !states.IsGroupSelected && !states.IsRootSelected,
            Enabled = (_, states) => (states.IsDataEntry || states.IsGroupSelected || states.IsContact) && AllowEnabledEvenOffline(states) && states.CurrentConnectionSupported,
            Command = (engine, source) => ActionManager.ExecuteEntry(engine, source.CurrentConnection)
        };

        /// <summary>
        /// Menu container with no Command. It shows only when macro or script tools apply, the
        /// selection is neither a data entry nor PAM, it is not a global vault, and the Tools
        /// feature is supported.
        /// </summary>
        internal static ActionState ToolsGroupState => toolsGroupState ??= new ActionState()
        {
            Visible = (_, states) => (SupportMacroScriptTools(states) || SupportMacroScriptToolsEntry(states)) && !states.IsDataEntry && !states.IsPam && !IsGlobalVault(states) && states.Feature.Tools.IsSupported,
            Enabled = (_, states) => states.CurrentConnectionSupported && AllowEnabledEvenOffline(states) && !states.IsPam
        };

        /// <summary>
        /// Visible has two routes: the ordinary view-password right on a non-data-entry,
        /// non-OTP-credential connection, or the PAM copy-password right.
        /// </summary>
        internal static ActionState ViewPasswordState => viewPasswordState ??= new ActionState()
        {
            Visible = (_, states) => (CanViewPass(states) && !states.IsDataEntry && !IsOTPCredentialConnection(states)) || (states.CanCopyPasswordPam),
            Enabled = (_, states) => (CanViewPass(states) || states.CanCopyPasswordPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states),
            Command = (engine, source) =>
            {
                // For PAM connections, a selected connection root does nothing; otherwise
                // PamVaultManager handles the plain CurrentConnection.
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    if (source.IsConnectionRootSelected)
                    {
                        return;
                    }
                    PamVaultManager.ViewPassword(engine, source.CurrentConnection);
                    return;
                }

                // Outside PAM, a selected root resolves to the engine's root connection, so its
                // password can be viewed too.
                var connection = source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup;

                if (connection == null)
                {
                    return;
                }

                ActionManager.ViewPassword(engine, connection);
            }
        };

        internal static ActionState ViewOTPState => viewOTPState ??= new ActionState()
        {
            Visible = (_, states) => CanViewOTP(states) || (states.CanCopyOTPPam),
            Enabled = (_, states) => (CanViewOTP(states) || states.CanCopyOTPPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states),
            Command = (engine, source) =>
            {
                // Unlike ViewPasswordState, the non-PAM path has no root substitution or null
                // check and passes CurrentConnectionWithGroup straight through.
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    if (source.IsConnectionRootSelected)
                    {
                        return;
                    }
                    PamVaultManager.ViewOTP(source.CurrentConnection);
                    return;
                }

                ActionManager.ViewOTPPassword(engine, source.CurrentConnectionWithGroup);
            }
        };

        internal static ActionState ViewCustomFieldsState => viewCustomFieldsState ??= new ActionState()
        {
            Visible = (_, states) => states.HasValidConnection,
            Enabled = (_, states) => ClipboardCustomFieldCanCopy(states),
            Command = (engine, source) => ActionManager.ViewCustomFields(engine, source.CurrentConnectionWithGroup)
        };

        internal static ActionState ClipboardOTPState => clipboardOTPState ??= new ActionState()
        {
            Visible = (_, states) => StatesCanCopyOtp(states),
            Enabled = (_, states) => (CanViewOTP(states) || states.CanCopyOTPPam) && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline(states),
            Command = (engine, source) =>
            {
                // PamVaultManager.CopyOTP receives CurrentConnectionWithGroup, while ViewOTPState
                // hands PAM code the plain CurrentConnection.
                if (ConnectionDefinitionManager.IsPamType(source.CurrentConnection))
                {
                    if (source.IsConnectionRootSelected)
                    {
                        return;
                    }
                    PamVaultManager.CopyOTP(engine, source.CurrentConnectionWithGroup);
                    return;
                }
                else
                {
                    // ActionManager.CopyOTP takes the connection first and the engine second, the
                    // reverse of most calls here.
                    ActionManager.CopyOTP(source.CurrentConnectionWithGroup, engine);
                }
            }
        };

        internal static ActionState EmailSupportState => emailSupportState ??= new ActionState()
        {
            Command = (engine, _) =>
            {
                // The analytics event is recorded before the ticket opens, so it is logged whether
                // or not submission succeeds.
                AnalyticsManager.AddFeatureEvent(FeatureType.DaldevelHelp, "SubmitSupportTicket");
                // The thank-you message appears only when OpenTicket returns true.
                if (CloudManager.OpenTicket("Ticket"))
                {
                    UIManager.ShowMessage(Properties.MsgResources.YourTicketHasBeenSubmittedThankYou);
                }
            }
        };

        internal static ActionState ExecuteMacroScriptState => executeMacroScriptState ??= new ActionState()
        {
            Visible = (_, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states) && CanExecute(states),
            Command = (engine, source) =>
            {
                // When FrmMain is not an IConnectionSource, ?. yields null for the comparison. If
                // the main form's current connection matches the source, the typing macro runs on
                // it directly. Otherwise the main form's connection is the target and the source
                // connection supplies the macro.
                if ((UIManager.FrmMain as IConnectionSource)?.CurrentConnection == source.CurrentConnection)
                {
                    ActionManager.ExecuteTypingMacro(engine, source.CurrentConnection, ExecuteMacroScriptMode.ExecuteMacro);
                }
                else
                {
                    ActionManager.ExecuteMacroScriptTool(engine, (UIManager.FrmMain as IConnectionSource)?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.ExecuteMacro);
                }
            }
        };

        internal static ActionState ExecuteMacroScriptInCurrentTabState => executeMacroScriptInCurrentTabState ??= new ActionState()
        {
            Visible = (_, states) => states.CanExecuteDataEntryMacro,
            Enabled = (_, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states),
            Command = (engine, source) =>
            {
                // Same dispatch as ExecuteMacroScriptState, except both paths use
                // ExecuteScripInCurrentTab mode.
                if ((UIManager.FrmMain as IConnectionSource)?.CurrentConnection == source.CurrentConnection)
                {
                    ActionManager.ExecuteTypingMacro(engine, source.CurrentConnection, ExecuteMacroScriptMode.ExecuteScripInCurrentTab);
                }
                else
                {
                    ActionManager.ExecuteMacroScriptTool(engine, (UIManager.FrmMain as IConnectionSource)?.CurrentConnection, source.CurrentConnection, ExecuteMacroScriptMode.ExecuteScripInCurrentTab);
                }
            }
        };
    }
}
