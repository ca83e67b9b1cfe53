using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// macOS forms of members the shared ActionManager pieces call that the GTK pieces (021's ActionManager.ShowTools,
	/// .TemplatesAndMessages) hold with GTK windows: the same steps, with the macOS view controllers and helpers in place of the
	/// GTK windows.
	/// </summary>
	public static partial class ActionManager
	{
		/// <summary>
		/// Security management in the given mode (ManageLicenses opens it on the licences); the macOS security
		/// management checks the data source and the role's right for the mode.
		/// </summary>
		private static void ShowSecurityManagement(SecurityManagementOpenParameters parameters)
		{
			if (parameters == null)
			{
				return;
			}

			InternalOpenSecurityManagement(parameters.Mode);
		}

		/// <summary>
		/// Shows the password of a data entry, credential or folder (ExecuteEntry's view mode): an administrator-only
		/// password is refused to other users; the rest (view comment, status, extraction, the password view, the
		/// log of the view) is the macOS credential password view.
		/// </summary>
		private static void ViewEntryPassword(Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			if (connection.ConnectionType != ConnectionType.DataEntry && connection.ConnectionType != ConnectionType.Credential && connection.ConnectionType != ConnectionType.Group)
			{
				return;
			}

			if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !connection.EngineOrDefault().Context.IsAdministrator)
			{
				UIInteraction.ShowWarning(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
				return;
			}

			ViewCredentialPassword(connection);

			// An entry checked out automatically to view the password is checked back in afterwards.
			if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
			{
				ActionManager.CheckIn(connection);
			}
		}

		/// <summary>
		/// Reconnects an open entry: in place when its embedded view can (and the entry asks for no full reconnect),
		/// else it is closed and opened again (half a second apart). Control states are not refreshed meanwhile.
		/// </summary>
		public static void Reconnect(Connection connection)
		{
			if (connection is null)
			{
				return;
			}

			using (new SetControlStatesDisabler(true))
			{
				var embeddedView = EmbeddedViewManager.GetEmbeddedView(connection);

				if (embeddedView != null)
				{
					var connectionTypeDescriptor = Kernel.ConnectionTypeService.Find(connection);

					// This version's modes: Full always closes and reopens; a gateway session may be forced to.
					if (connectionTypeDescriptor is not null && connectionTypeDescriptor.SupportReconnectEmbedded && connection.ReconnectMode != ReconnectMode.Full && !ShouldForceFullReconnectWithGateway(connection))
					{
						embeddedView.Reconnect();
						return;
					}
				}

				if (!ConnectionManager.CanCloseConnection(connection))
				{
					return;
				}

				ConnectionManager.CloseConnection(connection);

				UIInteraction.Wait(500);

				OpenConnection(connection, new OpenConnectionParameter(OpenConnectionMode.Normal));
			}
		}

		/// <summary>
		/// Shows a log text in the macOS log view.
		/// </summary>
		public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
		{
			DialogHelper.RunSheetForController(new ViewLogFileViewController(text, fileName, scrollToEnd, canClear));
		}

		/// <summary>
		/// Opens the macOS temporary access request list. Its status filter is chosen in the view (the view's own
		/// filter property is private), so the status the caller names is not preselected.
		/// </summary>
		public static void ShowAccessRequestList(AccessRequestStatus status)
		{
			DialogHelper.RunSheetForController(new TemporaryAccessManagementViewController());
		}

		/// <summary>
		/// Opens the entry's documentation (handbook) in an embedded view.
		/// </summary>
		public static void OpenDocumentation(Connection connection)
		{
			if (connection is null)
			{
				return;
			}

			var embeddedHandbook = new EmbeddedHandbookViewController(EngineCurrencyManager.EngineOrDefault(connection), connection);

			EmbeddedViewManager.Open(connection, embeddedHandbook);
		}

		/// <summary>
		/// Saves the dashboard's root overview, only while the root is selected in the dashboard.
		/// </summary>
		public static void SaveAsRootDashboardOverView()
		{
			var embeddedDashboard = EmbeddedViewManager.FreEmbeddedDashboard;
			if (embeddedDashboard is not null && embeddedDashboard.IsRootSelected)
			{
				embeddedDashboard.DashboardRootView.SaveAsRootDashboardOverview();
			}
		}
	}
}
