/*
 * Locates, lists and deletes the per-connection session log and recording files for the current
 * data source, and keeps one lazily created window to show them. A connection's file is named by
 * its ID plus the log or recording extension, inside the data source's logs or recordings folder.
 * The name and path helpers build these names, and the delete methods reuse them. Listing reads
 * every file in a folder, keeps those with the requested extensions, and matches each file name to
 * a connection ID to pick a display name and icon. Folder and deletion errors are logged and turn
 * into an empty result or no action.
 */
using AppKit;
using Core.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SessionLogsManager
    {
        public enum FileType
        {
            Log,
            Recording
        }

        /// <summary>
        /// Immutable row for the session list, with "image" and "name" exported so Cocoa bindings
        /// can read them by key.
        /// </summary>
        public class SessionFile : NSObject
        {
            private readonly string _file;
            private readonly NSImage _image;

            private readonly DateTime _lastModified;
            private readonly string _name;
            private readonly FileType _type;

            public SessionFile(string file, FileType type, string name, NSImage image, DateTime lastModified)
            {
                _file = file;
                _type = type;
                _name = name;
                _image = image;
                _lastModified = lastModified;
            }

            public string File => _file;

            [Export("image")]
            public NSImage Image => _image;

            public DateTime LastModified => _lastModified;

            [Export("name")]
            public string Name => _name;

            public FileType Type => _type;
        }

        private const string FileExtensionLog = "log";
        /// <summary>
        /// Files with this extension count as recordings: they are listed with recordings and
        /// deleted next to a connection's recording.
        /// </summary>
        private const string FileExtensionTrp = "trp";
        private const string FileExtensionRecording = "recording";

        /// <summary>
        /// Created on the first read of WindowController and then reused for every later call.
        /// </summary>
        private static SessionLogsWindowController _windowController;
        /// <summary>
        /// Shown for files whose name matches no known connection ID.
        /// </summary>
        private readonly static NSImage _unknownIcon = NSWorkspace.SharedWorkspace.IconForFileType(string.Empty);

        public static SessionLogsWindowController WindowController
        {
            get
            {
                if (_windowController == null)
                {
                    _windowController = new SessionLogsWindowController();
                }

                return _windowController;
            }
        }

        /// <summary>
        /// A null connection, or a file that does not exist, leaves the disk untouched.
        /// </summary>
        public static void DeleteLogFile(Connection connection)
        {
            if (connection == null)
                return;

            DeleteFileIfExists(GetLogFilePath(connection));
        }

        public static void DeleteRecordingFile(Connection connection)
        {
            if (connection == null)
                return;

            var recordingFilePath = GetRecordingFilePath(connection);

            DeleteFileIfExists(recordingFilePath);
            // Path.ChangeExtension swaps the final extension, so deleting "abc.recording" also
            // deletes "abc.trp" in the same folder.
            DeleteFileIfExists(Path.ChangeExtension(recordingFilePath, FileExtensionTrp));
        }

        /// <summary>
        /// A null path returns at once and a missing file is skipped. Any I/O or permission
        /// exception is logged and swallowed, so callers never see a failure.
        /// </summary>
        private static void DeleteFileIfExists(string filepath)
        {
            if (filepath == null)
                return;

            try
            {
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        public static SessionFile[] GetAllSessionLogs()
        {
            return GetAllSessionFiles(FileManager.CurrentDataSourceSessionLogsDirectory, FileType.Log);
        }

        public static SessionFile[] GetAllSessionRecordings()
        {
            return GetAllSessionFiles(FileManager.CurrentDataSourceSessionRecordingsDirectory, FileType.Recording);
        }

        private static SessionFile[] GetAllSessionFiles(string folder, FileType sessionType)
        {
            // Recording lists accept two extensions and log lists accept one.
            var extensions = sessionType == FileType.Recording ?
                new[] { FileExtensionRecording, FileExtensionTrp } :
                new[] { FileExtensionLog };

            string[] paths;

            try
            {
                // A missing folder, or an exception while reading it, yields an empty array
                // instead of an error.
                if (!Directory.Exists(folder))
                    return new SessionFile[0];

                paths = Directory.GetFiles(folder);
            }
            catch (Exception ex)
            {

                LogManager.LogError(ex);
                return new SessionFile[0];
            }
            
            // Both connection lists are built once before the loop, so the lookup for each file
            // scans a list instead of enumerating the sources again.
            var connectionsIncludingSubConnections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.ToList();
            var subPrivateConnections = PrivateConnectionManager.ConnectionWithSubConnections.ToList();

            var sessions = new List<SessionFile>();

            // iterate on the session's file paths 
            foreach (var filePath in paths)
            {
                FileInfo fi;

                try
                {
                    // A path that FileInfo rejects is skipped without logging.
                    fi = new FileInfo(filePath);
                }
                catch
                {
                    continue;
                }

                // The extensions are distinct, so each file adds at most one entry. The comparison
                // is exact and case-sensitive, so "a.LOG" is not listed.
                foreach (var extension in extensions)
                {
                    // check if the current file is the good type that we are iterating
                    if (fi.Extension != $".{extension}")
                        continue;

                    var nameWithExtension = Path.GetFileName(filePath);
                    var nameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);

                    // Both sides are upper-cased, so a lower-case file name still matches the ID's
                    // string form.
                    var lookUpConnection = connectionsIncludingSubConnections.FirstOrDefault(c =>
                        string.Equals(c.ID.ToString().ToUpper(), nameWithoutExtension.ToUpper()));

                    // Private connections are searched only when no engine connection matches, so
                    // an engine connection wins when both share an ID.
                    if (lookUpConnection == null)
                    {
                        lookUpConnection = subPrivateConnections.FirstOrDefault(c =>
                            string.Equals(c.ID.ToString().ToUpper(), nameWithoutExtension.ToUpper()));
                    }

                    string name;
                    NSImage image;

                    if (lookUpConnection != null)
                    {
                        // A match shows the formatted connection name plus the extension, for
                        // example "Server.log". A file with no match shows the localized unknown
                        // label, a dash and the raw file name.
                        name = $"{lookUpConnection.NameFormatted}.{extension}";
                        image = ImageManager.GetSmallImage(lookUpConnection).ToNSImage();
                    }
                    else
                    {
                        name = $"{UIResources.lblUnknown} - {nameWithExtension}";
                        image = _unknownIcon;
                    }

                    // The stored time is the UTC last write time, not a local time.
                    sessions.Add(new SessionFile(filePath, sessionType, name, image, fi.LastWriteTimeUtc));
                }
            }

            return sessions.ToArray();
        }

        /// <summary>
        /// Uses the ID's default string form, which is what GetAllSessionFiles compares file names
        /// against, so the two must stay in the same format.
        /// </summary>
        public static string GetLogFileName(Connection connection)
        {
            if (connection == null)
                return null;

            return $"{connection.ID}.{FileExtensionLog}";
        }
        
        public static string GetLogFilePath(Connection connection)
        {
            if (connection == null)
                return null;

            var folder = FileManager.CurrentDataSourceSessionLogsDirectory;
            var fileName = GetLogFileName(connection);

            if (fileName == null)
                return null;

            // The log file path is the current data source's logs folder joined with "{ID}.log".
            return FileUtils.Combine(folder, fileName);
        }

        public static string GetRecordingFileName(Connection connection)
        {
            if (connection == null)
                return null;

            return $"{connection.ID}.{FileExtensionRecording}";
        }

        public static string GetRecordingFilePath(Connection connection)
        {
            if (connection == null)
                return null;

            var folder = FileManager.CurrentDataSourceSessionRecordingsDirectory;
            var fileName = GetRecordingFileName(connection);

            if (fileName == null)
                return null;
            
            // The recording path is the recordings folder joined with "{ID}.recording".
            // DeleteRecordingFile derives the ".trp" file from this same path.
            return FileUtils.Combine(folder, fileName);
        }

        public static void ShowSessionLogsWindow()
        {
            // Reading WindowController creates the window on the first call. Later calls bring the
            // same window to the front and make it key.
            WindowController.Window.MakeKeyAndOrderFront(null);
        }
    }
}
