using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	internal static class TableViewHelper
	{
		/// <summary>
		/// Selects that one row (the previous selection is replaced) and, unless told not to, scrolls it into view.
		/// </summary>
		public static void SelectRow(NSTableView tableView, nint row, bool scrollRowToVisible = true)
		{
			tableView.SelectRow(row, false);
			if (scrollRowToVisible)
			{
				tableView.ScrollRowToVisible(row);
			}
		}
	}
}
