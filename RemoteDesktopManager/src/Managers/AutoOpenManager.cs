/*
 * Holds the parameters of one open, edit or close request as static properties, which a caller
 * sets before calling Process and which Process clears through Reset. When Close is set, Process
 * only closes the listed connections. Otherwise it works in a fixed order: filter, the single
 * Connection, data source, repository and view mode, department filter, the listed connection IDs,
 * quick connect from a template, then dashboard focus. Connections are first passed through
 * Prepare, which applies the host, port, credential and custom-field overrides to a copy. Most
 * exits call Reset, but the two returns taken when the repository is still locked after a refresh
 * leave all values in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class AutoOpenManager
	{
		private static string tabPageText;

		public static ProtocolHandlerAction Action { get; set; }

		public static bool Close { get; set; }

		public static bool CloseOnDisconnnect { get; set; }

		public static Connection Connection { get; set; }

		public static Guid[] ConnectionIDs { get; set; }

		public static string CredentialID { get; set; }

		public static string CustomField1 { get; set; }

		public static string CustomField2 { get; set; }

		public static string CustomField3 { get; set; }

		public static string CustomField4 { get; set; }

		public static string CustomField5 { get; set; }

		public static Guid DataSourceID { get; set; }

		public static string Department { get; set; }

		public static string Domain { get; set; }

		public static string DynamicCredentialID { get; set; }

		public static string Filter { get; set; }

		public static string HostName { get; set; }

		public static Connection[] LinkedConnections { get; set; }

		public static Dictionary<string, string> OpeningAttributes { get; set; }

		public static OpenConnectionMode OpenConnectionMode { get; set; }

		public static SecureString Password { get; set; }

		public static Guid PlayListMacroConnectionID { get; set; }

		public static int Port { get; set; }

		/// <summary>
		/// The getter formats Port with the invariant culture. The setter ignores null or empty
		/// text and leaves Port unchanged; any other text that fails to parse, overflow included,
		/// sets Port to 0. For example, "3389" gives 3389 and "abc" gives 0.
		/// </summary>
		public static string PortText
		{
			get { return (Port).ToString(CultureInfo.InvariantCulture); }
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						Port = Int32.Parse(value);
					}
					catch
					{
						Port = 0;
					}
				}
			}
		}

		public static string RDGateway { get; set; }

		public static string Repository { get; set; }

		public static TabPageFocusType TabPage { get; set; }

		/// <summary>
		/// The getter returns the stored text only in Custom mode and otherwise the enum name, such
		/// as "None". Null sets None, "dashboard" in any case sets Dashboard, and any other value
		/// sets Custom and stores the text.
		/// </summary>
		public static string TabPageText
		{
			get
			{
				if (TabPage == TabPageFocusType.Custom)
				{
					return tabPageText;
				}
				return TabPage.ToString();
			}

			set
			{
				if (value == null)
				{
					TabPage = TabPageFocusType.None;
				}
				else if (string.Equals(value, TabPageFocusType.Dashboard.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					TabPage = TabPageFocusType.Dashboard;
				}
				else
				{
					TabPage = TabPageFocusType.Custom;
					tabPageText = value;
				}
			}
		}

		public static string TabTitle { get; set; }

		public static string TemplateID { get; set; }

		public static string UserName { get; set; }

		public static void Process()
		{
			// Close takes precedence over every other parameter.
			if (Close)
			{
				DoClose();
				return;
			}

			if (!string.IsNullOrEmpty(Filter))
			{
				FilterManager.Filter = Filter;
				UIService.ApplyFilter();
			}

			// Captured before any data source switch further down, so both refresh calls receive
			// the engine that was current on entry.
			var currentEngineBackup = EngineCurrencyManager.DataSourceEngine;

			if (Connection != null)
			{
				// One refresh is tried; if the repository is still locked, Process stops here
				// without calling Reset.
				if (RepositoryManager.IsLocked)
				{
					ActionManager.RefreshConnections(false, false, true, false, currentEngineBackup);
					if (RepositoryManager.IsLocked)
					{
						return;
					}
				}
				// Opens the copy returned by Prepare, with the overrides applied.
				ConnectionManager.OpenConnection(Prepare(Connection), OpenConnectionMode.Normal);
			}

			// The incoming value is looked up as a database ID, and the result replaces
			// DataSourceID. Only a non-empty result leads to a switch.
			DataSourceID = DataSourceManager.FindDataSourceIDByDBID(DataSourceID.ToString()).ToGuid();

			if (DataSourceID != Guid.Empty)
			{
				// The current ID is a string, hence the case-insensitive text comparison; no
				// switch happens when they already match.
				if (!string.Equals(DataSourceID.ToString(), ConnectionManager.DataSourceID, StringComparison.OrdinalIgnoreCase))
				{
					if (UIService.HasMainForm)
					{
						UIService.RefreshDataSources();
					}

					ActionService.SelectDataSource(DataSourceID);

					if (UIService.HasMainForm)
					{
						UIService.RefreshView();
					}
				}
			}

			// Switches only when a repository is given, several repositories exist, it differs
			// from the current one, and it parses as a Guid. A failed switch is an error unless
			// the target is a private vault, which continues in credential-manager view.
			if (!String.IsNullOrEmpty(Repository) && RepositoryManager.HasMultipleRepositories && !string.Equals(RepositoryManager.RepositoryID, Repository, StringComparison.Ordinal) && Guid.TryParse(Repository, out var guid))
			{
				var success = RepositoryManager.ChangeRepository(guid);
				var isPrivateVault = SetNavigationViewMode();

				if (!success && !isPrivateVault)
				{
					UIManager.ShowErrorMessage(ApplicationManager.IsLauncher ? MsgResources.UnableToLaunchEntry : MsgResources.RepositoryNotFound);
					Reset();
					return;
				}
			}
			else if (Action != ProtocolHandlerAction.Open && Action != ProtocolHandlerAction.OpenSpecialFolder)
			{
				SetNavigationViewMode();
			}

			// A department filter already present is never overwritten.
			if (!String.IsNullOrEmpty(Department) && ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSource.Filters.DepartmentCommandLine))
			{
				ConnectionManager.DataSource.Filters.DepartmentCommandLine = new[] { Department };
				if (UIService.HasMainForm)
				{
					UIService.RefreshAllConnectionView(true);
					UIService.ApplyFilter();
				}
			}

			if (!ArrayUtils.IsNullOrEmpty(ConnectionIDs) && ConnectionManager.IsReadyOrOffline())
			{
				if (RepositoryManager.IsLocked)
				{
					ActionManager.RefreshConnections(false, false, true, false, currentEngineBackup);
					if (RepositoryManager.IsLocked)
					{
						return;
					}
				}

				foreach (var id in ConnectionIDs)
				{
					// Empty IDs are skipped silently, while an ID that is not found stops the loop
					// with an error. For example, [A, unknown, C] acts on A and then stops before
					// C.
					if (id == Guid.Empty) continue;

					var connection = Prepare(EngineCurrencyManager.DataSourceEngine.FindConnection(id));
					if (connection == null)
					{
						UIManager.ShowErrorMessage(ApplicationManager.IsLauncher ? MsgResources.UnableToLaunchEntry : MsgResources.EntryNotFound);
						Reset();
						return;
					}

					// Any other action does nothing to the connection but still waits through the
					// Sleep below.
					switch (Action)
					{
						case ProtocolHandlerAction.Launch:
						case ProtocolHandlerAction.Open:
							// Reads the keys "Comment", "TicketNumber" and "DaldevelGatewayID". A
							// missing key gives an empty string, or a null gateway.
							OpenConnectionParameter openConnectionParameter = new OpenConnectionParameter(OpenConnectionMode);
							if (OpeningAttributes != null)
							{
								openConnectionParameter.Comment = OpeningAttributes.TryGetValue("Comment", out string comment) ? comment : string.Empty;
								openConnectionParameter.TicketNumber = OpeningAttributes.TryGetValue("TicketNumber", out string ticketNumber) ? ticketNumber : string.Empty;
								openConnectionParameter.PamOpenParameters = new PamOpenParameters(CheckOutId: null, ApprovalId: null, DaldevelGatewayId: OpeningAttributes.TryGetValue("DaldevelGatewayID", out string daldevelGatewayId) ? daldevelGatewayId.ToGuid() : null, RequestedAppProtocol: null);
							}
							// Without OpeningAttributes, the parameter carries only the open mode.
							ActionService.OpenConnection(connection, openConnectionParameter);
							break;
						case ProtocolHandlerAction.Edit:
							ActionService.EditConnection(connection, OpenConnectionMode.Normal);
							break;
						case ProtocolHandlerAction.ViewPassword:
							ActionService.ViewPassword(connection, EngineCurrencyManager.CurrentUIEngine);
							break;
					}

					UIService.Sleep(300);
				}
			}

			if (!String.IsNullOrEmpty(TemplateID))
			{
				// A template requires HostName; Port 0 is passed through unchanged.
				if (String.IsNullOrEmpty(HostName))
				{
					UIService.ShowErrorMessage(MsgResources.HostNameRequiredWithTemplate);
					Reset();
					return;
				}

				QuickConnectParameter quickConnectParameter = new QuickConnectParameter();
				quickConnectParameter.HostName = HostName;
				quickConnectParameter.Port = Port;
				quickConnectParameter.CredentialID = CredentialID;
				quickConnectParameter.DynamicCredentialID = DynamicCredentialID;
				quickConnectParameter.UserName = UserName;
				quickConnectParameter.Domain = Domain;
				quickConnectParameter.Password = Password;
				quickConnectParameter.QuickConnectType = TemplateID;
				quickConnectParameter.TabTitle = TabTitle;
				quickConnectParameter.RDGateway = RDGateway;

				QuickConnectService.QuickConnect(quickConnectParameter);
			}

			if (TabPage == TabPageFocusType.Dashboard)
			{
				EmbeddedViewService.FocusDashboard();
			}

			Reset();
		}

		/// <summary>
		/// Closes each non-empty ID in order, sleeping between them, then clears the parameters.
		/// </summary>
		private static void DoClose()
		{
			if (!ArrayUtils.IsNullOrEmpty(ConnectionIDs))
			{
				foreach (Guid id in ConnectionIDs)
				{
					if (id == Guid.Empty) continue;
					OpenedConnectionService.Close(id);
					UIService.Sleep(300);
				}
			}

			Reset();
		}

		/// <summary>
		/// Returns null for null input. Otherwise it overrides only the values that were supplied
		/// on a copy: Port only when above 0, and custom fields only when not blank. Supplying a
		/// user name, domain or password empties CredentialConnectionID.
		/// </summary>
		private static Connection Prepare(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			connection = connection.Copy(null);

			if (!string.IsNullOrEmpty(HostName))
			{
				connection.HostFull = HostName;
			}

			if (Port > 0)
			{
				connection.HostPort = Port;
			}

			if (!string.IsNullOrEmpty(TabTitle))
			{
				connection.TabTitle = TabTitle;
			}

			if (!string.IsNullOrEmpty(UserName))
			{
				connection.CredentialConnectionID = string.Empty;
				connection.HostUserName = UserName;
			}

			if (!string.IsNullOrEmpty(Domain))
			{
				connection.CredentialConnectionID = string.Empty;
				connection.HostDomain = Domain;
			}

			if (!Password.IsNullOrEmpty())
			{
				connection.CredentialConnectionID = string.Empty;
				connection.HostPassword = Password.FromSecureString();
			}

			if (!String.IsNullOrWhiteSpace(CustomField1))
			{
				connection.MetaInformation.SetCustomField1ValueOrSensitive(CustomField1);
			}
			if (!String.IsNullOrWhiteSpace(CustomField2))
			{
				connection.MetaInformation.SetCustomField2ValueOrSensitive(CustomField2);
			}
			if (!String.IsNullOrWhiteSpace(CustomField3))
			{
				connection.MetaInformation.SetCustomField3ValueOrSensitive(CustomField3);
			}
			if (!String.IsNullOrWhiteSpace(CustomField4))
			{
				connection.MetaInformation.SetCustomField4ValueOrSensitive(CustomField4);
			}
			if (!String.IsNullOrWhiteSpace(CustomField5))
			{
				connection.MetaInformation.SetCustomField5ValueOrSensitive(CustomField5);
			}

			return connection;
		}

		/// <summary>
		/// Action, Filter and the stored custom tab text are not cleared, so they remain for the
		/// next request. PlayListMacroConnectionID is set to Guid.Empty.
		/// </summary>
		private static void Reset()
		{
			Connection = null;
			ConnectionIDs = Array.Empty<Guid>();
			PlayListMacroConnectionID = new Guid();
			LinkedConnections = null;
			CredentialID = string.Empty;
			DynamicCredentialID = string.Empty;
			DataSourceID = Guid.Empty;
			Repository = string.Empty;
			Department = string.Empty;
			HostName = string.Empty;
			Port = 0;
			TemplateID = string.Empty;
			UserName = string.Empty;
			Domain = String.Empty;
			Password = null;
			RDGateway = String.Empty;
			Close = false;
			CustomField1 = string.Empty;
			CustomField2 = string.Empty;
			CustomField3 = string.Empty;
			CustomField4 = string.Empty;
			CustomField5 = string.Empty;
			OpenConnectionMode = OpenConnectionMode.Normal;
			TabPage = TabPageFocusType.None;
			TabTitle = string.Empty;
			OpeningAttributes = null;
		}

		/// <summary>
		/// Converts the Repository string to a Guid and returns true when it is a private vault.
		/// Either way it sets the view mode and refreshes the repository list if the main form
		/// exists.
		/// </summary>
		private static bool SetNavigationViewMode()
		{
			bool isPrivateVault = false;

			if (RepositoryManager.IsPrivateVault(Repository.ToGuid()))
			{
				isPrivateVault = true;
				UIService.ViewMode = ViewMode.CredentialManager;
			}
			else
			{
				UIService.ViewMode = ViewMode.Default;
			}

			if (UIManager.FrmMain != null)
			{
				UIManager.FrmMain.RefreshRepositories();
			}

			return isPrivateVault;
		}

		/// <summary>
		/// Searches the top-level entries and then only their direct children, returning the first
		/// ID match. Null entries are skipped, and a null or empty list gives null.
		/// </summary>
		public static Connection FindLinkedConnection(Guid connectionId)
		{
			if (ArrayUtils.IsNullOrEmpty(LinkedConnections))
				return null;

			foreach (Connection connection in LinkedConnections)
			{
				if (connection == null)
					continue;
				if (connection.ID == connectionId)
					return connection;
				foreach (Connection child in connection.Children)
				{
					if (child == null)
						continue;
					if (child.ID == connectionId)
						return child;
				}
			}

			return null;
		}
	}
}
