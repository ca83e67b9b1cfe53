/*
 * Implements two ways of talking to a hub server, each behind the same HubInstance contract.
 * HubV1Instance creates a random 32-byte session key and sends it RSA-encrypted under the server's
 * public key, with the master key AES-encrypted under that session key. Every later file, password
 * and property encryption uses that session key, held by the RestClient. HubV2Instance logs in
 * with an empty AssetLogin and decrypts a company key from the token with the master key; its
 * crypto then uses that company key. Connect, or Restore for V1, must run before any encrypt or
 * decrypt call, because those read the client or the key it sets.
 */
using System;
using System.Linq;
using Daldevel.Hub.Interoperability.Api;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Cryptography;
using Daldevel.Hub.Interoperability.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Hub.Interoperability.Entities.Authentication;

namespace Daldevel.Hub.Interoperability.Entities.Instances
{
    /// <summary>
    /// Daldevel Hub Instance (V1 - .NETFramework 4.x)
    /// </summary>
    public class HubV1Instance : HubInstance
    {
        public HubV1Instance(AssetServerInformation serverInformation) : base(serverInformation)
        {
        }

        public override void Connect(String baseAddress, String masterkey, LucidContext lucidContext)
        {
            // A fresh key is made on every Connect. It is shared between the RestClient and the
            // login payload below.
            var sessionKey = GenerateRandomKey(32);

            this.restClient = new RestClient(baseAddress, sessionKey, lucidContext, this.serverInformation);
            this.interoperabilityComponent = new InteroperabilityApi(this.restClient);

            // The master key is never sent as is. It goes AES-encrypted with the session key and
            // hex-encoded, and the session key itself is RSA-encrypted for the server, which can
            // then decrypt both.
            var login = new AssetLogin
            {
                SafePassword = StringHelper.ByteArrayToHexString(EncryptionUtils.AesWithIVEncrypt(Encoding.UTF8.GetBytes(masterkey), sessionKey)),
                SafeSessionKey = GenerateSessionKey(this.serverInformation.PublicKey, sessionKey)
            };

            var assetTokenResult = this.interoperabilityComponent.Tokens.Create(login);

            // Assign current token
            if (assetTokenResult.Data != null)
            {
                // The token ID is stored whenever data comes back, before the result code is
                // checked below.
                this.restClient.TokenID = assetTokenResult.Data.ID;
            }

            // Check for exception
            if (assetTokenResult.Result == SaveResult.InvalidMasterKey)
            {
                // An invalid master key gets its own exception type, so callers can tell it apart
                // from other login failures.
                throw new InvalidMasterKeyHubException("Invalid masterkey");
            }
            else if (assetTokenResult.Result != SaveResult.Ok)
            {
                HubException hubException =
                    new HubException(assetTokenResult.ErrorMessage, assetTokenResult.DetailedErrorMessage, assetTokenResult.Result);
                // The returned token data is attached to the exception under the "data" key so
                // callers can inspect it.
                hubException.Data.Add("data", assetTokenResult.Data);
                throw hubException;
            }

            // This is reached only on an Ok result. It reads the user through Data, so Data must
            // be present at that point.
            this.currentUser = new HubUser(assetTokenResult.Data.UserAccount.User);
        }

        /// <summary>
        /// Rebuilds a session from a stored token ID and session key without calling the server.
        /// new Guid throws if tokenId is not a valid GUID string.
        /// </summary>
        public override void Restore(string baseAddress, string tokenId, byte[] sessionKey, LucidContext lucidContext)
        {
            this.restClient = new RestClient(baseAddress, sessionKey, lucidContext, this.serverInformation);
            this.restClient.TokenID = new Guid(tokenId);
            this.interoperabilityComponent = new InteroperabilityApi(this.restClient);
        }

        public override byte[] DecryptFile(byte[] fileToDecrypt)
        {
            // The V1 file and password helpers all use the session key held by the RestClient, so
            // they need Connect or Restore to have run first.
            return DataEncryptionManager.DecryptFileV1(fileToDecrypt, this.restClient.SessionKey);
        }

        public override string DecryptPassword(string password)
        {
            return DataEncryptionManager.DecryptPasswordV1(password, this.restClient.SessionKey);
        }

        public override byte[] EncryptFile(byte[] fileToEncrypt)
        {
            return DataEncryptionManager.EncryptFileV1(fileToEncrypt, this.restClient.SessionKey);
        }

        public override string EncryptPassword(string password)
        {
            return DataEncryptionManager.EncryptPasswordV1(password, this.restClient.SessionKey);
        }

        protected override void DecryptAssetPropertySensitiveData(AssetEntry entry)
        {
            for (int i = 0; i < entry.Properties.Length; i++)
            {
                var assetProperty = entry.Properties[i];

                // With a session key, every property is passed to DecryptAssetPropertyV1, not only
                // sensitive ones. That method changes only properties that carry SafeProperty or
                // list entries and returns the rest unchanged.
                if (this.restClient.SessionKey != null)
                {
                    entry.Properties[i] = this.DecryptAssetPropertyV1(assetProperty);
                }
                else if (assetProperty.IsSensitive)
                {
                    if (assetProperty.StringValues != null)
                    {
                        // Only the first string value is decrypted and kept; any further values
                        // are dropped.
                        entry.Properties[i].StringValues = new string[] { DataEncryptionManager.DecryptPasswordV1(assetProperty.StringValues.First(), this.restClient.SessionKey) };
                    }
                }
            }
        }

        protected override void EncryptAssetPropertySensitiveData(AssetEntry entry)
        {
            for (int i = 0; i < entry.Properties.Length; i++)
            {
                var assetProperty = entry.Properties[i];

                // Non-sensitive properties stay in plain form; only sensitive ones are wrapped
                // into SafeProperty.
                if (!assetProperty.IsSensitive) continue;

                entry.Properties[i] = EncryptAssetPropertyV1(assetProperty);
            }
        }

        private AssetProperty DecryptAssetPropertyV1(AssetProperty propertyEncrypted)
        {
            // Complex property encrypted
            if (!String.IsNullOrEmpty(propertyEncrypted.SafeProperty))
            {
                // SafeProperty holds a whole property serialized to JSON and encrypted by
                // EncryptAssetPropertyV1. Decrypting and deserializing it restores the full
                // property. Newtonsoft matches the camelCase names without regard to case.
                var property = DataEncryptionManager.DecryptPasswordV1(propertyEncrypted.SafeProperty, this.restClient.SessionKey);
                return JsonConvert.DeserializeObject<AssetProperty>(property);
            }

            // Complex property list
            if (propertyEncrypted.Entries != null)
            {
                // List properties nest whole entries. Each embedded entry's non-null properties
                // are decrypted recursively, so SafeProperty values at any depth are restored.
                // Entries with no properties are skipped.
                for (var i = 0; i < propertyEncrypted.Entries.Length; i++)
                {
                    var listEntry = propertyEncrypted.Entries[i];

                    if (listEntry.EmbeddedEntry.Properties == null || listEntry.EmbeddedEntry.Properties.Length == 0) continue;

                    for (var j = 0; j < listEntry.EmbeddedEntry.Properties.Length; j++)
                    {
                        var subProperty = listEntry.EmbeddedEntry.Properties[j];
                        if (subProperty != null)
                        {
                            listEntry.EmbeddedEntry.Properties[j] = DecryptAssetPropertyV1(subProperty);
                        }
                    }

                    propertyEncrypted.Entries[i] = listEntry;
                }
            }

            return propertyEncrypted;
        }

        private AssetProperty EncryptAssetPropertyV1(AssetProperty assetProperty)
        {
            // camelCase names, with null and default values left out, keep the JSON that is
            // encrypted into SafeProperty small.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };

            var jsonEncode = JsonConvert.SerializeObject(assetProperty, settings);
            var assetPropertyEncrypted = DataEncryptionManager.EncryptPasswordV1(jsonEncode, this.restClient.SessionKey);
            // The returned property keeps only the ciphertext, the type ID and the definition key.
            // Its values travel only inside SafeProperty, and HasSensitiveData is false because
            // nothing sensitive is left in clear.
            return new AssetProperty
            {
                SafeProperty = assetPropertyEncrypted,
                PropertyTypeID = assetProperty.PropertyTypeID,
                PropertyDefinitionKey = assetProperty.PropertyDefinitionKey,
                HasSensitiveData = false
            };
        }

        private byte[] GenerateRandomKey(int size)
        {
            var key = new byte[size];
            // RNGCryptoServiceProvider fills the buffer with cryptographically random bytes. The
            // provider is disposed once the key is filled.
            using (var rand = new RNGCryptoServiceProvider())
            {
                rand.GetBytes(key);
            }
            return key;
        }

        private String GenerateSessionKey(PublicKey publicKey, byte[] sessionKey)
        {
            // The server's RSA public key arrives as hex strings for the exponent and modulus.
            // Both are decoded to bytes for ImportParameters.
            var asymmetricKeyParameter = new RSAParameters
            {
                Exponent = Common.StringHelper.HexStringToByteArray(publicKey.Exponent),
                Modulus = Common.StringHelper.HexStringToByteArray(publicKey.Modulus)
            };

            using (var csp = new RSACryptoServiceProvider())
            {
                csp.ImportParameters(asymmetricKeyParameter);
                // The session key is encrypted as hex text rather than raw bytes. The 32 bytes
                // become 64 hex characters, so the RSA plaintext is 64 ASCII bytes.
                var hexSessionKey = Common.StringHelper.ByteArrayToHexString(sessionKey);
                var hexSessionKeyArray = Encoding.ASCII.GetBytes(hexSessionKey);
                // false selects PKCS#1 v1.5 padding rather than OAEP. The ciphertext is
                // hex-encoded for transport.
                return Common.StringHelper.ByteArrayToHexString(csp.Encrypt(hexSessionKeyArray, false));
            }
        }
    }

    /// <summary>
    /// Daldevel Hub Instance (V2 - .NET Standard 2.x)
    /// </summary>
    public class HubV2Instance : HubInstance
    {
        /// <summary>
        /// The decrypted company key is set only by a successful Connect, and every V2 encrypt and
        /// decrypt call uses it.
        /// </summary>
        private byte[] companyKey;

        public HubV2Instance(AssetServerInformation serverInformation) : base(serverInformation)
        {

        }

        public override void Connect(String baseAddress, String masterkey, LucidContext lucidContext)
        {
            this.restClient = new RestClient(baseAddress, lucidContext, this.serverInformation);
            this.interoperabilityComponent = new InteroperabilityApi(this.restClient);

            // The login object is sent with no fields set, and the master key is not part of it.
            // In this method the master key is used only locally, to decrypt the company key.
            var login = new AssetLogin();
            var assetTokenResult = this.interoperabilityComponent.Tokens.Create(login);

            // Check for exception
            if (assetTokenResult.Result != SaveResult.Ok)
            {
                throw new HubException(assetTokenResult.ErrorMessage, assetTokenResult.DetailedErrorMessage, assetTokenResult.Result);
            }

            this.currentUser = new HubUser(assetTokenResult.Data.UserAccount.User);

            // Decrypt the company key to decrypt sensitive information
            try
            {
                // Any failure while decrypting the company key is reported as an invalid master
                // key, whatever exception was actually thrown.
                this.companyKey = DataEncryptionManager.DecryptDataWithPassword(assetTokenResult.Data.EncryptedCompanyKey, masterkey);
            }
            catch (Exception)
            {
                throw new InvalidMasterKeyHubException("Invalid masterkey");
            }
        }

        public override void Restore(string baseAddress, string tokenId, byte[] sessionKey, LucidContext lucidContext)
        {
            // V2 sessions cannot be restored from a token and session key; callers must Connect
            // again.
            throw new NotSupportedException();
        }

        public override byte[] DecryptFile(byte[] fileToDecrypt)
        {
            // Files and passwords are encrypted with the company key, so Connect must have
            // succeeded first.
            return DataEncryptionManager.DecryptFileV2(fileToDecrypt, this.companyKey);
        }

        public override string DecryptPassword(string password)
        {
            return DataEncryptionManager.DecryptPasswordV2(password, this.companyKey);
        }

        public override byte[] EncryptFile(byte[] fileToEncrypt)
        {
            return DataEncryptionManager.EncryptFileV2(fileToEncrypt, this.companyKey);
        }

        public override string EncryptPassword(string password)
        {
            return DataEncryptionManager.EncryptPasswordV2(password, this.companyKey, null);
        }

        protected override void DecryptAssetPropertySensitiveData(AssetEntry entry)
        {
            for (int i = 0; i < entry.Properties.Length; i++)
            {
                var assetProperty = entry.Properties[i];

                // Only sensitive properties with string values are decrypted, and only the first
                // value is kept.
                if (assetProperty.IsSensitive && (assetProperty.StringValues != null))
                {
                    entry.Properties[i].StringValues = new string[] { DataEncryptionManager.DecryptPasswordV2(assetProperty.StringValues.First(), this.companyKey) };
                }
            }
        }

        protected override void EncryptAssetPropertySensitiveData(AssetEntry entry)
        {
            for (int i = 0; i < entry.Properties.Length; i++)
            {
                var assetProperty = entry.Properties[i];

                if (assetProperty.IsSensitive && (assetProperty.StringValues != null))
                {
                    // Encryption mirrors decryption: the first string value of each sensitive
                    // property is replaced by its ciphertext.
                    entry.Properties[i].StringValues = new string[] { DataEncryptionManager.EncryptPasswordV2(assetProperty.StringValues.First(), this.companyKey, null) };
                }
            }
        }
    }
}
