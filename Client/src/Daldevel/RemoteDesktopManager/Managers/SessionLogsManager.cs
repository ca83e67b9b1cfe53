/*
 * Finds, lists and deletes per-connection session log and recording files, each named after a
 * connection ID. The name and path helpers build "<ID>.<extension>" inside the current data
 * source's logs or recordings directory, and the delete methods reuse those paths. Listing scans
 * one of those directories, keeps the files whose extension fits the requested type, and maps each
 * file name back to a connection, checking engine connections before private ones. A file with no
 * matching connection gets a placeholder name and the shared transparent image. File-system errors
 * are logged, not thrown.
 */
using Gdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SessionLogsManager
    {
        /// <summary>
        /// Extensions are stored without the dot; GetFiles adds the "." itself when it compares
        /// them with FileInfo.Extension.
        /// </summary>
        private const string SESSION_LOG_EXTENSION = "log";
        private const string SESSION_RECORDING_EXTENSION = "trp";
        private const string SESSION_RECORDING_EXTENSION_LEGACY = "recording";

        /// <summary>
        /// Shared 32x32 RGBA placeholder used for every file whose connection can't be found; its
        /// pixels are filled fully transparent.
        /// </summary>
        private static readonly Pixbuf unknownImage = CreateUnknownImage();

        private static Pixbuf CreateUnknownImage()
        {
            Pixbuf pixbuf = new Pixbuf(Colorspace.Rgb, true, 8, 32, 32);
            pixbuf.Fill(0);
            return pixbuf;
        }

        /// <summary>
        /// The path is worked out again from the current data source directory on each call, so it
        /// points at whichever data source is active at that moment.
        /// </summary>
        public static void DeleteLogFile(Connection connection)
        {
            if (connection == null) return;

            string logPath = GetLogFilePath(connection);
            DeleteFile(logPath);
        }

        /// <summary>
        /// Deletes both "&lt;ID&gt;.trp" and its legacy twin "&lt;ID&gt;.recording", so recordings
        /// in either format go away together.
        /// </summary>
        public static void DeleteRecordingFile(Connection connection)
        {
            if (connection == null) return;

            string recordingPath = GetRecordingFilePath(connection);
            DeleteFile(recordingPath);

            string legacyRecodingPath = Path.ChangeExtension(recordingPath, SESSION_RECORDING_EXTENSION_LEGACY);
            DeleteFile(legacyRecodingPath);
        }

        public static SessionFile[] GetAllSessionLogs()
        {
            return GetFiles(FileManager.CurrentDataSourceSessionLogsDirectory, FileType.Log);
        }

        public static SessionFile[] GetAllSessionRecordings()
        {
            return GetFiles(FileManager.CurrentDataSourceSessionRecordingsDirectory, FileType.Recording);
        }

        /// <summary>
        /// Yields "&lt;ID&gt;.log", using however the ID type formats itself through string
        /// interpolation.
        /// </summary>
        public static string GetLogFileName(Connection connection)
        {
            if (connection == null) return null;

            return $"{connection.ID}.{SESSION_LOG_EXTENSION}";
        }

        public static string GetLogFilePath(Connection connection)
        {
            if (connection == null) return null;

            string parentDirectory = FileManager.CurrentDataSourceSessionLogsDirectory;
            string logFileName = GetLogFileName(connection);
            if (logFileName == null) return null;

            return FileUtils.Combine(parentDirectory, logFileName);
        }

        public static string GetRecordingFileName(Connection connection)
        {
            if (connection == null) return null;

            return $"{connection.ID}.{SESSION_RECORDING_EXTENSION}";
        }

        public static string GetRecordingFilePath(Connection connection)
        {
            if (connection == null) return null;

            string parentDirectory = FileManager.CurrentDataSourceSessionRecordingsDirectory;
            string recordingFileName = GetRecordingFileName(connection);
            if (recordingFileName == null) return null;

            return FileUtils.Combine(parentDirectory, recordingFileName);
        }

        /// <summary>
        /// A missing file does nothing, and exceptions are logged and swallowed. That lets
        /// DeleteRecordingFile still try the legacy file after the first delete fails.
        /// </summary>
        private static void DeleteFile(string filePath)
        {
            if (filePath == null) return;

            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        private static SessionFile[] GetFiles(string folder, FileType type)
        {
            string[] fileExtensions;
            // Recordings match two extensions. Any type other than Recording is treated as a log.
            if (type == FileType.Recording)
                fileExtensions = new [] {SESSION_RECORDING_EXTENSION, SESSION_RECORDING_EXTENSION_LEGACY};
            else
                fileExtensions = new[] { SESSION_LOG_EXTENSION };
            
            string[] files;
            try
            {
                // A missing or unreadable directory gives an empty array rather than an exception,
                // so callers can bind the result directly.
                if (Directory.Exists(folder))
                {
                    files = Directory.GetFiles(folder);
                }
                else
                {
                    return new SessionFile[0];
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new SessionFile[0];
            }

            // Both connection lists are copied once per call, so every file lookup below reuses
            // the same copies.
            List<Connection> rdmConnections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.ToList();
            List<Connection> privateConnections = PrivateConnectionManager.ConnectionWithSubConnections.ToList();

            List<SessionFile> arrayList = new List<SessionFile>();

            foreach (string file in files)
            {
                FileInfo fInfo;
                try
                {
                    fInfo = new FileInfo(file);
                }
                catch
                {
                    // A path that FileInfo rejects is skipped quietly instead of ending the whole
                    // listing.
                    continue;
                }

                foreach (var fileExtension in fileExtensions)
                {
                    // The extension check is case-sensitive, so "ID.LOG" is not listed. Because
                    // the extensions differ, each file matches at most once.
                    if (fInfo.Extension == "." + fileExtension)
                    {
                        string f = Path.GetFileName(file);
                        var id = Path.GetFileNameWithoutExtension(file);
                        // IDs are compared case-insensitively by upper-casing both sides, so a
                        // lower-case file name still finds its connection. Engine connections take
                        // priority over private ones.
                        Connection connection = rdmConnections.FirstOrDefault(c => string.Equals(c.ID.ToString().ToUpper(), id.ToUpper()));
                        if (connection == null)
                        {
                            connection = privateConnections.FirstOrDefault(c => string.Equals(c.ID.ToString().ToUpper(), id.ToUpper()));
                        }

                        string name;
                        Pixbuf image;

                        if (connection != null)
                        {
                            // The extension is appended so that "Server.trp" and
                            // "Server.recording" stay distinguishable for the same connection.
                            name = connection.GetNameFormatted() + "." + fileExtension;
                            image = ImageManager.GetSmallImage(connection).ToPixbuf();
                        }
                        else
                        {
                            // An unmatched file shows the localized "unknown" label followed by
                            // its file name in angle brackets, e.g. "Unknown <abc.log>".
                            name = UIResources.lblUnknown + " <" + f + ">";
                            image = unknownImage;
                        }

                        // The timestamp is the file's UTC last-write time, not local time.
                        arrayList.Add(new SessionFile(file, type, name, image, fInfo.LastWriteTimeUtc));
                    }
                }
            }

            return arrayList.ToArray();
        }

        /// <summary>
        /// An immutable record of one listed file: its full path, type, display name, icon and UTC
        /// last-modified time.
        /// </summary>
        public class SessionFile
        {
            private readonly string file;
            private readonly Pixbuf image;
            private readonly DateTime lastModified;
            private readonly string name;
            private readonly FileType type;

            public SessionFile(string file, FileType type, string name, Pixbuf image, DateTime lastModified)
            {
                this.file = file;
                this.type = type;
                this.name = name;
                this.image = image;
                this.lastModified = lastModified;
            }
            public string File => file;
            public Pixbuf Image => image;
            public DateTime LastModified => lastModified;
            public string Name => name;
            public FileType Type => type;
        }

        /// <summary>
        /// Selects both the directory scanned and the extensions accepted in GetFiles.
        /// </summary>
        public enum FileType
        {
            Log,
            Recording
        }
    }
}
