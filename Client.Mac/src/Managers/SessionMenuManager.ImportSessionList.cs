/*
 * Menu handlers that import connections into the current data source from RDM files, RoyalTS
 * documents, CSV files or pasted CSV text. Most handlers first check whether the data source is
 * expired and, if it is, run the license check and stop. They then run a sheet dialog to pick
 * files or settings. Parsed connections go to SelectImportSessionList, whose five-argument form
 * lists them in a picker and adds only the ticked ones, one at a time, under a wait progress.
 * DoImportSessionList and DoImport instead pass file names straight to ImportExportService and
 * then refresh the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.Utils;
using Foundation;
using RemoteDesktopManager.AddOn;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Imports the RDM files into currentGroup in order and shows a status for each one. A null
        /// result stops the loop, and files imported before it stay imported. The view is always
        /// refreshed, but a connection is selected only when the loop was not stopped. Example: for
        /// files A, B and C, where B returns null, A is imported and reported, C is never tried and
        /// nothing is selected. With no files, importResult stays null and only the refresh
        /// happens.
        /// </summary>
        private static void DoImportSessionList(string currentGroup, IEnumerable<string> fileNames)
        {
            ImportResult importResult = null;
            foreach (var filename in fileNames)
            {
                importResult = ImportExportService.ImportFromRDMFile(currentGroup, filename);
                if (importResult == null)
                {
                    break;
                }

                ImportExportManager.ShowImportStatus(importResult, ImportMode.Add);
            }

            ConnectionManager.ConnectionSource.RefreshView(true);

            if (importResult != null)
            {
                if (importResult.Added.Length > 0)
                {
                    ConnectionManager.ConnectionSource.SelectConnection(importResult.Added[0]);
                }
            }
        }

        /// <summary>
        /// Loads CSV from a file or from pasted text, using the importer's header, separator and
        /// escape settings. It then parses the rows into connections and passes any non-empty
        /// result on for selection before refreshing the view.
        /// </summary>
        private static void ImportCsvDataEntries(IToolStripMenuItem toolStripMenuImportItem, CsvPasswordImporter importer)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                AccessManager.CheckLicenseExpiring();
                return;
            }

            var insertAsCredential = true;
            var dataEntryType = DataEntryConnectionType.Credential;
            // Yes and No choose the entry kind. Any other answer, cancel included, returns before
            // the CSV dialog opens.
            switch (UIService.ShowYesNoCancelMessage(ImageResources.DashboardOneDriveSmall, MsgResources.DoYouWantToImportTheDataAsWebsiteOrCredential, UIResources.butCredentials, UIResources.butDataEntryWeb, UIResources.butCancel))
            {
                case DialogResult.Yes:
                    dataEntryType = DataEntryConnectionType.Credential;
                    insertAsCredential = false;
                    break;
                case DialogResult.No:
                    dataEntryType = DataEntryConnectionType.DataEntry;
                    break;
                default:
                    return;
            }

            ImportCsvOpenPasteViewController controller = null;
            try
            {
                controller = new ImportCsvOpenPasteViewController();
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    return;
                }

                Connection[] result = null;

                MessageBox.ShowBusyMessage(MsgResources.Processing);
                // The finally hides the busy message even when loading or parsing throws, so an
                // exception does not leave it on screen.
                try
                {
                    Csv csv;
                    if (controller.IsFile)
                    {
                        // LoadFromFile returns a tuple, and only its first item, the parsed Csv,
                        // is used.
                        csv = Csv.LoadFromFile(controller.Filename, importer.HasHeader, importer.Separator, importer.EscapeCharacter).Item1;
                    }
                    else
                    {
                        csv = Csv.LoadFromString(controller.CsvText, importer.HasHeader, importer.Separator, importer.EscapeCharacter);
                    }

                    // On the No branch insertAsCredential is still true, so
                    // ConnectionType.DataEntry is passed. The Yes branch clears it, so
                    // ConnectionType.Credential is passed.
                    result = importer.Import(csv, insertAsCredential ? ConnectionType.DataEntry : ConnectionType.Credential, dataEntryType);
                }
                finally
                {
                    MessageBox.HideBusyMessage();
                }

                if (ArrayUtils.IsNullOrEmpty(result))
                {
                    MessageBox.ShowErrorMessage(MsgResources.NoDataEntryFound);
                    return;
                }

                SelectImportSessionList(toolStripMenuImportItem, result, importer);
                ConnectionManager.ConnectionSource.RefreshView(true);
            }
            finally
            {
                // Release runs on every exit, including the cancel and empty-result returns. The
                // null check covers a constructor that throws.
                controller?.Release();
            }
        }

        private static bool SelectImportSessionList(IToolStripMenuItem toolStripMenuImportItem, Connection[] connections, int? skipCount, int? errorCount, int? parseCount)
        {
            var controller = new ImportItemsViewController();
            controller.LoadItems(ToImportItems(connections));

            // Cancel returns false. Confirming with nothing ticked returns true without adding
            // anything.
            if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
            {
                return false;
            }

            if (controller.SelectedImportItems.Length == 0)
            {
                return true;
            }

            var returnValue = true;
            var max = controller.SelectedImportItems.Length;
            // count is incremented before it is shown, so for three items the message reads 1/3,
            // 2/3 and 3/3.
            var count = 0;

            using (new UIBeginUpdate())
            {
                UIService.ShowWaitProgress(MsgResources.Importing, max, waitProgress =>
                {
                    try
                    {
                        foreach (var item in controller.SelectedImportItems)
                        {
                            // Cancel is checked between items. Items already added stay.
                            if (waitProgress.Cancel)
                            {
                                break;
                            }

                            waitProgress.Message = MsgResources.Importing + " " + ++count + "/" + max;

                            var connection = (Connection)item.Tag;
                            // The group path is read before AddConnection so that the matching
                            // group node can be refreshed afterwards.
                            var path = connection.Group;
                            // Each item is added and saved on its own.
                            ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);

                            ConnectionManager.ConnectionSource.RefreshGroupNodeConnections(path);
                            // Each connection is selected right after it is added, so the last
                            // imported item ends up selected.
                            ConnectionManager.ConnectionSource.SelectConnection(connection);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception ends the loop at the failing item. Earlier items stay
                        // added, the error is logged and false is returned.
                        returnValue = false;
                        LogManager.LogError(ex);
                    }
                }, null);
            }

            return returnValue;
        }

        /// <summary>
        /// Builds one picker row per connection from its group, name and an address column. That
        /// column holds the data entry URL for web browser entries and the host for all others. The
        /// connection itself travels as the row's Tag, which SelectImportSessionList casts back.
        /// Null or empty input gives an empty array.
        /// </summary>
        private static ImportItem[] ToImportItems(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return new ImportItem[] { };
            }

            var list = new List<ImportItem>();
            foreach (var connection in connections)
            {
                if (connection.ConnectionType == ConnectionType.WebBrowser)
                {
                    list.Add(new ImportItem(connection.Group, connection.Name, connection.DataEntry.Url, connection));
                }
                else
                {
                    list.Add(new ImportItem(connection.Group, connection.Name, connection.Host, connection));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Objective-C action entry point that forwards to the EventArgs handler below.
        /// </summary>
        [Export("mnuImportFromRoyalTS_Click:")]
		private void mnuImportFromRoyalTS_Click(NSObject sender)
		{
			mnuImportFromRoyalTS_Click(sender, EventArgs.Empty);
		}
		private void mnuImportFromRoyalTS_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                AccessManager.CheckLicenseExpiring();
                return;
            }

			SelectImportFileController controller = new SelectImportFileController { ImportFilter = FilterConsts.RTS_FILTER };

            // The dialog opens in the selected group, unless no group is selected or the root is
            // selected.
            if (ConnectionManager.ConnectionSource.IsGroupSelected)
            {
                if (!ConnectionManager.ConnectionSource.IsConnectionRootSelected)
                {
                    controller.CurrentFolder = ConnectionManager.ConnectionSource.CurrentGroup;
                }
            }

			if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
			{
				return;
			}

			var selectedFolder = controller.SelectedFolder;
			var fileNames = controller.GetFilesList().ToArray();
			if (ArrayUtils.IsNullOrEmpty(fileNames))
			{
				return;
			}

			List<Connection> connections = new List<Connection>();
			foreach (string filename in fileNames)
			{
				try
				{
					// A file whose extension contains ".rtsz" in any letter case goes to
					// RoyalTSV3Importer. Every other file goes to RoyalTSImporter.
					var extension = FileUtils.GetExtension(filename);
					if (!string.IsNullOrEmpty(extension))
					{
						if (extension.ToLower().Contains(".rtsz"))
						{
							connections.AddRange(RoyalTSV3Importer.Import(filename));
							continue;
						}
					}

					if (!string.IsNullOrEmpty(extension))
					{
						if (extension.ToLower().Contains(".rtsz"))
						{
							connections.AddRange(RoyalTSV3Importer.Import(filename));
							continue;
						}
					}

					connections.AddRange(RoyalTSImporter.Import(filename));
				}
				catch (Exception exception)
				{
					// A failure on any file ends the whole import. Connections parsed from earlier
					// files are dropped and nothing is added.
					MessageBox.ShowErrorMessage(MsgResources.UnableToLoadTheSessionFromFile + filename);
					LogManager.LogDebug(exception, false, true);
					return;
				}
			}

			if (ArrayUtils.IsNullOrEmpty(connections))
			{
				MessageBox.ShowErrorMessage(MsgResources.NoSessionFound + ". Files: " + string.Join(", ", fileNames));
				return;
			}

			// A folder picked in the dialog is passed to ChangeImportGroup together with all the
			// parsed connections before they are offered for selection.
			if (!string.IsNullOrEmpty(selectedFolder))
			{
				ChangeImportGroup(selectedFolder, connections);
			}

			SelectImportSessionList(sender as IToolStripMenuItem, connections.ToArray(), (CsvPasswordImporter)null);
		}

        private void mnuImportSessionGenericCsv_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                AccessManager.CheckLicenseExpiring();
                return;
            }

            // result starts as Cancel, so if the sheet throws, the finally skips the refresh. Only
            // an OK answer refreshes the view.
            var result = DialogResult.Cancel;
            try
            {
                result = DialogHelper.RunSheetForController(new ImportCsvViewController(ConnectionManager.ConnectionSource.CurrentGroup));
            }
            finally
            {
                if (result == DialogResult.OK)
                {
                    ConnectionManager.ConnectionSource.RefreshView(true);
                }
            }
        }

        /// <summary>
        /// This handler opens its settings sheet without checking whether the data source is
        /// expired.
        /// </summary>
        private void mnuImportGenericCsv_Click(object sender, EventArgs e)
        {
            ImportGenericCsvViewController ctrl = null;
            try
            {
                ctrl = new ImportGenericCsvViewController();
                if (DialogHelper.RunSheetForController(ctrl) == DialogResult.OK)
                {
                    var result = CsvImportManager.Import(ctrl.GetCsvImportSettingResults);
                    // A null result from CsvImportManager ends silently, while an empty connection
                    // list shows an error.
                    if (result == null)
                    {
                        return;
                    }

                    if (ArrayUtils.IsNullOrEmpty(result.Connections))
                    {
                        MessageBox.ShowErrorMessage(MsgResources.NoEntryFound);
                        return;
                    }

                    SelectImportSessionList(sender as IToolStripMenuItem, result.Connections, result.SkipCount, result.ErrorCount, result.ParseCount);
                    ConnectionManager.ConnectionSource.RefreshView(true);
                }
            }
            finally
            {
				ctrl?.Release();
			}
        }

        private void mnuImportLoginOnePasswordCsv_Click(object sender, EventArgs e)
        {
            // A new importer with a fresh execution context is built on each click.
            ImportCsvDataEntries(sender as ToolStripMenuItem, new OnePasswordCsvImporter(new CsvPasswordImporterExecutionContext()));
        }

        private void DoImport(IToolStripMenuItem menu, string[] importFilter = null)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                AccessManager.CheckLicenseExpiring();
                return;
            }

			SelectImportFileController controller = new SelectImportFileController();
			if (ConnectionManager.ConnectionSource.IsGroupSelected)
			{
				if (!ConnectionManager.ConnectionSource.IsConnectionRootSelected)
				{
					controller.CurrentFolder = ConnectionManager.ConnectionSource.CurrentGroup;
				}
			}
			// The caller's filter replaces the dialog's default only when it has entries. Null or
			// empty keeps the default.
			if (!ArrayUtils.IsNullOrEmpty(importFilter))
			{
				controller.ImportFilter = importFilter;
			}

			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
                // An OK with no file URLs chosen does nothing.
                if(controller.FileUrls.Count == 0)
                {
                    return;
                }

                // The chosen files are handed to ImportExportService together with the folder
                // picked in the dialog, and the view is refreshed afterwards.
                ImportExportService.ImportOrLinkFiles(controller.GetFilesList(), true, controller.SelectedFolder);
				Source.RefreshView(true);
			}
		}
    }
}
