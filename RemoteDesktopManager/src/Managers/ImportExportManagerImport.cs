using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The import of entries already in memory (the history views bring deleted entries back this way), handed on to
    /// the import service as an RDM export holding them, the import of data source files, and the entries a host already has.
    /// </summary>
    internal static class ImportExportManagerImport
    {
        extension(ImportExportManager)
        {
            internal static ImportResult ImportFromRDMFile(string currentGroup = null, Connection[] connections = null, bool callBeforeImportFromFile = true, ImportParameter parameters = null)
                => Kernel.ImportExportService.ImportFromRDMFile(currentGroup, new RDMExport { Connections = connections ?? new Connection[0] }, callBeforeImportFromFile, parameters);

            /// <summary>The data sources a data source file (.rdd) holds.</summary>
            internal static BaseConnectionDataSource[] ImportDataSource(string fileName) => Kernel.ImportExportService.ImportDataSource(fileName);

            /// <summary>
            /// The entries of the RDM files, gathered into one export (null without files); under the current group
            /// when one is given.
            /// </summary>
            internal static RDMExport GetConnectionFiles(string[] fileNames, string masterkey = null, string currentGroup = null)
            {
                if (fileNames == null || fileNames.Length == 0)
                {
                    return null;
                }

                var connections = fileNames.SelectMany(f => ImportExportManager.DeserializeRDMFile(f, masterkey)?.Connections ?? new Connection[0]).ToArray();
                if (!string.IsNullOrEmpty(currentGroup))
                {
                    foreach (var connection in connections)
                    {
                        connection.Group = string.IsNullOrEmpty(connection.Group) ? currentGroup : currentGroup + "\\" + connection.Group;
                    }
                }

                return new RDMExport { Connections = connections };
            }

            /// <summary>The names of the entries whose host is the computer or the IP address.</summary>
            internal static string ExistList(string computer, string ip) => Kernel.ImportExportService.ExistList(computer, ip);

            /// <summary>The current entries whose host (without its port) is the computer or the IP address.</summary>
            internal static Connection[] ExistConnectionList(string computer, string ip)
            {
                var hosts = new[] { computer, ip }.Where(h => !string.IsNullOrEmpty(h)).Select(HostName).ToArray();
                return (ConnectionManager.Connections ?? new Connection[0])
                    .Where(c => hosts.Contains(HostName(c.GetHost()), StringComparer.OrdinalIgnoreCase))
                    .ToArray();
            }
        }

        /// <summary>
        /// The host without a port; an IPv6 address (several colons) as it is.
        /// </summary>
        private static string HostName(string host)
        {
            var colon = host?.IndexOf(':') ?? -1;
            return colon > 0 && colon == host.LastIndexOf(':') ? host.Substring(0, colon) : host;
        }
    }
}
