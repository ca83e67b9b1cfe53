/*
 * Message model for a browser-linker request. RequestType holds one of the string constants
 * declared here, and the other properties carry the fields each request type uses. Properties
 * default to null, or false for PrivateVault, so fields absent from a message stay unset.
 */
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HttpBrowserLinkerRequest
    {
        /// <summary>
        /// Wire values for RequestType, in lower-case, hyphenated form. A request is only
        /// recognised if the string matches exactly.
        /// </summary>
        public const string ASSOCIATE = "associate";
        public const string CHANGE_PUBLIC_KEYS = "change-public-keys";
        public const string GET_ALL_LOGINS = "get-all-logins";
        public const string GET_CREDENTIALS = "get-credentials";
        public const string GET_LOGINS = "get-logins";
        public const string GET_LOGINS_COUNT = "get-logins-count";
        public const string GET_WEBLOGINS = "get-weblogins";
        public const string SET_CREDENTIALS_LOG = "set-credentials-log";
        public const string SET_LOGIN = "set-login";
        public const string TEST_ASSOCIATE = "test-associate";

        public string ApplicationKey { get; set; } = null;
        public string DestinationGroup { get; set; } = null;
        public string Id { get; set; } = null;
        public string ImageBytes { get; set; }
        public string Key { get; set; } = null;
        public string Login { get; set; } = null;
        public string LoginId { get; set; } = null;
        public string Message { get; set; } = null;
        public string Name { get; set; }
        public string Nonce { get; set; } = null;
        public string Password { get; set; } = null;
        public bool PrivateVault { get; set; } = false;
        /// <summary>
        /// Key material can come in two forms: raw bytes, which Newtonsoft.Json reads from and
        /// writes as base64, or the separate string form in PublicKeyString.
        /// </summary>
        public byte[] PublicKey { get; set; } = null;
        public string PublicKeyString { get; set; } = null;
        public string Realm { get; set; } = null;
        public string RequestType { get; set; } = null;
        public string SubmitUrl { get; set; } = null;
        public string Url { get; set; } = null;
        public string Uuid { get; set; } = null;
        public string Verifier { get; set; } = null;
    }
}
