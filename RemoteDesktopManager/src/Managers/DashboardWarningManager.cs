/*
 * Tracks which dashboard warnings are hidden, using two stores: an in-memory list kept in this
 * static class, and the hidden-warning list held by OptionManager.OptionExtension.
 * AddTemporaryHiddenWarning writes to the in-memory list and AddHiddenWarning writes to the
 * OptionExtension list. WarningIsHidden reports a warning as hidden if either store holds its ID.
 * RestoreWarning clears matching IDs by prefix from both stores, so one Prefix constant can
 * restore a whole family of warning IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DashboardWarningManager
    {
        #region Constants
        public const string Prefix_Dashboard_Requires_Webview2 = "DashboardRequiresWebView2";
        public const string Prefix_Deprecated_Data_Source_Warning = "DeprecatedDataSourceWarning";
        public const string Prefix_Entry_Count_High = "EntryCountHigh";
        public const string Prefix_Http_Warning = "HttpWarning";
        public const string Prefix_License_Warning = "LicensesWarning";
        public const string Prefix_Licenses_Expired = "LicensesExpired";
        public const string Prefix_Licenses_Expiring = "LicensesExpiring";
        public const string Prefix_Licenses_UserLimitNearlyReached = "LicenseUserLimitNearlyReached";
        public const string Prefix_LimitedMode = "LimitedMode";
        public const string Prefix_Network_Drive_Warning = "NetworkDriveWarning";
        public const string Prefix_Offline_Data_Source_Expired = "OfflineDataSourceExpired";
        public const string Prefix_Offline_Data_Source_Expiring = "OfflineDataSourceExpiring";
        public const string Prefix_ReadOnlyMode = "ReadOnlyMode";
        public const string Prefix_VersionMismatch = "VersionMismatch";
        #endregion

        #region Fields / Properties
        /// <summary>
        /// Created lazily by AddTemporaryHiddenWarning, and null until then. Add does not check for
        /// an existing entry, so the same ID can appear more than once.
        /// </summary>
        private static List<string>? hiddenWarnings;

        /// <summary>
        /// Returns a new array holding only the in-memory list, or an empty array before that list
        /// exists. IDs hidden through OptionExtension are not included.
        /// </summary>
        public static string[] HiddenWarnings => hiddenWarnings?.ToArray() ?? Array.Empty<string>();
        #endregion

        #region Public Methods

        public static void AddHiddenWarning(string warningId)
        {
            if (string.IsNullOrWhiteSpace(warningId))
                return;

            OptionManager.OptionExtension.AddHiddenWarning(warningId);
        }

        public static void AddTemporaryHiddenWarning(string warningId)
        {
            if (hiddenWarnings is null)
                hiddenWarnings = new List<string>();

            if (string.IsNullOrWhiteSpace(warningId))
                return;

            hiddenWarnings.Add(warningId);
        }

        public static void RestoreWarning(string idPrefix)
        {
            if (string.IsNullOrWhiteSpace(idPrefix))
                return;
            
            // The match is ordinal and case-sensitive, and RemoveAll drops every matching entry,
            // duplicates included. For example, the prefix LicensesExpired removes LicensesExpired
            // itself and any longer ID that starts with it.
            hiddenWarnings?.RemoveAll(x => x.StartsWith(idPrefix, StringComparison.Ordinal));
            
            foreach (var id in OptionManager.OptionExtension.HiddenWarnings.Where(x => x.StartsWith(idPrefix, StringComparison.Ordinal)))
            {
                OptionManager.OptionExtension.RemoveHiddenWarning(id);
            }
        }

        public static bool WarningIsHidden(string warningId)
        {
            if (string.IsNullOrWhiteSpace(warningId))
                return false;

            // A blank ID is never reported as hidden. The in-memory list matches whole IDs
            // exactly, with case, not by prefix.
            return hiddenWarnings?.Contains(warningId) == true || OptionManager.OptionExtension.HiddenWarnings.Contains(warningId);
        }
        #endregion
    }
}
