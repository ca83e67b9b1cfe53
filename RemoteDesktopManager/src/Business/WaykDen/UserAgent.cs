/*
 * Splits a user-agent string of the form "Wayk Bastion/version (os type; os version)" into its
 * three parts.
 */
using System.Text.RegularExpressions;

namespace Daldevel.RemoteDesktopManager.Business.WaykDen
{
    public class UserAgent
    {
        public UserAgent(string userAgent)
        {
            // A null input makes Regex.Match throw ArgumentNullException; when the pattern doesn't
            // match, all three properties stay null.
            var m = Regex.Match(userAgent, @"Wayk Bastion/([^ ]+) \(([^;]+); ([^)]+)\)");
            if (m.Success)
            {
                WaykVersion = m.Groups[1].Value;
                OSType = m.Groups[2].Value;
                OSVersion = m.Groups[3].Value;
            }
        }

        public string WaykVersion { get; private set; }
        public string OSType { get; private set; }
        public string OSVersion { get; private set; }
    }
}
