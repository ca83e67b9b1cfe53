/*
 * Converts an SSH tunnel record between the hub's typed object and the generic AssetEntry form,
 * using the same key-by-key scheme as the shell entry with fewer keys plus one nested port-forward
 * entry. The AssetEntry constructor copies the first value of each known key and builds
 * PortForward from the first embedded entry. ToAsset rebuilds the credentials and property list
 * and wraps PortForward's embedded form so the constructor can read it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Entries.Property;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!SshTunnel")]
    public class SSHTunnelEntry : HubEntry
    {
        public SSHTunnelEntry()
        {
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }

        public SSHTunnelEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {
        }

        /// <summary>
        /// Unknown keys are skipped and keep their defaults, duplicate keys overwrite so the last
        /// one wins, and each First() throws when its array is empty or null.
        /// </summary>
        public SSHTunnelEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Host":
                        Host = p.StringValues.First();
                        break;
                    case "!HostPort":
                        HostPort = p.IntegerValues.First();
                        break;
                    case "!AlwaysAskForPas":
                        AlwaysAskForPassword = p.BooleanValues.First();
                        break;
                    case "!PortForward":
                        // Replaces PortForward with an instance built from the first item of this
                        // property's Entries array and ignores any further items. Without a
                        // "!PortForward" key, the default instance from the initializer remains.
                        PortForward = new PropPortForward(p.Entries.First());
                        break;
                    case "!PKData":
                        PrivateKeyData = p.StringValues.First();
                        break;
                    case "!PKPP":
                        PrivateKeyPassPhrase = p.StringValues.First();
                        break;
                    case "!PKPromptForPP":
                        PrivateKeyPromptForPassPhrase = p.BooleanValues.First();
                        break;
                    case "!PKType":
                        PrivateKeyType = p.IntegerValues.First();
                        break;
                }

                return true;
            });
        }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Host")]
        public string Host { get; set; } = "";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!HostPort")]
        public long HostPort { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!AlwaysAskForPas")]
        public bool AlwaysAskForPassword { get; set; }

        /// <summary>
        /// Unlike the other properties it has no PropertyDefinitionKey attribute; it is handled
        /// only by the explicit "!PortForward" case and the matching ToAsset entry. The initializer
        /// keeps it non-null, so ToAsset can call ToEmbeddedEntry even on an entry built without
        /// that key.
        /// </summary>
        public PropPortForward PortForward { get; set; } = new PropPortForward();

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKData")]
        public string PrivateKeyData { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKPP")]
        public string PrivateKeyPassPhrase { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKPromptForPP")]
        public bool PrivateKeyPromptForPassPhrase { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!PKType")]
        public long PrivateKeyType { get; set; }

        public override string GetEntryTypeName()
        {
            return "SSH Tunnel";
        }

        public override AssetEntry ToAsset()
        {
            // The base asset comes first; its Credentials and Properties are then overwritten
            // below.
            var res = base.ToAsset();

            res.Credentials = new AssetCredentials
            {
                Username = Credential.Username, Password = Credential.Password, Domain = Credential.Domain,
                PasswordQuality = Credential.PasswordQuality
            };
            // A non-empty source ID marks the credentials as taken from another entry, referenced
            // only by that ID.
            if (Credential.SourceCredentialID != Guid.Empty)
            {
                res.Credentials.Source = AssetCredentialsSource.Entry;
                res.Credentials.SourceEntry = new AssetEntrySummary {ID = Credential.SourceCredentialID};
            }

            // Sends the port forward out as an embedded entry inside the wrapper, which is the
            // shape the constructor reads back through Entries.First().
            var portForward = new AssetEmbeddedOrReferencedEntry {EmbeddedEntry = PortForward.ToEmbeddedEntry()};

            // One single-value array per key. "!PortForward" carries Entries and leaves
            // PropertyTypeID at its default, since the constructor reads it by key alone.
            res.Properties = new List<AssetProperty>
            {
                new AssetProperty
                    {PropertyDefinitionKey = "!Host", PropertyTypeID = AssetPropertyType.PropertyString, StringValues = new[] {Host}},
                new AssetProperty
                {
                    PropertyDefinitionKey = "!HostPort", PropertyTypeID = AssetPropertyType.PropertyInteger,
                    IntegerValues = new[] {HostPort}
                },
                new AssetProperty
                {
                    PropertyDefinitionKey = "!AlwaysAskForPas", PropertyTypeID = AssetPropertyType.PropertyBoolean,
                    BooleanValues = new[] {AlwaysAskForPassword}
                },
                new AssetProperty {PropertyDefinitionKey = "!PortForward", Entries = new[] {portForward}},
                new AssetProperty
                    {PropertyDefinitionKey = "!PKData", PropertyTypeID = AssetPropertyType.PropertyString, StringValues = new[] {PrivateKeyData}},
                new AssetProperty
                {
                    PropertyDefinitionKey = "!PKPP", PropertyTypeID = AssetPropertyType.PropertyPassword,
                    StringValues = new[] {PrivateKeyPassPhrase}
                },
                new AssetProperty
                {
                    PropertyDefinitionKey = "!PKPromptForPP", PropertyTypeID = AssetPropertyType.PropertyBoolean,
                    BooleanValues = new[] {PrivateKeyPromptForPassPhrase}
                },
                new AssetProperty
                    {PropertyDefinitionKey = "!PKType", PropertyTypeID = AssetPropertyType.PropertyNumber, IntegerValues = new[] {PrivateKeyType}}
            }.ToArray();

            return res;
        }

        public override string UpdateDescription()
        {
            // Appends the port unless it is 22 or 0: Host "gw" with HostPort 8022 gives "gw:8022",
            // and with 22 it gives "gw".
            return Description = Host + (HostPort != 22 && HostPort != 0 ? $":{HostPort}" : "");
        }

        /// <summary>
        /// Hands the Credential to the instance; Decrypt below mirrors this step.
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
