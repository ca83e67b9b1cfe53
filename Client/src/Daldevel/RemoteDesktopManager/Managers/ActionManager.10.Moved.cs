// Members of ActionManager moved whole from ActionManager.10.cs (a GTK piece in the copies group): the only copy of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Client.Views.Embedded;
using Daldevel.ADAL;
using Daldevel.Cloud;
using Daldevel.Licensing;
using Daldevel.Logging;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Data;
using Daldevel.RemoteDesktopManager.Business.Onboarding;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Settings;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Server;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
	{
		public static void ViewPamDashboard(ConnectionEngine engine)
		{
			EmbeddedViewManager.FocusPamDashboard(engine);
		}

		public static void ViewAdministrationLogs(ConnectionEngine engine)
		{
			EmbeddedViewManager.FocusAdministrationLogs(engine);
		}

		public static void ShowKeyAgentManager()
		{
			UIManager.ShowKeyAgentManager();
		}

		public static void ViewConnectionHistory(ConnectionEngine engine, Connection currentConnection, bool isRevertAllowed = true)
		{
			using (var window = new Client.Windows.ConnectionViewHistoryWindow(engine, currentConnection, isRevertAllowed))
			{
				window.Run();
				// Connections are reloaded only when the history window reports a change.
				if (window.NeedRefresh)
				{
					RefreshConnections(engine, true);
				}
			}
		}
	}
}
