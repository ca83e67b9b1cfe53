/*
 * Converts an SSH port-forward entry between its typed properties and the generic AssetEntry form
 * built from keyed property values. The AssetEntry constructor walks the asset's properties and
 * copies each known key into its property, and ToAsset goes the other way, adding credentials and
 * the port forwards as embedded entries. UpdateDescription derives the display text from Host and
 * HostPort. Encrypt and Decrypt hand the work to the shared Credential.
 */
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Entries.Property;
using Daldevel.Hub.Interoperability.Entities.Instances;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    /// <summary>
    /// The parameterless constructor reads this key back through reflection, so the attribute must
    /// stay on the class.
    /// </summary>
    [EntryDefinitionKey(EntryDefinitionKey = "!SshPortForward")]
    public class SSHPortForwardEntry : HubEntry
    {
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Host")]
        public string Host { get; set; } = "";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!HostPort")]
        public long HostPort { get; set; }

        public List<PropPortForward> PortForwards { get; set; } = new List<PropPortForward>();

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PortForwards")]
        public bool AlwaysAskForPassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKData")]
        public string PrivateKeyData { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKPP")]
        public string PrivateKeyPassPhrase { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKPromptForPP")]
        public bool PrivateKeyPromptForPassPhrase { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKType")]
        public long PrivateKeyType { get; set; }

        public SSHPortForwardEntry() : base()
        {
            // GetCustomAttribute returns null when the attribute is absent, so removing it would
            // make this line throw.
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }

        public SSHPortForwardEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary) { }

        public SSHPortForwardEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // All is used only as a loop: the lambda always returns true, so every property is
            // visited. Unknown keys are skipped, and a repeated key overwrites the earlier value.
            // First() throws if a matched property has an empty value array.
            assetEntry.Properties.All((AssetProperty p) =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Host": Host = p.StringValues.First(); break;
                    case "!HostPort": HostPort = p.IntegerValues.First(); break;
                    case "!AlwaysAskForPas": AlwaysAskForPassword = p.BooleanValues.First(); break;
                    // Replaces the whole list with one PropPortForward per nested entry, so any
                    // defaults are discarded.
                    case "!PortForwards": PortForwards = p.Entries.Select(pf => new PropPortForward(pf)).ToList(); break;
                    case "!PKData": PrivateKeyData = p.StringValues.First(); break;
                    case "!PKPP": PrivateKeyPassPhrase = p.StringValues.First(); break;
                    case "!PKPromptForPP": PrivateKeyPromptForPassPhrase = p.BooleanValues.First(); break;
                    case "!PKType": PrivateKeyType = p.IntegerValues.First(); break;
                }
                return true;
            });
        }

        public override string GetEntryTypeName()
        {
            return "SSH Port Forward";
        }

        public override AssetEntry ToAsset()
        {
            var asset = base.ToAsset();
            // Credential fields are copied one by one into a new AssetCredentials.
            asset.Credentials = new AssetCredentials()
            {
                Username = Credential.Username,
                Password = Credential.Password,
                Domain = Credential.Domain,
                PasswordQuality = Credential.PasswordQuality
            };
            // Only a non-empty source ID turns the credentials into a reference to another entry.
            // The summary carries just that ID.
            if (Credential.SourceCredentialID != System.Guid.Empty)
            {
                asset.Credentials.Source = AssetCredentialsSource.Entry;

                var source = new AssetEntrySummary()
                {
                    ID = Credential.SourceCredentialID
                };
                asset.Credentials.SourceEntry = source;
            }

            // Each port forward is written as an embedded entry, not as a reference.
            var embeddedPortForwards = PortForwards.Select(portForward => new AssetEmbeddedOrReferencedEntry()
            {
                EmbeddedEntry = portForward.ToEmbeddedEntry()
            }).ToList();

            var properties = new List<AssetProperty>();
            properties.Add(new AssetProperty("!Host", AssetPropertyType.String, new string[] { Host }));
            // The types are combined with | so the port is tagged both Integer and Port.
            properties.Add(new AssetProperty("!HostPort", AssetPropertyType.Integer | AssetPropertyType.Port, new long[] { HostPort }));
            properties.Add(new AssetProperty("!AlwaysAskForPas", AssetPropertyType.Boolean, new bool[] { AlwaysAskForPassword }));
            properties.Add(new AssetProperty("!PortForwards", embeddedPortForwards.ToArray()));
            properties.Add(new AssetProperty("!PKData", AssetPropertyType.String, new string[] { PrivateKeyData }));
            // Secret is added to the flags for the passphrase only.
            properties.Add(new AssetProperty("!PKPP", AssetPropertyType.String | AssetPropertyType.Secret, new string[] { PrivateKeyPassPhrase }));
            properties.Add(new AssetProperty("!PKPromptForPP", AssetPropertyType.Boolean, new bool[] { PrivateKeyPromptForPassPhrase }));
            properties.Add(new AssetProperty("!PKType", AssetPropertyType.Integer, new long[] { PrivateKeyType }));

            asset.Properties = properties.ToArray();
            return asset;
        }

        public override string UpdateDescription()
        {
            // Sets and returns Description. For Host "srv" and HostPort 2222 it gives "srv:2222";
            // with 22 or 0 it gives just "srv".
            return Description = Host + ((HostPort != 22 && HostPort != 0) ? $":{HostPort}" : "");
        }

        public override void Encrypt(HubInstance instance)
        {
            // Only the Credential is passed to the instance for encryption.
            Credential.Encrypt(instance);
        }

        public override void Decrypt(HubInstance instance)
        {
            Credential.Decrypt(instance);
        }
    }
}
