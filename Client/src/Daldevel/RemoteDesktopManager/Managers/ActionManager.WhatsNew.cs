// Members of ActionManager moved whole from ActionManager.14.cs (a GTK piece in the copies group): the only copy of them.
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
using Gtk;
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

		public static void ShowProductInsights()
		{
			WebBrowserManager.OpenExternal("https://redirection.vendor.example/blog-products");
		}

		public static void ShowWhatsNew(ConnectionEngine engine, bool force = false)
		{
			WhatsNewManager.CheckForNewVersion(engine, force);
		}
	}
}
