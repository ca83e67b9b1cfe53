/*
 * Converts a VNC connection entry between its typed form and the generic AssetEntry. It uses the
 * keys "!Host", "!Port" and "!UseVNCPwd" alike in the attributes, the constructor switch and
 * ToAsset. Credentials carry username, domain, password and password quality, and the description
 * is built from host and port.
 */
using Daldevel.Hub.Interoperability.Common;
using System;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!VNCConnection")]
    public class VNCEntry : HubEntry
    {
        public VNCEntry()
        : base()
        {
            // The entry key is read from the class attribute. If the attribute is removed, this
            // constructor throws.
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>()
              .EntryDefinitionKey;
        }

        public VNCEntry(AssetEntrySummary assetEntrySummary)
        : base(assetEntrySummary)
        {
        }

        public VNCEntry(AssetEntry assetEntry)
        : base(assetEntry)
        {
            // The predicate always returns true, so All visits every property. Missing keys keep
            // their defaults and unknown keys are ignored. First throws when a recognised key has
            // an empty value list.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Host":
                        Host = p.StringValues.First();
                        break;
                    case "!Port":
                        Port = p.IntegerValues.First();
                        break;
                    case "!UseVNCPwd":
                        UseVNCPwd = p.BooleanValues.First();
                        break;
                }

                return true;
            });
        }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Host")]
        public string Host { get; set; } = "";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Port")]
        public long Port { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!UseVNCPwd")]
        public bool UseVNCPwd { get; set; }

        public override string GetEntryTypeName() => "VNC";

        public override AssetEntry ToAsset()
        {
            var assetEntry = base.ToAsset();
            assetEntry.Credentials = new AssetCredentials
                {Username = Credential.Username, Domain = Credential.Domain, Password = Credential.Password, PasswordQuality = Credential.PasswordQuality};
            // A non-empty SourceCredentialID makes the asset point at another entry for its
            // credentials, by ID only.
            if (Credential.SourceCredentialID != Guid.Empty)
            {
                assetEntry.Credentials.Source = AssetCredentialsSource.Entry;
                assetEntry.Credentials.SourceEntry =
                    new AssetEntrySummary {ID = Credential.SourceCredentialID};
            }

            // Any Properties from the base conversion are replaced by exactly these three, each as
            // a one-element array.
            assetEntry.Properties = new[]
            {
                new AssetProperty("!Host",
                    AssetPropertyType.String, new[] {Host}),
                new AssetProperty("!Port",
                    AssetPropertyType.Integer, new long[] {Port}),
                new AssetProperty("!UseVNCPwd",
                    AssetPropertyType.Boolean, new[] {UseVNCPwd})
            };
            return assetEntry;
        }

        public override string UpdateDescription()
        {
            // Port 5900 and 0 are omitted from the description, e.g. "vnc-host" with port 5901 gives
            // "vnc-host:5901".
            return Description = Host + (Port != 5900L && Port != 0 ? $":{Port}" : "");
        }

        /// <summary>
        /// Only Credential is encrypted with the instance, and Decrypt reverses it the same way.
        /// </summary>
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
