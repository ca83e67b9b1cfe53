/*
 * Imports entries from a CSV file for a sync connection and builds the group entries they need.
 * CreateConnections expands environment variables in the configured file name and passes it to
 * ImportFromCsv. ImportFromCsv reads the file's header to derive column mappings, imports with the
 * sync's template or as plain logins, and stamps each imported entry with the sync's ID as its
 * creation source. Unless virtual groups are requested and allowed, CreatePhysicalGroupConnections
 * then adds a VirtualGroup entry for each path level not yet present. Import failures are logged
 * and, unless the sync is silent, shown to the user.
 */
using CsvHelper;
using CsvHelper.Configuration.Attributes;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class CsvSynchronizer : SynchronizerBase
{
    public CsvSynchronizer(ISynchronizerExecutionContext context) : base(context, SyncConnectionType.CSV) { }

    public override SyncField[] FieldsToSynchronize => [];

    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        // Progress shows a fixed 0 of 100 and is hidden once the import and the group building are
        // done.
        Context.ShowProgress("Fetching entries...", 0, 100);
        LogDebug("CreateConnections", "Creating connections");

        List<Connection> connections = [];
        ImportFromCsv(Context.ExpandEnvironmentVariables(syncConnection.Sync.FileName), syncConnection, connections);

        if (!syncConnection.Sync.CreateVirtualGroups || !Context.AllowVirtualGroups)
        {
            connections.AddRange(CreatePhysicalGroupConnections(syncConnection, connections));
        }

        Context.HideProgress();

        // The second tuple value is always false.
        return (connections.ToArray(), false);
    }

    /// <summary>
    /// Walks each group path of each entry level by level, building the cumulative path with '\\'.
    /// If SplitGroupPath yields Servers and Prod, it checks "Servers" and then "Servers\\Prod". A
    /// null sync connection yields an empty list.
    /// </summary>
    public override List<Connection> CreatePhysicalGroupConnections(Connection? syncConnection, List<Connection> connections)
    {
        if (syncConnection == null)
        {
            return new List<Connection>();
        }

        var existingGroupEntries = new List<Connection>();

        foreach (var connection in connections)
        {
            foreach (string group in connection.Groups)
            {
                string currentGroup = string.Empty;

                foreach (string subGroup in SplitGroupPath(group))
                {
                    if (string.IsNullOrEmpty(currentGroup))
                    {
                        currentGroup = subGroup;
                    }
                    else
                    {
                        // For group entries, each level past the first is appended to the
                        // ancestor path.
                        if (connection.ConnectionType == ConnectionType.Group)
                        {
                            currentGroup = currentGroup + $"\\{subGroup}";
                        }
                        else
                        {
                            currentGroup = currentGroup + $"\\{subGroup}";
                        }
                    }

                    var connectionGroupEntry = Context?.FindConnectionGroup(currentGroup);

                    // A new entry is needed only when the context has no such group and no
                    // imported group entry has exactly this Group value.
                    if (connectionGroupEntry == null)
                    {
                        connectionGroupEntry = connections
                            .FirstOrDefault(c => 
                            {
                                if (c.ConnectionType != ConnectionType.Group)
                                {
                                    return false;
                                }

                                if (c.Group != currentGroup)
                                {
                                    return false;
                                }
                                
                                return true;
                            });

                        if (connectionGroupEntry == null)
                        {
                            // The new VirtualGroup entry is named after the current level. It is
                            // kept once per Group and Name pair, so several entries sharing a path
                            // produce one group entry per level.
                            connectionGroupEntry = Context?.CreateDefaultTypeTemplate(GroupConnectionType.VirtualGroup, currentGroup);

                            if (connectionGroupEntry != null)
                            {
                                connectionGroupEntry.Name = subGroup;

                                if (!existingGroupEntries.Any((c) =>
                                {
                                    return c.Group == connectionGroupEntry.Group && c.Name == connectionGroupEntry.Name;
                                }))
                                {
                                    existingGroupEntries.Add(connectionGroupEntry);
                                }
                            }
                        }
                    }
                }
            }
        }

        return existingGroupEntries;
    }

    /// <summary>
    /// Only NotImplementedException propagates. Errors reported in the import result and all other
    /// exceptions are logged through the context, and a message is shown unless the sync is silent.
    /// </summary>
    public void ImportFromCsv(string fileName, Connection connection, List<Connection> connections)
    {
        try
        {
            // Settings are fixed to a comma delimiter, with the first row as header and every
            // entry forced into the sync's destination group. The mappings are read from the file
            // inside the try, so a missing or unreadable file ends in the general catch.
            CsvImportSettings settings = new CsvImportSettings
            {
                CsvFilePath = fileName,
                Delimiter = ",",
                IsUsingFilePath = true,
                HasHeader = true,
                Group = connection.Sync.DestinationGroup,
                ForceUseGroup = true,
                ImportMappings = GetImportMappings(fileName),
            };

            // A TemplateID that is not a valid GUID makes Guid.Parse throw, and the general catch
            // logs it.
            if (!string.IsNullOrEmpty(connection.Sync.TemplateID))
            {
                settings.TemplateId = Guid.Parse(connection.Sync.TemplateID);
                settings.ConnectionType = GenericCsvImportMode.UseTemplate;
            }
            else
            {
                settings.ConnectionType = GenericCsvImportMode.CreateLogin;
            }

            CsvImportResult result = new CsvImportService(Context).Import(settings);
            
            string errorMessage = result.ErrorMessage ?? String.Empty;
            // Entries are stamped with the sync's IDString as CreationSource and added only when
            // no error message came back; on error nothing is added.
            if (String.IsNullOrEmpty(errorMessage))
            {
                foreach(Connection element in result.Connections)
                {
                    element.CreationSource = connection.IDString;
                    connections.Add(element);
                }
            }
            else if (!string.IsNullOrEmpty(errorMessage))
            {
                ((ICsvPasswordImporterExecutionContext)Context).LogSilentError(errorMessage);
                
                if (!connection.Sync.IsSilent)
                {
                    Context.ShowErrorMessage(errorMessage);
                }
            }
        }
        catch (NotImplementedException)
        {
            throw;
        }
        catch (Exception ex)
        {
            ((ICsvPasswordImporterExecutionContext)Context).LogSilentError(ex);

            if (!connection.Sync.IsSilent)
            {
                Context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
            }
        }
    }

    public override bool ValidatePreSyncParameters(Connection connection)
    {
        // Checks only that a file name is set; whether the file exists is not checked here.
        return !string.IsNullOrEmpty(connection.Sync.FileName);
    }

    protected override IEnumerable<string?> GetConfiguredTemplateIDs(Connection connection)
    {
        yield return connection.Sync.TemplateID;
    }

    /// <summary>
    /// Reads only the first row as the header, using the current culture with a comma delimiter.
    /// GenericLoginCsvImporter derives mappings from the column names, and each mapping field is
    /// then wrapped in '$'.
    /// </summary>
    private static CsvImportMapping[] GetImportMappings(string filename)
    {
        // Adds a missing leading or trailing '$'. "Host" and "$Host" both become "$Host$"; empty
        // values and values already wrapped are returned unchanged.
        static string EnsureVariableQuoted(string field)
        {
            if (string.IsNullOrEmpty(field) || (field.StartsWith('$') && field.EndsWith('$')))
            {
                return field;
            }

            if (!field.StartsWith('$'))
            {
                field = $"${field}";
            }

            if (!field.EndsWith('$'))
            {
                field = $"{field}$";
            }

            return field;
        }

        using TextReader fileReader = new StreamReader(filename);
        var configurations = new CsvHelper.Configuration.CsvConfiguration(System.Threading.Thread.CurrentThread.CurrentCulture);
        configurations.Delimiter = ",";

        using CsvReader csv = new CsvReader(fileReader, configurations);
        csv.Read();
        csv.ReadHeader();

        var mappings = GenericLoginCsvImporter.GenerateMapping(csv.HeaderRecord, true);

        foreach (var mapping in mappings)
        {
            mapping.MappingField = EnsureVariableQuoted(mapping.MappingField);
        }

        return [.. mappings];
    }
}
