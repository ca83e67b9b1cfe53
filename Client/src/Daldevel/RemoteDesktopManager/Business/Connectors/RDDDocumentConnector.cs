/*
 * Imports a data-source definition stored in a document entry and switches the application to it
 * instead of opening a session. Connect prepares the file, applies read-only handling and imports
 * it with ImportExportManager. If the first data source cannot already be selected, it adds that
 * source to the sensitive options, selects it, saves options and refreshes the main form's list.
 * Connect always returns null.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(RDDDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof(RDDDocumentTypeDescriptor), true)]
	public class RDDDocumentConnector : BaseCoreConnector
	{
		public RDDDocumentConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// The progress indicator stays up for the whole import and is disposed when the block
			// ends, including on early returns.
			using (new WaitProgressHandler(MsgResources.ImportingDataSources))
			{
				string filename = DocumentTypeService.PrepareDocument(Engine, connection, true);
				if (!File.Exists(filename))
				{
					UIService.ShowErrorMessage(string.Format(MsgResources.FileNotFound, filename));
					return null;
				}

				DocumentTypeManager.SetReadOnlyStateOnOpen(Engine, connection, filename, openConnectionMode);

				BaseConnectionDataSource[] dataSources = ImportExportManager.ImportDataSource(filename);
				if ((dataSources == null) || (dataSources.Length == 0))
				{
					return null;
				}

				// Only the first imported data source is used; any others are ignored.
				BaseConnectionDataSource dataSource = dataSources[0];

				// If selecting by ID returns true, the method ends here, so nothing is added,
				// saved or refreshed.
				if (DataSourceManager.SelectDataSource(dataSource.ID))
				{
					return null;
				}

				OptionManager.OptionSensitive.AddOrUpdateDataSource(dataSource);

				// The source is selected again after AddOrUpdateDataSource so the added entry is
				// chosen before options are saved.
				DataSourceManager.SelectDataSource(dataSource.ID);

				OptionManager.SaveOptions(false);

				UIService.FrmMain.RefreshDataSources();


			}

			return null;
		}
	}
}
