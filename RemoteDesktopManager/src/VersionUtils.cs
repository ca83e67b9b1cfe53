using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Version text helpers.
    /// </summary>
    public static class VersionUtils
    {
        /// <summary>True when the text parses as a System.Version ("2023.1", "1.2.3.4"); false for null or empty.</summary>
        public static bool IsValid(string version) => !string.IsNullOrWhiteSpace(version) && Version.TryParse(version, out _);
    }
}
