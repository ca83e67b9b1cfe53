using Client;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager
    {
        /// <summary>
        /// Imports a file the user already picked (the import menu items of one format pick it in their own open
        /// panel, with that format's filter): as DoImport(menu, importFilter) does after its file dialog, into the
        /// selected folder (none when the root or an entry is selected), then the view is refreshed.
        /// </summary>
        private void DoImport(IToolStripMenuItem menu, string fileName)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                AccessManager.CheckLicenseExpiring();
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            string currentFolder = null;
            if (ConnectionManager.ConnectionSource.IsGroupSelected && !ConnectionManager.ConnectionSource.IsConnectionRootSelected)
            {
                currentFolder = ConnectionManager.ConnectionSource.CurrentGroup;
            }

            Kernel.ImportExportService.ImportOrLinkFiles(new[] { fileName }, true, currentFolder);
            Source.RefreshView(true);
        }
    }
}
