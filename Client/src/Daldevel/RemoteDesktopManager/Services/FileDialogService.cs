/*
 * Answers the file dialog service with the platform's panels from DialogHelper. Each method
 * converts a FileFilter.Type to a Unix-style filter, shows a panel, and copies the callback's
 * selection into a local variable, which it returns after the panel call. A method returns null
 * when the callback has not stored a value by that time, as when nothing is selected.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class FileDialogService : IFileDialogService
    {
        /// <summary>
        /// Multiple selection is off, and only the first path is kept; an empty selection leaves
        /// the result null.
        /// </summary>
        public string OpenFile(FileFilter.Type filterType, string defaultFileName, string initialDirectory, bool checkFileExists, string defaultExtension, string title)
        {
            var filter = FileFilter.Get(filterType).ToUnixFilter();
            string filePath = null;
            
            DialogHelper.ShowOpenPanel(filter, false, (string[] files) =>
            {
                if (!ArrayUtils.IsNullOrEmpty(files))
                {
                    filePath = files[0];
                }
            }, false, true, initialDirectory ?? string.Empty);

            return filePath;
        }

        public string[] OpenFiles(FileFilter.Type filterType, string defaultFileName, string initialDirectory, bool checkFileExists)
        {
            var filter = FileFilter.Get(filterType).ToUnixFilter();

            string[] filePaths = null;
            
            // Multiple selection is on, and the whole array is returned as given; an empty
            // selection gives null rather than an empty array.
            DialogHelper.ShowOpenPanel(filter, true, (string[] files) =>
            {
                if (!ArrayUtils.IsNullOrEmpty(files))
                {
                    filePaths = files;
                }
            }, false, true, initialDirectory ?? string.Empty);

            return filePaths;
        }
        
        /// <summary>
        /// Only the first filter type is used; for example, types A and B open with filter A, and
        /// no types falls back to the enum's default value.
        /// </summary>
        public string OpenFile(string defaultFileName = null, string initialDirectory = null, bool checkFileExists = false, string defaultExtension = null, string title = null, bool withElevatedPermissions = false, params FileFilter.Type[] filterTypes)
        {
            var filter = filterTypes.Length > 0 ? filterTypes[0] : default;

            return OpenFile(filter, defaultFileName,  initialDirectory, checkFileExists,  defaultExtension, title);
        }

        public string[] OpenFiles(string defaultFileName = null, string initialDirectory = null, bool checkFileExists = false, params FileFilter.Type[] filterTypes)
        {
            var filter = filterTypes.Length > 0 ? filterTypes[0] : default;

            return OpenFiles(filter, defaultFileName, initialDirectory, checkFileExists);
        }

        public string SaveFile(FileFilter.Type filterType, string defaultFileName, string initialDirectory, bool overwritePrompt, string defaultExtension, string title)
        {
            var filter = FileFilter.Get(filterType).ToUnixFilter();
            string filePath = null;
            
            // An empty default name is passed when none is given; unlike the open panels, the
            // initial directory is passed through even when null.
            DialogHelper.ShowSavePanel(filter, defaultFileName ?? string.Empty, true, true, (string file) =>
            {
                if (!string.IsNullOrEmpty(file))
                {
                    filePath = file;
                }
            }, false, initialDirectory);

            return filePath;
        }

        public bool SaveData(string filePath, byte[] data)
        {
            return false;
        }

        public string SelectFolder(string initialDirectory)
        {
            string folderPath = null;
            
            // Returns the first selected folder or null when none is chosen.
            DialogHelper.ShowOpenDirectoryPanel(false, false, (string[] folders) =>
            {
                if (folders != null && folders.Length > 0)
                {
                    folderPath = folders[0];
                }
            }, initialDirectory, false, false);

            return folderPath;
        }
    }
}
