using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public static partial class DialogHelper
	{
		/// <summary>A keyboard layout row as the list shows it: its name, with its layout code.</summary>
		private sealed class KeyboardLayoutItem
		{
			public KeyboardLayoutItem(Core.DataRow row)
			{
				Code = row["LayoutCode"] as string;
				Name = row["Name"] as string;
			}

			public string Code { get; }

			public string Name { get; }

			public override string ToString() => Name;
		}

		/// <summary>
		/// Lets the user pick one of the RDP service's keyboard layouts, sorted by name. True with the chosen layout's
		/// code on OK with a selection; false otherwise.
		/// </summary>
		public static bool TrySelectKeyboardLayout(out string layoutCode)
		{
			layoutCode = null;
			var layouts = Kernel.RDPService.GetKeyboardLayoutDataTable().Rows.Cast<Core.DataRow>().Select(r => new KeyboardLayoutItem(r))
				.OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase).ToArray();

			var controller = new SelectFromObjectListViewController(UIResources.lblKeyboard, null, layouts);
			if (RunSheetForController(controller) != DialogResult.OK || controller.CurrentItem is not KeyboardLayoutItem layout)
			{
				return false;
			}

			layoutCode = layout.Code;
			return true;
		}
	}
}
