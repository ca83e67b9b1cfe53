// Stand-in for the maker's sign-in service client: the account's encryption context.
using Daldevel.Hub.Clients;
using static System.Net.Http.HttpMethod;

namespace Daldevel.Hub.Lucid.Clients
{
    /// <summary>The sign-in service's REST API at its authority address.</summary>
    public class LucidClient : ApiClientBase
    {
        public LucidClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        /// <summary>The account's encryption context; with a device key id, its private key encrypted with that device key.</summary>
        public EncryptionContext ApiV1AccountEncryptionContext(string deviceKeyId) =>
            Send<EncryptionContext>(Get, "api/v1/account/encryption-context" + Query(Q("deviceKeyId", deviceKeyId)));
    }

    /// <summary>The keys the sign-in service keeps for an account: its private key, encrypted for this device or with the user's key.</summary>
    public class EncryptionContext
    {
        /// <summary>The Argon2 parameters (Base64Url) the user's key that encrypts EncryptedPrivateKey is derived with.</summary>
        public string DerivationParams { get; set; }
        public string DeviceEncryptedPrivateKey { get; set; }
        public string EncryptedPrivateKey { get; set; }
        public string PublicKey { get; set; }
    }
}
