using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Fixed identifiers of the entries the credential picker builds instead of reading them from
    /// the vault, so that callers can tell them from stored entries.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// The user's personal credentials, under the ID entries link them by.
        /// </summary>
        public const string FakeMyPersonalCredentialId = ConnectionGuid.CredMyPersonalCredential;

        /// <summary>
        /// Credentials typed in the picker's custom tab (never saved).
        /// </summary>
        public const string FakeCustomCredentialsId = "676AF69C-2144-4797-B2B8-83EED26AB5F6";

        public static string FakeCustomCredentialsName => UIResources.lblCustom;
    }
}
