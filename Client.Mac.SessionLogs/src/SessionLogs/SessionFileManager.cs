/*
 * Builds the names and paths of per-connection log and recording files, deletes them, and lists
 * the files already on disk as FileEntry items for display. Each file name is a connection ID plus
 * the type's extension, placed in AppPaths.FilesLog or AppPaths.FilesRec. GetFileMenuItems
 * reverses that mapping. It scans a folder, keeps files whose extension matches the type, and
 * looks up the file's name stem as an ID in ConnectionRegistry and then in
 * SecondaryConnectionRegistry. The match supplies a title and icon. One shared
 * SessionLogsWindowController is created on first use and held in a static field.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Daldevel.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace SessionLogs
{
    public static class SessionFileManager
    {
		private static string _logFilesPath;
    	private static string _recordingFilesPath;
		private static SessionLogsWindowController _logsAndRecordingsWindowController;

        /// <summary>
        /// A document type icon, useful for file types that doesn't have a specific icon (such as a .txt files)
        /// </summary>
        /// <value>The document type icon.</value>
        private static readonly NSImage DocumentIcon = NSWorkspace.SharedWorkspace.IconForFileType(string.Empty);

        /// <summary>
        /// The controller is created on the first read and kept for every later read, so
        /// ShowLogWindow always brings forward the same window instead of opening new ones.
        /// </summary>
        public static SessionLogsWindowController LogWindow
        {
            get
            {
				if (_logsAndRecordingsWindowController == null)
				{
					_logsAndRecordingsWindowController = new SessionLogsWindowController();
				}
				
                return _logsAndRecordingsWindowController;
            }
        }

        /// <summary>
        /// A null connection is ignored. Deletion goes through DeleteFile, so a missing file or a
        /// failed delete never reaches the caller.
        /// </summary>
        public static void DeleteLogFile(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            DeleteFile(GetLogFilePath(connection));
        }

        public static void DeleteRecordingFile(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            DeleteFile(GetRecordingFilePath(connection));
        }

        public static FileEntry[] GetLogFiles()
        {
            return GetFileMenuItems(AppPaths.FilesLog, FileType.Log);
        }

        public static FileEntry[] GetRecordingFiles()
        {
            return GetFileMenuItems(AppPaths.FilesRec, FileType.Recording);
        }

        /// <summary>
        /// The result is the ID, a dot, then LogFileExtension. The constant must therefore be
        /// stored without its dot, because GetFileMenuItems adds the dot itself when it filters
        /// files.
        /// </summary>
        public static string GetLogFileName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return string.Format("{0}.{1}", connection.ID, Constants.LogFileExtension);
        }

        /// <summary>
        /// Returns null for a null connection. Otherwise it joins the log folder with the name from
        /// GetLogFileName, so the name and the path always agree.
        /// </summary>
        public static string GetLogFilePath(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var path = AppPaths.FilesLog;
            var fileName = GetLogFileName(connection);

            if (fileName == null)
            {
                return null;
            }

            return FileUtils.Combine(path, fileName);
        }

        public static string GetRecordingFileName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return string.Format("{0}.{1}", connection.ID, Constants.RecordingFileExtension);
        }

        /// <summary>
        /// Builds the recording path the same way as GetLogFilePath, but with the recording folder
        /// and extension.
        /// </summary>
        public static string GetRecordingFilePath(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var path = AppPaths.FilesRec;
            var fileName = GetRecordingFileName(connection);

            if (fileName == null)
            {
                return null;
            }

            return FileUtils.Combine(path, fileName);
        }
       
        /// <summary>
        /// Goes through LogWindow, so the controller is created here if nothing has asked for it
        /// yet.
        /// </summary>
        public static void ShowLogWindow()
        {
            LogWindow.ParentWindow.MakeKeyAndOrderFront(null);
        }
		
        /// <summary>
        /// A null path returns at once. A path that does not exist is skipped. Any exception from
        /// the check or the delete is written to ErrorLogger and swallowed.
        /// </summary>
        private static void DeleteFile(string filePath)
        {
            if (filePath == null)
            {
                return;
            }
        	
            try
            {
            	if (File.Exists(filePath))
            	{
            		File.Delete(filePath);
            	}
            }
            catch (Exception ex)
            {
                ErrorLogger.WriteException(ex);
            }
        }
       
        /// <summary>
        /// Returns one FileEntry per matching file, in the order Directory.GetFiles gives them,
        /// with no sorting. It returns an empty array, never null, when the folder is missing or
        /// cannot be read.
        /// </summary>
        private static FileEntry[] GetFileMenuItems(string path, FileType fileType)
        {
        	var extensiosn = string.Empty;

			switch (fileType)
			{
	        	case FileType.Log:
	        		extensiosn = Constants.LogFileExtension;
	        		break;
	        	case FileType.Recording:
	        		extensiosn = Constants.RecordingFileExtension;
	        		break;
	        	default:
	        		break;
        	}

            string[] fileLists;

            try
            {
                // No Directory => No items
                if (!Directory.Exists(path))
                {
                    return new FileEntry[0];
                }

                // Try to get directory items
                fileLists = Directory.GetFiles(path);
            }
            catch (Exception ex)
            {
                ErrorLogger.WriteException(ex);
                return new FileEntry[0];
            }
            
            // Both registries are copied to lists once, before the loop, rather than queried again
            // for every file.
            var connections    = ConnectionRegistry.Connections.ToList();
            var cacheConnections    = SecondaryConnectionRegistry.Connections.ToList();

            var files = new List<FileEntry>();
            
            foreach (var file in fileLists)
            {
            	FileInfo fileInfo;
            	
            	// Try to get the file infos
            	try
            	{
            		// A file whose FileInfo cannot be built is skipped without logging.
            		fileInfo = new FileInfo(file);
            	}
            	catch
            	{
            		// When faild, go to the next file
            		continue;
            	}
            	
            	// We only handle the file of the supported type
                if (fileInfo.Extension != string.Format(".{0}", extensiosn))
                {
                    // FileInfo.Extension includes the leading dot, and the comparison is ordinal
                    // and case-sensitive. A file whose extension differs only in case is therefore
                    // skipped.
                    continue;
                }
                
                var fileFullName = Path.GetFileName(file);

				var id = Path.GetFileNameWithoutExtension(file);
                // IDs are compared by upper-casing both strings, so the stem abc-1 matches a
                // connection whose ID prints as ABC-1.
                var connection = connections.FirstOrDefault(i => string.Equals(i.ID.ToString().ToUpper(), id.ToUpper()));
                
                if (connection == null)
                {
	                // The secondary registry is searched only when the primary one has no match,
	                // so the primary one wins on duplicates.
	                connection = cacheConnections.FirstOrDefault(i => string.Equals(i.ID.ToString().ToUpper(), id.ToUpper()));
                }
                
                string headerTitle;
                NSImage image;
                
                //Is the represented connection still found?
                if (connection != null)
                {
                    // A known connection gives its formatted name plus the extension as the title,
                    // and its protocol image as the icon.
                    headerTitle = string.Format("{0}.{1}", connection.NameFormatted, extensiosn);
                    
                    image = IconConverter.ToNSImage(ConnectionImageProvider.GetProtocolImage(connection));
                }
                else
                {
                    // An unmatched file shows the unknown caption followed by the real file name,
                    // with the generic document icon.
                    headerTitle = string.Format("{0} ({1})", Captions.lblUnknown, fileFullName);
                    image = DocumentIcon;
                }
                
                // Add the file item
                files.Add(new FileEntry(file, fileType, headerTitle, image, fileInfo.LastWriteTimeUtc));
            }
            
            return files.ToArray();
        }

        /// <summary>
        /// Holds immutable data about one file. The Export attributes expose Icon and Name to
        /// Objective-C under the keys image and name, so Cocoa key-value lookups can read them.
        /// </summary>
        public sealed class FileEntry : NSObject
        {
            private readonly string _filePath;
            private readonly NSImage _icon;
            private readonly DateTime _lastWriteUtc;
            private readonly string _name;
            private readonly FileType _type;

            public FileEntry(string filePath, FileType type, string name, NSImage icon, DateTime lastWriteUtc)
            {
                _filePath = filePath;
                _type = type;
                _name = name;
                _icon = icon;
                _lastWriteUtc = lastWriteUtc;
            }

            public string FilePath
            {
                get { return _filePath; }
            }

            [Export("image")]
            public NSImage Icon
            {
                get { return _icon; }
            }

            public DateTime LastWriteUtc
            {
                get { return _lastWriteUtc; }
            }

            [Export("name")]
            public string Name
            {
                get { return _name; }
            }

            public FileType Type
            {
                get { return _type; }
            }
        }

        /// <summary>
        /// Chooses both the folder and the extension that GetFileMenuItems filters on.
        /// </summary>
        public enum FileType
        {
            Log = 0,
            Recording = 1,
        }
    }
}
