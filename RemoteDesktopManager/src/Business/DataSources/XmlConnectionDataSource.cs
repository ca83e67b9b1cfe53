/*
 * Stores a data source's connections in a single file. GetConnections loads either the XML text
 * or, for .rts, .rtsx and .rtsz files, a read-only import, and XML loads record the file's size
 * and write time so that HasSessionChanged can detect outside edits. Saves, deletes and restores
 * rebuild the full connection list and rewrite the whole file through SaveData. Between BeginBatch
 * and EndBatch, saves and deletes go to an in-memory snapshot, and the file is written once when
 * the batch ends. With AutoRefresh on, a file watcher refreshes the main view on changes and is
 * paused while this class writes the file itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.Importers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business.DataSources;

[Serializable]
public class XmlConnectionDataSource : BaseXmlConnectionDataSource
{
    private readonly FileSystemWatcher fileSystemWatcher = FileService.CreateFileSystemWatcher();
    /// <summary>
    /// Snapshot of the connections taken by BeginBatch; while a batch is open, DoSave and
    /// DeleteConnection edit this list instead of rereading the file.
    /// </summary>
    private List<Connection> batchConnections = new List<Connection>();

    /// <summary>
    /// Size and write time recorded after each XML load; a size of 0 means nothing has been
    /// recorded yet, and HasSessionChanged then reports a change.
    /// </summary>
    private DateTime cacheFileLastWriteTime;
    private long cacheFileSize;
    private string fullFileName;

    public override Image DashboardImageLarge => ImageResources.GetSvgLargeImage(SvgNames.XML, ImagePaletteType.DashboardInfo);

    public override Image ImageLarge => ImageResources.GetSvgLargeImage(SvgNames.XML, ImagePaletteType.DashBoardCheckBadge);

    public override Image ImageSmall => ImageResources.GetSvgSmallImage(SvgNames.XML, ImagePaletteType.DashBoardCheckBadge);

    public override bool AllowCustomImageDefaultValue => false;

    /// <summary>
    /// Checked by StartWatch; when false, the file watcher is never enabled by this class.
    /// </summary>
    public bool AutoRefresh { get; set; }

    public override DataSourceType DataSourceType => DataSourceType.Xml;

    public override DataSourceUsage DataSourceUsage => DataSourceUsage.Global;

    /// <summary>
    /// Default settings are needed until FileName holds non-blank text; the value is kept out of
    /// XML serialization.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public override bool DefaultSettingsRequired => string.IsNullOrWhiteSpace(FileName);

    public string FileName { get; set; }

    /// <summary>
    /// Resolved from FileName on the first read and cached from then on, as long as the cached
    /// value is not empty.
    /// </summary>
    public string FullFileName
    {
        get
        {
            if (string.IsNullOrEmpty(fullFileName))
            {
                fullFileName = FileManager.GetFullPath(FileName);
            }
            return fullFileName;
        }
    }

    public override bool IsAuthenticateSupported => true;

    public override bool SupportBackup => true;

    public override bool SupportMasterKey => true;

    protected List<Connection> BatchConnections
    {
        get => batchConnections;
        set => batchConnections = value;
    }

    public override bool SupportOfflineMode => false;

    public override string SvgName => SvgNames.XML;

    public override string TypeName => BusinessResources.DataSourceType_XML;

    protected override OfflineMode OfflineModeOverride => OfflineMode.Online;

    public override void Assign(BaseConnectionDataSource dataSource)
    {
        base.Assign(dataSource);
        if (dataSource is not XmlConnectionDataSource source)
        {
            return;
        }
        source.FileName = FileName;
        source.AutoRefresh = AutoRefresh;
    }

    /// <summary>
    /// The snapshot is taken only when no batch is open, so nested BeginBatch calls keep working on
    /// the same list.
    /// </summary>
    public override void BeginBatch()
    {
        if (!IsInBatch)
        {
            Connection[] cnxs = GetConnections();
            BatchConnections.Clear();
            BatchConnections.AddRange(cnxs);
        }

        base.BeginBatch();
    }

    public override bool CanMigrateDataSource()
    {
        var directoryName = Path.GetDirectoryName(FullFileName);
        if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
        {
            UIManager.ShowErrorMessage(MsgResources.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + directoryName);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Outside a batch this rereads the file, removes the entry and rewrites the file; inside a
    /// batch it edits the snapshot, and SaveData returns true without writing.
    /// </summary>
    public override bool DeleteConnection(Connection connection)
    {
        List<Connection> cnxs;
        if (IsInBatch)
        {
            cnxs = BatchConnections;
        }
        else
        {
            cnxs = new List<Connection>();
            Connection[] existing = GetConnections();
            if (!existing.IsNullOrEmpty())
            {
                cnxs.AddRange(existing);
            }
        }

        DoRemove(cnxs, connection);

        return SaveData(cnxs);
    }

    /// <summary>
    /// base.EndBatch runs first so that IsInBatch reflects the state after this call, and the
    /// snapshot is written only once no batch remains open.
    /// </summary>
    public override void EndBatch()
    {
        base.EndBatch();

        if (!IsInBatch)
        {
            SaveData(BatchConnections);
        }
    }

    /// <summary>
    /// A missing file yields an empty array without starting the watcher; otherwise watching starts
    /// before the load.
    /// </summary>
    public override Connection[] GetConnections(ConnectionEngine engine = null)
    {
        using (DebugStopwatchManager.Create("Xml.GetConnections", true, ProfilerLevel.User, false))
        {
            if (!File.Exists(FullFileName))
            {
                return Array.Empty<Connection>();
            }
            StartWatch(FullFileName);
            return LoadData();
        }
    }

    public override string GetDataSourceFileName()
    {
        return FullFileName;
    }

    public override DataSourceSettings GetDataSourceSettings()
    {
        DataSourceSettings set = base.GetDataSourceSettings();
        string file = FullFileName;
        if (file == null || set == null)
        {
            return set;
        }

        // The extension is compared in lower case, so "Connections.RTSX" gives ".rtsx" and the
        // file counts as not XML, which disables local specific settings and local favorites.
        string ext = Path.GetExtension(file.ToLower());
        bool isXml = ext != ".rts" &&
                     ext != ".rtsx" &&
                     ext != ".rtsz";

        set.AllowLocalSpecificSettings = isXml;
        set.DisableLocalFavorites = !isXml;

        return set;
    }

    public override bool HasSessionChanged(ConnectionEngine engine)
    {
        engine ??= Engine;

        if (!File.Exists(FullFileName))
        {
            return true;
        }

        // A cached size of 0 means no XML load has been recorded, so the session is treated as
        // changed.
        if (cacheFileSize == 0)
        {
            return true;
        }

        long size = FileUtils.GetFileSize(FullFileName);
        DateTime date = File.GetLastWriteTime(FullFileName);
        return size != cacheFileSize || date != cacheFileLastWriteTime;
    }

    public override bool Initialize()
    {
        if (!base.Initialize())
        {
            return false;
        }
        if (File.Exists(FullFileName))
        {
            return true;
        }

        // If the file is missing, an empty list is passed to SaveData with the master key prompt
        // off and an empty master key, and both values are restored afterwards; the method returns
        // true whatever SaveData returns.
        bool promptForMasterKeyPassword = PromptForMasterKeyPassword;
        SecureString masterKey = MasterKey;
        if (PowerShellManager.IsPowerShell)
        {
            PromptForMasterKeyPassword = false;
            MasterKey = StringUtils.EmptySecureString;
            SaveData(new List<Connection>());
            PromptForMasterKeyPassword = promptForMasterKeyPassword;
            MasterKey = masterKey;
        }
        else
        {
            PromptForMasterKeyPassword = false;
            MasterKey = StringUtils.EmptySecureString;
            SaveData(new List<Connection>());
            PromptForMasterKeyPassword = promptForMasterKeyPassword;
            MasterKey = masterKey;
        }
        return true;
    }

    public override void Migrate()
    {
        base.Migrate();
        // This data source does not support offline mode, so any stored mode is forced back to
        // Online.
        if (OfflineMode != OfflineMode.Online)
        {
            OfflineMode = OfflineMode.Online;
        }
    }

    public override bool? RestoreConnections(Connection[] connections)
    {
        // Replaces the whole file content with the given connections rather than merging them with
        // what is stored.
        List<Connection> cnxs = connections.ToList();
        return SaveData(cnxs);
    }

    public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
    {
        using (DebugStopwatchManager.Create("XML.SaveConnection", true, ProfilerLevel.User, false))
        {
            // On an IOException the user is asked whether to retry; Yes waits one second and tries
            // once more, and a second failure or a No answer lets the exception propagate.
            try
            {
                return DoSave(connection);
            }
            catch (IOException)
            {
                // If the file is locked by another process, we want to prompt the user to retry or cancel.
                if (UIManager.ShowYesNoQuestionMessage(MsgResources.UnableToSaveLockedByAnotherProcess) == DialogResult.Yes)
                {
                    UIManager.Sleep(1000);
                    return DoSave(connection);
                }

                throw;
            }
        }
    }

    public override void SetDefaultSettings()
    {
        base.SetDefaultSettings();
        FileName = Path.Combine(FileManager.DataSourceDefaultDirectory, "Connections.xml");
    }

    public override bool ShouldSerializeOfflineMode()
    {
        return false;
    }

    protected virtual Connection[] LoadData()
    {
        string strXml;

        string ext = Path.GetExtension(FullFileName.ToLower());
        // RoyalTS file types go to the importers, and everything else is read as text and parsed
        // as XML.
        if (ext == ".rts" || ext == ".rtsx" || ext == ".rtsz")
        {
            return this.LoadDataRoyalTS();
        }

        strXml = FileUtils.ReadAllText(FullFileName);

        return this.LoadDataXml(strXml);
    }

    protected virtual bool SaveData(List<Connection> list)
    {
        // Inside a batch nothing is written and success is reported; EndBatch writes the snapshot
        // later.
        if (IsInBatch)
        {
            return true;
        }

        // An empty list is not written before the data source has loaded, so an unloaded source
        // does not overwrite the file with no connections.
        if (list.Count == 0 && !Loaded)
        {
            return false;
        }

        // Make sure the parent folder exists (the user might have deleted it).
        var directoryName = Path.GetDirectoryName(FullFileName);
        if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
        {
            UIManager.ShowErrorMessage(MsgResources.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + directoryName);
            return false;
        }

        string xml = WriteXml(list.ToArray());
        if (string.IsNullOrEmpty(xml))
        {
            return false;
        }
        // Raising of watcher events is paused during the write so that this class's own write does
        // not trigger a refresh, and the finally block turns it back on even if the write throws.
        bool watcherEnabled = fileSystemWatcher.EnableRaisingEvents;
        if (watcherEnabled)
        {
            fileSystemWatcher.EnableRaisingEvents = false;
        }

        try
        {
            File.WriteAllText(FullFileName, xml);
        }
        finally
        {
            if (watcherEnabled)
            {
                fileSystemWatcher.EnableRaisingEvents = true;
            }
        }
        return true;
    }
    private static void Refresh()
    {
        ((IConnectionSource)UIManager.FrmMain).RefreshView(true);
    }

    /// <summary>
    /// Any entry that DoRemove matches is removed before the connection is appended, so an existing
    /// entry is replaced instead of duplicated. The result is false for an added entry, true for an
    /// updated one, and null when SaveData fails; inside a batch SaveData returns true, so only the
    /// match decides.
    /// </summary>
    private bool? DoSave(Connection connection)
    {
        List<Connection> cnxs;
        if (IsInBatch)
        {
            cnxs = BatchConnections;
        }
        else
        {
            cnxs = new List<Connection>();
            Connection[] existing = GetConnections();
            if (!existing.IsNullOrEmpty())
            {
                cnxs.AddRange(existing);
            }
        }

        bool isRemoved = DoRemove(cnxs, connection);
        if (connection != null)
        {
            cnxs.Add(connection);
        }

        bool saveResult = SaveData(cnxs);

        // if the connection was not found during remove and the save succeeded -> return false
        if (!isRemoved & saveResult)
        {
            return false;
        }

        // if the entry was updated (found during remove) and the save succeeded -> return true
        if (isRemoved & saveResult)
        {
            return true;
        }

        // the save failed, return null
        return null;
    }

    /// <summary>
    /// A watcher event for a data source that is no longer the current one turns the watcher off
    /// instead of refreshing.
    /// </summary>
    private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs args)
    {
        // if this DS is not loaded, we don't want to trigger any updates but turn the watcher off if currently on.
        if (ConnectionManager.DataSource != this)
        {
            fileSystemWatcher.EnableRaisingEvents = false;
            return;
        }

        // The view refresh is handed to ThreadManager.Invoke instead of being called directly from
        // the watcher's event handler.
        ThreadManager.Invoke(Refresh);
    }

    private Connection[] LoadDataRoyalTS()
    {
        // Imported RoyalTS files are marked read-only.
        IsReadOnly = true;
        switch (Path.GetExtension(FullFileName.ToLower()))
        {
            case ".rts":
                return RoyalTSImporter.Import(FullFileName);
            case ".rtsx":
                return RoyalTSV3Importer.Import(FullFileName);
            case ".rtsz":
                return RoyalTSV3Importer.Import(FullFileName);
        }

        return Array.Empty<Connection>();
    }

    private Connection[] LoadDataXml(string data)
    {
        Connection[] cnxs = ReadXml(data);
        // The size and write time are taken after parsing, giving HasSessionChanged the baseline
        // it compares against.
        cacheFileSize = FileUtils.GetFileSize(FullFileName);
        cacheFileLastWriteTime = File.GetLastWriteTime(FullFileName);

        return cnxs;
    }

    private void StartWatch(string fileName)
    {
        // Returns early when auto refresh is off or the watcher is already running, so repeated
        // loads do not reconfigure it.
        if (!AutoRefresh || fileSystemWatcher.EnableRaisingEvents)
        {
            return;
        }

        fileSystemWatcher.Filter = Path.GetFileName(fileName);
        fileSystemWatcher.Path = Path.GetDirectoryName(fileName);
        // Only last-write changes to the one file named by the filter raise events.
        fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;

        // Unsubscribing first keeps exactly one handler attached, however many times watching is
        // set up.
        fileSystemWatcher.Changed -= FileSystemWatcherOnChanged;
        fileSystemWatcher.Changed += FileSystemWatcherOnChanged;

        if (fileSystemWatcher.Path == null)
        {
            return;
        }

        // Events are enabled only if the watched directory currently exists.
        fileSystemWatcher.EnableRaisingEvents = Directory.Exists(fileSystemWatcher.Path);
    }
}
