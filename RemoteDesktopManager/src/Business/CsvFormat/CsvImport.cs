using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.CsvFormat
{
    /// <summary>
    /// Reads the entries of a CSV file whose first row names the columns (as the CSV synchronizer reads it):
    /// one entry a row, under the given folder; with a template, each entry is made from that template.
    /// </summary>
    public static class CsvImport
    {
        /// <summary>
        /// Appends the entries read to connections; false, with the reader's message (empty when it gave
        /// none), when the file could not be read.
        /// </summary>
        public static bool ImportFromCsv(string fileName, string group, Connection template, ref string errorMessage, List<Connection> connections)
        {
            var settings = new CsvImportManager.CsvImportSettings
            {
                CsvFilePath = fileName,
                IsUsingFilePath = true,
                HasHeader = true,
                Delimiter = ",",
                Group = group,
                ConnectionType = template != null ? GenericCsvImportMode.CsvTemplate : GenericCsvImportMode.Generic,
                TemplateId = template?.ID ?? Guid.Empty,
                ImportMappings = CsvSyncDescriptor.GetImportMappings(fileName),
            };

            var result = CsvImportManager.Import(settings);
            if (result?.Connections == null || !string.IsNullOrEmpty(result.ErrorMessage))
            {
                errorMessage = result?.ErrorMessage ?? string.Empty;
                return false;
            }

            connections.AddRange(result.Connections);
            return true;
        }
    }
}
