/*
 * Moves connections into and out of the application. It builds and writes RDP content, and it
 * reads and writes the application's own export format as files or strings. It also exports to
 * CSV, HTML and XML, and imports or exports data-source definitions. Many members take a password
 * or master key, and Unprotect turns protected content plus a master key back into a string.
 * ImportFromRDMFile has two overloads. One starts from a file name. The other starts from an
 * RDMExport that is already deserialized, which DeserializeRDMFile can produce from a file and
 * master key.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using RestSharp;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IImportExportService : IService
	{
        Connection BuildRDPConnection(string rdpContent, bool applyRDMDefaultOptions);

        RDMExport DeserializeRDMFile(string fileName, string masterkey);

        string ExistList(string computer, string ip);

        void ExportConnectionToCsvFile(IEnumerable<Connection> connections, string fileName, string password);

        /// <summary>
        /// isIncludeCreationMetadata defaults to true, unlike the other export methods, which have
        /// no such flag.
        /// </summary>
        void ExportConnectionToHtmlFile(Connection[] connections, string fileName, string password, bool isIncludeCreationMetadata = true);

        void ExportConnectionToXmlFile(Connection[] connections, string fileName, string password);

        bool ExportDataSource(string fileName, BaseConnectionDataSource dataSource);

        /// <summary>
        /// showWaitProgress defaults to true; callers pass false to turn it off.
        /// </summary>
        string ExportToRDMString(Connection[] connections, ConnectionExportSettings connectionExportSettings, bool showWaitProgress = true);

        void ExportToRDMFile(string fileName, Connection[] connections, ConnectionExportSettings exportSettings, ConnectionEngine engine = null);

        void ExportToRDPFile(Connection connection, string fileName, OpenConnectionMode openConnectionMode);

        BaseConnectionDataSource[] ImportDataSource(string fileName);

        ImportResult ImportFromRDMFile(string currentGroup, string fileName, ImportParameter parameters = null);

        ImportResult ImportFromRDMFile(string currentGroup, RDMExport export, bool callBeforeImportFromFile = true, ImportParameter parameters = null);

        bool ImportFromRDPBytes(Connection connection, byte[] bytes);

        void ImportOrLinkFiles(IEnumerable<string> fileNames, bool silent, string currentGroup);

        Connection[] ReadConnectionsFromRDMFile(string fileName, string masterkey = null);

        string Unprotect(string content, string masterKey);

        string WriteToRDP(Connection connection, OpenConnectionMode openConnectionMode);
    }
}
