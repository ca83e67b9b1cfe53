/*
 * Converts a website login entry between typed properties and the generic AssetEntry. The
 * AssetEntry constructor reads the match detection type, the URL and the "!ExtEnabled" flag.
 * ToAsset writes them back together with username, password, domain and password quality, and the
 * description is the URL.
 */
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Instances;
using System;
using System.Linq;
using System.Reflection;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!WebLogin")]
    public class WebsiteEntry : HubEntry
    {
        public WebsiteEntry()
        : base()
        {
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>()
              .EntryDefinitionKey;
        }

        public WebsiteEntry(AssetEntrySummary assetEntrySummary)
        : base(assetEntrySummary)
        {
        }

        public WebsiteEntry(AssetEntry assetEntry)
        : base(assetEntry)
        {
            // The predicate returns true every time, so every property is visited. Keys not
            // present leave their defaults, which for ExtEnabled is true.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!MatchDtcType":
                        // The stored long is cast straight to the enum, so a number with no named
                        // member still converts without error.
                        MatchDetectionType = (MatchDetectionType) p.IntegerValues.First();
                        break;
                    case "!Url":
                        Url = p.StringValues.First();
                        break;
                    case "!ExtEnabled":
                        ExtEnabled = p.BooleanValues.First();
                        break;
                }
                return true;
            });
        }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!MatchDtcType")]
        public MatchDetectionType MatchDetectionType { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Url")]
        public string Url { get; set; } = "";

        /// <summary>
        /// ExtEnabled is true by default, so an asset lacking this key yields an enabled entry.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!ExtEnabled")]
        public bool ExtEnabled { get; set; } = true;

        public override string GetEntryTypeName() => "Website";

        public override AssetEntry ToAsset()
        {
            var assetEntry = base.ToAsset();
            assetEntry.Credentials = new AssetCredentials
                {Username = Credential.Username, Password = Credential.Password, Domain = Credential.Domain, PasswordQuality = Credential.PasswordQuality};
            // A non-empty SourceCredentialID points the credentials at another entry by ID.
            if (Credential.SourceCredentialID != Guid.Empty)
            {
                assetEntry.Credentials.Source = AssetCredentialsSource.Entry;
                assetEntry.Credentials.SourceEntry =
                    new AssetEntrySummary {ID = Credential.SourceCredentialID};
            }

            // The enum is cast back to long, so the stored number matches what the constructor
            // casts from.
            assetEntry.Properties = new[]
            {
                new AssetProperty("!MatchDtcType",
                    AssetPropertyType.UrlMatchDtcTypeIndex, new[] {(long) MatchDetectionType}),
                new AssetProperty("!Url",
                    AssetPropertyType.String, new[] {Url}),
                new AssetProperty("!ExtEnabled",
                    AssetPropertyType.Boolean, new[] {ExtEnabled})
            };
            return assetEntry;
        }

        public override string UpdateDescription()
        {
            // Url starts as an empty string, so the description stays empty until a URL is set.
            return Description = Url;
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
