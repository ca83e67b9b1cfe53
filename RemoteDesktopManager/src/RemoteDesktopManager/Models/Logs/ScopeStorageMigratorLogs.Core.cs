/*
 * Records one outcome of moving stored files during a storage migration and renders it as a
 * readable log text. Each instance is read-only once built: the full constructor fills every field
 * and stamps the local time. ToString picks a message layout from the migration type, adding the
 * source and destination paths, the entry name for entry-level moves and a localized success or
 * failure label.
 */
using System;

namespace RemoteDesktopManager.Models.Logs
{
    using Properties = Daldevel.RemoteDesktopManager.Properties;

    public class ScopeStorageMigratorLogs
    {
        public enum MigrationTypeLog
        {
            Empty,
            Skipped,
            DatasourceXML,
            DatasourceBackup,
            PersonalPrivateKey,
            DocumentLinkFile,
            PrivateKeyLinkFile
        }

        public readonly string DataSourceName;
        public readonly DateTime DateTime;
        public readonly string EntryName;
        public readonly bool MigrationSucceeded;
        public readonly MigrationTypeLog MigrationTypeLogEnum;
        public readonly string NewPath;
        public readonly string OldPath;
        public readonly string RepositoryName;

        /// <summary>
        /// Leaves every field at its default: null strings, DateTime.MinValue, the Empty type and
        /// false. ToString therefore produces the Empty layout with the failure label.
        /// </summary>
        public ScopeStorageMigratorLogs()
        {

        }

        public ScopeStorageMigratorLogs(MigrationTypeLog logType, string datasourceName, string repositoryName,
                                        string oldPath, string newPath, bool migrationSucceeded, string entryName)
        {
            MigrationTypeLogEnum = logType;
            DataSourceName = datasourceName;
            RepositoryName = repositoryName;
            OldPath = oldPath;
            NewPath = newPath;
            MigrationSucceeded = migrationSucceeded;
            // Stamped with the local time at construction instead of being supplied by the caller.
            DateTime = System.DateTime.Now;
            EntryName = entryName;
        }

        /// <summary>
        /// Joins the data source and repository names. For example, "Main" and "Team" give "Main -
        /// Team", while an empty or null repository gives just "Main".
        /// </summary>
        private string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(RepositoryName))
                    return $"{DataSourceName} - {RepositoryName}";
                else
                    return DataSourceName;
            }
        }

        public override string ToString()
        {
            // Skipped shows no result label, PersonalPrivateKey omits the data source, and only
            // the two link-file types include EntryName; multi-line layouts separate lines with
            // CRLF.
            switch (MigrationTypeLogEnum)
            {
                case MigrationTypeLog.Skipped:
                    return $"{DateTime}: Data Source: {FullName}, Skipped";
                case MigrationTypeLog.Empty:
                    return $"{DateTime}: Data Source: {FullName}, Nothing to migrate, {(MigrationSucceeded ? Properties.UIResources.lblSuccess : Properties.UIResources.lblFailed)}";
                case MigrationTypeLog.DatasourceXML:
                    return $"{DateTime}: Data Source: {FullName}, Action: Migrate Data Source, {(MigrationSucceeded ? Properties.UIResources.lblSuccess : Properties.UIResources.lblFailed)}\r\nFile to migrate: {OldPath}\r\nMigrate destination: {NewPath}";
                case MigrationTypeLog.DatasourceBackup:
                    return $"{DateTime}: Data Source: {FullName}, Action: Migrate Data Source Backup, {(MigrationSucceeded ? Properties.UIResources.lblSuccess : Properties.UIResources.lblFailed)}\r\nFile to migrate: {OldPath}\r\nMigrate destination: {NewPath}";
                case MigrationTypeLog.PersonalPrivateKey:
                    return $"{DateTime}: Action: Migrate 'My Personal Private Key', {(MigrationSucceeded ? Properties.UIResources.lblSuccess : Properties.UIResources.lblFailed)}\r\nFile to migrate: {OldPath}\r\nMigrate destination: {NewPath}";
                case MigrationTypeLog.DocumentLinkFile:
                    return $"{DateTime}: Data Source: {FullName}, Action: Migrate Entry 'Document', {(MigrationSucceeded ? Properties.UIResources.lblSuccess : Properties.UIResources.lblFailed)}\r\nEntry Name: {EntryName}\r\nFile to migrate: {OldPath}\r\nMigrate destination: {NewPath}";
                case MigrationTypeLog.PrivateKeyLinkFile:
                    return $"{DateTime}: Data Source: {FullName}, Action: Migrate Entry 'Private Key', {(MigrationSucceeded ? Properties.UIResources.lblSuccess : Properties.UIResources.lblFailed)}\r\nEntry Name: {EntryName}\r\nFile to migrate: {OldPath}\r\nMigrate destination: {NewPath}";
                // Reached only for values outside the declared enum members, which yield an empty
                // string.
                default:
                    return string.Empty;
            }
        }
    }
}
