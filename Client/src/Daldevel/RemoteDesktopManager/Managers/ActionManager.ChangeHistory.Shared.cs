// Members of ActionManager moved whole from ActionManager.WhatsNew.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using Daldevel.Images;
using Daldevel.Licensing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Managers;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.DaldevelSend;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
	{
		public static void ShowChangeHistory()
		{
			UpdateManager.ShowLatestVersionInfo();
		}
	}
}
