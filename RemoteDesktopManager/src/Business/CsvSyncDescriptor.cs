/*
 * Turns the rows of a comma-separated file into connections for a CSV sync entry.
 * CreateConnections expands environment variables in the sync file name and passes it to
 * ImportFromCsv. ImportFromCsv builds the import settings from the sync entry and takes the column
 * mappings from the file's header row through GetImportMappings. It then tags each imported
 * connection with the sync entry's ID. Unless the sync creates virtual groups, CreateConnections
 * then adds group entries for any folder path that neither the engine nor the import already
 * holds. Failures are logged and, unless the sync is silent, shown to the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CsvConfiguration = CsvHelper.Configuration.CsvConfiguration;
using CsvReader = CsvHelper.CsvReader;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Sync type descriptor for CSV files, driven by the sync entry's FileName, TemplateID,
    /// DestinationGroup, CreateVirtualGroups and IsSilent settings.
    /// </summary>
    public class CsvSyncDescriptor : SyncTypeDescriptor
    {
        public CsvSyncDescriptor() :
            base(BusinessResources.SyncConnectionType_CSV, SyncConnectionType.CSV, SvgNames.Sync)
        {
        }

        protected override string DebugHeader => nameof(CsvSyncDescriptor);

        /// <summary>
        /// Returns an empty array when either argument is null; otherwise returns the imported
        /// connections plus any group entries added below, with false as the second element in
        /// every case.
        /// </summary>
        public override (Connection[], bool) CreateConnections(ConnectionEngine engine, Connection syncConnection)
        {
            if (engine == null || syncConnection == null)
            {
                return ([], false);
            }

            this.LogDebug(nameof(this.CreateConnections), "Creating connections");

            var connections = new List<Connection>();
            this.ImportFromCsv(VariableManager.ExpandEnvironmentVariables(syncConnection.Sync.FileName), syncConnection,
                connections);
            // Without virtual groups each folder in an imported path needs a real group entry, so
            // one is made for every level that does not exist yet.
            if (!syncConnection.Sync.CreateVirtualGroups)
            {
                var groups = new List<Connection>();
                foreach (var connection in connections)
                {
                    foreach (string groupName in connection.Groups)
                    {
                        string currentGroup = string.Empty;
                        // The path is built up one segment at a time, so "A\B\C" is checked as
                        // "A", then "A\B", then "A\B\C", and each level can get its own group
                        // entry.
                        foreach (var group in GroupConnectionManager.SplitGroup(groupName, false))
                        {
                            if (string.IsNullOrEmpty(currentGroup))
                            {
                                currentGroup = group;
                            }
                            else if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group)
                            {
                                currentGroup += "\\" + group;
                            }
                            else
                            {
                                currentGroup += "\\" + group;
                            }

                            // Existing groups in the engine come first, then group entries from
                            // this import whose Group equals the current path; a new entry is made
                            // only when both lookups fail.
                            Connection groupConnection = engine.FindConnectionGroup(currentGroup, true);
                            if (groupConnection == null)
                            {
                                groupConnection = connections.FirstOrDefault(c =>
                                {
                                    if (c.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.Group)
                                    {
                                        return false;
                                    }

                                    if (c.Group != currentGroup)
                                    {
                                        return false;
                                    }

                                    return true;
                                });

                                if (groupConnection == null)
                                {
                                    groupConnection =
                                        TemplateManager.CreateDefaultTypeTemplate(GroupConnectionType.Host, null,
                                            false, currentGroup);
                                    groupConnection.Name = group;

                                    // New entries go into the separate groups list, which the
                                    // lookup above does not search, so this check stops two
                                    // connections under the same path from adding the same group
                                    // twice.
                                    if (groups.All(c =>
                                        {
                                            return c.Group != groupConnection.Group ||
                                                   c.Name != groupConnection.Name;
                                        }))
                                    {
                                        groups.Add(groupConnection);
                                    }
                                }
                            }
                        }
                    }
                }

                connections.AddRange(groups);
            }

            return (connections.ToArray(), false);
        }

        /// <summary>
        /// Appends the imported connections to the given list rather than returning them; on a null
        /// result, an importer error message or an exception, nothing is added.
        /// </summary>
        public void ImportFromCsv(string fileName, Connection connection, List<Connection> connections)
        {
            try
            {
                var errorMsg = string.Empty;
                var importSettings = new CsvImportManager.CsvImportSettings();
                if (!string.IsNullOrEmpty(connection.Sync.TemplateID))
                {
                    // A TemplateID that is not a valid GUID throws here and ends up in the general
                    // catch below, so nothing is imported.
                    importSettings.TemplateId = Guid.Parse(connection.Sync.TemplateID);
                    importSettings.ConnectionType = GenericCsvImportMode.Template;
                }
                else
                {
                    importSettings.ConnectionType = GenericCsvImportMode.Host;
                }

                importSettings.CsvFilePath = fileName;
                importSettings.IsUsingFilePath = true;
                importSettings.HasHeader = true;
                importSettings.Group = connection.Sync.DestinationGroup;
                importSettings.ForceUseGroup = true;
                importSettings.Delimiter = ",";

                // Mappings come from the file's own header row, which is why HasHeader is set and
                // the delimiter matches the one GetImportMappings uses.
                importSettings.ImportMappings = CsvSyncDescriptor.GetImportMappings(fileName);
                var result = CsvImportManager.Import(importSettings);
                // A null result is only written to the debug log, with no error message and no
                // view refresh.
                if (result == null)
                {
                    this.LogDebug(nameof(this.ImportFromCsv), $"Error getting result");
                    return;
                }

                // Connections are added only when the importer reports no error; on an error the
                // whole result is dropped.
                if (string.IsNullOrEmpty(result.ErrorMessage))
                {
                    foreach (var conn in result.Connections)
                    {
                        conn.CreationSource = connection.IDString;
                        connections.Add(conn);
                    }
                }
                else
                {
                    errorMsg = result.ErrorMessage;
                    LogManager.LogSilentError(errorMsg, true);
                    if (!connection.Sync.IsSilent)
                    {
                        UIManager.ShowErrorMessage(errorMsg);
                    }
                }

                // The view refresh goes through ThreadManager and runs after both a successful
                // import and an importer error, but not after an exception.
                ThreadManager.Invoke(UIManager.RefreshView);
            }
            catch (NotImplementedException)
            {
                // Lets NotImplementedException reach the caller; any other exception is logged and
                // reported below.
                throw;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);
                if (!connection.Sync.IsSilent)
                {
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                }
            }
        }

        protected override bool ValidatePreSyncParameters(Connection connection)
        {
            // Only checks that a file name is set; whether the file exists is not checked here.
            if (string.IsNullOrEmpty(connection.Sync.FileName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the file on its own and reads only the header row, so the file is read twice
        /// during an import: once here and once by CsvImportManager.
        /// </summary>
        internal static CsvImportManager.CsvImportMapping[] GetImportMappings(string filename)
        {
            using TextReader textReader = new StreamReader(filename);
            var csvConfig = new CsvConfiguration(System.Threading.Thread.CurrentThread.CurrentCulture)
            {
                Delimiter = ","
            };
            using var reader = new CsvReader(textReader, csvConfig);
            // CsvHelper needs a row to be read before ReadHeader can take it, so the first row of
            // the file is treated as the header.
            reader.Read();
            reader.ReadHeader();

            // The importer builds the shared mapping type; the import here takes its own.
            var mappings = GenericLoginCsvImporter.GenerateMapping(reader.HeaderRecord, true)
                .Select(m => new CsvImportManager.CsvImportMapping { ImportProperty = m.ImportProperty.GetValueOrDefault(), MappingField = m.MappingField })
                .ToArray();
            foreach (var mapping in mappings)
            {
                mapping.MappingField = EnsureVariableQuoted(mapping.MappingField);
            }

            return mappings;
        }


        /// <summary>
        /// Wraps a field name in dollar signs unless it already has both: "Host" and "Host$" both
        /// become "$Host$". Null, empty and already wrapped values, including a lone "$", come back
        /// unchanged.
        /// </summary>
        private static string EnsureVariableQuoted(string field)
        {
            if (string.IsNullOrEmpty(field) || (field.StartsWith('$') && field.EndsWith('$')))
            {
                return field;
            }

            if (!field.StartsWith('$'))
            {
                field = "$" + field;
            }

            if (!field.EndsWith('$'))
            {
                field += "$";
            }

            return field;
        }
    }
}
