using System.Collections.Generic;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Gtk;
using DialogResult = System.Windows.Forms.DialogResult;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK UIManager's windows that the GTK views call (static extension members of the core
    /// UIManager): the other windows hidden while the application is locked, the log viewer, the
    /// list and team-folder pickers, and the prompts the UI service holds.
    /// </summary>
    internal static class UIManagerWindows
    {
        /// <summary>
        /// Windows hidden by MinimizeOtherWindows, shown again and forgotten by
        /// RestoreOtherWindows.
        /// </summary>
        private static readonly List<Window> minimizedWindows = new List<Window>();

        extension(UIManager)
        {
            public static void MinimizeOtherWindows(IMainForm mainForm)
            {
                var topLevels = Window.ListToplevels();
                // Windows are hidden rather than iconified. Windows hidden by an earlier call are no
                // longer visible, so they are not added twice.
                foreach (var toplevel in topLevels)
                {
                    if (toplevel.Visible && toplevel != mainForm)
                    {
                        toplevel.Visible = false;
                        minimizedWindows.Add(toplevel);
                    }
                }
            }

            public static void RestoreOtherWindows()
            {
                // After the loop the list is emptied, so a second restore does nothing.
                foreach (var window in minimizedWindows)
                {
                    window.Visible = true;
                }
                minimizedWindows.Clear();
            }

            public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
            {
                if (string.IsNullOrEmpty(text) && System.IO.File.Exists(FileManager.LogFileName))
                {
                    text = Daldevel.Hub.Interoperability.Common.FileUtils.ReadAllText(FileManager.LogFileName);
                }

                // Enable shows the text in a viewer. LogAndEventException and LogOnly open the
                // application logs instead. Any other setting shows nothing.
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Enable)
                {
                    var window = new ViewLogWindow(text, fileName, scrollToEnd, canClear);
                    window.Run();
                    window.Dispose();
                }
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.LogAndEventException || OptionManager.Options.LocalLogRecord == LocalLogRecordType.LogOnly)
                {
                    ActionManager.ApplicationLogs();
                }
            }

            public static System.Data.DataRow ShowSelectFromList(System.Data.DataTable table, ColumnBinding[] bindings, string title = null, Image image = null)
            {
                using (var window = new SelectFromListWindow(table, bindings, title, image))
                {
                    var response = window.Run();
                    if (response != (int) ResponseType.Ok)
                    {
                        return null;
                    }

                    return window.CurrentRow;
                }
            }

            public static Business.PamTeamFolderViewModel SelectPamTeamFolder(Business.PamTeamFolderViewModel current, Business.PamTeamFolderViewModel[] teamFolders, bool showFavorites = false)
            {
                using (var window = new SelectPamTeamFolderWindow(showFavorites))
                {
                    window.LoadData(teamFolders, false);
                    window.TeamFolder = current;

                    var result = window.Run();
                    if (result != (int)ResponseType.Ok)
                    {
                        return null;
                    }

                    return window.TeamFolder;
                }
            }

            /// <summary>The short forms the data-source views call: no file name, no clear button.</summary>
            public static void ShowLogFile(string text, string fileName = null, bool scrollToEnd = false) => UIManager.ShowLogFile(text, fileName, scrollToEnd, false);

            public static (DialogResult, int) ShowGenericCommandLinkPrompt(Image icon, string message, params string[] buttons) => Kernel.UIService.ShowGenericCommandLinkPrompt(icon, message, buttons);

            public static void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool cache) => Kernel.UIService.ShowDiagnoseSQLiteOfflineCache(dataSource, cache);
        }
    }
}
