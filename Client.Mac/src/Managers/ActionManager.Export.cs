using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ActionManager
	{
		/// <summary>
		/// The macOS export of entries (the advanced search's export button, the session menu's export commands). As the
		/// GTK piece does, it checks the export right and keeps only the entries whose password may be viewed and that
		/// may be edited; the export password is asked in the export dialog, then the file is saved through
		/// ExportConnectionsPrivate.
		/// </summary>
		/// <param name="checkRights">False skips the right checks (the caller has done them).</param>
		public static void ExportDataEntry(ConnectionExportType connectionExportType, Connection[] connections, NSWindow parentWindow, bool checkRights = true)
		{
			if (connections == null)
			{
				return;
			}

			if (checkRights)
			{
				var engine = EngineCurrencyManager.EngineOrDefault(connections.FirstOrDefault());

				if (!engine.Role.CanExport)
				{
					return;
				}

				connections = connections.Where(c => CanViewPassword(c) && engine.Security.EnableEdit(c)).ToArray();
			}

			if (!connections.Any())
			{
				UIManager.ShowErrorMessage(MsgResources.NoDataEntryFoundToExport);
				return;
			}

			var controller = new ExportSingleConnectionViewController(connectionExportType);

			if (controller.RunSheetForController(parentWindow) != DialogResult.OK)
			{
				return;
			}

			ExportConnectionsPrivate(connections, connectionExportType, controller.Password, parentWindow);
		}
	}
}
