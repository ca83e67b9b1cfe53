/*
 * Converts a Wayk connection entry between typed properties and the generic AssetEntry, keyed by
 * "!Target" and "!PrefAuthType". The AssetEntry constructor fills the two properties, ToAsset
 * writes them back together with credentials, and the description is the target itself.
 */
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Instances;
using System;
using System.Linq;
using System.Reflection;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!WaykConnection")]
    public class WaykEntry : HubEntry
    {
        public WaykEntry()
            : base()
        {
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>()
              .EntryDefinitionKey;
        }

        public WaykEntry(AssetEntrySummary assetEntrySummary)
            : base(assetEntrySummary)
        {
        }

        public WaykEntry(AssetEntry assetEntry)
            : base(assetEntry)
        {
            // All acts as a foreach because the predicate returns true. Unknown keys are skipped,
            // and a key with an empty value list makes First throw.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Target":
                        Target = p.StringValues.First();
                        break;
                    case "!PrefAuthType":
                        PrefAuthType = p.IntegerValues.First();
                        break;
                }

                return true;
            });
        }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Target")]
        public string Target { get; set; } = "";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PrefAuthType")]
        public long PrefAuthType { get; set; }

        public override string GetEntryTypeName() => "Wayk";

        public override AssetEntry ToAsset()
        {
            var assetEntry = base.ToAsset();
            // Only the password and password quality are carried; no username or domain is written
            // for this entry type.
            assetEntry.Credentials = new AssetCredentials
                {Password = Credential.Password, PasswordQuality = Credential.PasswordQuality};
            // With a non-empty SourceCredentialID, the credentials refer to another entry by ID
            // instead.
            if (Credential.SourceCredentialID != Guid.Empty)
            {
                assetEntry.Credentials.Source = AssetCredentialsSource.Entry;
                assetEntry.Credentials.SourceEntry =
                    new AssetEntrySummary {ID = Credential.SourceCredentialID};
            }

            // Any base Properties are replaced with these two one-element arrays, under the same
            // keys the constructor reads.
            assetEntry.Properties = new[]
            {
                new AssetProperty("!Target",
                    AssetPropertyType.String, new[] {Target}),
                new AssetProperty("!PrefAuthType",
                    AssetPropertyType.RatioNumber, new long[] {PrefAuthType})
            };
            return assetEntry;
        }

        public override string UpdateDescription()
        {
            // Target defaults to an empty string, so an entry never given a target gets an empty
            // description.
            return Description = Target;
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
