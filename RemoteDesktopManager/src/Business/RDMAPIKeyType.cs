/*
 * Classifies an API key by comparing its APIKeyType string against three fixed labels.
 */
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    [System.Serializable]
    public class RDMAPIKeyType
    {
        private const string INVALID_KEY = "Invalid Key";
        private const string PASSWORD_LIST = "Password List";
        private const string SYSTEM_SETTINGS = "System Settings";

        public string APIKeyType { get; set; }

        /// <summary>
        /// Comparisons are exact and case-sensitive, so a null or unrecognised type makes all three
        /// flags false.
        /// </summary>
        public bool IsInvalidKey => APIKeyType == INVALID_KEY;

        public bool IsPasswordListKey => APIKeyType == PASSWORD_LIST;

        public bool IsSystemApiKey => APIKeyType == SYSTEM_SETTINGS;

    }
}
