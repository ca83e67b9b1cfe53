/*
 * Collects distinct software names and languages from DaldevelAgent connections that have a
 * non-empty ConnectionTypeName, and returns ArrayUtils.Empty when the connection array is null or
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SoftwareManager
    {
        /// <summary>
        /// Only DaldevelAgent entries with a non-empty ConnectionTypeName are read; languages
        /// already in usedSoftwareLanguages are left out, so the result holds only new ones.
        /// </summary>
        public static string[] GetAllSoftwareLanguages(Business.Connection[] connections, string[] usedSoftwareLanguages)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return ArrayUtils.Empty;

            List<string> retval = new List<string>();

            foreach (Business.Connection connection in from c in connections where c.ConnectionType == ConnectionType.DaldevelAgent && c.ConnectionTypeName != string.Empty select c)
            {
                if (connection.DataEntry.SoftwareLanguage != string.Empty && !usedSoftwareLanguages.Contains(connection.DataEntry.SoftwareLanguage))
                    retval.Add(connection.DataEntry.SoftwareLanguage);
            }

            // For example, languages C#, C# and Java with Java already in use give just C#,
            // because Distinct removes the repeat.
            return retval.Distinct().ToArray();
        }

        /// <summary>
        /// Uses the same filter as GetAllSoftwareLanguages but has no exclusion list. Empty
        /// Software values are dropped and duplicates removed, so A, A and B give A and B.
        /// </summary>
        public static string[] GetAllSoftwareNames(Business.Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return ArrayUtils.Empty;

            List<string> retval = new List<string>();

            foreach (Business.Connection connection in from c in connections where c.ConnectionType == ConnectionType.DaldevelAgent && c.ConnectionTypeName != string.Empty select c)
            {
                if (connection.DataEntry.Software != string.Empty)
                    retval.Add(connection.DataEntry.Software);
            }

            return retval.Distinct().ToArray();
        }
    }
}
