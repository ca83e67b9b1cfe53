/*
 * FolderPath is a read-once slot: the getter returns the stored value and clears it, so a second
 * read gives null until it is set again. GetFolderPathFromKnownFolder returns and clears whatever
 * was last set on the shared static instance, whichever folder is passed.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk nowutils.h
    /// </summary>
    public class NowUtils
    {
        private string folderPath;
        public string FolderPath
        {
            get
            {
                string fullPath = folderPath;
                // Clearing on read means each stored path is handed out only once.
                folderPath = null;
                return fullPath;
            }
            set
            {
                folderPath = null;
                folderPath = value;
            }
        }

        public enum KnownFolder
        {
            Download,
            Logs,
            Recording
        }
        public static NowUtils nowUtils = new NowUtils();

        public static string GetFolderPathFromKnownFolder(KnownFolder knownFolder)
        {
            return nowUtils.FolderPath;
        }
    }
}
