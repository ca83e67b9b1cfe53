using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Arguments of the macOS open command that starts the Wayk client application for an entry.
    /// </summary>
    public static class WaykHelper
    {
        /// <summary>
        /// The application by the name its path was found under, then, after --args, the entry's host
        /// for the client.
        /// </summary>
        public static string BuildWaykParameters(Connection connection, string applicationName)
        {
            return string.Format("-a {0} --args {1}", applicationName.EnsureQuote(), connection.Wayk.Host.EnsureQuote());
        }
    }
}
