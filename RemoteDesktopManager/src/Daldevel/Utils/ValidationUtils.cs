using System.IO;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.Utils
{
    /// <summary>
    /// Checks of what the user typed in a form.
    /// </summary>
    public static class ValidationUtils
    {
        /// <summary>
        /// A file name (no folder) that the file system accepts: not blank, without the characters
        /// file names may not hold.
        /// </summary>
        public static bool IsValidFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public static bool IsValidEmailAddress(string email) => ValidationHelper.IsValidEmail(email);
    }
}
