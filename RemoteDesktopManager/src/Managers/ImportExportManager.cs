using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway for reading and writing RDM files and for parsing RDP content.
    /// </summary>
    static class ImportExportManager
    {
        /// <summary>
        /// Builds an entry from raw RDP text; the flag decides whether the application's default
        /// options are applied on top.
        /// </summary>
        public static Connection BuildRDPConnection(string rdpContent, bool applyRDMDefaultOptions) => Kernel.ImportExportService.BuildRDPConnection(rdpContent, applyRDMDefaultOptions);

        /// <summary>
        /// The master key is optional and null by default; it is forwarded unchanged.
        /// </summary>
        public static RDMExport DeserializeRDMFile(string fileName, string? masterkey = null) => Kernel.ImportExportService.DeserializeRDMFile(fileName, masterkey);

        /// <summary>
        /// A wait progress is shown unless the caller passes false.
        /// </summary>
        internal static string ExportToRDMString(Connection[] connections, ConnectionExportSettings connectionExportSettings, bool showWaitProgress = true) => Kernel.ImportExportService.ExportToRDMString(connections, connectionExportSettings, showWaitProgress);

        /// <summary>
        /// Tells the user how many entries the import added, to the user's vault or to the current one.
        /// </summary>
        internal static void ShowImportStatus(ImportResult importResult, ImportMode importMode)
        {
            if (importResult == null)
                return;

            var engine = EngineCurrencyManager.DataSourceEngine;
            UIManager.ShowMessage(engine?.IsPrivate == true
                ? string.Format(Properties.MsgResources.ImportedXEntriesToUserVault, importResult.AddCount)
                : string.Format(Properties.MsgResources.ImportedXEntriesToVaultY, importResult.AddCount, engine?.Repository?.Name));
        }

        internal static void ExportToRDMFile(string fileName,
            Connection[] connections,
            ConnectionExportSettings exportSettings)
        {
            Kernel.ImportExportService.ExportToRDMFile(fileName, connections, exportSettings);
        }

        internal static void ExportConnectionToXmlFile(Connection[] connections, string fileName, string password) => Kernel.ImportExportService.ExportConnectionToXmlFile(connections, fileName, password);

        internal static void ExportToRDPFile(Connection connection, string fileName, OpenConnectionMode openConnectionMode) => Kernel.ImportExportService.ExportToRDPFile(connection, fileName, openConnectionMode);

        internal static Connection[] ReadConnectionsFromRDMFile(string fileName,  string? masterkey = null) => Kernel.ImportExportService.ReadConnectionsFromRDMFile(fileName, masterkey);

        /// <summary>
        /// The VPN entry of an RDM file (a data source's before-connect VPN): its first entry of type VPN, or null when
        /// no file is named, it does not exist or it holds no VPN entry.
        /// </summary>
        internal static Connection GetVPNConnectionFromRDMFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
            {
                return null;
            }

            return System.Linq.Enumerable.FirstOrDefault(ReadConnectionsFromRDMFile(fileName) ?? new Connection[0], c => c.ConnectionType == ConnectionType.VPN);
        }

        /// <summary>
        /// Reverses protection of content with the given master key; both are forwarded unchanged.
        /// </summary>
        internal static string Unprotect(string content, string masterKey) => Kernel.ImportExportService.Unprotect(content, masterKey);

        /// <summary>
        /// The folder dropped files are imported into: the one selected in the main window (empty for the root).
        /// </summary>
        internal static string GetCurrentGroupUserChoice() => Kernel.UIService.FrmMain?.CurrentGroup ?? string.Empty;

        /// <summary>
        /// Imports the entries files and links the RDP files into that folder, without asking.
        /// </summary>
        internal static void ImportOrLinkFiles(string[] fileNames, string currentGroup) => Kernel.ImportExportService.ImportOrLinkFiles(fileNames, true, currentGroup);

        internal static void ImportOrLinkFiles(ConnectionEngine engine, string[] fileNames, string currentGroup) => ImportOrLinkFiles(fileNames, currentGroup);

        /// <summary>
        /// Reads an Azure Bastion host's .rdp contents ("key:type:value" lines) into the entry: its address, alternate
        /// address and gateway (host, access token, credentials source, usage methods); false when they name no address.
        /// </summary>
        public static bool ImportFromRDPStringAzure(Connection connection, string rdpContent)
        {
            var fullAddress = string.Empty;

            foreach (var line in (rdpContent ?? string.Empty).Split('\n'))
            {
                var parts = line.TrimEnd('\r').Split(':', 3);
                if (parts.Length < 3)
                    continue;

                var value = parts[2];
                int.TryParse(value, out var number);

                switch (parts[0].Trim().ToLowerInvariant())
                {
                    case "full address": fullAddress = value; break;
                    case "alternate full address": connection.RDP.AlternateFullAddress = value; break;
                    case "gatewayhostname": connection.RDP.GatewayHostname = value; break;
                    case "gatewayaccesstoken": connection.RDP.GatewayAccessToken = value; break;
                    case "gatewaycredentialssource": connection.RDP.GatewayCredentialsSource = (RDPGatewayCredentialsSource)number; break;
                    case "gatewayusagemethod": connection.RDP.GatewayUsageMethod = (RDPGatewayUsageMethod)number; break;
                    case "gatewayprofileusagemethod": connection.RDP.GatewayProfileUsageMethod = (RDPGatewayProfileUsageMethod)number; break;
                }
            }

            if (string.IsNullOrEmpty(fullAddress))
                return false;

            connection.HostWithPort = fullAddress;
            return true;
        }

        /// <summary>The XML element for a value, as the XML export writes it.</summary>
        public static string GetXmlNode(string name, object value) => ExportXmlManager.GetXmlNode(name, value);
    }
}
