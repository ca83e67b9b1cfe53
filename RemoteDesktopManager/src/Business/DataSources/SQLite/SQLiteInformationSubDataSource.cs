/*
 * Writes the information section for a SQLite data source into a shared StringBuilder: a header
 * and one table with the database file, data source type, password requirement and backup setting.
 * The general and sessions sections are turned off, and nothing is written when the parent is not
 * a SQLite connection data source.
 */
using System.IO;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLite;

public class SQLiteInformationSubDataSource : InformationSubDataSource
{
    protected override bool ShowGeneral => false;

    protected override bool ShowSessions => false;

    protected override void AddDetails(StringBuilder sb, OfflineMode offlineMode, string offlineFilePath, string department)
    {
        if (Parent is not SQLiteConnectionDataSource source)
        {
            return;
        }

        // For example, with Version 5 and a readable file the text becomes "v1.5 - " plus the
        // formatted size; a size of -1 from the lookup leaves the size part out.
        var info = "v1." + Version;
        var dbPath = source.DatabasePathExpanded;
        var fileSize = FileUtils.GetFileSize(dbPath);
        if (fileSize != -1)
        {
            info += " - " + FormatManager.FormatFileSize(fileSize);
        }

        DataSourceInformationManager.AddHeader(sb, UIResources.mnuMyDataSourceInfo, "HeaderTitle");
        DataSourceInformationManager.BeginTable(sb, null, "Container", "title");
        DataSourceInformationManager.AddRow(sb, UIResources.lblDatabase, Path.GetFileName(dbPath), info, dbPath);
        DataSourceInformationManager.AddRow(sb, UIResources.gbDataSourceType,
            LocalizationManager.GetEnumText(ConnectionManager.DataSource.DataSourceType));
        DataSourceInformationManager.AddRow(sb, UIResources.lblRequiresPassword, source.RequiresPassword);
        // Backup counts as configured for any backup type other than None, and it is read from the
        // current data source in ConnectionManager, not from the parent.
        DataSourceInformationManager.AddRow(sb, UIResources.lblBackupConfigured, ConnectionManager.DataSource.BackupConnectionType != BackupConnectionType.None);
        DataSourceInformationManager.EndTable(sb);
    }
}
