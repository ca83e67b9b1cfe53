using System;
using System.IO;
using System.Linq;
using System.Text;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    /// <summary>
    /// Adds to a table's context menu the command that exports the table, as shown, to a CSV file.
    /// </summary>
    public static class TableViewExportHelper
    {
        public static void AddTableViewExportMenus(this NSMenu menu, NSTableView tableView)
        {
            if (menu == null || tableView == null)
            {
                return;
            }

            if (menu.Count > 0)
            {
                menu.AddItem(NSMenuItem.SeparatorItem);
            }

            menu.AddItem(new NSMenuItem(UIResources.mnuExportToCsv, (sender, e) =>
                DialogHelper.ShowSavePanel(new[] { "csv" }, string.Empty, false, true, fileName => File.WriteAllText(fileName, ToCsv(tableView), Encoding.UTF8))));
        }

        /// <summary>
        /// The visible columns' titles, then one line a row with the values the table's data source gives.
        /// </summary>
        public static string ToCsv(NSTableView tableView)
        {
            var columns = tableView.TableColumns().Where(c => !c.Hidden).ToArray();
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", columns.Select(c => Quote(c.Title))));

            if (tableView.DataSource is NSTableViewDataSource dataSource)
            {
                for (nint row = 0; row < tableView.RowCount; row++)
                {
                    csv.AppendLine(string.Join(",", columns.Select(c => Quote(dataSource.GetObjectValue(tableView, c, row)?.ToString()))));
                }
            }

            return csv.ToString();
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
