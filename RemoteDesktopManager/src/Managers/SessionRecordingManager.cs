/*
 * Decides whether, how and where a connection's session is recorded, and moves finished recordings
 * from a local working folder to their destination. Settings are read from the connection itself,
 * from the root connection when set to PortableGroup, or by walking the inherited groups from the
 * end of the array backward until one holds a concrete value. CreateRecordingInfo writes a
 * serialized info file beside each recording. ResolveSessionRecordingPath stores a
 * "destination;local folder" pair under the log ID in a shared static list, and Save must run
 * after it for the same log ID because Save takes that pair out of the list. Save then reads every
 * info file in the local folder, copies each recording with its info file, and deletes the local
 * folder only when every item succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Recording;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SessionRecordingManager
    {
        #region Properties

        public const string ASCIICAST_EXTENSION = "cast";
        public const int DEFAULT_FRAME_RATE = 1;
        /// <summary>
        /// The dot is part of the constant, so it is appended straight to a base name in
        /// CreateRecordingInfo and prefixed with "*" to form the search pattern in
        /// GetLocalSessionRecordingFiles.
        /// </summary>
        public const string INFO_FILENAME_EXTENSION = ".rfi";
        public const int MAX_FRAME_RATE = 5;
        public const string TRP_EXTENSION = "trp";
        /// <summary>
        /// Backing field for SessionRecordingsUploading. It is only filled while a SaveAsLocalFile
        /// upload runs on its background task.
        /// </summary>
        private static List<SessionRecordingInfo> sessionRecordingsUploading;

        /// <summary>
        /// Pairs of log ID and "destination;local folder" text. ResolveSessionRecordingPath removes
        /// any entry with the same key before adding, so that method leaves one entry per log ID.
        /// GetResolvedSessionRecordingPath removes the entry again when it reads it.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> CurrentRecordingPathsList = new List<KeyValuePair<string, string>>();

        public static bool SupportSessionRecording => true;

        public static event EventHandler SessionRecordingsUploadingListChanged;

        /// <summary>
        /// Creates the list on first access, so callers never see null.
        /// </summary>
        public static List<SessionRecordingInfo> SessionRecordingsUploading => sessionRecordingsUploading ?? (sessionRecordingsUploading = new List<SessionRecordingInfo>());

        /// <summary>
        /// Outcome of SaveSessionRecordingDocument. Result is false on every failure path.
        /// StorageType is set only on the successful local copy, so failure objects keep the enum's
        /// default.
        /// </summary>
        public class SessionRecordingDocumentData
        {
            public SessionRecordingDocumentData(bool result)
            {
                Result = result;
            }

            public bool Result { get; set; }
            public string StorageSettings { get; set; }
            public SessionRecordingStorageType StorageType { get; set; }
        }

        #endregion Properties

        #region Method

        /// <summary>
        /// The result is truncated to an int and raised to at least 1. For example, bitRate 2048
        /// over 3600 seconds gives 2048*3600/8/1024 = 900. Bit rate 20.48 over 60 seconds gives
        /// 0.15, which truncates to 0 and is returned as 1.
        /// </summary>
        public static int CalculateFileSize(double bitRate, int videoLengthInSeconds)
        {
            var fileSize = (int) (bitRate * videoLengthInSeconds / 8.0 / 1024.0);

            return (fileSize >= 1) ? fileSize : 1;
        }

        /// <summary>
        /// The four ints are multiplied in integer arithmetic before the division by 10.0 turns the
        /// value into a double, which is then rounded to two decimals. For example, quality 5 at
        /// 1024x768 and frame rate 1 gives 3932160 / 10 / 1024 / 18.75 = 20.48.
        /// </summary>
        public static double CalculateRecordingBitRate(int videoWidth, int videoHeight, int frameRate, int videoQuality)
        {
            return Math.Round(videoQuality * videoWidth * videoHeight * frameRate / 10.0 / 1024.0 / 18.75, 2);
        }

        /// <summary>
        /// All three checks must pass: the engine is ready or offline, it is not private, and the
        /// default engine's role grants the SessionRecording right. Any failed check returns false
        /// before the role is consulted.
        /// </summary>
        public static bool CanViewSessionRecordings(ConnectionEngine engine)
        {
            if (!ConnectionManager.IsReadyOrOffline(engine))
            {
                return false;
            }

            if (engine.IsPrivate)
            {
                return false;
            }

            return engine.DefaultEngine.Role.HasAccess(SecurityRoleDataSourceRight.SessionRecording);
        }

        public static void CreateRecordingInfo(string connectionID, string repositoryID, string connectionLogID,
            SessionRecordingType recordingType, string fileName, int startTime, int duration, byte[] hashValue,
            string host, int connectionType)
        {
            try
            {
                // FileInfo.Length throws when the recording file does not exist. The catch below
                // then logs the error, and no info file is written.
                var recordingFileInfo = new FileInfo(fileName);
                var fileSize = recordingFileInfo.Length;

                var sessionRecordingInfo = new SessionRecordingInfo();
                sessionRecordingInfo.RecordingType = recordingType;
                sessionRecordingInfo.Host = host;

                // Every value is stored as a string attribute. GetLocalSessionRecordingFiles later
                // adds the local file names to the same attribute set.
                sessionRecordingInfo.SetAttribute("ConnectionID", connectionID);
                sessionRecordingInfo.SetAttribute("RepositoryID", repositoryID);
                sessionRecordingInfo.SetAttribute("ConnectionLogID", connectionLogID);

                sessionRecordingInfo.SetAttribute("StartTime", startTime.ToString());
                sessionRecordingInfo.SetAttribute("Duration", duration.ToString());
                sessionRecordingInfo.SetAttribute("FileSize", fileSize.ToString());

                // Convert.ToBase64String throws on a null array, which also ends in the catch
                // below with no info file.
                sessionRecordingInfo.SetAttribute("HashValue", Convert.ToBase64String(hashValue));
                sessionRecordingInfo.SetAttribute("ConnectionType", connectionType.ToString());

                var recordingFileFolder = Path.GetDirectoryName(fileName);

                FileUtils.EnsureDirectoryExists(recordingFileFolder);

                // The info file shares the recording's folder and base name. For example, a
                // recording at "C:\tmp\abc.webm" gets "C:\tmp\abc.rfi".
                // GetLocalSessionRecordingFiles relies on this pairing to rebuild the data file
                // name from the info file name.
                SerializationManager.SaveObjectToFile(FileUtils.Combine(recordingFileFolder, Path.GetFileNameWithoutExtension(fileName) + INFO_FILENAME_EXTENSION), sessionRecordingInfo);
            }
            catch (Exception ex)
            {
                // Failures are only logged. The caller gets no signal, and the recording is then
                // skipped by Save because it has no info file.
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Builds the full destination file name from a folder path and the connection's file name
        /// mode. A null connection gives a result with a null path and both flags false. A null
        /// name from FormatFileNameNoInherit gives a null path with the third flag true. Otherwise
        /// the path and the name each get variable replacement and character cleaning before they
        /// are combined.
        /// </summary>
        public static FormatFileNameResult FormatFileName(string path, Connection connection, string connectionLogID,
            SessionRecordingType recordingType)
        {
            if (connection == null)
            {
                return new FormatFileNameResult(null, false, false);
            }

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            var fileName = string.Empty;

            var ext = GetExtensionFromRecordingType(recordingType);

            switch (connection.Recording.FileNameMode)
            {
                // PortableGroup takes the name format from the root connection's own FileNameMode,
                // but still uses this connection's expanded name.
                case SessionRecordingFileNameMode.PortableGroup:
                    fileName = FormatFileNameNoInherit(engine.RootConnection, ext, connectionLogID, connection.GetNameExpanded());

                    break;

                case SessionRecordingFileNameMode.NameDateTime:
                case SessionRecordingFileNameMode.Name:
                case SessionRecordingFileNameMode.LogId:
                case SessionRecordingFileNameMode.CustomName:
                    // For the explicit modes, FormatFileNameNoInherit reads the mode from this
                    // same connection. Default and any mode without a case here leave fileName
                    // empty, which selects the name-and-time fallback further down.
                    fileName = FormatFileNameNoInherit(connection, ext, connectionLogID, connection.GetNameExpanded());

                    break;

                case SessionRecordingFileNameMode.Inherit:
                    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

                    var set = false;

                    // Walks the inherited groups from the last element backward and stops at the
                    // first non-null group whose mode names a format. Groups that are themselves
                    // Inherit or Default are passed over.
                    for (var i = groups.Length - 1; i > -1; i--)
                    {
                        var group = groups[i];

                        if (group != null)
                        {
                            switch (group.Recording.FileNameMode)
                            {
                                case SessionRecordingFileNameMode.NameDateTime:
                                case SessionRecordingFileNameMode.Name:
                                case SessionRecordingFileNameMode.LogId:
                                case SessionRecordingFileNameMode.CustomName:

                                    fileName = FormatFileNameNoInherit(group, ext, connectionLogID,
                                        connection.GetNameExpanded());

                                    set = true;

                                    break;

                                case SessionRecordingFileNameMode.PortableGroup:

                                    fileName = FormatFileNameNoInherit(engine.RootConnection, ext, connectionLogID,
                                        connection.GetNameExpanded());

                                    set = true;

                                    break;
                            }

                            // This break only leaves the for loop. The inner break above only
                            // leaves the switch, so the flag is needed to stop at the first group
                            // that set a name.
                            if (set)
                            {
                                break;
                            }
                        }
                    }

                    break;
            }

            // Null reaches here when a custom-name prompt was dismissed or left blank, or when the
            // connection passed to FormatFileNameNoInherit has a mode with no case there, such as
            // a Default root for PortableGroup.
            if (fileName == null)
            {
                return new FormatFileNameResult(null, false, true);
            }

            // Empty means no rule produced a name. The fallback uses the same pattern as
            // NameDateTime: the expanded name, "_", the UTC time in sortable form with colons
            // turned into dashes, so the time reads yyyy-MM-ddTHH-mm-ss, then the extension.
            if (fileName == string.Empty)
            {
                fileName = connection.GetNameExpanded() + "_" + DateTime.UtcNow.ToString("s").Replace(":", "-") + ext;
            }

            // Variables in the folder path are replaced first. Invalid path characters are then
            // turned into underscores, while invalid file name characters in the name become
            // dashes.
            path = VariableManager.ReplaceVariables(path, connection, 0, false, null);

            if (!string.IsNullOrEmpty(path))
            {
                foreach (var c in Path.GetInvalidPathChars())
                {
                    path = path.Replace(c, '_');
                }
            }
            
            // The name gets its own variable pass. A variable's value may contain characters such
            // as a slash, so the cleaning runs after the replacement.
            if (!string.IsNullOrEmpty(fileName))
            {
                fileName = VariableManager.ReplaceVariables(fileName, connection, 0, false, null);
                
                foreach (var c in Path.GetInvalidFileNameChars())
                {
                    fileName = fileName.Replace(c, '-');
                }
            }

            var path2 = FileUtils.Combine(path, fileName);

            // The second flag reports whether the combined path has any non-whitespace text.
            return new FormatFileNameResult(path2, !string.IsNullOrWhiteSpace(path2), false);
        }

        public static string GetExtensionFromRecordingType(SessionRecordingType recordingType)
        {
            // Any recording type without a case below gets ".dat". These extensions carry the
            // leading dot, so they can be appended straight to a base name or passed to
            // Path.ChangeExtension.
            var ext = ".dat";

            switch (recordingType)
            {
                case SessionRecordingType.Video:
                    ext = ".webm";
                    break;

                case SessionRecordingType.Terminal:
                    ext = ".trp";
                    break;

                case SessionRecordingType.Asciicast:
                    ext = ".cast";
                    break;
            }

            return ext;
        }

        public static SessionRecordingDirectoryMode GetInheritedDestinationMode(ConnectionEngine engine, Connection connection) => GetInheritedDestinationMode(connection, engine);

        /// <summary>
        /// Walks the inherited groups from the last element backward. The first non-null group with
        /// CustomDirectory wins. A group with PortableGroup returns the root connection's
        /// DirectoryMode as it stands, without resolving it further.
        /// </summary>
        public static SessionRecordingDirectoryMode GetInheritedDestinationMode(Connection connection, ConnectionEngine engine)
        {
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

            for (var i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];

                if (group == null)
                {
                    continue;
                }

                switch (group.Recording.DirectoryMode)
                {
                    case SessionRecordingDirectoryMode.CustomDirectory:
                        return group.Recording.DirectoryMode;

                    case SessionRecordingDirectoryMode.PortableGroup:
                        return engine.RootConnection.Recording.DirectoryMode;
                }
            }

            // Reached when the array is empty or every group is null or holds another mode.
            return SessionRecordingDirectoryMode.SessionManager;
        }

        public static SessionRecordingFileNameMode GetInheritedFileNameMode(ConnectionEngine engine, Connection connection) => GetInheritedFileNameMode(connection, engine);

        /// <summary>
        /// The same backward walk as GetInheritedDestinationMode. The four explicit name modes are
        /// returned from the group, and PortableGroup returns the root's FileNameMode unresolved.
        /// Default is the fallback when no group qualifies.
        /// </summary>
        public static SessionRecordingFileNameMode GetInheritedFileNameMode(Connection connection, ConnectionEngine engine)
        {
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

            for (var i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];

                if (group == null)
                {
                    continue;
                }

                switch (group.Recording.FileNameMode)
                {
                    case SessionRecordingFileNameMode.CustomName:
                    case SessionRecordingFileNameMode.LogId:
                    case SessionRecordingFileNameMode.Name:
                    case SessionRecordingFileNameMode.NameDateTime:
                        return group.Recording.FileNameMode;

                    case SessionRecordingFileNameMode.PortableGroup:
                        return engine.RootConnection.Recording.FileNameMode;
                }
            }

            return SessionRecordingFileNameMode.Default;
        }

        public static SessionRecordingFileUploadingMode GetInheritedFileUploadingMode(ConnectionEngine engine, Connection connection) => GetInheritedFileUploadingMode(connection, engine);

        /// <summary>
        /// The same backward walk. OpenFileExplorer is both one of the explicit values a group may
        /// hold and the fallback when no group qualifies.
        /// </summary>
        public static SessionRecordingFileUploadingMode GetInheritedFileUploadingMode(Connection connection, ConnectionEngine engine)
        {
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

            for (var i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];

                if (group == null)
                {
                    continue;
                }

                switch (group.Recording.FileUploadingMode)
                {
                    case SessionRecordingFileUploadingMode.PortableGroup:
                        return engine.RootConnection.Recording.FileUploadingMode;

                    case SessionRecordingFileUploadingMode.OpenFileExplorer:
                    case SessionRecordingFileUploadingMode.SaveAsLocalFile:
                        return group.Recording.FileUploadingMode;
                }
            }

            return SessionRecordingFileUploadingMode.OpenFileExplorer;
        }

        public static SessionRecordingMode GetInheritedRecordingMode(ConnectionEngine engine, Connection connection) => GetInheritedRecordingMode(connection, engine);

        /// <summary>
        /// The same backward walk over Recording.Mode. NeverRecord counts as a concrete choice, so
        /// a group set to NeverRecord stops the walk just like a recording mode does, and it is
        /// also the fallback.
        /// </summary>
        public static SessionRecordingMode GetInheritedRecordingMode(Connection connection, ConnectionEngine engine)
        {
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

            for (var i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];

                if (group == null)
                {
                    continue;
                }

                switch (group.Recording.Mode)
                {
                    case SessionRecordingMode.RecordOnce:
                    case SessionRecordingMode.RecordStartupOnceToFile:
                    case SessionRecordingMode.RecordToFile:
                    case SessionRecordingMode.NeverRecord:
                        return group.Recording.Mode;

                    case SessionRecordingMode.PortableGroup:
                        return engine.RootConnection.Recording.Mode;
                }
            }

            return SessionRecordingMode.NeverRecord;
        }

        public static SessionRecordingTarget GetInheritedRecordingTarget(ConnectionEngine engine, Connection connection) => GetInheritedRecordingTarget(connection, engine);

        /// <summary>
        /// The same backward walk over SessionRecordingTarget, with SessionManager as the fallback.
        /// </summary>
        public static SessionRecordingTarget GetInheritedRecordingTarget(Connection connection, ConnectionEngine engine)
        {
            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

            for (var i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];

                if (group == null)
                {
                    continue;
                }

                switch (group.Recording.SessionRecordingTarget)
                {
                    case SessionRecordingTarget.CustomConfiguration:
                    case SessionRecordingTarget.SessionManager:
                        return group.Recording.SessionRecordingTarget;

                    case SessionRecordingTarget.PortableGroup:
                        return engine.RootConnection.Recording.SessionRecordingTarget;
                }
            }

            return SessionRecordingTarget.SessionManager;
        }

        /// <summary>
        /// Returns the stored pair at most once: a hit is removed before it is returned. A miss
        /// gives a default KeyValuePair whose Key is null, so null comes back and nothing is
        /// removed.
        /// </summary>
        public static string GetResolvedSessionRecordingPath(string logID)
        {
            var path = CurrentRecordingPathsList.FirstOrDefault((KeyValuePair<string, string> c) => c.Key == logID);

            if (path.Key == null)
            {
                return null;
            }

            CurrentRecordingPathsList.RemoveAll((KeyValuePair<string, string> c) => c.Key == logID);

            return path.Value;
        }

        /// <summary>
        /// Resolves the effective mode, including inheritance and portable-group lookups, and
        /// counts only the three recording modes as enabled. NeverRecord and any unresolved value
        /// count as disabled.
        /// </summary>
        public static bool HasSessionRecordingEnabled(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
            {
                return false;
            }

            var recordingMode = ResolveSessionRecordingMode(connection, engine);
            
            return recordingMode == SessionRecordingMode.RecordOnce || recordingMode == SessionRecordingMode.RecordStartupOnceToFile ||
                   recordingMode == SessionRecordingMode.RecordToFile;
        }

        /// <summary>
        /// Depends only on the enterprise registration check and the policy's
        /// DisableSessionRecording flag.
        /// </summary>
        public static bool IsSupported(BaseConnectionDataSource dataSource)
        {
            return RegistrationManager.IsRegisteredEnterprise() && !PolicyManager.Policy.DisableSessionRecording;
        }

        public static void Play(string connectionLogID, int itemIndex)
        {
            
        }

        /// <summary>
        /// The engine-first call form of the GTK front end.
        /// </summary>
        public static SessionRecordingFileUploadingMode ResolveFileUploadingMode(ConnectionEngine engine, Connection connection)
        {
            return ResolveFileUploadingMode(connection, engine);
        }

        /// <summary>
        /// Resolution order: a null connection gives OpenFileExplorer, PortableGroup gives the
        /// root's value unresolved, and Inherit or Default walks the groups. The two concrete modes
        /// are returned as they are.
        /// </summary>
        public static SessionRecordingFileUploadingMode ResolveFileUploadingMode(Connection connection,
            ConnectionEngine engine)
        {
            if (connection == null)
            {
                return SessionRecordingFileUploadingMode.OpenFileExplorer;
            }

            var mode = connection.Recording.FileUploadingMode;

            switch (mode)
            {
                case SessionRecordingFileUploadingMode.PortableGroup:
                    return engine.RootConnection.Recording.FileUploadingMode;

                case SessionRecordingFileUploadingMode.Inherit:
                case SessionRecordingFileUploadingMode.Default:
                    
                    return GetInheritedFileUploadingMode(connection, engine);

                case SessionRecordingFileUploadingMode.OpenFileExplorer:
                case SessionRecordingFileUploadingMode.SaveAsLocalFile:

                    return mode;

                // Any other enum value falls back to OpenFileExplorer, matching the
                // null-connection answer.
                default:

                    return SessionRecordingFileUploadingMode.OpenFileExplorer;
            }
        }

        /// <summary>
        /// Resolves the directory mode in the same order as the file uploading mode. SessionManager
        /// is the answer for a null connection and for any value not listed.
        /// </summary>
        public static SessionRecordingDirectoryMode ResolveSessionRecordingDestinationMode(
            Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
            {
                return SessionRecordingDirectoryMode.SessionManager;
            }

            var mode = connection.Recording.DirectoryMode;

            switch (mode)
            {
                case SessionRecordingDirectoryMode.PortableGroup:
                    return engine.RootConnection.Recording.DirectoryMode;

                case SessionRecordingDirectoryMode.Default:
                case SessionRecordingDirectoryMode.Inherit:
                    return GetInheritedDestinationMode(connection, engine);

                case SessionRecordingDirectoryMode.CustomDirectory:
                    return mode;

                default:
                    return SessionRecordingDirectoryMode.SessionManager;
            }
        }

        /// <summary>
        /// Unlike the other resolvers, Default does not walk the groups here. Only Inherit does, so
        /// a connection left at Default resolves to Default.
        /// </summary>
        public static SessionRecordingFileNameMode ResolveSessionRecordingFileNameMode(Connection connection,
            ConnectionEngine engine)
        {
            if (connection == null)
            {
                return SessionRecordingFileNameMode.Default;
            }

            var mode = connection.Recording.FileNameMode;

            switch (mode)
            {
                case SessionRecordingFileNameMode.PortableGroup:
                    return engine.RootConnection.Recording.FileNameMode;

                case SessionRecordingFileNameMode.Inherit:
                    return GetInheritedFileNameMode(connection, engine);

                case SessionRecordingFileNameMode.CustomName:
                case SessionRecordingFileNameMode.LogId:
                case SessionRecordingFileNameMode.Name:
                case SessionRecordingFileNameMode.NameDateTime:
                    return mode;

                default:
                    return SessionRecordingFileNameMode.Default;
            }
        }

        public static SessionRecordingMode ResolveSessionRecordingMode(Connection connection, ConnectionEngine engine)
        {
            // An unsupported installation forces NeverRecord before the connection's own setting
            // is read, which makes HasSessionRecordingEnabled false as well.
            if (connection == null || !IsSupported(engine.DataSource))
            {
                return SessionRecordingMode.NeverRecord;
            }

            var recordingMode = connection.Recording.Mode;

            switch (recordingMode)
            {
                case SessionRecordingMode.PortableGroup:
                    return engine.RootConnection.Recording.Mode;

                case SessionRecordingMode.Inherit:
                case SessionRecordingMode.Default:
                    return GetInheritedRecordingMode(connection, engine);

                case SessionRecordingMode.NeverRecord:
                case SessionRecordingMode.RecordOnce:
                case SessionRecordingMode.RecordStartupOnceToFile:
                case SessionRecordingMode.RecordToFile:
                    return recordingMode;

                default:
                    return SessionRecordingMode.NeverRecord;
            }
        }

        /// <summary>
        /// The macOS front end's call form: the entry is given by its ID, in the current data source.
        /// </summary>
        public static void ResolveSessionRecordingPath(string connectionID, string logID, string localFile)
        {
            // An ID that is not a GUID, or a missing data source engine, gives a null connection.
            // The overload below then returns without storing any path.
            var connection = Guid.TryParse(connectionID, out var id) ? EngineCurrencyManager.DataSourceEngine?.FindConnection(id) : null;
            ResolveSessionRecordingPath(connection, logID, localFile, EngineCurrencyManager.FromConnection(connection));
        }

        /// <summary>
        /// Works out the destination folder for this log ID and stores it together with localFile
        /// for Save to read later. If none of the connection's settings yields a non-empty folder
        /// after variable replacement, the first of FileService.RecordingDataDirectories is used.
        /// When that list is empty too, nothing is stored and Save later reports that the paths are
        /// empty.
        /// </summary>
        public static void ResolveSessionRecordingPath(Connection connection, string logID, string localFile,
            ConnectionEngine engine)
        {
            if (connection == null)
            {
                return;
            }

            var path = string.Empty;

            switch (connection.Recording.DirectoryMode)
            {
                case SessionRecordingDirectoryMode.PortableGroup:

                    // PortableGroup uses the root's Destination only when the root is set to
                    // CustomDirectory and has a non-empty destination. Otherwise path stays empty
                    // and the default folder is used.
                    if (engine.RootConnection.Recording.DirectoryMode == SessionRecordingDirectoryMode.CustomDirectory &&
                        !string.IsNullOrEmpty(engine.RootConnection.Recording.Destination))
                    {
                        path = engine.RootConnection.Recording.Destination;
                    }

                    break;

                case SessionRecordingDirectoryMode.Default:
                case SessionRecordingDirectoryMode.Inherit:

                    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

                    var set = false;

                    // Walks the groups backward. The first group with CustomDirectory or
                    // PortableGroup ends the walk even when it supplies an empty folder, so an
                    // earlier group in the array is never consulted after that.
                    for (var i = groups.Length - 1; i > -1; i--)
                    {
                        var group = groups[i];

                        if (group == null)
                        {
                            continue;
                        }

                        switch (group.Recording.DirectoryMode)
                        {
                            case SessionRecordingDirectoryMode.CustomDirectory:

                                path = group.Recording.Destination;
                                set = true;

                                break;

                            case SessionRecordingDirectoryMode.PortableGroup:

                                if (engine.RootConnection.Recording.DirectoryMode == SessionRecordingDirectoryMode.CustomDirectory &&
                                    !string.IsNullOrEmpty(engine.RootConnection.Recording.Destination))
                                {
                                    path = engine.RootConnection.Recording.Destination;
                                }

                                set = true;

                                break;
                        }

                        if (set)
                        {
                            break;
                        }
                    }

                    break;

                case SessionRecordingDirectoryMode.CustomDirectory:

                    if (!string.IsNullOrEmpty(connection.Recording.Destination))
                    {
                        path = connection.Recording.Destination;
                    }

                    break;
            }

            if (!string.IsNullOrEmpty(path))
            {
                // Variable replacement can turn a non-empty template into an empty string, so
                // emptiness is checked again before anything is stored.
                path = VariableManager.ReplaceVariables(path, connection, 0, false, null);

                if (!string.IsNullOrEmpty(path))
                {
                    foreach (var c in Path.GetInvalidPathChars())
                    {
                        path = path.Replace(c, '_');
                    }
                }

                if (!string.IsNullOrEmpty(path))
                {
                    CurrentRecordingPathsList.RemoveAll((KeyValuePair<string, string> c) => c.Key == logID);

                    // The value joins the folder and localFile with ";". Save splits on that
                    // character and expects exactly two non-empty parts.
                    CurrentRecordingPathsList.Add(new KeyValuePair<string, string>(logID, path + ";" + localFile));

                    return;
                }
            }

            // Fallback for every case that produced no usable folder, including a connection left
            // at SessionManager mode.
            var defaultPath = string.Empty;
            var listPaths = FileService.RecordingDataDirectories.ToArray();

            if (!ArrayUtils.IsNullOrEmpty(listPaths))
            {
                defaultPath = listPaths[0];
            }

            if (!string.IsNullOrEmpty(defaultPath))
            {
                CurrentRecordingPathsList.RemoveAll((KeyValuePair<string, string> c) => c.Key == logID);

                CurrentRecordingPathsList.Add(new KeyValuePair<string, string>(logID, defaultPath + ";" + localFile));
            }
        }

        /// <summary>
        /// The engine-first call form of the GTK front end.
        /// </summary>
        public static SessionRecordingTarget ResolveSessionRecordingTarget(ConnectionEngine engine, Connection connection)
        {
            return ResolveSessionRecordingTarget(connection, engine);
        }

        /// <summary>
        /// The macOS front end's call form: the engine is the one the entry belongs to.
        /// </summary>
        public static SessionRecordingTarget ResolveSessionRecordingTarget(Connection connection)
        {
            return ResolveSessionRecordingTarget(connection, EngineCurrencyManager.FromConnection(connection));
        }

        /// <summary>
        /// The macOS front end's call form: the recording is uploaded the default way.
        /// </summary>
        public static void Save(string connectionID, string repositoryID, string connectionLogID, BaseConnectionDataSource dataSource)
        {
            Save(connectionID, repositoryID, connectionLogID, dataSource, SessionRecordingFileUploadingMode.Default);
        }

        public static SessionRecordingTarget ResolveSessionRecordingTarget(Connection connection,
            ConnectionEngine engine)
        {
            if (connection == null)
            {
                return SessionRecordingTarget.SessionManager;
            }

            var recordingTarget = connection.Recording.SessionRecordingTarget;

            switch (recordingTarget)
            {
                case SessionRecordingTarget.PortableGroup:
                    return engine.RootConnection.Recording.SessionRecordingTarget;

                // Default and Inherit read the root connection's target directly, without walking
                // the groups, and return it unresolved.
                case SessionRecordingTarget.Default:
                case SessionRecordingTarget.Inherit:
                    return engine.RootConnection.Recording.SessionRecordingTarget;

                case SessionRecordingTarget.CustomConfiguration:
                case SessionRecordingTarget.SessionManager:
                    return recordingTarget;

                default:
                    return SessionRecordingTarget.SessionManager;
            }
        }

        public static SessionRecordingType ResolveSessionRecordingType(Connection connection)
        {
            // Only SSH shell and remote terminal connections can get a terminal-style recording.
            // Every other connection type is recorded as Video.
            var isSsh = connection.ConnectionType == ConnectionType.SSHShell ||
                        connection.ConnectionType == ConnectionType.RemoteTerminal;
            
            if (isSsh)
            {
                // The data source setting decides whether terminal connections stay on the
                // terminal path. A setting other than Terminal or Asciicast sends them to Video as
                // well.
                if (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.Terminal ||
                    ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.Asciicast)
                {
                    isSsh = true;
                }
                else
                {
                    isSsh = false;
                }
            }

            // For a terminal connection whose setting passed the check above, Asciicast is
            // returned when chosen, and Terminal otherwise.
            if (isSsh)
            {
                if (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.Asciicast)
                {
                    return SessionRecordingType.Asciicast;
                }

                return SessionRecordingType.Terminal;
            }
            else
            {
                return SessionRecordingType.Video;
            }
        }

        /// <summary>
        /// Moves every recording found in the local folder registered for this log ID to its
        /// destination. SaveAsLocalFile runs the work on a background task with a wait indicator.
        /// Any other mode runs it on the calling thread. In both, the local folder is deleted only
        /// when every item succeeds; otherwise an error message is shown.
        /// </summary>
        public static void Save(string connectionID, string repositoryID, string connectionLogID,
            BaseConnectionDataSource dataSource, SessionRecordingFileUploadingMode fileUploadingMode)
        {
            if (!IsSupported(dataSource))
            {
                return;
            }

            // This consumes the entry written by ResolveSessionRecordingPath, so a second Save for
            // the same log ID finds nothing and reports an error.
            var resolvedSessionRecordingPath = GetResolvedSessionRecordingPath(connectionLogID);

            if (string.IsNullOrEmpty(resolvedSessionRecordingPath))
            {
                LogManager.LogSilentError("Unable to save the recording, the paths are empty.");
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return;
            }

            // For example, "D:\rec;C:\tmp\session" splits into the destination "D:\rec" and the
            // local folder "C:\tmp\session". Empty parts are dropped, so an empty localFile leaves
            // one part and fails the length check.
            var splitPath = resolvedSessionRecordingPath.Split(new [] {";"}, StringSplitOptions.RemoveEmptyEntries);
            
            if (splitPath.Length != 2)
            {
                LogManager.LogSilentError("Unable to save the recording, wrong path length.");
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return;
            }

            var destinationPath = splitPath[0];
            var localPath = splitPath[1];
            
            // Yields an empty array when the local folder does not exist. The loops then do
            // nothing, result stays true, and the folder deletion runs anyway.
            var items = GetLocalSessionRecordingFiles(localPath);

            if (fileUploadingMode == SessionRecordingFileUploadingMode.SaveAsLocalFile)
            {
                UIManager.ShowWaitProgress(MsgResources.UploadingSessionRecording, WaitProgressMode.WaitingBackground);

                var task = new Task<bool>(() =>
                {
                    var result = true;

                    foreach (var sessionRecordingInfo in items)
                    {
                        try
                        {
                            // Records the final file name for display while the upload runs. The
                            // copy step below may still add a "_(n)" suffix to avoid a collision.
                            sessionRecordingInfo.SetAttribute("Destination", FileUtils.Combine(destinationPath, Path.GetFileName(sessionRecordingInfo.GetAttribute("LocalDataFileName"))));
                            // The item is listed as uploading before the copy starts. The finally
                            // block takes it out again whether the copy succeeds, fails or throws.
                            AddBackgroundSessionRecording(sessionRecordingInfo);

                            // Passing Undefined lets SaveSessionRecordingDocument pick the storage
                            // type from the data source settings.
                            var(sessionRecordingDocumentData, destinationData) = SaveSessionRecordingDocument(sessionRecordingInfo, SessionRecordingStorageType.Undefined, destinationPath);

                            if (!DoPostSaveProcedure(sessionRecordingInfo, sessionRecordingDocumentData, dataSource, destinationData))
                            {
                                result = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebug(ex);
                        }
                        finally
                        {
                            // Runs after success, failure and exceptions alike, so the uploading
                            // list and its change event stay in step with the loop.
                            RemoveBackgroundSessionRecording(sessionRecordingInfo);
                        }
                    }
                    return result;
                });

                // The continuation reads t.Result, which is the AND of all per-item outcomes. It
                // either deletes the local folder or shows the error, then hides the wait
                // indicator in both cases.
                task.ContinueWith(t =>
                {
                    if (t.Result)
                    {
                        try
                        {
                            // Deletion failures are only logged, so the recordings already copied
                            // to the destination are kept.
                            FileUtils.DeleteDirectory(localPath, true, true, true, true);
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogSilentError(ex);
                        }
                    }
                    else
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                    }

                    UIManager.HideBackgroundWaitProgress();
                });

                // The task is created cold, so the continuation is attached before Start and
                // cannot be missed.
                task.Start();
            }
            else
            {
                // Synchronous path: the same per-item copy and entry save, without the uploading
                // list, the wait indicator or the exception guard.
                var result = true;

                foreach (var sessionRecordingInfo in items)
                {
                    var(sessionRecordingDocumentData, destinationData) = SaveSessionRecordingDocument(sessionRecordingInfo, SessionRecordingStorageType.Undefined, destinationPath);

                    if (!DoPostSaveProcedure(sessionRecordingInfo, sessionRecordingDocumentData, dataSource, destinationData))
                    {
                        result = false;
                    }
                }

                if (result)
                {
                    FileUtils.DeleteDirectory(localPath, true, true, true, true);
                }
                else
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                }
            }
        }

        /// <summary>
        /// Raises the change event with a null sender on every add, so listeners re-read
        /// SessionRecordingsUploading.
        /// </summary>
        private static void AddBackgroundSessionRecording(SessionRecordingInfo info)
        {
            SessionRecordingsUploading.Add(info);
            SessionRecordingsUploadingListChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the local info and data files of one recording, using the paths that
        /// GetLocalSessionRecordingFiles stored. Missing files are skipped, and any IO error is
        /// logged at debug level.
        /// </summary>
        private static void DeleteLocalSessionRecordingInfo(SessionRecordingInfo info)
        {
            if (info == null)
            {
                return;
            }
            
            try
            {
                var localInfoFileName = info.GetAttribute("LocalInfoFileName");

                if (File.Exists(localInfoFileName))
                {
                    File.Delete(localInfoFileName);
                }

                var localDataFileName = info.GetAttribute("LocalDataFileName");

                if (File.Exists(localDataFileName))
                {
                    File.Delete(localDataFileName);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Returns true only when the document copy succeeded and the entry was saved. In that case
        /// the local files of this item are deleted. On either failure the local files stay, and
        /// Save keeps the local folder.
        /// </summary>
        private static bool DoPostSaveProcedure(SessionRecordingInfo info, SessionRecordingDocumentData sessionRecordingDocumentData, BaseConnectionDataSource dataSource, string destinationData)
        {
            // Runs before the success check, so with the option on, the open command is started
            // even for an item whose copy failed.
            if (OptionManager.Options.AutomaticallyOpenFileLocationAfterSessionRecording)
            {
                var directoryName = Path.GetDirectoryName(destinationData);

                if (directoryName != null)
                {
                    Process.Start("open", directoryName);
                }
            }

            if (sessionRecordingDocumentData.Result)
            {
                // For local storage SaveSessionRecordingEntry returns true without writing a log
                // entry, so the success path reduces to deleting the local files.
                if (SaveSessionRecordingEntry(info, sessionRecordingDocumentData, dataSource))
                {
                    DeleteLocalSessionRecordingInfo(info);
                    return true;
                }
                else
                {
                    LogManager.LogSilentError("Unable to save recording: SaveSessionRecordingEntry returned false.");
                    return false;
                }
            }
            else
            {
                LogManager.LogSilentError("Unable to save recording: sessionRecordingDocumentData result is false.");
                return false;
            }
        }

        /// <summary>
        /// Builds a name from the given connection's own mode, with no inheritance. Inherit and
        /// NameDateTime give name, "_", UTC time and extension. Name gives the name alone,
        /// CustomName gives the configured or prompted name, and LogId gives the log ID. Any other
        /// mode returns null.
        /// </summary>
        private static string FormatFileNameNoInherit(Connection connection, string extension, string connectionLogID, string originalConnectionName)
        {
            string fileName = null;

            switch (connection.Recording.FileNameMode)
            {
                case SessionRecordingFileNameMode.Inherit:
                case SessionRecordingFileNameMode.NameDateTime:
                    fileName = originalConnectionName + "_" + DateTime.UtcNow.ToString("s").Replace(":", "-") + extension;
                    break;

                case SessionRecordingFileNameMode.Name:
                    fileName = originalConnectionName + extension;
                    break;

                case SessionRecordingFileNameMode.CustomName:

                    if (connection.Recording.CustomPromptForName)
                    {
                        // The prompt is pre-filled with the configured custom name. A blank or
                        // whitespace answer returns null, which FormatFileName passes on as a null
                        // path.
                        var name = UIService.ShowRecordingFileNamePrompt(connection.Recording.CustomFileName);

                        if (string.IsNullOrWhiteSpace(name))
                        {
                            return null;
                        }
                        else
                        {
                            fileName = name + extension;
                        }
                    }
                    else
                    {
                        fileName = connection.Recording.CustomFileName + extension;
                    }
                    
                    break;

                case SessionRecordingFileNameMode.LogId:
                    // For example, log ID "42" with a Video recording gives "42.webm".
                    fileName = connectionLogID + extension;
                    break;
            }

            return fileName;
        }

        /// <summary>
        /// Loads every info file in the folder and notes its local info and data file paths. Info
        /// files that cannot be loaded are deleted and skipped, so they are not retried on the next
        /// save.
        /// </summary>
        private static SessionRecordingInfo[] GetLocalSessionRecordingFiles(string localPath)
        {
            var path = localPath;

            if (!Directory.Exists(path))
            {
                LogManager.LogDebug("GetLocalSessionRecordingFiles: Path doesn't exist.");
                return Array.Empty<SessionRecordingInfo>();
            }

            var files = Directory.GetFiles(path, "*" + INFO_FILENAME_EXTENSION);

            var result = new List<SessionRecordingInfo>();

            foreach (var filepath in files)
            {
                // The second argument is false, and a null result stands for a file that could not
                // be read as a SessionRecordingInfo.
                var info = SerializationManager.LoadObjectFromFile<SessionRecordingInfo>(filepath, false);

                if (info == null)
                {
                    try
                    {
                        File.Delete(filepath);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }

                    continue;
                }

                info.SetAttribute("LocalInfoFileName", filepath);
                // The data file is found by swapping the info extension for the one that matches
                // the recording type. For example, "abc.rfi" of a Video recording points to
                // "abc.webm", matching how CreateRecordingInfo named the info file.
                info.SetAttribute("LocalDataFileName", Path.ChangeExtension(filepath, GetExtensionFromRecordingType(info.RecordingType)));

                result.Add(info);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Removes every list entry equal to info under ==, and raises the change event even when
        /// nothing was removed.
        /// </summary>
        private static void RemoveBackgroundSessionRecording(SessionRecordingInfo info)
        {
            SessionRecordingsUploading.RemoveAll(x => x == info);
            SessionRecordingsUploadingListChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Copies one recording and its info file into sessionRecordingPath and returns the outcome
        /// together with the destination data file path. Only Local storage is handled; any other
        /// resolved type returns a false result and an empty path.
        /// </summary>
        private static (SessionRecordingDocumentData, string) SaveSessionRecordingDocument(SessionRecordingInfo info, SessionRecordingStorageType storageType, string sessionRecordingPath)
        {
            // Undefined first falls back to the data source's configured storage type, and then to
            // Local when that is also Undefined.
            if (storageType == SessionRecordingStorageType.Undefined)
            {
                storageType = ConnectionManager.DataSourceSettings.RecordingStorageType;

                if (storageType == SessionRecordingStorageType.Undefined)
                {
                    storageType = SessionRecordingStorageType.Local;
                }
            }

            if (storageType == SessionRecordingStorageType.Local)
            {
                var path = sessionRecordingPath;

                if (string.IsNullOrEmpty(path))
                {
                    LogManager.LogSilentError("Unable to save the recording, the path is empty.");
                    return (new SessionRecordingDocumentData(false), string.Empty);
                }

                try
                {
                    // Creates the destination folder when it is missing, so the copies below have
                    // somewhere to land.
                    FileUtils.CreateDirectory(path, false);

                    var localDataFile = info.GetAttribute("LocalDataFileName");
                    var localDataFilename = Path.GetFileNameWithoutExtension(localDataFile);
                    var extDataFilename = Path.GetExtension(localDataFile);
                    var destFile = FileUtils.Combine(path, Path.GetFileName(localDataFile));

                    var localInfoFile = info.GetAttribute("LocalInfoFileName");
                    var extInfoFilename = Path.GetExtension(localInfoFile);
                    var destFileInfo = FileUtils.Combine(path, Path.GetFileName(localInfoFile));

                    var i = 1;

                    // Both files are checked, so the data file and the info file keep matching
                    // base names. For example, with "abc.webm" already present the pair becomes
                    // "abc_(1).webm" and "abc_(1).rfi", then "abc_(2)" if that is taken too.
                    while (File.Exists(destFile) || File.Exists(destFileInfo))
                    {
                        var newFilename = $"{localDataFilename}_({i++})";

                        destFile = Path.Combine(path, newFilename + extDataFilename);
                        destFileInfo = Path.Combine(path, newFilename + extInfoFilename);
                    }

                    // A missing local file attribute throws here. Like any copy error, it is
                    // logged by the catch below and the method returns a false result.
                    File.Copy(localDataFile ?? throw new InvalidOperationException(), destFile);
                    File.Copy(localInfoFile ?? throw new InvalidOperationException(), destFileInfo);

                    if (OptionManager.Options.AutomaticallyOpenFileLocationAfterSessionRecording)
                    {
                        var directoryName = Path.GetDirectoryName(destFile);

                        if (directoryName != null)
                        {
                            Process.Start(directoryName);
                        }
                    }

                    // Only this path sets Result to true and StorageType to Local.
                    return (new SessionRecordingDocumentData(true)
                        { StorageType = SessionRecordingStorageType.Local }, destFile);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }

                return (new SessionRecordingDocumentData(false), string.Empty);
            }

            return (new SessionRecordingDocumentData(false), string.Empty);
        }

        /// <summary>
        /// Writes a log entry for a non-local recording through the data source. A null data source
        /// fails. Local storage succeeds at once, because the copied files are the record.
        /// </summary>
        private static bool SaveSessionRecordingEntry(SessionRecordingInfo info, SessionRecordingDocumentData documentData, BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }

            if (documentData.StorageType == SessionRecordingStorageType.Local)
            {
                return true;
            }

            // The entry is saved from a copy, so the StorageType attribute is not added to the
            // caller's info object.
            var newInfo = new SessionRecordingInfo(info);

            // The storage type is stored as its integer value in string form.
            newInfo.SetAttribute("StorageType", ((int)documentData.StorageType).ToString());

            return dataSource.Log.SaveRecording(newInfo);
        }

        #endregion Method
    }
}
