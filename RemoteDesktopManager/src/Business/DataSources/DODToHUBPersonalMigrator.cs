/*
 * Moves connection entries from one or more files of a DaldevelOnlineDriveConnectionDataSource
 * into the data source that DODMigrationManager.FindOrCreateHubPersonalDataSource returns.
 * CreateDataSource runs first: it finds or creates the destination and makes it the active data
 * source. If the destination is not ready, it undoes that and returns null. Migrate then runs on a
 * thread-pool thread and reuses the one source object for each file in turn: it validates the
 * master key, loads and re-IDs the entries, puts them under a new uniquely named folder or copies
 * root settings onto the destination root, and saves them. Each file gets a 0 progress report and
 * then a 100 report, with any failure attached.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DODToHubPersonalMigrator : IDisposable
    {
        /// <summary>
        /// Paths of the files to migrate, handled in array order. The array's length also decides
        /// whether a single file may merge into the destination root.
        /// </summary>
        readonly string[] files;
        /// <summary>
        /// One source instance serves every file: Migrate points FileName at each file in turn and
        /// resets its key state. Dispose disposes it, so the migrator owns it once constructed.
        /// </summary>
        readonly DaldevelOnlineDriveConnectionDataSource source;

        /// <summary>
        /// Both references are stored as given; the files array is not copied, so Migrate sees any
        /// later changes the caller makes to it.
        /// </summary>
        public DODToHubPersonalMigrator(DaldevelOnlineDriveConnectionDataSource source, string[] files)
        {
            this.source = source;
            this.files = files;
        }
        
        /// <summary>
        /// Returns the destination only when it is ready, and it then stays the active
        /// ConnectionManager.DataSource. When it is not ready, each change is undone: the
        /// destination is removed from the sensitive options, the default goes back to the previous
        /// data source's ID if setToDefault was requested, options are saved, and the previous data
        /// source is made active again before null is returned.
        /// </summary>
        public BaseConnectionDataSource CreateDataSource(IProgress<DataSourceMigratorProgress> progress, bool setToDefault)
        {
            //step 1 create the datasource
            var currentDataSource = ConnectionManager.DataSource;

            // The destination is made active before IsReady is read. currentDataSource, captured
            // just above, is what the failure branch restores.
            var destination = DODMigrationManager.FindOrCreateHubPersonalDataSource(this.source.Name, this.source.UserName, setToDefault);
            ConnectionManager.DataSource = destination;

            if (destination.IsReady)
            {
                return destination;
            }
            else
            {
                OptionManager.OptionSensitive.RemoveDataSource(destination);
                
                if (setToDefault)
                {
                    // This is undone only when setToDefault was requested, matching the flag
                    // passed to FindOrCreateHubPersonalDataSource.
                    OptionManager.SetDataSourceToDefault(currentDataSource.ID);
                }

                OptionManager.SaveOptionsSensitive();
                ConnectionManager.DataSource = currentDataSource;
                return null;
            }
        }
        
        /// <summary>
        /// Disposes only the source given to the constructor; the destination is left as it is.
        /// </summary>
        public void Dispose()
        {
            source.Dispose();
        }

        /// <summary>
        /// Returns to the caller at the first await while the work runs on a thread-pool thread, so
        /// results arrive only through progress reports and the error message box. destination is
        /// expected to be the ready data source from CreateDataSource.
        /// </summary>
        public async void Migrate(IProgress<DataSourceMigratorProgress> progress, BaseConnectionDataSource destination)
        {
            await Task.Run(() =>
            {
                var destinationConnections = destination.GetConnections();
                
                // The root is the first Group entry whose OfflineAction is not RecoverDeleted. It
                // is picked from GetConnections' result before the caching branch below can
                // replace the list, and stays null when that result is null or holds no such
                // group.
                var rootDestination = destinationConnections?.FirstOrDefault(c =>
                    c.ConnectionType == ConnectionType.Group && c.OfflineAction != OfflineAction.RecoverDeleted);

                // for cache data source, retrieve all connections as dod source drives will never hit the cache
                if (destination.SupportIntelligentCaching && destination.IsIntelligentCachingEnabled)
                {
                    // Afterwards, only the null check and the count of non-Group entries at the
                    // folder decision read this list.
                    destinationConnections = destination.Engine.InternalConnectionList.List.ToArray();
                }
                
                // The list can only be null here when GetConnections returned null and caching did
                // not replace it. The whole migration then stops, with no per-file reports.
                if (destinationConnections == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToRetrieveEntries);
                    return false;
                }

                // Without a found root, the engine's RootConnection is left as it was.
                if (rootDestination != null)
                {
                    destination.Engine.RootConnection = rootDestination;
                }

                // Each file is handled on its own: a failure is reported against that file and the
                // loop goes on to the next one.
                foreach (var file in files)
                {
                    try
                    {
                        // Progress 0 marks the file as started; each path below ends with a 100
                        // report for it.
                        ReportProgress(progress, file, 0);
                            
                        // The shared source is pointed at this file and its master key state is
                        // cleared, so ValidateMasterKey works on this file and not on a key left
                        // over from the previous one.
                        source.FileName = file;
                        source.MasterKey = StringUtils.EmptySecureString;
                        source.MasterKeyPassword = string.Empty;

                        // A failed validation is reported as a UserCancelConnectionException, and
                        // the file is skipped without loading any entries.
                        if (!source.ValidateMasterKey())
                        {
                            ReportProgress(progress, file, 100, new UserCancelConnectionException(MsgResources.MigrationCancelled));
                            continue;
                        }

                        var sourceConnections = source.GetConnections();

                        // Null and empty arrays are both skipped with a NoEntriesFound error.
                        if (ArrayUtils.IsNullOrEmpty(sourceConnections))
                        {
                            ReportProgress(progress, file, 100, new Exception(MsgResources.NoEntriesFound));
                            continue;
                        }

                        var rootSource = sourceConnections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group);
                        // The first Group's ID is read before ChangeConnectionsIDs runs. As a
                        // result, CreationSource on every migrated entry holds the source root's
                        // pre-change ID, or an empty string when the file has no Group.
                        string creationSourceRootID = rootSource?.IDString ?? string.Empty;
                        sourceConnections = ConnectionManager.ChangeConnectionsIDs(sourceConnections);
                        // The root is looked up again in the array that ChangeConnectionsIDs
                        // returned, so CreateRootFolder and MigrateRoot read the entry from that
                        // array.
                        rootSource = sourceConnections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group);

                        var connectionsToAdd = new System.Collections.Generic.List<Connection>();
                        string finalName = string.Empty;
                        // cnt counts name clashes and supplies the numeric suffix for the folder
                        // name.
                        int cnt = 0;

                        // A new folder is made when several files are migrated or when the
                        // destination already holds any non-Group entry. Only a single file going
                        // into a destination that holds just groups, or nothing, merges into the
                        // destination root. In that case finalName stays empty and entries keep
                        // their own Group paths.
                        if (files.Length != 1 || destinationConnections.Count(c => c.ConnectionType != ConnectionType.Group) >= 1)
                        {
                            var baseDODName = $"{FileUtils.GetFileNameWithoutExtension(file)}";
                            finalName = baseDODName;
                            Connection commonRoot;
                            // Loops until no group with the candidate name exists. Example: a file
                            // named Work with groups Work and Work (1) already present. Work is
                            // found, so cnt 1 gives Work (1). That is found too, so cnt 2 gives
                            // Work (2). Work (2) is not found, so finalName is Work (2).
                            for (commonRoot = destination.Engine.FindConnectionGroup(baseDODName, true); commonRoot != null; commonRoot = destination.Engine.FindConnectionGroup(finalName, true))
                            {
                                cnt++;
                                finalName = $"{baseDODName} ({cnt})";
                            }

                            // The new folder goes first in connectionsToAdd. It is not created
                            // when the source has no Group entry, yet the entries below still get
                            // finalName as their Group prefix.
                            CreateRootFolder(finalName, rootSource, connectionsToAdd);
                        }
                        else
                        {
                            // Copies the source root's settings onto the existing destination root
                            // and saves them through the engine. Nothing happens when the
                            // destination has no root group.
                            MigrateRoot(rootSource, destination, rootDestination);
                        }

                        

                        // Node entries are prefixed with the folder path; an empty Group becomes
                        // just the folder name.
                        foreach (var connection in sourceConnections.Where(c => c.ConnectionType == ConnectionType.Node))
                        {
                            connection.CreationSource = creationSourceRootID;

                            if (!string.IsNullOrEmpty(finalName))
                            {
                                // Example: with finalName Work (2), the Group Servers\Prod becomes
                                // Work (2)\Servers\Prod.
                                connection.Group = !string.IsNullOrEmpty(connection.Group) ? finalName + "\\" + connection.Group : finalName;
                            }

                            connectionsToAdd.Add(connection);
                        }

                        // This second pass adds every type except Node and Group. The saved array
                        // therefore holds the new folder, then the nodes, then the rest; source
                        // Group entries are never saved.
                        foreach (var connection in sourceConnections)
                        {
                            if (connection != null && connection.ConnectionType != ConnectionType.Node && connection.ConnectionType != ConnectionType.Group)
                            {

                                connection.CreationSource = creationSourceRootID;

                                if (!string.IsNullOrEmpty(finalName))
                                {
                                    connection.Group = !string.IsNullOrEmpty(connection.Group) ? finalName + "\\" + connection.Group : finalName;
                                }

                                connectionsToAdd.Add(connection);
                            }
                        }

                        // All entries for one file are saved in a single call. A false result
                        // reports the error and moves on to the next file.
                        if (!destination.SaveConnections(connectionsToAdd.ToArray()))
                        {
                            ReportProgress(progress, file, 100, new Exception(MsgResources.AnErrorOccuredWhileSavingEntries));
                            continue;
                        }

                        ReportProgress(progress, file, 100);
                    }
                    catch (Exception e)
                    {
                        // Any exception for this file is reported (ReportProgress also writes it
                        // to the debug log) and logged silently, then the loop continues.
                        ReportProgress(progress, file, 100, e);
                        LogManager.LogSilentErrorWithoutErrorHandling(e);
                    }
                }

                // Recorded once after the loop, whatever the outcome for each file.
                Managers.AnalyticsManager.AddFeatureEvent(FeatureType.DODToHubPersonalMigrator, "Migrated", "");
                return true;
            }); 
        }

        /// <summary>
        /// Builds a new group with the given name and copies the source root's credential, PAM,
        /// tab, colour, VPN, OTP and password-complexity settings onto it. User name, domain and
        /// password are read from the source's Root object into GroupDetails. Does nothing when
        /// either argument is null.
        /// </summary>
        private static void CreateRootFolder(string group, Connection sourceRootConnection, System.Collections.Generic.List<Connection> connectionsToAdd)
        {
            if(group == null || sourceRootConnection == null)
            {
                return;
            }

            var rootGroup = ConnectionManager.CreateGroupConnection(group);

            rootGroup.CredentialConnectionID = sourceRootConnection.CredentialConnectionID;
            rootGroup.CredentialInheritedMode = sourceRootConnection.CredentialInheritedMode;
            rootGroup.PersonalConnectionID = sourceRootConnection.PersonalConnectionID;
            rootGroup.CredentialDynamicValue = sourceRootConnection.CredentialDynamicValue;
            rootGroup.CredentialDynamicDescription = sourceRootConnection.CredentialDynamicDescription;
            rootGroup.CredentialConnectionSavedPath = sourceRootConnection.CredentialConnectionSavedPath;
            rootGroup.CredentialConnectionGroup = sourceRootConnection.CredentialConnectionGroup;
            rootGroup.CredentialPrivateVaultSearchString = sourceRootConnection.CredentialPrivateVaultSearchString;
            rootGroup.PamCredentialID = sourceRootConnection.PamCredentialID;
            rootGroup.PamCredentialName = sourceRootConnection.PamCredentialName;

            rootGroup.GroupDetails.UserName = sourceRootConnection.Root.UserName;
            rootGroup.GroupDetails.Domain = sourceRootConnection.Root.Domain;
            rootGroup.GroupDetails.Password = sourceRootConnection.Root.Password;
            rootGroup.GroupTab = sourceRootConnection.GroupTab;

            rootGroup.Color = sourceRootConnection.Color;
            rootGroup.VPN = sourceRootConnection.VPN.Clone();
            rootGroup.OTP = sourceRootConnection.OTP.Clone();
            rootGroup.Security.PasswordComplexityUsageOverride = sourceRootConnection.Security.PasswordComplexityUsageOverride;
            rootGroup.Security.PasswordComplexityUsageInheritedMode = sourceRootConnection.Security.PasswordComplexityUsageInheritedMode;
            rootGroup.Security.PasswordComplexityId = sourceRootConnection.Security.PasswordComplexityId;
            rootGroup.Security.ComplexityInheritedMode = sourceRootConnection.Security.ComplexityInheritedMode;
            rootGroup.Security.PasswordComplexityCustomMinimumLength = sourceRootConnection.Security.PasswordComplexityCustomMinimumLength;
            rootGroup.Security.PasswordComplexityCustomMinimumLowerCase = sourceRootConnection.Security.PasswordComplexityCustomMinimumLowerCase;
            rootGroup.Security.PasswordComplexityCustomMinimumUpperCase = sourceRootConnection.Security.PasswordComplexityCustomMinimumUpperCase;
            rootGroup.Security.PasswordComplexityCustomMinimumNumeric = sourceRootConnection.Security.PasswordComplexityCustomMinimumNumeric;
            rootGroup.Security.PasswordComplexityCustomMinimumSymbol = sourceRootConnection.Security.PasswordComplexityCustomMinimumSymbol;
            rootGroup.Security.PasswordPwnedUsage = sourceRootConnection.Security.PasswordPwnedUsage;

            connectionsToAdd.Add(rootGroup);
        }

        /// <summary>
        /// Unlike CreateRootFolder, this writes into the existing destination root. It copies the
        /// same credential and security settings, plus the tree view column labels, Allow flags and
        /// Variables on Root, then passes both roots to Engine.SaveRoot to persist them.
        /// </summary>
        private static void MigrateRoot(Connection sourceRootConnection, BaseConnectionDataSource destination, Connection destinationRootConnection)
        {
            if (destinationRootConnection == null)
            {
                return;
            }

            destinationRootConnection.CredentialConnectionID = sourceRootConnection.CredentialConnectionID;
            destinationRootConnection.CredentialInheritedMode = sourceRootConnection.CredentialInheritedMode;
            destinationRootConnection.PersonalConnectionID = sourceRootConnection.PersonalConnectionID;
            destinationRootConnection.CredentialDynamicValue = sourceRootConnection.CredentialDynamicValue;
            destinationRootConnection.CredentialDynamicDescription = sourceRootConnection.CredentialDynamicDescription;
            destinationRootConnection.CredentialConnectionSavedPath = sourceRootConnection.CredentialConnectionSavedPath;
            destinationRootConnection.CredentialConnectionGroup = sourceRootConnection.CredentialConnectionGroup;
            destinationRootConnection.CredentialPrivateVaultSearchString = sourceRootConnection.CredentialPrivateVaultSearchString;
            destinationRootConnection.PamCredentialID = sourceRootConnection.PamCredentialID;
            destinationRootConnection.PamCredentialName = sourceRootConnection.PamCredentialName;
            
            destinationRootConnection.Root.UserName = sourceRootConnection.Root.UserName;
            destinationRootConnection.Root.Domain = sourceRootConnection.Root.Domain;
            destinationRootConnection.Root.Password = sourceRootConnection.Root.Password;
            destinationRootConnection.GroupTab = sourceRootConnection.GroupTab;


            destinationRootConnection.Color = sourceRootConnection.Color;
            destinationRootConnection.Root.TreeViewCustomField1ColumnLabel = sourceRootConnection.Root.TreeViewCustomField1ColumnLabel;
            destinationRootConnection.Root.TreeViewCustomField2ColumnLabel = sourceRootConnection.Root.TreeViewCustomField2ColumnLabel;
            destinationRootConnection.Root.TreeViewCustomField3ColumnLabel = sourceRootConnection.Root.TreeViewCustomField3ColumnLabel;
            destinationRootConnection.Root.TreeViewCustomField4ColumnLabel = sourceRootConnection.Root.TreeViewCustomField4ColumnLabel;
            destinationRootConnection.Root.TreeViewCustomField5ColumnLabel = sourceRootConnection.Root.TreeViewCustomField5ColumnLabel;
            destinationRootConnection.Root.AllowRTF = sourceRootConnection.Root.AllowRTF;
            destinationRootConnection.Root.AllowClearPasswordHistory = sourceRootConnection.Root.AllowClearPasswordHistory;
            destinationRootConnection.Root.AllowDataEntryMultiSelect = sourceRootConnection.Root.AllowDataEntryMultiSelect;
            destinationRootConnection.Root.AllowInformationNote = sourceRootConnection.Root.AllowInformationNote;
            destinationRootConnection.Root.AllowVPNChaining = sourceRootConnection.Root.AllowVPNChaining;
            destinationRootConnection.VPN = sourceRootConnection.VPN.Clone();
            destinationRootConnection.OTP = sourceRootConnection.OTP.Clone();

            destinationRootConnection.Security.PasswordComplexityUsageOverride = sourceRootConnection.Security.PasswordComplexityUsageOverride;
            destinationRootConnection.Security.PasswordComplexityUsageInheritedMode = sourceRootConnection.Security.PasswordComplexityUsageInheritedMode;
            destinationRootConnection.Security.PasswordComplexityId = sourceRootConnection.Security.PasswordComplexityId;
            destinationRootConnection.Security.ComplexityInheritedMode = sourceRootConnection.Security.ComplexityInheritedMode;
            destinationRootConnection.Security.PasswordComplexityCustomMinimumLength = sourceRootConnection.Security.PasswordComplexityCustomMinimumLength;
            destinationRootConnection.Security.PasswordComplexityCustomMinimumLowerCase = sourceRootConnection.Security.PasswordComplexityCustomMinimumLowerCase;
            destinationRootConnection.Security.PasswordComplexityCustomMinimumUpperCase = sourceRootConnection.Security.PasswordComplexityCustomMinimumUpperCase;
            destinationRootConnection.Security.PasswordComplexityCustomMinimumNumeric = sourceRootConnection.Security.PasswordComplexityCustomMinimumNumeric;
            destinationRootConnection.Security.PasswordComplexityCustomMinimumSymbol = sourceRootConnection.Security.PasswordComplexityCustomMinimumSymbol;
            destinationRootConnection.Security.PasswordPwnedUsage = sourceRootConnection.Security.PasswordPwnedUsage;
            destinationRootConnection.Root.Variables = sourceRootConnection.Root.Variables;
            
            destination.Engine.SaveRoot(destinationRootConnection, sourceRootConnection);
        }

        /// <summary>
        /// progress may be null, in which case nothing is reported, but a given exception is still
        /// written to the debug log.
        /// </summary>
        private static void ReportProgress(IProgress<DataSourceMigratorProgress> progress, string name, int value, Exception exception = null)
        {
            if (progress != null)
            {
                progress.Report(new DataSourceMigratorProgress() { Name = name, Progress = value, Exception = exception });
            }
            if (exception != null)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(exception);
            }
        }
    }
}
