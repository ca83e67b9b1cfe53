using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The macOS form of EditEntriesGeneralSettings: the AppKit BatchEditGeneralViewController sheet (as the session
    /// menu's MnuBatchEditGeneral_Click runs it), where the GTK form (021's ActionManager.EditEntriesGeneral.GtkForms.cs)
    /// runs the GTK BatchEditGeneralSettingsWindow. As there, the edited entries are saved in one batch to the current
    /// UI engine's data source, and the view is refreshed however the sheet closes.
    /// </summary>
    public static partial class ActionManager
    {
        public static void EditEntriesGeneralSettings(IConnectionSource source)
        {
            var connections = PrepareBatchEdit(false, source, false, false);
            var ds = EngineCurrencyManager.CurrentUIEngine.DataSource;
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            var controller = new BatchEditGeneralViewController(connections);
            try
            {
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    return;
                }

                ds.BeginBatch();

                try
                {
                    foreach (var connection in connections)
                    {
                        ConnectionManager.SaveConnection(ds, connection);
                    }
                }
                finally
                {
                    ds.EndBatch();
                }
            }
            finally
            {
                controller.Dispose();
                UIManager.FrmMain.RefreshView(false);
            }
        }
    }
}
