/*
 * Keeps an offline copy of connections in one OpenMcdf compound file. Unchanged entries sit in a
 * "Connection" storage, entries edited offline sit in a "Delta" storage, and their pre-edit data
 * sits in a nested "Original" storage; a "Meta" storage holds version, cache id, expiration,
 * settings and the key. Each payload is compressed and then encrypted with a per-file key, and
 * that key is stored in Meta encrypted with the data source's offline password. All access goes
 * through CompoundFile under fileLock, which reopens the file when the requested mode changes and
 * moves to a numbered file name when the current one cannot be opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using OpenMcdf;

namespace Daldevel.RemoteDesktopManager.Managers;

public class OpenMCDFOfflineEngine : BaseOfflineEngine
{
    /// <summary>
    /// Names used inside the compound file: CONNECTION, DELTA, ORIGINAL and META name storages,
    /// while CACHEID, EXPIRATION, KEY and VERSION name streams under META.
    /// </summary>
    internal const string CACHEID = "CacheID";
    internal const string CONNECTION = "Connection";
    internal const string DELTA = "Delta";
    internal const string EXPIRATION = "Expiration";
    internal const string KEY = "Key";
    internal const string ORIGINAL = "Original";
    internal const string VERSION = "Version";
    /// <summary>
    /// Writes go straight to the file (not transacted); OpenMcdf reuses freed sectors itself.
    /// </summary>
    private const StorageModeFlags CFS_CONFIGURATION = StorageModeFlags.None;
    /// <summary>
    /// Only used when a new file is created; existing files are opened in whatever format they
    /// already have.
    /// </summary>
    private const OpenMcdf.Version CFS_VERSION = OpenMcdf.Version.V4;
    private const bool COMPRESS = true;
    /// <summary>
    /// Used for both compressing and decompressing, so data written under one mode can only be read
    /// back under the same mode.
    /// </summary>
    private const CompressionUtilsMode COMPRESSION_UTILS_MODE = CompressionUtilsMode.DotNetGZipStream;
    private const bool ENCRYPT = true;
    private const string META = "Meta";

    /// <summary>
    /// The single open handle shared by every method; null when nothing is loaded, and replaced
    /// whenever CompoundFile reopens.
    /// </summary>
    private RootStorage compoundFile;
    /// <summary>
    /// Cached decrypted file key; cleared on every reopen or unload so that Key re-reads it from
    /// the file that is actually open.
    /// </summary>
    private string key;
    /// <summary>
    /// Mode of the current handle; after an open it is ReadOnly or Write, because a None request is
    /// recorded as ReadOnly.
    /// </summary>
    private CompoundFileForceMode loadedFileForceMode;
    /// <summary>
    /// Path actually opened, which may be a numbered fallback name; OfflineFileName returns it in
    /// preference to the base name.
    /// </summary>
    private string loadedFileName;
    /// <summary>
    /// Set by LoadMeta so that InitMeta reads meta only once; OfflineUnloaded does not clear it.
    /// </summary>
    private bool metaLoaded;
    /// <summary>
    /// C# lock is reentrant, so helpers that lock again while the caller already holds the lock on
    /// the same thread do not deadlock.
    /// </summary>
    private readonly object fileLock = new object();

    public OpenMCDFOfflineEngine(ConnectionEngine engine) : base(engine)
    {
    }

    /// <summary>
    /// True as soon as Delta holds at least one stream; the Original sub-storage is a storage
    /// entry, so on its own it does not count as a change.
    /// </summary>
    public override bool HasOfflineSessionChanges
    {
        get
        {
            lock (fileLock)
            {
                // The default mode reuses whatever handle is already open, whether read-only or
                // writable.
                RootStorage file = CompoundFile();
                Storage storageDelta = GetStorage(DELTA, file);
                bool found = false;
                foreach (EntryInfo i in storageDelta.EnumerateEntries())
                {
                    if (found)
                    {
                        break;
                    }

                    if (i.Type == EntryType.Stream)
                    {
                        found = true;
                    }
                }

                return found;
            }
        }
    }

    public override OfflineEngineType OfflineEngineType => OfflineEngineType.Mcdf;

    /// <summary>
    /// For example, a base name of "C:\data\offline.db" becomes "C:\data\offline.mcdf"; once a file
    /// has been loaded, the loaded name (possibly "offline01.mcdf") is returned instead.
    /// </summary>
    public override string OfflineFileName
    {
        get
        {
            if (!string.IsNullOrEmpty(loadedFileName))
            {
                return loadedFileName;
            }

            string fileName = base.OfflineFileName;

            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            return Path.ChangeExtension(fileName, ".mcdf");
        }
    }

    internal override string ConnectionString => OfflineFileName;

    /// <summary>
    /// Lazily decrypts the file key from Meta; if nothing readable comes back, a new Guid string is
    /// generated and persisted by SetKey, which also sets the field.
    /// </summary>
    private string Key
    {
        get
        {
            if (string.IsNullOrEmpty(key))
            {
                key = GetKey();
            }

            if (string.IsNullOrEmpty(key))
            {
                SetKey(Guid.NewGuid().ToString());
            }

            return key;
        }
    }

    /// <summary>
    /// Write mode may close a read-only handle and reopen the file; a single Flush covers both
    /// storages.
    /// </summary>
    public override void AddOrUpdate(Connection connection, string originalData)
    {
        lock (fileLock)
        {
            RootStorage file = CompoundFile(CompoundFileForceMode.Write);
            Storage storageConnection = GetStorage(CONNECTION, file);
            Storage storageDelta = GetStorage(DELTA, file);
            AddOrUpdateConnection(connection, originalData, storageDelta, storageConnection);
            file.Flush();
        }
    }


    /// <summary>
    /// Closes the file and deletes it; if deletion throws an IOException, the stored name advances
    /// to the next numbered name (offline.mcdf to offline01.mcdf), so the next open creates a fresh
    /// file.
    /// </summary>
    public override void ClearOfflineFile(bool saveChanges, bool includeMeta = true)
    {
        // The local copy shadows the field; the field itself only changes in the catch block.
        string loadedFileName = this.loadedFileName;

        lock (fileLock)
        {
            OfflineUnloaded();

            if (string.IsNullOrEmpty(loadedFileName) || !File.Exists(loadedFileName))
            {
                return;
            }

            try
            {
                File.Delete(loadedFileName);
            }
            catch (IOException ex)
            {
                LogManager.LogDebug(ex);
                this.loadedFileName = GetNextFileName(this.loadedFileName);
            }
        }
    }

    /// <summary>
    /// GetStream creates the meta stream when it is absent, so an unknown property reads back as
    /// whatever decrypting an empty stream yields.
    /// </summary>
    public override string DoGetProperty(string propertyName)
    {
        return System.Text.Encoding.UTF8.GetString(GetMetaValue(propertyName));
    }

    /// <summary>
    /// Only marks the data source as initialized; the file is opened lazily on first access.
    /// </summary>
    public override void DoInitialize(bool force = false)
    {
        DataSource.IsOfflineInitialized = true;
    }

    /// <summary>
    /// Null or empty values become an empty array, which WriteToSecuredBytes passes through
    /// unchanged, leaving a zero-length stream; a null file makes SetMetaValue open in Write mode.
    /// </summary>
    public void DoSetProperty(string propertyName, string value, RootStorage file)
    {
        byte[] bytes = string.IsNullOrEmpty(value) ? Array.Empty<byte>() : System.Text.Encoding.UTF8.GetBytes(value);
        SetMetaValue(propertyName, bytes, file);
    }

    public override void DoSetProperty(string propertyName, string value)
    {
        DoSetProperty(propertyName, value, null);
    }

    public override string GetDataSourceSettings()
    {
        return GetProperty(DATA_SOURCE_SETTING);
    }

    /// <summary>
    /// Tries to decrypt the existing file key with the supplied password and generates a new key if
    /// nothing comes back; SetKey then encrypts the key with the data source's current offline
    /// password.
    /// </summary>
    public override void SavePassword(string connectionString, SecureString password, bool saveMeta)
    {
        key = GetKey(password);

        if (string.IsNullOrEmpty(key))
        {
            key = Guid.NewGuid().ToString();
        }

        SetKey(key);
    }

    /// <summary>
    /// Every connection is written without original data, with one flush at the end.
    /// </summary>
    internal override void DoAdd(List<Connection> connections)
    {
        lock (fileLock)
        {
            RootStorage file = CompoundFile(CompoundFileForceMode.Write);
            Storage storageConnection = GetStorage(CONNECTION, file);
            Storage storageDelta = GetStorage(DELTA, file);
            connections.ForEach(c => AddOrUpdateConnection(c, null, storageDelta, storageConnection));
            file.Flush();
        }
    }

    /// <summary>
    /// The stored value is raw Ticks; valid ticks fit below the two kind bits, so FromBinary
    /// returns the same instant with Kind Unspecified. Too few bytes make BitConverter throw, which
    /// is logged, and null is returned.
    /// </summary>
    internal override DateTime? DoGetExpiration()
    {
        byte[] bytes = GetMetaValue(EXPIRATION);

        if (ArrayUtils.IsNullOrEmpty(bytes))
        {
            return default;
        }

        try
        {
            return DateTime.FromBinary(BitConverter.ToInt64(bytes, 0));
        }
        catch (Exception ex)
        {
            LogManager.LogDebugErrorWithoutErrorHandling(ex);
            return default;
        }
    }

    /// <summary>
    /// Prefers the pre-edit copy in Delta/Original and falls back to the Connection stream when
    /// that copy is missing or empty; GetStorage creates the Original storage if it does not exist.
    /// </summary>
    internal override string DoGetOriginalData(Connection connection)
    {
        string result = null;
        var connectionName = GuidToName(connection.ID);

        lock (fileLock)
        {
            RootStorage file = CompoundFile();
            Storage storageDelta = GetStorage(DELTA, file);

            if (GetStorage(ORIGINAL, storageDelta).TryOpenStream(GuidToName(connection.ID), out CfbStream streamOriginal))
            {
                result = ReadFromSecuredStream(streamOriginal);
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            Storage storageConnection = GetStorage(CONNECTION, file);

            if (storageConnection.TryOpenStream(connectionName, out CfbStream streamConnection))
            {
                result = ReadFromSecuredStream(streamConnection);
            }

            return result;
        }
    }

    /// <summary>
    /// Opens the file read-only and collects the raw decrypted data of every stream in Connection
    /// and then in Delta. Deserialization happens after the lock is released, and any exception
    /// yields an empty list.
    /// </summary>
    internal override IEnumerable<Connection> DoLoadConnectionsFromOfflineFile(DebugStopwatch readFromOffline)
    {
        try
        {
            List<DatabaseConnectionInformation> results = new List<DatabaseConnectionInformation>();

            lock (fileLock)
            {
                // The stopwatch only times the file work inside the lock, not deserialization.
                readFromOffline.Run(false);
                RootStorage file = CompoundFile(CompoundFileForceMode.ReadOnly);
                Storage storageConnection = GetStorage(CONNECTION, file);
                Storage storageDelta = GetStorage(DELTA, file);

                // AddOrUpdateConnection removes an id from one storage when it writes to the
                // other, so an entry is normally read from only one of the two loops.
                foreach (EntryInfo i in storageConnection.EnumerateEntries())
                {
                    if (i.Type != EntryType.Stream)
                    {
                        continue;
                    }

                    DatabaseConnectionInformation connectionInfo = new DatabaseConnectionInformation
                    {
                        Data = ReadFromSecuredStream(storageConnection.OpenStream(i.Name))
                    };

                    results.Add(connectionInfo);
                }

                // The Original sub-storage is skipped by the type check, so pre-edit copies are
                // never loaded as connections.
                foreach (EntryInfo i in storageDelta.EnumerateEntries())
                {
                    if (i.Type != EntryType.Stream)
                    {
                        continue;
                    }

                    DatabaseConnectionInformation connectionInfo = new DatabaseConnectionInformation
                    {
                        Data = ReadFromSecuredStream(storageDelta.OpenStream(i.Name))
                    };

                    results.Add(connectionInfo);
                }

                // Meta is read through the same handle, so Version and CacheID reflect the file
                // just read.
                LoadMeta(file);
                readFromOffline.Pause();
            }

            return DatabaseConnectionInformation.DeserializeData(results);
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex);
            return new List<Connection>();
        }
    }

    /// <summary>
    /// Removes the connection's stream from whichever storage holds it; a missing stream is a
    /// no-op.
    /// </summary>
    internal override void DoRemove(Connection connection)
    {
        lock (fileLock)
        {
            RootStorage file = CompoundFile(CompoundFileForceMode.Write);
            Storage storageConnection = GetStorage(CONNECTION, file);
            Storage storageDelta = GetStorage(DELTA, file);
            string name = GuidToName(connection.ID);
            DeleteStream(storageConnection, name);
            DeleteStream(storageDelta, name);
        }
    }

    /// <summary>
    /// Stored through SetMetaValue, so the version bytes are compressed and encrypted like the
    /// other meta values.
    /// </summary>
    internal override void DoSetVersion(byte[] rollbackVersion)
    {
        SetMetaValue(VERSION, rollbackVersion);
    }

    /// <summary>
    /// Builds one change per stream in Delta, pairing a clone of the edited connection with its
    /// original data. GetOriginalData re-enters fileLock on the same thread, and null deserialized
    /// entries are dropped.
    /// </summary>
    internal override List<OfflineChange> GetOfflineEdits()
    {
        try
        {
            lock (fileLock)
            {
                RootStorage file = CompoundFile();
                Storage storageDelta = GetStorage(DELTA, file);
                List<DatabaseConnectionInformation> results = new List<DatabaseConnectionInformation>();

                foreach (EntryInfo i in storageDelta.EnumerateEntries())
                {
                    if (i.Type != EntryType.Stream)
                    {
                        continue;
                    }

                    DatabaseConnectionInformation connectionInfo = new DatabaseConnectionInformation
                    {
                        Data = ReadFromSecuredStream(storageDelta.OpenStream(i.Name))
                    };

                    results.Add(connectionInfo);
                }

                return DatabaseConnectionInformation.DeserializeData(results)
                    .Where(c => c != null)
                    .Select(c => new OfflineChange { Offline = c.Clone(true, true), OriginalXml = GetOriginalData(c), OfflineEngine = this })
                    .ToList();
            }
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex);
            return new List<OfflineChange>();
        }
    }

    /// <summary>
    /// Releases the handle and the cached key; the next access reopens the file through
    /// CompoundFile.
    /// </summary>
    internal override void OfflineUnloaded()
    {
        lock (fileLock)
        {
            if (compoundFile != null)
            {
                compoundFile.Dispose();
                compoundFile = null;
            }

            key = null;
            GC.Collect();
        }
    }

    internal override void UpdateDataSourceSettings()
    {
        SetSettings();
    }

    /// <summary>
    /// Each setter opens the file in Write mode and flushes on its own, in the order expiration,
    /// version, cache id, settings.
    /// </summary>
    internal override void UpdateOffline(DateTime expiration)
    {
        SetExpiration(expiration);
        SetVersion(Version);
        SetCacheID();
        SetSettings();
    }

    /// <summary>
    /// Cache id and version are both read by the same one-time meta load.
    /// </summary>
    protected override void DoLoadCacheID()
    {
        InitMeta();
    }

    protected override void DoLoadVersion()
    {
        InitMeta();
    }

    /// <summary>
    /// Probing first makes deleting a missing name a no-op; a null storage is also accepted.
    /// </summary>
    private static void DeleteStream(Storage storage, string name)
    {
        if (storage == null)
        {
            return;
        }

        if (storage.TryOpenStream(name, out CfbStream _))
        {
            storage.Delete(name);
        }
    }

    /// <summary>
    /// Collects the digits of the name, increments them, and writes the result with at least two
    /// digits. Examples: "offline.mcdf" has no digits, so the index is 0 and the result is
    /// "offline01.mcdf"; "offline01.mcdf" gives "offline02.mcdf"; index 99 gives three digits
    /// ("100").
    /// </summary>
    private static string GetNextFileName(string fullPath)
    {
        if (string.IsNullOrEmpty(fullPath))
        {
            return fullPath;
        }

        string directoryName = FileUtils.GetDirectoryName(fullPath);
        string extension = FileUtils.GetExtension(fullPath);
        string fileNameWithoutExtension = FileUtils.GetFileNameWithoutExtension(fullPath);

        if (string.IsNullOrEmpty(directoryName))
        {
            directoryName = string.Empty;
        }

        string indexString = new string(fileNameWithoutExtension.Where(char.IsDigit).ToArray());

        if (!int.TryParse(indexString, out int index))
        {
            index = 0;
        }

        fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.Length - indexString.Length);
        return FileUtils.Combine(directoryName, $"{fileNameWithoutExtension}{index + 1:D2}{extension}");
    }

    /// <summary>
    /// Open-or-create, so even read paths create an empty storage the first time a name is asked
    /// for.
    /// </summary>
    private static Storage GetStorage(string name, Storage storage)
    {
        if (!storage.TryOpenStorage(name, out Storage result))
        {
            return storage.CreateStorage(name);
        }

        return result;
    }

    private static CfbStream GetStream(string name, Storage storage)
    {
        if (!storage.TryOpenStream(name, out CfbStream result))
        {
            return storage.CreateStream(name);
        }

        return result;
    }

    /// <summary>
    /// Rewinds first because the same stream object may already have been read or written, and then
    /// reads the whole length.
    /// </summary>
    private static byte[] GetData(CfbStream stream)
    {
        var data = new byte[stream.Length];
        stream.Position = 0;
        stream.ReadExactly(data);
        return data;
    }

    /// <summary>
    /// Truncating first ensures that a shorter payload leaves no tail from the earlier content;
    /// null data leaves an empty stream.
    /// </summary>
    private static void SetData(CfbStream stream, byte[] data)
    {
        stream.SetLength(0);
        stream.Write(data, 0, data?.Length ?? 0);
        stream.Flush();
    }

    /// <summary>
    /// A Guid's 16 bytes become 24 Base64 characters ending in "=="; '/' is replaced because
    /// compound-file entry names may not contain it, and 24 characters stays within the
    /// 31-character name limit.
    /// </summary>
    private static string GuidToName(Guid id)
    {
        return Convert.ToBase64String(id.ToByteArray()).Replace("/", "~");
    }

    /// <summary>
    /// With OfflineAction NotSet, the connection lives in Connection and any delta and original
    /// copies are removed; otherwise it lives in Delta and is removed from Connection. The original
    /// copy is written only when originalData is given, so a later edit without it keeps the first
    /// original.
    /// </summary>
    private void AddOrUpdateConnection(Connection connection, string originalData, Storage storageDelta, Storage storageConnection)
    {
        string name = GuidToName(connection.ID);
        CfbStream stream;

        if (connection.OfflineAction == OfflineAction.NotSet)
        {
            DeleteStream(storageDelta, name);

            if (storageDelta.TryOpenStorage(ORIGINAL, out Storage original))
            {
                DeleteStream(original, name);
            }

            stream = GetStream(name, storageConnection);
        }
        else
        {
            DeleteStream(storageConnection, name);
            stream = GetStream(name, storageDelta);
        }

        string xmlData = SerializeConnection(connection);
        byte[] data = WriteToSecuredBytes(xmlData);
        SetData(stream, data);

        if (string.IsNullOrEmpty(originalData))
        {
            return;
        }

        Storage storageOriginal = GetStorage(ORIGINAL, storageDelta);
        CfbStream streamOriginal = GetStream(name, storageOriginal);

        data = WriteToSecuredBytes(originalData);
        SetData(streamOriginal, data);
    }

    /// <summary>
    /// Reuses the handle when the same file is requested in the same mode, or when the caller
    /// passes None. For example, a read-only handle followed by a Write request is reopened
    /// read-write, and a later None request keeps that writable handle.
    /// </summary>
    private RootStorage CompoundFile(CompoundFileForceMode forceMode = CompoundFileForceMode.None)
    {
        lock (fileLock)
        {
            string offlineFileName = OfflineFileName;

            if (compoundFile != null && loadedFileName == offlineFileName)
            {
                if (loadedFileForceMode == forceMode || forceMode is CompoundFileForceMode.None)
                {
                    return compoundFile;
                }
            }

            if (compoundFile != null)
            {
                compoundFile.Dispose();
                compoundFile = null;
                key = null;
            }

            // A missing file is created first. An IOException such as a locked file moves to the
            // next numbered name and retries. Any other failure deletes the file and recreates it,
            // then breaks out and opens it read-write; if that delete throws an IOException, the
            // loop moves to a new name instead.
            while (true)
            {
                // Set on every pass so that loadedFileName always matches the name being tried,
                // including numbered fallbacks.
                loadedFileName = offlineFileName;
                loadedFileForceMode = forceMode is CompoundFileForceMode.None
                    ? CompoundFileForceMode.ReadOnly
                    : forceMode;

                if (!File.Exists(offlineFileName))
                {
                    CreateFile(offlineFileName);
                }

                try
                {
                    compoundFile = RootStorage.Open(offlineFileName, FileMode.Open, loadedFileForceMode == CompoundFileForceMode.ReadOnly
                        ? FileAccess.Read
                        : FileAccess.ReadWrite, CFS_CONFIGURATION);

                    key = null;
                    return compoundFile;
                }
                catch (IOException)
                {
                    offlineFileName = GetNextFileName(offlineFileName);
                }
                catch
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(offlineFileName))
                        {
                            File.Delete(offlineFileName);
                        }
                    }
                    catch (IOException)
                    {
                        offlineFileName = GetNextFileName(offlineFileName);
                        continue;
                    }

                    CreateFile(offlineFileName);
                    break;
                }
            }

            compoundFile = RootStorage.Open(offlineFileName, FileMode.Open, FileAccess.ReadWrite, CFS_CONFIGURATION);
            key = null;
            return compoundFile;
        }
    }

    /// <summary>
    /// Creates an empty file and closes it immediately; the handle and key are cleared because they
    /// no longer describe the file's contents.
    /// </summary>
    private void CreateFile(string fileName)
    {
        lock (fileLock)
        {
            RootStorage.Create(fileName, CFS_VERSION, CFS_CONFIGURATION).Dispose();
            compoundFile = null;
            key = null;
        }
    }

    /// <summary>
    /// The key stream is decrypted with the given or offline password rather than with the file
    /// key, which is what allows the file key to be recovered in the first place.
    /// </summary>
    private string GetKey(SecureString password = null)
    {
        lock (fileLock)
        {
            RootStorage file = CompoundFile();
            Storage storageMeta = GetStorage(META, file);
            CfbStream stream = GetStream(KEY, storageMeta);

            if (stream == null)
            {
                return null;
            }

            string pwd = StringUtils.FromSecureString(password ?? DataSource.OfflinePassword);
            return ReadFromSecuredStream(stream, pwd);
        }
    }

    /// <summary>
    /// Values come back decompressed and decrypted with the file key; a null file falls back to the
    /// default mode, which reuses any open handle.
    /// </summary>
    private byte[] GetMetaValue(string name, RootStorage file = null)
    {
        lock (fileLock)
        {
            if (file == null)
            {
                file = CompoundFile();
            }

            Storage storageMeta = GetStorage(META, file);
            CfbStream stream = GetStream(name, storageMeta);

            if (stream == null)
            {
                return null;
            }

            return ReadFromSecuredBytes(GetData(stream));
        }
    }

    private byte[] GetVersion(RootStorage file)
    {
        lock (fileLock)
        {
            if (file == null)
            {
                file = CompoundFile();
            }

            byte[] bytes = GetMetaValue(VERSION, file);
            return bytes;
        }
    }

    /// <summary>
    /// The flag is checked before taking the lock, so repeated calls skip opening the file.
    /// </summary>
    private void InitMeta()
    {
        if (metaLoaded)
        {
            return;
        }

        lock (fileLock)
        {
            RootStorage file = CompoundFile(CompoundFileForceMode.ReadOnly);
            LoadMeta(file);
        }
    }

    /// <summary>
    /// A stored cache id must be exactly 16 bytes for the Guid constructor; an empty or missing
    /// value becomes Guid.Empty.
    /// </summary>
    private void LoadMeta(RootStorage file)
    {
        metaLoaded = true;
        Version = GetVersion(file);
        byte[] bytes = GetMetaValue(CACHEID, file);

        if (ArrayUtils.IsNullOrEmpty(bytes))
        {
            CacheID = Guid.Empty;
        }
        else
        {
            CacheID = new Guid(bytes);
        }
    }

    /// <summary>
    /// Reverses WriteToSecuredBytes: decrypt first, then decompress. Falling back to Key may create
    /// and persist a new key.
    /// </summary>
    private byte[] ReadFromSecuredBytes(byte[] data, string password = null)
    {
        password ??= Key;
        data = Managers.EncryptionManager.DecryptBasic(data, password);
        data = CompressionUtils.Decompress(data, COMPRESSION_UTILS_MODE);
        return data;
    }

    private string ReadFromSecuredStream(CfbStream stream, string password = null)
    {
        byte[] data = GetData(stream);
        data = ReadFromSecuredBytes(data, password);
        // Payloads are UTF-8 text, matching the encoding used by WriteToSecuredBytes(string).
        return System.Text.Encoding.UTF8.GetString(data);
    }

    /// <summary>
    /// The cache id is stored as the Guid's 16 bytes, the same form LoadMeta reads back.
    /// </summary>
    private void SetCacheID()
    {
        SetMetaValue(CACHEID, CacheID.ToByteArray());
    }


    /// <summary>
    /// Stored as the 8 bytes of Ticks, which DoGetExpiration reads back with BitConverter.ToInt64.
    /// </summary>
    private void SetExpiration(DateTime expiration)
    {
        byte[] bytes = BitConverter.GetBytes(expiration.Ticks);
        SetMetaValue(EXPIRATION, bytes);
    }

    /// <summary>
    /// The field is set before the write so that Key returns the new value immediately; the stored
    /// form is encrypted with the offline password, not with the file key.
    /// </summary>
    private void SetKey(string value)
    {
        key = value;
        string pwd = StringUtils.FromSecureString(DataSource.OfflinePassword);
        byte[] bytes = WriteToSecuredBytes(value, pwd);

        lock (fileLock)
        {
            RootStorage file = CompoundFile(CompoundFileForceMode.Write);
            Storage storageMeta = GetStorage(META, file);
            CfbStream stream = GetStream(KEY, storageMeta);
            SetData(stream, bytes);
            file.Flush();
        }
    }

    /// <summary>
    /// A null file means opening in Write mode, which may reopen a read-only handle; each call
    /// flushes on its own.
    /// </summary>
    private void SetMetaValue(string name, byte[] bytes, RootStorage file = null)
    {
        lock (fileLock)
        {
            if (file == null)
            {
                file = CompoundFile(CompoundFileForceMode.Write);
            }

            Storage storageMeta = GetStorage(META, file);
            CfbStream stream = GetStream(name, storageMeta);
            bytes = WriteToSecuredBytes(bytes);
            SetData(stream, bytes);
            file.Flush();
        }
    }

    /// <summary>
    /// Stores the data source settings as full XML under the data source setting property, read
    /// back by GetDataSourceSettings.
    /// </summary>
    private void SetSettings()
    {
        SetProperty(DATA_SOURCE_SETTING, DataSource.Context.DataSourceSettings.ToXml(SerializationMode.Full));
    }

    /// <summary>
    /// Null or empty input is returned as is, neither compressed nor encrypted; other input is
    /// compressed and then encrypted with the given password or the file key.
    /// </summary>
    private byte[] WriteToSecuredBytes(byte[] bytes, string password = null)
    {
        password ??= Key;

        if (ArrayUtils.IsNullOrEmpty(bytes))
        {
            return bytes;
        }

        bytes = CompressionUtils.CompressBytes(bytes, COMPRESSION_UTILS_MODE);
        bytes = Managers.EncryptionManager.EncryptBasic(bytes, password);
        return bytes;
    }

    private byte[] WriteToSecuredBytes(string value, string password = null)
    {
        byte[] bytes = string.IsNullOrEmpty(value)
            ? Array.Empty<byte>()
            : System.Text.Encoding.UTF8.GetBytes(value);

        return WriteToSecuredBytes(bytes, password);
    }

    /// <summary>
    /// None means any mode will do: an open handle is reused, and a new one is opened read-only.
    /// </summary>
    private enum CompoundFileForceMode
    {
        None,
        ReadOnly,
        Write
    }
}
