/*
 * Builds, on first read, the action definitions behind commands for macros, tree expand and
 * collapse, locking, quick search and quick connect, logs, terminal broadcast, properties,
 * favorites, temporary access and backup login, then returns the same instance on every later
 * read. Each ActionState pairs Visible and Enabled predicates, evaluated against a source and a
 * states object, with a Command delegate that receives the engine and the source. The predicates
 * combine engine flags, options and policy with helpers of this partial class such as AllowEnabled
 * and IsNotLimitedMode. Some definitions set no Enabled predicate or no Command.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Avalonia.Controls;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
	internal static partial class ActionStateManager
	{
		// **************************************************************************************************

		private static ActionState? executeMacroScriptInPreviousWindowState;
		internal static ActionState ExecuteMacroScriptInPreviousWindowState
		{
			get
			{
				return executeMacroScriptInPreviousWindowState ?? (executeMacroScriptInPreviousWindowState = new ActionState()
				{
					Visible = (source, states) => states.CanExecuteDataEntryMacro,
					Enabled = (source, states) => states.CanExecuteDataEntryMacro && AllowEnabledEvenOffline(states),
					Command = (engine, source) =>
					{
						var mainForm = UIManager.FrmMain;

						// When FrmMain is null, the left side is null, so this branch is taken
						// only if the source's current connection is also null. Otherwise the else
						// branch runs and passes null as the main form's connection.
						if (mainForm?.CurrentConnection == source.CurrentConnection)
						{
							// The source's connection is the one showing in the main form, so the
							// typing macro runs directly against it.
							ActionManager.ExecuteTypingMacro(engine, source.CurrentConnection, ExecuteMacroScriptMode.UI);
						}
						else
						{
							// The two connections differ here, so the macro tool gets the main
							// form's connection first and the source's connection second.
							ActionManager.ExecuteMacroScriptTool(engine, (mainForm != null ? mainForm.CurrentConnection : null), source.CurrentConnection, ExecuteMacroScriptMode.UI, false, false);
						}
					}
				});
			}
		}

		private static ActionState? passwordAnalyzerState;
		internal static ActionState PasswordAnalyzerState
		{
			get
			{
				// Visible and Enabled use the same test, so the item is never shown in a disabled
				// state.
				return passwordAnalyzerState ?? (passwordAnalyzerState = new ActionState()
				{
					Visible = (source, states) => states.Engine.IsAdminOrVaultOwner && IsNotReadOnlyMode(states) && !states.Engine.IsVaultLocked,
					Enabled = (source, states) => states.Engine.IsAdminOrVaultOwner && IsNotReadOnlyMode(states) && !states.Engine.IsVaultLocked,
					Command = (engine, source) =>
					{
						ActionManager.ShowPasswordAnalyzer(engine);
					}
				});
			}
		}

		private static ActionState? expandAllState;
		internal static ActionState ExpandAllState
		{
			get
			{
				// Visibility depends on the source being a tree or on a private engine. Enabling
				// depends only on engine state, limited mode and the vault lock.
				return expandAllState ?? (expandAllState = new ActionState()
				{
					Visible = ((source, states) => IsTreeSource(source) || states.Engine.IsPrivate),
					Enabled = ((source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked),
					Command = (engine, source) =>
					{
						// This acts on the main form's tree source, not on the source passed in,
						// and the cast assumes FrmMain is not null.
						ActionManager.ExpandAll(((IMainForm)UIManager.FrmMain).TreeSource);
					}
				});
			}
		}

		private static ActionState? collapseAllState;
		internal static ActionState CollapseAllState
		{
			get
			{
				return collapseAllState ?? (collapseAllState = new ActionState()
				{
					Visible = ((source, states) => IsTreeSource(source) || states.Engine.IsPrivate),
					Enabled = ((source, states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked),
					Command = (engine, source) =>
					{
						ActionManager.CollapseAll(((IMainForm)UIManager.FrmMain).TreeSource);
					}
				});
			}
		}

		private static ActionState? lockApplicationState;
		internal static ActionState LockApplicationState
		{
			get
			{
				// Only Visible is set, and it is driven by a single option.
				return lockApplicationState ?? (lockApplicationState = new ActionState()
				{
					Visible = (source, states) => !OptionManager.Options.DisableLockFileMenu,
					Command = (engine, source) =>
					{
						LockService.Lock(true, false);
					}
				});
			}
		}

		private static ActionState? quickSearchState;
		internal static ActionState QuickSearchState
		{
			get
			{
				// The item is hidden whenever a PAM vault is current, even if the data source
				// supports the view menu.
				return quickSearchState ?? (quickSearchState = new ActionState()
				{
					Visible = (source, states) => (states.Engine.DataSource.Feature.ViewMenu.IsSupported) && !PamVaultManager.IsCurrent,
					Enabled = (source, states) => AllowEnabled(states),
					Command = (engine, source) => { ActionManager.ShowQuickSearch(engine); }
				});
			}
		}

		private static ActionState? showQuickConnectState;
		internal static ActionState ShowQuickConnectState
		{
			get
			{
				// Three separate switches gate visibility: the data source feature, the data
				// source setting and the policy. Any one of them hides the item.
				return showQuickConnectState ?? (showQuickConnectState = new ActionState()
				{
					Visible = (source, states) => (states.Engine.DataSource.Feature.QuickConnect.IsSupported) && !states.Engine.DataSourceSettings.DisableQuickConnect && !PolicyManager.Policy.DisableQuickConnect,
					Enabled = (source, states) => !states.Engine.IsNoneRepository && IsNotLimitedMode(states) && !states.Engine.IsVaultLocked,
					Command = (engine, source) =>
					{
						// The feature event is recorded before the dialog is shown, whatever
						// happens after that.
						AnalyticsManager.AddFeatureEvent(FeatureType.QuickConnect);
						ActionManager.ShowQuickConnect();
					}
				});
			}
		}

		private static ActionState? activityLogsState;
		internal static ActionState ActivityLogsState
		{
			get
			{
				// Offline mode hides the item, but Enabled does not check offline status.
				// Visibility is therefore the stricter of the two tests.
				return activityLogsState ?? (activityLogsState = new ActionState()
				{
					Visible = (source, states) => IsGlobalLogEnabled(states) && !states.Engine.IsOffline,
					Enabled = (source, states) => IsGlobalLogEnabled(states),
					Command = (engine, source) =>
					{
						ActionManager.ViewLogGlobal();
					}
				});
			}
		}

		private static ActionState? addToBroadcastState;
		internal static ActionState AddToBroadcastState
		{
			get
			{
				// This test is the inverse of the remove action's test for the same embedded view.
				// While ConnectionManager is ready, only one of the two can be visible.
				return addToBroadcastState ?? (addToBroadcastState = new ActionState()
				{
					Visible = ((source, states) => ConnectionManager.IsReady && !TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView)),
					Enabled = ((source, states) => ConnectionManager.IsReady && !TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView)),
					Command = (engine, source) =>
					{
						TerminalBroadcastManager.StartBroadcasting(EmbeddedViewManager.CurrentEmbeddedView, true);
					}
				});
			}
		}

		private static ActionState? broadcastCommandsState;
		internal static ActionState BroadcastCommandsState
		{
			get
			{
				// Visible only needs the connection manager to be ready. Enabled also requires
				// CanBroadcast for the source's connection, yet the command opens the management
				// window without using the source.
				return broadcastCommandsState ?? (broadcastCommandsState = new ActionState()
				{
					Visible = ((source, states) => ConnectionManager.IsReady),
					Enabled = ((source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.CanBroadcast(source.CurrentConnection)),
					Command = (engine, source) =>
					{
						TerminalBroadcastManager.ShowManageBroadcastWindow();
					}
				});
			}
		}

		private static ActionState? removeFromBroadcastState;
		internal static ActionState RemoveFromBroadcastState
		{
			get
			{
				// This matches the add action's condition with IsBroadcasting negated, so the two
				// items swap as broadcasting starts and stops.
				return removeFromBroadcastState ?? (removeFromBroadcastState = new ActionState()
				{
					Visible = ((source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView)),
					Enabled = ((source, states) => ConnectionManager.IsReady && TerminalBroadcastManager.IsBroadcasting(EmbeddedViewManager.CurrentEmbeddedView)),
					Command = (engine, source) =>
					{ 
						TerminalBroadcastManager.StopBroadcasting(EmbeddedViewManager.CurrentEmbeddedView, true);
					}
				});
			}
		}

		private static ActionState? propertiesState;
		internal static ActionState PropertiesState
		{
			get
			{
				// An item of PAM type passes only when the data source's PAM supports editing.
				// Anything else passes that last clause at once, for example IsPam false gives
				// true no matter what IsEditSupported is.
				return propertiesState ?? (propertiesState = new ActionState()
				{
					Visible = ((source, states) => !states.IsExternalRepository && !IsShortcutType(states) && (!states.IsPam || states.Engine.DataSource.Pam.IsEditSupported)),
					Enabled = ((source, states) => IsEditEnabled(states, source)),
					Command = (engine, source) =>
					{
						// Root settings are edited only for a selected root in a non-private
						// engine. In a private engine a selected root goes to EditConnection with
						// the source instead.
						if (source.IsConnectionRootSelected && !engine.IsPrivate)
						{
							ActionManager.EditRootSettings(engine);
						}
						else
						{
							ActionManager.EditConnection(engine, source);
						}
					}
				});
			}
		}

		private static ActionState? createGroupShortcutState;
		internal static ActionState CreateGroupShortcutState
		{
			get
			{
				return createGroupShortcutState ?? (createGroupShortcutState = new ActionState()
				{
					Visible = ((source, states) => CanCreateGroupShortcut(states, source)),
					Enabled = ((source, states) => CanCreateGroupShortcut(states, source) && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && AllowEnabledEvenOffline(states)),
					Command = (engine, source) =>
					{
						ActionManager.CreateGroupShortcut(engine, source);
					}
				});
			}
		}

		private static ActionState? addToLocalFavoritesState;
		internal static ActionState AddToLocalFavoritesState
		{
			get
			{
				return addToLocalFavoritesState ?? (addToLocalFavoritesState = new ActionState()
				{
					Visible = ((source, states) => !IsLocalFavorite(states) && VisibleFavorite(states)),
					Enabled = ((source, states) => AllowEnabledEvenOffline(states) && !states.Engine.IsReadOnly),
					Command = ActionManager.AddToLocalFavorite
				});
			}
		}

		private static ActionState? removeFromLocalFavoritesState;
		internal static ActionState RemoveFromLocalFavoritesState
		{
			get
			{
				return removeFromLocalFavoritesState ?? (removeFromLocalFavoritesState = new ActionState()
				{
					Visible = ((source, states) => IsLocalFavorite(states) && VisibleFavorite(states)),
					Enabled = ((source, states) => AllowEnabledEvenOffline(states) && !states.Engine.IsReadOnly),
					Command = (engine, source) =>
					{
						ActionManager.RemoveFromLocalFavorite(engine, source);
					}
				});
			}
		}

		private static ActionState? revokeTemporaryAccess;
		internal static ActionState RevokeTemporaryAccess
		{
			get
			{
				return revokeTemporaryAccess ?? (revokeTemporaryAccess = new ActionState()
				{
					Visible = ((source, states) => GetTempAccessConnection(states) != null && TemporaryAccessManager.IsReady(states.Engine) && TemporaryAccessManager.GetActiveAccessRequests(GetTempAccessConnection(states).ID, states.Engine.Context.User?.UserID, false, false, states.Engine).Length > 0),
					Enabled = ((source, states) => AllowEnabled(states)),
					Command = (engine, source) =>{ ActionManager.RevokeTemporaryAccess(engine, source); }
				});
			}
		}

		private static ActionState? requestTemporaryAccessState;
		internal static ActionState RequestTemporaryAccessState
		{
			get
			{
				return requestTemporaryAccessState ?? (requestTemporaryAccessState = new ActionState()
				{
					Visible = ((source, states) =>
					{
						// A selected root resolves to the engine's root connection. Otherwise the
						// current connection with its group is used, and the command below repeats
						// this choice through its engine parameter.
						var connection = source.IsConnectionRootSelected ? states.Engine.RootConnection : source.CurrentConnectionWithGroup;
						return TemporaryAccessManager.IsTemporaryAccessAllowed(connection, states.Engine);
					}),
					Command = (engine, source) =>
					{
						var connection = source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup;
						// Credential-type entries request CredentialEntry access and everything
						// else requests Connection access.
						var action = (ConnectionDefinitionManager.IsCredentialType(connection, true)) ? AccessRequestAction.CredentialEntry : AccessRequestAction.Connection;
						TemporaryAccessManager.CreateRequest(engine, connection.ID, action);
					}
				});
			}
		}

		private static ActionState? grantTemporaryAccessState;
		internal static ActionState GrantTemporaryAccessState
		{
			get
			{
				return grantTemporaryAccessState ?? (grantTemporaryAccessState = new ActionState()
				{
					Visible = ((source, states) => TemporaryAccessManager.CanGrantTemporaryAccess(states.Engine, GetTempAccessConnection(states))),
					Command = (engine, source) =>
					{
						// There are three outcomes. A false result shows an error and stops, a
						// UserCancelConnectionException stops silently, and success falls through
						// to the confirmation after the try block.
						try
						{
							var connection = source.IsConnectionRootSelected ? engine.RootConnection : source.CurrentConnectionWithGroup;
							if (!TemporaryAccessManager.GrantTemporaryAccess(engine, connection))
							{
								UIManager.ShowErrorMessage(MsgResources.TheTemporaryAccessCouldNotBeGranted);
								return;
							}
						}
						catch(UserCancelConnectionException)
						{
							return;
						}
						UIManager.ShowMessage(MsgResources.TheTemporaryAccessHasBeenGranted);
					}
				});
			}
		}

		private static ActionState? backupState;
		internal static ActionState BackupState
		{
			get
			{
				return backupState ?? (backupState = new ActionState()
				{
					Visible = ((source, states) => OnlineBackupEnabled(states) || LocalBackupEnabled(states)),
				});
			}
		}

		private static ActionState? backupLoginState;
		internal static ActionState BackupLoginState
		{
			get
			{
				return backupLoginState ?? (backupLoginState = new ActionState()
				{
					Visible = ((source, states) => OnlineBackupEnabled(states)),
					Enabled = ((source, states) => OnlineBackupEnabled(states) && !CloudManager.IsLogged && !PolicyManager.Policy.DisableOnlineAccount),
					Command = (engine, source) =>
					{
						// The flag is set before the login attempt and cleared in finally, so it
						// is reset whether the login succeeds, fails or throws.
						CloudManager.DisableGoOfflineFromLucidLogin = true;
						try
						{
							// The first argument is true when the stored account username is null,
							// empty or whitespace. After a successful login, control states are
							// refreshed so that predicates such as this Enabled test, which reads
							// CloudManager.IsLogged, are evaluated again.
							if (!CloudManager.Login(string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername), false))
							{
								UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
								return;
							}
							((IMainForm)UIManager.FrmMain).SetControlStates();
						}
						finally
						{
							CloudManager.DisableGoOfflineFromLucidLogin = false;
						}
					}
				});
			}
		}

		// **************************************************************************************************
	}
}
