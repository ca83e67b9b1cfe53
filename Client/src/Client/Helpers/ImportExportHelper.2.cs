/*
 * Handles files dropped onto the window by decoding the drag data into local paths. When
 * AttachmentManager recognizes the paths, they become attachments of the focused connection.
 * Otherwise they are imported or linked through ImportExportManager under the current group
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Helpers
{
    public class ImportExportHelper
    {
		public static void ImportDropppedFiles(object sender, Gtk.DragDataReceivedArgs args)
		{
			UIManager.ShowWaitProgress(MsgResources.Importing);

			var importedFilenameArray = Uri.UnescapeDataString(Encoding.UTF8.GetString(args.SelectionData.Data)).Split('\n');
			string[] importedFiles = new string[importedFilenameArray.Length - 1];
			for (int i = 0; i < importedFilenameArray.Length - 1; i++)
			{
				var temp = importedFilenameArray[i];

				var index = temp.IndexOf("file://", StringComparison.Ordinal);
				importedFiles[i] = (index >= 0 ? temp.Remove(index, "file://".Length) : temp).TrimEnd('\r');
			}

			if (AttachmentManager.IsAttachmentFiles(importedFiles))
			{
				if (!AttachmentManager.IsSupported)
				{
					UIService.HideWaitProgress();
					return;
				}

				AttachmentManager.AddAttachment(((IConnectionSource)UIService.FrmMain).CurrentFocusedConnection, importedFiles);
			}
			else
			{
				string groupUserChoice = ImportExportManager.GetCurrentGroupUserChoice();
				ImportExportManager.ImportOrLinkFiles(importedFiles, groupUserChoice);
				UIService.HideWaitProgress();
				UIService.RefreshView();
			}
		}
	}
}
