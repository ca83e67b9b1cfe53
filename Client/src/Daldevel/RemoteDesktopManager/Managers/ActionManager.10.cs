/*
 * Collects static UI actions for the partial ActionManager class: quick connect and quick search,
 * switching the ribbon style, moving entries to a repository, replacing attached documents,
 * detaching sub-connections from their parents, checking and applying batch edits, and showing
 * passwords, OTP codes, contacts and custom fields. Most actions first pass the engine through
 * EngineCurrencyManager.AssertNotNull. They then run a modal window inside a using block and
 * finally refresh the main form or the connection source. Password and OTP viewing pass through
 * several gates in a fixed order and stop at the first that fails. Batch saves run between
 * BeginBatch and EndBatch on the engine's data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Client.Views.Embedded;
using Client.Views.Ribbon;
using DevoAgent.Net;
using Daldevel.ADAL;
using Daldevel.Cloud;
using Daldevel.Licensing;
using Daldevel.Licensing.State;
using Daldevel.Logging;
using Daldevel.Pam.Services;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Basic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.CheckInCheckOut;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Descriptors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors.Start;
using Daldevel.RemoteDesktopManager.Business.Data;
using Daldevel.RemoteDesktopManager.Business.GlobalServices;
using Daldevel.RemoteDesktopManager.Business.Key;
using Daldevel.RemoteDesktopManager.Business.Onboarding;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Sandbox;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business.TeamMemberActivity;
using Daldevel.RemoteDesktopManager.Business.Trash;
using Daldevel.RemoteDesktopManager.Business.VPN.Models;
using Daldevel.RemoteDesktopManager.Connectors.Basic;
using Daldevel.RemoteDesktopManager.Connectors.RDP;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Server;
using Daldevel.Utils;

using CheckInState = Client.Managers.LicenseManager.CheckInState;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
	{
		/// <summary>
		/// Runs the quick connect window modally and hides it before disposal, then re-evaluates
		/// the main form's control states after the window closes.
		/// </summary>
		public static void ShowQuickConnect()
		{
			using (var frmQuickConnect = new Windows.QuickConnectWindow())
			{
				frmQuickConnect.Run();
				frmQuickConnect.Hide();
			}

			UIManager.FrmMain.SetControlStates();
		}

		/// <summary>
		/// Keeps one quick search window in UIManager.QuickSearchWindow; a second call loads the
		/// new engine into it instead of creating another. Nothing happens while LockService
		/// reports locked, and the analytics event is recorded only after that check.
		/// </summary>
		public static void ShowQuickSearch(ConnectionEngine engine)
		{
			if (LockService.IsLocked)
			{
				return;
			}

			AnalyticsManager.AddFeatureEvent(FeatureType.QuickSearch, "", "", "");

			if (UIManager.QuickSearchWindow != null)
			{
				UIManager.QuickSearchWindow.LoadEngine(engine);
			}
			else
			{
				UIManager.QuickSearchWindow = new Windows.Search.QuickSearchWindow(engine);
			}

			// Show, GrabFocus and Present run for both the reused and the new window, bringing it
			// forward with keyboard focus.
			UIManager.QuickSearchWindow.Show();
			UIManager.QuickSearchWindow.GrabFocus();
			UIManager.QuickSearchWindow.Present();
		}

		public static void ToggleRibbonMenu()
		{
			// Only Normal becomes Ribbon; Ribbon or any other style value becomes Normal.
			OptionManager.Options.Style = OptionManager.Options.Style == WindowUIStyle.Normal ? WindowUIStyle.Ribbon : WindowUIStyle.Normal;
			UIManager.FrmMain.RefreshSectionVisibility();
		}

		/// <summary>
		/// Loads the window from the given source and the engine's full connection list; the
		/// window's result is ignored.
		/// </summary>
		public static void TransferToRepository(ConnectionEngine engine, IConnectionSource source)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			using (var window = new Windows.TransferToRepositoryWindow(engine))
			{
				window.LoadConnectionList(source, engine.Connections);
				window.Run();
			}
		}

		/// <summary>
		/// Opens the window with the pre-checked entries and returns true only when Run returns
		/// exactly 1.
		/// </summary>
		public static bool TransferToRepository(ConnectionEngine engine, Connection[] connectionsToCheck)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			using (var window = new Windows.TransferToRepositoryWindow(engine, true))
			{
				window.LoadConnectionList(engine.Connections, connectionsToCheck);
				return window.Run() == 1;
			}
		}

		/// <summary>
		/// Replaces the file of the current document entry. It returns early when nothing is
		/// selected or the document is in ImportExportLink mode, and otherwise opens a picker
		/// filtered for that entry's document type.
		/// </summary>
		public static void UpdateDocument(ConnectionEngine engine, IConnectionSource source)
		{
			if (source.CurrentConnection == null)
			{
				return;
			}

			if (source.CurrentConnection.Document.DocumentDataMode == DocumentDataMode.ImportExportLink)
			{
				return;
			}

			UIManager.ShowOpenPanel(
				DocumentTypeService.GetFilter(engine, source.CurrentConnection),
				false,
				delegate(string[] filenames)
				{
					// A null or empty selection leaves the entry unchanged; when several files
					// come back, only the first is used.
					if (ArrayUtils.IsNullOrEmpty(filenames))
					{
						return;
					}

					ConnectionManager.UpdateDocument(engine, source.CurrentConnection, filenames[0]);
					source.RefreshView(false);
				});
		}

		public static void UserGroupsManagement(ConnectionEngine engine)
		{
			ShowSecurityManagement(engine, new SecurityManagementOpenParameters(SecurityManagementOpenMode.UserGroup));
		}

		public static void UsersManagement(ConnectionEngine engine)
		{
			ShowSecurityManagement(engine, new SecurityManagementOpenParameters(SecurityManagementOpenMode.User));
		}

		/// <summary>
		/// Flattens the detached clones of every input. Inputs for which UnParentConnection returns
		/// null or empty are dropped, so three inputs with one non-sub-connection yield two clones.
		/// </summary>
		public static Connection[] UnParentSubConnections(ConnectionEngine engine, Connection[] connections)
		{
			var list = new List<Connection>();

			foreach (var connection in connections)
			{
				var array = UnParentConnection(engine, connection);
				if (!ArrayUtils.IsNullOrEmpty(array))
				{
					list.AddRange(array);
				}
			}

			return list.ToArray();
		}

		/// <summary>
		/// Legacy children go to the legacy path and anything that is not a sub-connection returns
		/// null. Otherwise the result is a one-element array holding a clone with parent variables
		/// replaced and ParentID cleared.
		/// </summary>
		public static Connection[] UnParentConnection(ConnectionEngine engine, Connection subConnection)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);
			if (subConnection.IsChildLegacy)
			{
				return UnParentConnectionLegacy(engine, subConnection);
			}

			if (!subConnection.IsSubConnection)
			{
				return null;
			}

			var parent = engine.FindParent(subConnection, false);
			// When the credential ID equals this fixed value, the parent's host user, domain,
			// password and credential ID are written into the sub-connection itself before
			// cloning, so the clone carries concrete values.
			if (!string.IsNullOrEmpty(subConnection.CredentialConnectionID) && subConnection.CredentialConnectionID == "E2CC9029-CA3A-4308-BA54-16D5029BC8ED")
			{
				subConnection.HostUserName = parent.HostUserName;
				subConnection.HostDomain = parent.HostDomain;
				subConnection.HostPassword = parent.HostPassword;
				// A null or empty parent credential ID becomes string.Empty rather than null.
				subConnection.CredentialConnectionID = !string.IsNullOrEmpty(parent.CredentialConnectionID) ? parent.CredentialConnectionID : string.Empty;
			}

			// A null result is logged silently and returned as null, which UnParentSubConnections
			// then skips.
			var clone = VariableManager.ReplaceParentVariables(engine, subConnection);
			if (clone == null)
			{
				LogManager.LogSilentError("ActionManager UnParentConnection Parent=" + parent.GetNameExpanded(engine) + " Sub=" + subConnection.GetNameExpanded(engine));
				return null;
			}

			// The property pattern matches only a non-null VPN in Inherited mode; the clone then
			// gets its own copy of the parent's VPN settings.
			if (subConnection.VPN is { Mode: VPNMode.Inherited })
			{
				clone.VPN = parent.VPN.Clone();
			}

			// Clearing ParentID is what makes the returned clone stand on its own.
			clone.ParentID = null;
			return new[] { clone };
		}

		public static void VaultsManagement(ConnectionEngine engine)
		{
			ShowSecurityManagement(engine, new SecurityManagementOpenParameters(SecurityManagementOpenMode.Vault));
		}

		/// <summary>
		/// Returns whether BackupManager reports the data source connected once the window has
		/// closed, whatever was done inside it.
		/// </summary>
		public static bool ViewBackupConfiguration(DataSources.BaseConnectionDataSource dataSource)
		{
			using (var window = new Windows.BackupConfigurationWindow(dataSource))
			{
				window.Run();
				UIManager.FrmMain.SetControlStates();
				return BackupManager.IsDataSourceConnected(dataSource);
			}
		}

		/// <summary>
		/// Returns false for a null or empty array. Checks CanEdit on each entry and stops at the
		/// first denial, showing a message only for that entry: with five entries and the third
		/// denied, one message appears and the last two are not checked.
		/// </summary>
		public static bool ValidateBatchEdit(ConnectionEngine engine, Connection[] connections)
		{
			if (ArrayUtils.IsNullOrEmpty(connections))
			{
				return false;
			}

			foreach (var connection in connections)
			{
				var result = engine.Security.CanEdit(connection);

				if (!result.Result)
				{
					UIManager.ShowAccessDenied(result);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Same first-denial rule as ValidateBatchEdit, but using CanEditInformation, the right to
		/// edit entry information.
		/// </summary>
		public static bool ValidateBatchEditInformation(ConnectionEngine engine, Connection[] connections)
		{
			if (ArrayUtils.IsNullOrEmpty(connections))
			{
				return false;
			}

			foreach (var connection in connections)
			{
				var result = engine.Security.CanEditInformation(connection);

				if (!result.Result)
				{
					UIManager.ShowAccessDenied(result);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Lists the engine's connections of the given content type in a selection dialog titled
		/// with the caption and icon passed in.
		/// </summary>
		public static void ViewConnections(ConnectionEngine engine, ConnectionContent connectionContent,
		                                     string svgName, string title)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);
			UIManager.ShowSelectEntry(engine, engine.FindConnections(connectionContent),
			                          title,
			                          ImageResources.GetSvgLargeImage(svgName),
			                          ConnectionContent.Undefined);
		}

		/// <summary>
		/// Ignores a null entry. The custom field window opens only when CanCopyCustom allows it.
		/// </summary>
		public static void ViewCustomFields(ConnectionEngine engine, Connection connection)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			if (connection == null)
			{
				return;
			}
			// May return a reloaded instance depending on policy and settings, and the permission
			// check runs on that result.
			connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
			if (!CanCopyCustom(engine, connection))
			{
				return;
			}
			using (var window = new Windows.ViewCustomFieldsWindow(connection))
			{
				window.Run();
			}
		}

		/// <summary>
		/// With refresh on (the default) the entry may be reloaded and may come back null, which
		/// ends the call. Credential entries open through ExecuteEntry in credential view mode;
		/// every other type goes to ViewCredentialPassword.
		/// </summary>
		public static void ViewPassword(ConnectionEngine engine, Connection currentConnection, bool refresh = true)
		{
			if (refresh)
			{
				currentConnection = DoRefreshBeforeViewPassword(engine, null, currentConnection);
			}

			if (currentConnection == null)
			{
				return;
			}

			if (currentConnection.ConnectionType == ConnectionType.Credential)
			{
				ExecuteEntry(engine, currentConnection, OpenConnectionMode.ConnectOnOpenCredentialView);
				return;
			}

			ViewCredentialPassword(engine, currentConnection);
		}

		/// <summary>
		/// Contact entries open in the normal entry view; every other type shows the contact window
		/// for that entry.
		/// </summary>
		public static void ViewContact(ConnectionEngine engine, Connection currentConnection)
		{
			if (currentConnection.ConnectionType == ConnectionType.Contact)
			{
				DoEntryView(engine, currentConnection);
				return;
			}

			using (var window = new Windows.ConnectionViewContactWindow(currentConnection))
			{
				window.Run();
			}
		}

		/// <summary>
		/// Authenticator credentials are sent to the OTP view. The remaining gates run in order:
		/// view-password permission, the password-viewed message (which also supplies the log text
		/// used later), then connection status. Any failure returns before credentials are
		/// resolved.
		/// </summary>
		public static void ViewCredentialPassword(ConnectionEngine engine, Connection connection)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			if (connection == null)
			{
				return;
			}

			if (connection.Credentials.CredentialType == CredentialResolverConnectionType.Authenticator)
			{
				ViewOTPPassword(engine, connection);
				return;
			}

			if (!engine.Security.CanViewPassword(connection, false, false))
			{
				UIManager.ShowWarningMessage(string.Format(MsgResources.EnableViewThePassword, UIResources.lblAllowClipboardPassword));
				return;
			}

			if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out var log))
			{
				return;
			}

			if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, true))
			{
				return;
			}

			// Turned into a resolve mode below; PasswordList credentials always count as viewable
			// here.
			var view = connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList ||
			           engine.Security.CanViewPassword(connection, false, false);

			CredentialInfo credentialInfo;
			// Collects resolution results and is handed to CheckInAutomatically at the end.
			var connectionWatcher = new CredentialsResult();
			try
			{
				// Data entries resolve from a clone, using their own ID as the credential
				// connection; other types extract credentials from the entry directly.
				if (connection.ConnectionType == ConnectionType.DataEntry)
				{
					credentialInfo = CredentialTypeManager.GetCredentialResolved(engine, connection.Clone(true), connection.ID.ToString(), CredentialRepositoryDestination.CredentialConnection, view.ToCredentialResolveMode(), null, null, connectionWatcher);
				}
				else
				{
					credentialInfo = ConnectionManager.ExtractCredentials(engine, connection, true, view.ToCredentialResolveMode(),
						false, null, connectionResult: connectionWatcher);
				}
			}
			catch (UserCancelConnectionException)
			{
				// A user cancel returns here, so no automatic check-in happens on this path.
				return;
			}

			// A null result shows nothing but still reaches the check-in at the end.
			if (credentialInfo != null)
			{
				if (credentialInfo.CanViewPassword && credentialInfo.CanUseInsecure)
				{
					// If use variables are not set, create a copy to use variables
					if (!connection.AllowPasswordVariable)
					{
						connection = connection.Copy(null);
					}

					OtpHelper.ResolveOTPVariables(engine, connection);

					using (var window = new Windows.ViewPasswordWindow(connection, credentialInfo, log))
					{
						window.Run();

						// The view is logged through TouchViewPassword only when a non-empty
						// password was resolved.
						if (!string.IsNullOrEmpty(credentialInfo.Password))
						{
							DataEntryConnectionTypeManager.TouchViewPassword(engine, connection, log, credentialInfo.Description);
						}
					}
				}
				else
				{
					UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
				}
			}

			// Runs after every path that got past credential resolution, whether or not the window
			// was shown.
			CheckInAutomatically(engine, connection, new ConnectionWatcher(engine, connectionWatcher: connectionWatcher));
		}

		/// <summary>
		/// Shows the OTP code after three gates: the password-viewed message, the CanCopyOTP right,
		/// then connection status. All of them and the window work on the result of Copy, not on
		/// the passed instance.
		/// </summary>
		public static void ViewOTPPassword(ConnectionEngine engine, Connection connection)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			if (connection == null)
			{
				return;
			}

			connection = connection.Copy(null);
			if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out var log))
			{
				return;
			}

			if (!engine.Security.CanCopyOTP(connection))
			{
				UIManager.ShowWarningMessage(string.Format(MsgResources.UnableToResolveTheOTPMakeSureYouHaveTheXPermission, BusinessResources.SecurityRoleRight_Execute));
				return;
			}

			if (!ConnectionStatusUIManager.ProcessStatus(engine, connection, true))
			{
				return;
			}

			using (var window = new Windows.ViewOTPWindow(connection, log, null))
			{
				window.Run();

				// After the window closes, a one-time-use checkout held by the current user is
				// checked back in. When the user ID is null, a null user list is passed.
				var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection, false, true);
				var userid = engine.Context.User.UserID;
				if (checkoutInfo.CheckoutMode == CheckOutMode.OneTimeUse && checkoutInfo.IsCheckedOutByMe(userid))
				{
					CheckIn(engine, connection, true, userid.HasValue ? new[] { userid.Value } : null);
				}
			}
		}

		public static void ViewSharedConnectionLogs()
		{
			EmbeddedViewManager.FocusSharedConnectionLogs();
		}

		/// <summary>
		/// Shows session history in deleted mode and reloads connections only when the window sets
		/// NeedRefresh.
		/// </summary>
		public static void ViewDeletedSessions(ConnectionEngine engine)
		{
			using (var window = new Windows.ConnectionViewHistoryWindow(engine) { ViewDeletedMode = true })
			{
				window.Run();
				if (window.NeedRefresh)
				{
					RefreshConnections(engine, true);
				}
			}
		}

		/// <summary>
		/// Refreshes only when the policy forces it or the current data source's settings ask for
		/// it; otherwise the same instance is returned.
		/// </summary>
		internal static Connection DoRefreshBeforeCopyFromEntry(ConnectionEngine engine, IConnectionSource source, Connection connection)
		{
			if (!PolicyManager.Policy.ForceRefreshBeforeCopyFromEntry && !ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeCopyFromEntry)
			{
				return connection;
			}

			return DoRefreshConnection(engine, source, connection);
		}

		/// <summary>
		/// Builds a default Web data-entry template, prepares it against the source and adds it.
		/// </summary>
		private static void AddLoginWeb(ConnectionEngine engine, IConnectionSource source)
		{
			var connection = TemplateManager.CreateDefaultTypeTemplate(engine, DataEntryConnectionType.Web, null, false, string.Empty);
			PrepareAddConnection(source, connection);
			AddConnection(engine, connection, true, true, false, null);
		}

		/// <summary>
		/// Refreshes the main view, reloading the full tree first for offline engines, then picks
		/// the tree to select in. Private goes to personal; otherwise a current PAM vault goes to
		/// PAM; otherwise global goes to global; anything else uses the all-connection tree.
		/// </summary>
		private static void AfterAddRefresh(ConnectionEngine engine, Connection connection)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			UIManager.FrmMain.RefreshView(false);

			if (engine.IsOffline)
			{
				UIManager.FrmMain.LoadAllConnectionView(true);
			}

			IConnectionSource source = UIManager.FrmMain.CurrentAllConnectionTree;
			if (engine.IsPrivate)
			{
				source = UIManager.FrmMain.PersonalConnectionSource;
			}
			else if (PamVaultManager.IsCurrent)
			{
				source = UIManager.FrmMain.PamConnectionSource;
			}
			else if (engine.IsGlobal)
			{
				source = UIManager.FrmMain.GlobalConnectionSource;
			}

			// Groups are selected by their group path under the default root, not as entries.
			if (connection.ConnectionType == ConnectionType.Group)
			{
				source.SelectGroup(connection.Group, ConnectionRootType.Default);
				return;
			}

			source.SelectConnection(connection);
		}

		/// <summary>
		/// Does nothing for a null array, a null action or failed validation. Applies the action to
		/// every entry, then saves non-legacy entries directly. Each legacy child is moved into its
		/// parent's child list and the parent is saved instead.
		/// </summary>
		private static void BatchEdit(ConnectionEngine engine, Connection[] connections, Action<Connection> action, IConnectionSource source)
		{
			EngineCurrencyManager.AssertNotNull(ref engine, true);

			if (connections == null)
			{
				return;
			}

			if (action == null)
			{
				return;
			}

			if (!ValidateBatchEdit(engine, connections))
			{
				return;
			}

			var dataSource = engine.DataSource;
			dataSource.BeginBatch(engine);
			try
			{
				foreach (var connection in connections)
				{
					action(connection);
				}

				var toSave = connections.Where(c => !c.IsChildLegacy).ToList();

				foreach (var connection in connections)
				{
					if (!connection.IsChildLegacy)
					{
						continue;
					}

					// Looking the parent up in toSave adds it only once. Two legacy children of
					// parent P plus entry X give toSave = [X, P].
					var parent = toSave.Find(c => c.ID == connection.ParentLegacy.ID);
					if (parent == null)
					{
						toSave.Add(connection.ParentLegacy);
						parent = connection.ParentLegacy;
					}

					// Moves the child from the legacy list to the regular child list before the
					// parent is cloned and saved.
					parent.RemoveChildLegacy(connection);
					parent.AddChild(connection);
				}

				var count = toSave.Count;
				// Clones are saved, so the live instances are not handed to SaveConnection.
				var clones = toSave.Select(c => c.Clone(true, true)).ToList();

				foreach (var clone in clones)
				{
					// The progress indicator appears only when more than one item is being saved.
					if (count > 1)
					{
						UIManager.ShowWaitProgress(MsgResources.Saving + "...", null);
					}

					ConnectionManager.SaveConnection(dataSource, clone, null, true, true);
				}
			}
			finally
			{
				// The batch always ends and progress is hidden, even if the action or a save
				// throws; in that case RefreshView is not reached.
				dataSource.EndBatch(engine);
				UIManager.HideWaitProgress();
			}

			source.RefreshView(false);
		}

		private static void BatchEditConnectionOverride(ConnectionEngine engine, OverrideMode overrideMode, IConnectionSource source)
		{
		}

		private static void CheckCollapseOnOpen(Connection currentConnection)
		{
		}

		private static void CheckMinimizeOnOpen(Connection currentConnection, OpenConnectionMode mode)
		{
		}

		/// <summary>
		/// Removes entries that are already open. Returns the input unchanged when checking is off
		/// or the mode is OpenNewInstance.
		/// </summary>
		private static Connection[] CheckOpenedConnections(ConnectionEngine engine, bool checkOpenedConnection, OpenConnectionMode openConnectionMode, Connection[] currentConnections)
		{
			if (!checkOpenedConnection)
			{
				return currentConnections;
			}

			if (openConnectionMode == OpenConnectionMode.OpenNewInstance)
			{
				return currentConnections;
			}

			return currentConnections.Where(connection => !OpenedConnectionManager.IsOpened(engine, connection, false)).ToArray();
		}

		/// <summary>
		/// Index 0, 1 or 2 selects custom field 1, 2 or 3, and an empty field title falls back to
		/// the default label. Any other index copies an empty value under an empty title. If the
		/// clipboard copy fails, nothing is logged and no notification is shown.
		/// </summary>
		private static void CopyConnectionCustom(ConnectionEngine engine, Connection connection, int index)
		{
			var value = string.Empty;
			var title = string.Empty;

			switch (index)
			{
				case 0:
					value = connection.MetaInformation.GetCustomField1ValueOrSensitive();
					title = string.IsNullOrEmpty(connection.MetaInformation.CustomField1Title) ? UIResources.gbCustomField1 : connection.MetaInformation.CustomField1Title;
					break;
				case 1:
					value = connection.MetaInformation.GetCustomField2ValueOrSensitive();
					title = string.IsNullOrEmpty(connection.MetaInformation.CustomField2Title) ? UIResources.gbCustomField2 : connection.MetaInformation.CustomField2Title;
					break;
				case 2:
					value = connection.MetaInformation.GetCustomField3ValueOrSensitive();
					title = string.IsNullOrEmpty(connection.MetaInformation.CustomField3Title) ? UIResources.gbCustomField3 : connection.MetaInformation.CustomField3Title;
					break;
			}

			if (!ClipboardManager.Copy(engine, value, true, true, ClipboardCopyMethod.Default))
			{
				return;
			}

			DataEntryConnectionTypeService.TouchCopyCustomData(engine, connection, title, null, ConnectionLogMessage.CopyCustomField);
			TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.CustomFieldCopiedInTheClipboard,
			                                      ImageResources.GetSvgLargeImage(SvgNames.CopyPassword), false, null);
		}
	}
}
