/*
 * Opens an RDD document entry by importing it as a data source rather than showing a view. Connect
 * prepares the document file, imports its data sources, then adds the first one to the saved
 * options and selects it. Every path returns null, so no connection result is produced.
 */
using System.IO;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(RDDDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(RDDDocumentTypeDescriptor), false)]
	public class RDDDocumentConnector : BaseConnector
	{
		public RDDDocumentConnector()
		{
		}

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// The wait handler is disposed when the block exits, including on each early return.
			using (new WaitProgressHandler(MsgResources.ImportingDataSources))
			{
				string filenamePath = DocumentTypeService.PrepareDocument(connection);

				if(!File.Exists(filenamePath))
				{
					UIService.ShowErrorMessage(string.Format(MsgResources.FileNotFound, filenamePath));
					return null;
				}

				var dataSources = ImportExportManager.ImportDataSource(filenamePath);

				if (dataSources == null || dataSources.Length == 0)
				{
					return null;
				}

				// Only the first imported data source is used; any others in the file are ignored.
				var dataSource = dataSources[0];

				if (DataSourceManager.SelectDataSource(dataSource.ID))
				{
					return null; // We already have a open data source with the same ID
				}

                OptionManager.Options.DataSourceList.Add(dataSource);

				// After the add, the new entry is selected by ID, the options are saved and the
				// main window's data source list is refreshed.
				var success = DataSourceManager.SelectDataSource(dataSource.ID);
				OptionManager.SaveOptions();
				UIService.FrmMain.RefreshDataSources();

				return null;
			}
		}
	}
}
