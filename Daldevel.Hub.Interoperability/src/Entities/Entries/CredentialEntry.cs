/*
 * Wraps a credential-only entry that has no properties of its own. ToAsset carries only the
 * username, password, domain and password quality from the inherited Credential into the
 * credentials block. Encrypt and Decrypt pass the instance straight to Credential.
 */
using System.Reflection;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Cryptography;
using Daldevel.Hub.Interoperability.Entities.Cryptography;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Daldevel.Hub.Interoperability.Attributes;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!Credentials")]
    public class CredentialEntry : HubEntry
    {
        public CredentialEntry() : base()
        {
            EntryDefinitionKey = ((EntryDefinitionKeyAttribute)GetType().GetCustomAttribute(typeof(EntryDefinitionKeyAttribute))).EntryDefinitionKey;
        }

        public CredentialEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {

        }

        public CredentialEntry(AssetEntry assetEntry) : base(assetEntry)
        {

        }

        public override string GetEntryTypeName()
        {
            return "Credential";
        }

        public override AssetEntry ToAsset()
        {
            AssetEntry entryToSave = base.ToAsset();

            // Only four fields are copied: no password template or source-entry link is written
            // here. Credential is read without a null check, so it must be set.
            entryToSave.Credentials = new AssetCredentials()
            {
                Username = Credential.Username,
                Password = Credential.Password,
                Domain = Credential.Domain,
                PasswordQuality = Credential.PasswordQuality,
            };

            return entryToSave;
        }

        public override string UpdateDescription()
        {
            if (Credential != null && !string.IsNullOrEmpty(Credential.Username))
            {
                return Description = Credential.Username;
            }
            // With no username, the method returns "" but leaves Description unchanged, unlike the
            // branch above, which assigns it.
            return "";
        }

        public override void Encrypt(HubInstance instance)
        {
            Credential.Encrypt(instance);
        }
        public override void Decrypt(HubInstance instance)
        {
            Credential.Decrypt(instance);
        }
    }
}
