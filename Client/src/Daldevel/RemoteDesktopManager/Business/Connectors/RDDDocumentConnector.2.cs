/*
 * Opening an RDD document imports the data source it describes into the options and switches to
 * it, instead of starting a session. Every path returns null, so the caller treats each outcome as
 * a cancelled connection.
 */
using Client;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(RDDDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(RDDDocumentTypeDescriptor), embedded: true)]
    public class RDDDocumentConnector : BaseConnector
    {
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The wait indicator is disposed when the using block exits, on each of the returns
            // inside it.
            using (new WaitProgressHandler(MsgResources.ImportingDataSources))
            {
                string filename = Kernel.DocumentTypeService.PrepareDocument(connection, true);

                // A missing prepared file is reported with its path before any import is
                // attempted.
                if (!File.Exists(filename))
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.FileNotFound, filename), false);
                    return null; //connection cancel
                }

                BaseConnectionDataSource[] dataSources = ImportExportManager.ImportDataSource(filename);

                // An import that yields no data source cancels without a message.
                if (dataSources == null || dataSources.Length == 0)
                {
                    return null; //connection cancel
                }

                // Only the first imported data source is used; any others are ignored.
                var dataSource = dataSources[0];

                // When SelectDataSource returns true for the ID, nothing is added or saved.
                if (DataSourceManager.SelectDataSource(dataSource.ID))
                {
                    return null; //connection cancel
                }

                // Otherwise the data source is added or updated, then selected, then the options
                // are saved and the main window's data source list is refreshed, in that order.
                OptionManager.OptionSensitive.AddOrUpdateDataSource(dataSource);
                DataSourceManager.SelectDataSource(dataSource.ID);
                OptionManager.SaveOptions(false);
                Kernel.UIService.FrmMain.RefreshDataSources();
                return null; //connection cancel
            }
        }
    }
}
