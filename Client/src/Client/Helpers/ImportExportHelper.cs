/*
 * Handles files dropped onto the main window. The raw drop data is decoded into local paths, then
 * either attached to the focused connection or imported or linked through ImportExportManager
 * using the user's current group choice. The wait indicator shown at the start is hidden and the
 * view refreshed at the end of the import path.
 */
using System;
using System.Text;
using System.Web;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Helpers
{
    public class ImportExportHelper
    {
        public static void ImportDropppedFiles(ConnectionEngine engine, object sender, DragDataReceivedArgs args)
        {
            UIManager.ShowWaitProgress(MsgResources.Importing);

            // Import files. Updated to work with MacOS. The selecton data do not contain \r.
            var files = Uri.UnescapeDataString(Encoding.UTF8.GetString(args.SelectionData.Data)).Split('\n');
            var cFiles = new string[files.Length - 1];

            for (var c = 0; c < files.Length - 1; c++)
            {
                var str = files[c];
                var idx = str.IndexOf("file://", StringComparison.Ordinal);
                cFiles[c] = (idx >= 0 ? str.Remove(idx, "file://".Length) : str).TrimEnd('\r');
            }
            
            // An attachment drop returns early; if the data source cannot store attachments,
            // nothing is added.
            if (AttachmentManager.IsAttachmentFiles(cFiles))
            {
                if (!engine.DataSource.Attachment.IsSupported)
                {
                    UIService.HideWaitProgress();
                    return;
                }

                AttachmentManager.AddAttachment(engine, UIService.FrmMain.CurrentFocusedConnection, cFiles);
                return;
            }
            else
            {
                string opt = ImportExportManager.GetCurrentGroupUserChoice();

                ImportExportManager.ImportOrLinkFiles(engine, cFiles, opt);
            }

            UIService.HideWaitProgress();

            UIService.RefreshView();
        }
    }
}
