using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credential of a released request, or the reason there is none (Status).
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleCredential
    {
        /// <summary>The credential as the API returns it: a JSON string.</summary>
        public string Credential { get; set; }

        /// <summary>The credential itself, its JSON quoting and escapes removed.</summary>
        public string CredentialFormatted => Credential != null && Credential.StartsWith('"') ? JToken.Parse(Credential).ToString() : Credential;

        public BeyondTrustPasswordSafeConsoleRequestStatus Status { get; set; }
    }
}
