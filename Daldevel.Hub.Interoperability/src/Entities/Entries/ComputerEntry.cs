/*
 * Converts a host record between the stored AssetEntry form and a typed entry that holds a
 * hostname and the inherited Credential. Reading goes through the AssetEntry constructor, which
 * picks out the "!Hostname" property. Writing goes through ToAsset, which starts from the base
 * result, adds a credentials block and replaces the property list with the hostname alone. Encrypt
 * and Decrypt act only on Credential, so Credential must be set before either of them, or ToAsset,
 * is called.
 */
using System;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Cryptography;
using Daldevel.Hub.Interoperability.Entities.Cryptography;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Daldevel.Hub.Interoperability.Serializers;
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!Host")]
    public class ComputerEntry : HubEntry
    {
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Hostname")]
        public string Computer { get; set; } = "";

        public ComputerEntry() : base()
        {
            // GetType() returns the runtime type, so the key comes from this class's attribute,
            // "!Host". If that attribute were removed, the cast would yield null and the member
            // access would throw.
            EntryDefinitionKey = ((EntryDefinitionKeyAttribute)GetType().GetCustomAttribute(typeof(EntryDefinitionKeyAttribute))).EntryDefinitionKey;
        }

        public ComputerEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {

        }

        public ComputerEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // All stops at the first property that returns false, so every property returns true
            // and the whole list is read.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Hostname":
                        // First() throws if the property carries no string values. If "!Hostname"
                        // appears twice, the later value overwrites the earlier one.
                        Computer = p.StringValues.First();
                        break;
                    default:
                        break;
                }
                return true;
            });
        }

        public override string GetEntryTypeName()
        {
            return "Computer";
        }

        public override AssetEntry ToAsset()
        {
            AssetEntry entryToSave = base.ToAsset();

            entryToSave.Credentials = new AssetCredentials()
            {
                Username = Credential.Username,
                Password = Credential.Password,
                Domain = Credential.Domain,
                PasswordQuality = Credential.PasswordQuality,
                PasswordTemplate = new AssetPasswordTemplateSummary { ID = Credential.PasswordTemplateID },
                PasswordTemplateEnforcement = (AssetPasswordTemplateEnforcement)Credential.passwordTemplateEnforcementEnum,
                PasswordTemplateSelection = (AssetPasswordTemplateSelection)Credential.PasswrodTemplateSelectionEnum
            };

            // An empty Guid means there is no linked source. Otherwise the credentials point at
            // another entry by its ID alone, and the summary's other fields stay unset.
            if (Credential.SourceCredentialID != Guid.Empty)
            {
                entryToSave.Credentials.Source = AssetCredentialsSource.EntrySource;
                var v = new AssetEntrySummary() { ID = Credential.SourceCredentialID };
                entryToSave.Credentials.SourceEntry = v;
            }

            var ps = new System.Collections.Generic.List<AssetProperty>();

            ps.Add(new AssetProperty("!Hostname", AssetPropertyType.Host, Computer));

            // Assigning the new array discards any properties base.ToAsset set, so the saved entry
            // carries exactly one property.
            entryToSave.Properties = ps.ToArray();

            return entryToSave;
        }

        public override string UpdateDescription()
        {
            return Description = Computer;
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
