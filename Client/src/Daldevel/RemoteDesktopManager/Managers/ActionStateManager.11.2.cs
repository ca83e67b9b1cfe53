/*
 * Lazily builds the ActionState objects behind a set of connection and session menu actions, along
 * with the shared predicates they use. Each ActionState pairs a Visible predicate, an optional
 * Enabled predicate and a Command. The predicates read a ConnectionControlStates snapshot and
 * combine its flags with global managers such as RepositoryManager, PolicyManager and
 * OptionManager. Each property fills its backing field through ?? on first read, so later reads
 * return that same instance. The private helpers at the end gather checks repeated across actions,
 * such as readiness, limited mode and the repository lock.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Client.Views.Controls;
using Client.Windows;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionStateManager
	{
		/// <summary>
		/// Each field stays null until its matching property is first read, then holds the one
		/// ActionState that property returns from then on.
		/// </summary>
		private static ActionState saveAsTemplateState;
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
		private static ActionState businessUnitsState;

		/// <summary>
		/// Visibility requires a non-root selection in a non-external, non-PAM repository whose
		/// default engine is online or writable offline, with the AddConnection right. Enabled is
		/// stricter about connectivity: the engine itself must not be offline, even though
		/// visibility accepts writable offline.
		/// </summary>
		public static ActionState SaveAsTemplateState =>
			saveAsTemplateState ?? (saveAsTemplateState = new ActionState
			{
				Visible = (_, states) => AllowEnabled(states)
										 && !states.IsRootSelected
										 && !states.CurrentConnectionsWithGroups.IsNullOrEmpty()
										 && !states.IsExternalRepository
										 && states.Engine.DefaultEngine.IsOnlineOrWritableOffline
										 && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AddConnection)
										 && !states.IsPam,
				Enabled = (_, states) => !states.Engine.IsOffline
										 && IsActionAllowedByCheckOut(states)
										 && !states.Engine.IsReadOnly,
				Command = SessionMenuManager.SaveAsTemplate
			});

		/// <summary>
		/// Shown only for connections opened embedded. Enabled uses AllowEnabledEvenOffline, so
		/// reconnecting stays available while the engine is offline.
		/// </summary>
		public static ActionState ReconnectState =>
			reconnectState ?? (reconnectState = new ActionState
			{
				Visible = (_, states) => !states.IsDataEntry
										 && OpenedConnectionManager.IsOpenedEmbedded(states.Connection),
				Enabled = (_, states) => !states.IsDataEntry && states.CanCloseConnection
										 && AllowEnabledEvenOffline(states),
				Command = source =>
				{
					// CurrentConnection can be null when nothing is selected, and the command then
					// does nothing.
					var conn = source.CurrentConnection;
					if (conn == null)
						return;
					ActionManager.Reconnect(conn);
				}
			});

		/// <summary>
		/// There is no Enabled predicate, so visibility alone decides. For example, with three
		/// sessions selected and RDPLogOffDisableOnMultipleSelection on,
		/// LogOffDisableIfMultipleSessions is true and the item is hidden.
		/// </summary>
		public static ActionState LogOffState =>
			logOffState ?? (logOffState = new ActionState
			{
				Visible = (_, states) => states.SupportLogOff
										 && states.CanCloseConnection
										 && states.LogOffEnabled
										 && !LogOffDisableIfMultipleSessions(states)
										 && !states.IsDataEntry
										 && IsNotLimitedMode(states),
				Command = source => LogOffManager.LogOffConnection(source.CurrentConnection)
			});

		/// <summary>
		/// The three ping-style actions share visibility and differ only in the native tool key
		/// checked and the flags passed to Ping: (true, false) here, (true, true) for continuous
		/// ping and (false, false) for trace route.
		/// </summary>
		public static ActionState PingConnectionState =>
			pingConnectionState ?? (pingConnectionState = new ActionState
			{
				Visible = (_, states) => states.ToolMultiExecuteAreAvailable,
				Enabled = (_, states) => SupportMacroScriptTools(states)
										 && SessionToolManager.IsNativeSessionToolVisible(states.Connection, "SINGLE_PING"),
				Command = source => SessionToolManager.Ping(source, true, false)
			});

		/// <summary>
		/// Same checks as single ping, with the second Ping flag set to true.
		/// </summary>
		public static ActionState ContinuousPingConnectionState =>
			continuousPingConnectionState ?? (continuousPingConnectionState = new ActionState
			{
				Visible = (_, states) => states.ToolMultiExecuteAreAvailable,
				Enabled = (_, states) => SupportMacroScriptTools(states)
										 && SessionToolManager.IsNativeSessionToolVisible(states.Connection, "CONTINIOUS_PING"),
				Command = source => SessionToolManager.Ping(source, true, true)
			});

		/// <summary>
		/// Both Ping flags are false here, which is the combination paired with the trace route
		/// tool key.
		/// </summary>
		public static ActionState TraceRouteConnectionState =>
			traceRouteConnectionState ?? (traceRouteConnectionState = new ActionState
			{
				Visible = (_, states) => states.ToolMultiExecuteAreAvailable,
				Enabled = (_, states) => SupportMacroScriptTools(states)
										 && SessionToolManager.IsNativeSessionToolVisible(states.Connection, "TRACE_ROUTE"),
				Command = source => SessionToolManager.Ping(source, false, false)
			});

		/// <summary>
		/// Uses the same visibility and enabling scheme as the ping actions, but runs its own host
		/// resolution and window instead of calling Ping.
		/// </summary>
		public static ActionState CheckIsOnlineState =>
			checkIsOnlineState ?? (checkIsOnlineState = new ActionState
			{
				Visible = (_, states) => states.ToolMultiExecuteAreAvailable,
				Enabled = (_, states) => SupportMacroScriptTools(states)
										 && SessionToolManager.IsNativeSessionToolVisible(states.Connection, "SINGLE_IS_ONLINE"),
				Command = source =>
				{
					// Clone and Apply all Variable on current Connection
					var clone = VariableManager.ApplyVariables(false, false, source.CurrentConnection.Clone(false, false), 0, true, true);
					// For a PSSession that takes any of host, credentials or information from a
					// template, the session tool resolves the host from the variable-applied
					// clone. For example, a PSSession with only UseTemplateCredentials set goes to
					// SessionToolManager.GetHost(clone, true). Every other case uses
					// HostTypeManager.
					var hostToCheck = clone.ConnectionType == ConnectionType.PSSession &&
									  (clone.HostDetails.UseTemplateHost || clone.HostDetails.UseTemplateCredentials || clone.HostDetails.UseTemplateInformation)
						? SessionToolManager.GetHost(clone, true)
						: HostTypeManager.GetHost(clone, true, false, null);

					// if the host is not resolvable from the HostTypeManager then let the session tool resolve it
					if (string.IsNullOrEmpty(hostToCheck))
					{
						// The fallback passes false instead of true, so it is also reached after
						// the PSSession branch returns an empty host.
						hostToCheck = SessionToolManager.GetHost(clone, false);
					}

					// The window receives both the original connection and the resolved clone. The
					// using declaration disposes it when the lambda exits, after Run returns.
					using var window = new CheckIsOnlineWindow(source.CurrentConnection, clone, hostToCheck);
					window.Run();
				}
			});

		/// <summary>
		/// The permission checks look only at CurrentConnection, while the command sends the whole
		/// CurrentConnections selection. Visibility also requires a hub data source whose messaging
		/// allows sending both messages and connections.
		/// </summary>
		public static ActionState SendViaMessageState =>
			sendViaMessageState ?? (sendViaMessageState = new ActionState
			{
				Visible = (_, states) => states.Engine.DataSource.Message.CanSendConnections
										 && states.Engine.DataSource.Message.CanSendMessage
										 && states.Engine.DataSource.IsHub
										 && !states.IsPam
										 && states.Engine.Role.CanViewPassword(states.CurrentConnection)
										 && states.Engine.Role.CanViewSensitiveInformation(states.CurrentConnection),
				Command = source => ActionManager.SendViaMessage(source.CurrentConnections)
			});

		/// <summary>
		/// Enabled repeats both visibility conditions and adds selection, offline and read-only
		/// checks. A private ConnectionWithGroup, or none at all, disables the action.
		/// </summary>
		public static ActionState EditConnectionOverrideState =>
			editConnectionOverrideState ?? (editConnectionOverrideState = new ActionState
			{
				Visible = (_, states) => ConnectionOverrideManager.ConnectionUserOverrideEnabled(states.Engine)
										 && states.Engine.DataSourceSettings.AllowUserSpecificSettings,
				Enabled = (_, states) => AllowEnabledEvenOffline(states)
										 && ConnectionOverrideManager.ConnectionUserOverrideEnabled(states.Engine)
										 && states.HasOverrideAvailableSelection
										 && states.Engine.DataSourceSettings.AllowUserSpecificSettings
										 && IsActionAllowedInOfflineMode(states)
										 && states.ConnectionWithGroup != null
										 && !states.ConnectionWithGroup.IsPrivate
										 && !states.Engine.IsReadOnly,
				Command = source => ActionManager.EditConnectionOverride(source, OverrideMode.User)
			});

		/// <summary>
		/// Inside the parenthesised clause, &amp;&amp; binds tighter than ||, which gives two
		/// alternatives. The first is a non-private vault whose check-out state allows the action.
		/// The second is a private vault data source resolved to Http. The null test guards the
		/// second call to PrivateVaultDataSource.
		/// </summary>
		public static ActionState EditConnectionLocalOverrideState =>
			editConnectionLocalOverrideState ?? (editConnectionLocalOverrideState = new ActionState
			{
				Visible = (_, states) => ConnectionOverrideManager.ConnectionLocalOverrideEnabled(states.Engine)
										 && states.Engine.DataSourceSettings.AllowLocalSpecificSettings,
				Enabled = (_, states) => ConnectionOverrideManager.ConnectionLocalOverrideEnabled(states.Engine)
										 && states.HasOverrideAvailableSelection
										 && states.Engine.DataSourceSettings.AllowLocalSpecificSettings
										 && IsActionAllowedInOfflineMode(states)
										 && AllowEnabledEvenOffline(states)
										 && (!IsPrivateVault(states) && IsActionAllowedByCheckOut(states)
											|| PrivateVaultDataSource(states) != null && PrivateVaultDataSource(states).PrivateVaultConnectionTypeResolved == PrivateVaultConnectionType.Http)
										 && !states.Engine.IsReadOnly,
				// Supported when Vault is a Private Password Manager and so we check not IsPrivateVault OR Private Password Manager
				Command = source => ActionManager.EditConnectionOverride(source, OverrideMode.Local)
			});

		/// <summary>
		/// No Visible predicate is set. Enabled fails when policy disables personal credentials or
		/// when the engine excludes the Personal key type.
		/// </summary>
		public static ActionState PersonalPrivateKeyState =>
			personalPrivateKeyState ?? (personalPrivateKeyState = new ActionState
			{
				Enabled = (_, states) => AllowEnabled(states)
										 && !PolicyManager.Policy.DisableMyPersonalCredentials
										 && !PrivateKeyManager.GetExludedKeyTypes(states.Engine).Contains(PrivateKeyType.Personal),
				Command = source =>
				{
					// The command re-checks enterprise registration and the
					// DisableMyAccountSettings policy at run time and returns silently if either
					// fails.
					if (!(RegistrationManager.ValidateEnterprise() && !PolicyManager.Policy.DisableMyAccountSettings))
						return;
					ActionManager.EditMyPersonalPrivateKey(EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
				}
			});

		/// <summary>
		/// Visible only to administrators on a shared vault that supports both transfer and
		/// repository switching. Enabled needs more than one repository so a target exists. It also
		/// blocks any selected entry checked out by another user under the current UI engine.
		/// </summary>
		public static ActionState MoveToVaultState =>
			moveToVaultState ?? (moveToVaultState = new ActionState
			{
				Visible = (_, states) => states.Engine.DataSource != null
										 && RepositoryManager.IsTransferRepositorySupported(states.Engine) &&
										 states.Engine.Context.IsAdministrator &&
										 RepositoryManager.RepositorySwitchSupported(states.Engine)
										 && !states.Engine.IsPrivate
										 && !PamVaultManager.IsCurrent && !states.Engine.IsGlobal,
				Enabled = (_, states) => AllowEnabled(states)
										 && !states.Engine.IsOffline
										 && states.Engine.Context.IsAdministrator
										 && RepositoryManager.Repositories.Length > 1
										 && !states.IsSealed
										 && !ConnectionStateManager.ContainsCheckedOutByOtherUser(states.CurrentConnections, EngineCurrencyManager.CurrentUIEngine)
										 && IsActionAllowedByCheckOut(states)
										 && !DataSourceManager.DisableDataSourceAndRepositoryChanging
										 && IsNotReadOnlyMode(states),
				Command = ActionManager.TransferToRepository
			});

		/// <summary>
		/// Visibility needs business-unit support and the EditDataSourceSettings right. Enabling
		/// then also needs security support and a non-read-only mode.
		/// </summary>
		public static ActionState BusinessUnitsState =>
			businessUnitsState ?? (businessUnitsState = new ActionState
			{
				Visible = (source, states) => SupportBusinessUnits(states)
											  && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.EditDataSourceSettings),
				Enabled = (source, states) => AllowEnabled(states)
											  && SupportSecurity(states)
											  && IsNotReadOnlyMode(states),
				Command = _ => ActionManager.EditBusinessUnits()
			});

		#region Private conditional properties

		/// <summary>
		/// True for every copy option except CopyPasswordOnly.
		/// </summary>
		private static bool DualCopyAction => OptionManager.Options.CredentialCopyOption != CredentialCopyOptionMode.CopyPasswordOnly;

		private static bool IsFavoritesVault => FavoriteManager.IsCurrent;

		/// <summary>
		/// True only for a private engine whose data source resolves to the Http private vault
		/// type.
		/// </summary>
		private static bool AdminForPrivateVault(ConnectionControlStates states) =>
			states.Engine.IsPrivate && states.Engine.DataSource.PrivateVaultConnectionTypeResolved == PrivateVaultConnectionType.Http;
		/// <summary>
		/// AllowEnabled needs a ready engine, while AllowEnabledEvenOffline also accepts an offline
		/// one. Both reject limited mode and a locked repository.
		/// </summary>
		private static bool AllowEnabled(ConnectionControlStates states) => IsReady(states) && IsNotLimitedMode(states) && !RepositoryManager.IsLocked;
		private static bool AllowEnabledEvenOffline(ConnectionControlStates states) => states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !RepositoryManager.IsLocked;
		/// <summary>
		/// Asks the engine whether connection and indirect offline modes are allowed, combining
		/// both OfflineMode flags.
		/// </summary>
		private static bool AllowOffline(ConnectionControlStates states) => states.Engine.AllowOffline(OfflineMode.Connection | OfflineMode.Indirect, true, false);

		/// <summary>
		/// True when the vault content type enables contacts and at least one contact descriptor is
		/// not excluded for this engine. An empty descriptor list gives false. Unlike the
		/// credential, entry, document and session checks, the global vault is not rejected here.
		/// </summary>
		private static bool AreContactAvailable(ConnectionControlStates states)
		{
			if (!VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).ContactTypeEnabled)
				return false;

			foreach (var descriptor in ContactTypeManager.Descriptors)
			{
				if (!ConnectionManager.IsExcludedType(descriptor, states.Engine))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern for credential types, but always false while the global vault is current.
		/// </summary>
		private static bool AreCredentialsAvailable(ConnectionControlStates states)
		{
			if (GlobalConnectionManager.IsCurrent)
				return false;

			if (!VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).CredentialTypeEnabled)
				return false;

			foreach (var descriptor in CredentialTypeManager.Descriptors)
			{
				if (!ConnectionManager.IsExcludedType(descriptor, states.Engine))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern as credentials, gated on the information type flag and the data entry
		/// descriptors.
		/// </summary>
		private static bool AreDataEntriesAvailable(ConnectionControlStates states)
		{
			if (GlobalConnectionManager.IsCurrent)
				return false;

			if (!VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).InformationTypeEnabled)
				return false;

			foreach (var descriptor in DataEntryConnectionTypeManager.Descriptors)
			{
				if (!ConnectionManager.IsExcludedType(descriptor, states.Engine))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern, gated on the document type flag and the document descriptors.
		/// </summary>
		private static bool AreDocumentsAvailable(ConnectionControlStates states)
		{
			if (GlobalConnectionManager.IsCurrent)
				return false;

			if (!VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).DocumentTypeEnabled)
				return false;

			foreach (var descriptor in DocumentTypeManager.Descriptors)
			{
				if (!ConnectionManager.IsExcludedType(descriptor, states.Engine))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Has no content-type gate. The IsNullOrEmpty guard returns false for a null descriptor
		/// list before the loop would enumerate it.
		/// </summary>
		private static bool AreFoldersAvailable(ConnectionControlStates states)
		{
			if (GroupConnectionTypeManager.Descriptors.IsNullOrEmpty())
				return false;

			foreach (var descriptor in GroupConnectionTypeManager.Descriptors)
			{
				if (!ConnectionManager.IsExcludedType(descriptor, states.Engine))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern for session types, which also excludes the global vault.
		/// </summary>
		private static bool AreSessionAvailable(ConnectionControlStates states)
		{
			if (GlobalConnectionManager.IsCurrent)
				return false;

			if (!VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).SessionTypeEnabled)
				return false;

			foreach (var descriptor in ConnectionTypeManager.Descriptors)
			{
				if (!ConnectionManager.IsExcludedType(descriptor, states.Engine))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern for macro and script tools, with no global vault check.
		/// </summary>
		private static bool AreSessionScriptToolsAvailable(ConnectionControlStates states)
		{
			if (!VaultContentTypeManager.Find(VaultContentTypeManager.GetVaultContentType(states.Engine)).MacroScriptToolTypeEnabled)
				return false;

			foreach (var descriptor in SessionToolTypeManager.Descriptors)
			{
				if (!ConnectionManager.IsExcludedType(descriptor, states.Engine))
					return true;
			}

			return false;
		}

		/// <summary>
		/// The root passes the first two selection tests even without a ConnectionWithGroup, so
		/// copying from the root is allowed. Data entries, script tools, groups, contacts,
		/// documents and playlists are excluded.
		/// </summary>
		private static bool CanCopyCreds(ConnectionControlStates states)
		{
			if ((states.ConnectionWithGroup != null || states.IsRootSelected) &&
				!states.IsDataEntry &&
				!states.IsSessionScriptTools &&
				(states.IsSingle || states.IsRootSelected) &&
				!states.IsGroupSelected &&
				!states.IsContact &&
				!states.IsDocument &&
				!states.IsPlayList &&
				IsActionAllowedByCheckOut(states) &&
				IsNotLimitedMode(states))
				return true;

			return false;
		}

		private static bool CanCopyPassword(ConnectionControlStates states)
		{
			// Extends credential copying to a single selected document whose check-out state
			// allows it, for password copying only.
			return CanCopyCreds(states) || (states.IsDocument && states.ConnectionWithGroup != null && states.IsSingle && IsActionAllowedByCheckOut(states));
		}

		/// <summary>
		/// A private vault bypasses both the import right and the none-repository restriction. The
		/// DisableImportInPrivateVault policy blocks only private vaults. Favorites,
		/// opened-connection and offline contexts never allow import.
		/// </summary>
		private static bool CanImport(ConnectionControlStates states) =>
			IsNotLimitedMode(states) &&
			!RepositoryManager.IsLocked &&
			states.Engine.DataSource.IsReady &&
			!FavoriteManager.IsCurrent &&
			!SELROVIAConnectionManager.IsCurrent &&
			!OpenedConnectionManager.IsCurrent &&
			!states.Engine.IsOffline &&
			states.Engine.Security.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected) &&
			(states.Engine.DefaultEngine.Role.CanImport || IsPrivateVault(states)) &&
			(!RepositoryManager.IsNoneRepositoryCurrent || IsPrivateVault(states)) &&
			(!PolicyManager.Policy.DisableImportInPrivateVault || !IsPrivateVault(states)) &&
			ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);

		/// <summary>
		/// True only with more than one selected connection and the multiple-selection option on.
		/// </summary>
		private static bool LogOffDisableIfMultipleSessions(ConnectionControlStates states) => states.CurrentConnections.Length > 1 && OptionManager.Options.RDPLogOffDisableOnMultipleSelection;

		/// <summary>
		/// Batch actions need a non-root selection that is editable and not sealed.
		/// </summary>
		private static bool BatchActionVisible(ConnectionControlStates states) => states.HasConnection && !states.IsRootSelected && states.CanEdit && !states.IsSealed;

		private static bool CanUseBatchEdit(ConnectionControlStates states) => states.BatchEditEnabled && !states.IsSessionScriptTools;

		/// <summary>
		/// Needs either selected connections or a current group connection from the source. The
		/// vault must allow shortcuts and must not be the global vault.
		/// </summary>
		private static bool CanCreateGroupShortcut(ConnectionControlStates states, IConnectionSource source) =>
			!states.IsRootSelected &&
			(states.CurrentConnections.Length != 0 || source.CurrentGroupConnection != null) &&
			states.CanEdit &&
			states.CanAdd &&
			!states.IsChildLegacyOrSubConnectionSelected &&
			!states.IsGroupSelected &&
			states.Engine.DataSourceSettings.AllowShortcuts &&
			!IsGlobalVault(states) &&
			!states.IsSealed;

		/// <summary>
		/// Delegates to the role for the single CurrentConnection.
		/// </summary>
		private static bool CanExecute(ConnectionControlStates states) => states.Engine.Role.CanExecute(states.CurrentConnection);

		/// <summary>
		/// A read-only engine may export only when its data source is a personal hub. In a private
		/// vault, either the policy flag or the data source setting disables export.
		/// </summary>
		private static bool CanExport(ConnectionControlStates states) =>
			states.Engine.DataSource.IsReady && !RepositoryManager.IsLocked
			&& !states.CurrentConnectionsWithGroups.IsNullOrEmpty()
			&& (states.Engine.Role.CanExport || IsPrivateVault(states))
			&& (!RepositoryManager.IsNoneRepositoryCurrent || IsPrivateVault(states))
			&& (!states.Engine.IsReadOnly || states.Engine.DataSource.IsHubPersonal)
			&& (!IsPrivateVault(states) || (!PolicyManager.Policy.DisableUserVaultExport && !states.Engine.DataSourceSettings.DisableUserVaultExport))
			&& ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);

		/// <summary>
		/// A private vault or a personal hub short-circuits to true. Otherwise the user needs
		/// password view, sensitive-information view and edit rights on CurrentConnection, and the
		/// engine must be writable.
		/// </summary>
		private static bool CanExportSelectedEntry(ConnectionControlStates states) =>
			IsPrivateVault(states)
			|| states.Engine.DataSource.IsHubPersonal
			|| (states.Engine.Security.CanViewPassword(states.CurrentConnection, false, true) && states.Engine.Role.CanViewSensitiveInformation(states.CurrentConnection) && states.Engine.Security.EnableEdit(states.CurrentConnection) && (!states.Engine.IsReadOnly || states.Engine.DataSource.IsHubPersonal));

		#endregion
	}

}
