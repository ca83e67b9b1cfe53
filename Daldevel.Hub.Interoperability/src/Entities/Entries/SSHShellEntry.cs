/*
 * Converts an SSH shell connection record between the hub's typed object and the generic
 * AssetEntry form, where values are stored as keyed, typed value arrays. The AssetEntry
 * constructor walks the incoming properties and copies the first value of each known key into a
 * typed property. ToAsset goes the other way: it rebuilds the credentials and one single-value
 * property per key. Both directions use the same key strings, so a value written by ToAsset is
 * read back by the constructor under the same name. UpdateDescription builds the display text from
 * Host and HostPort, and Encrypt and Decrypt pass the Credential to the given instance.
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
    [EntryDefinitionKey(EntryDefinitionKey = "!SshShell")]
    public class SSHShellEntry : HubEntry
    {
        public SSHShellEntry()
        {
            // Reads the key by reflection on the runtime type, so the class attribute above is
            // where new entries get their EntryDefinitionKey; if GetCustomAttribute finds no such
            // attribute it returns null and this line throws.
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }

        /// <summary>
        /// Only the base class uses the summary, so every SSH-specific property keeps its default:
        /// Host is "", the other strings are null, and the numbers and flags are 0 or false.
        /// </summary>
        public SSHShellEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {
        }

        /// <summary>
        /// Keys not named in the switch are ignored, and those properties keep their defaults. If a
        /// key appears twice, the later property wins because each case simply overwrites.
        /// </summary>
        public SSHShellEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // All serves as a loop here: the lambda returns true for every property, so the walk
            // never stops early and the boolean result is discarded. An empty property list makes
            // no assignments.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!ProxyMode":
                        // Each case takes First() of the array that matches the value's kind. An
                        // empty array throws InvalidOperationException, a null array throws
                        // ArgumentNullException, and any values after the first are dropped.
                        ProxyMode = p.IntegerValues.First();
                        break;
                    case "!ProxyType":
                        ProxyType = p.IntegerValues.First();
                        break;
                    case "!ProxyHostPort":
                        ProxyHostPort = p.IntegerValues.First();
                        break;
                    // The key "!ProxyDnsLookupT" differs from the property name, but the attribute
                    // and ToAsset use the same spelling, which keeps the round trip intact.
                    case "!ProxyDnsLookupT":
                        ProxyDnsLookup = p.IntegerValues.First();
                        break;
                    case "!Host":
                        Host = p.StringValues.First();
                        break;
                    case "!ProxyHost":
                        ProxyHost = p.StringValues.First();
                        break;
                    case "!ProxyUserName":
                        ProxyUsername = p.StringValues.First();
                        break;
                    case "!ProxyPwd":
                        ProxyPassword = p.StringValues.First();
                        break;
                    case "!ProxyExcludedHo":
                        ProxyExcludedHosts = p.StringValues.First();
                        break;
                    case "!ProxyTelnetComm":
                        ProxyCommand = p.StringValues.First();
                        break;
                    case "!HostPort":
                        HostPort = p.IntegerValues.First();
                        break;
                    case "!ProxyLocalHostC":
                        ProxyIncludeLocaleHostConnection = p.BooleanValues.First();
                        break;
                    case "!AlwaysAskForPas":
                        AlwaysAskForPassword = p.BooleanValues.First();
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

        /// <summary>
        /// Host starts as "" instead of null, so UpdateDescription yields a plain string even when
        /// no host was ever set.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Host")]
        public string Host { get; set; } = "";

        /// <summary>
        /// Stored as long because integer-backed properties carry long values. UpdateDescription
        /// leaves the port out when it is 0, just as it does for 22.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!HostPort")]
        public long HostPort { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!AlwaysAskForPas")]
        public bool AlwaysAskForPassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyMode")]
        public long ProxyMode { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyType")]
        public long ProxyType { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyHost")]
        public string ProxyHost { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyHostPort")]
        public long ProxyHostPort { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyUserName")]
        public string ProxyUsername { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyPwd")]
        public string ProxyPassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyExcludedHo")]
        public string ProxyExcludedHosts { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyLocalHostC")]
        public bool ProxyIncludeLocaleHostConnection { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyDnsLookupT")]
        public long ProxyDnsLookup { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyTelnetComm")]
        public string ProxyCommand { get; set; }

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
            return "SSH Shell";
        }

        /// <summary>
        /// Starts from the base class's asset and then replaces its Credentials and Properties
        /// completely, so whatever the base put in those two members is overwritten.
        /// </summary>
        public override AssetEntry ToAsset()
        {
            var res = base.ToAsset();

            // Copies the four credential fields. When SourceCredentialID is not Guid.Empty, the
            // credentials are also marked as coming from another entry, referenced by a summary
            // that carries only that ID.
            res.Credentials = new AssetCredentials
            {
                Username = Credential.Username, Password = Credential.Password, Domain = Credential.Domain,
                PasswordQuality = Credential.PasswordQuality
            };
            if (Credential.SourceCredentialID != Guid.Empty)
            {
                res.Credentials.Source = AssetCredentialsSource.Entry;
                res.Credentials.SourceEntry = new AssetEntrySummary {ID = Credential.SourceCredentialID};
            }

            // Emits every SSH property in one fixed list, each as a one-element array even when
            // the value is null. A later read through the AssetEntry constructor therefore finds
            // every key with exactly one value. The integer-backed keys carry different
            // PropertyTypeID tags (integer, constant, proxy type, number, enumeration), but the
            // constructor selects by key alone, so the tags do not change how they are read back
            // here.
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
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyMode", PropertyTypeID = AssetPropertyType.PropertyConstant,
                    IntegerValues = new[] {ProxyMode}
                },
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyType", PropertyTypeID = AssetPropertyType.PropertyProxyType,
                    IntegerValues = new[] {ProxyType}
                },
                new AssetProperty
                    {PropertyDefinitionKey = "!ProxyHost", PropertyTypeID = AssetPropertyType.PropertyString, StringValues = new[] {ProxyHost}},
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyHostPort", PropertyTypeID = AssetPropertyType.PropertyNumber, IntegerValues = new[] {ProxyHostPort}
                },
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyUserName", PropertyTypeID = AssetPropertyType.PropertyString,
                    StringValues = new[] {ProxyUsername}
                },
                new AssetProperty
                    {PropertyDefinitionKey = "!ProxyPwd", PropertyTypeID = AssetPropertyType.PropertyPassword, StringValues = new[] {ProxyPassword}},
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyExcludedHo", PropertyTypeID = AssetPropertyType.PropertyString,
                    StringValues = new[] {ProxyExcludedHosts}
                },
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyLocalHostC", PropertyTypeID = AssetPropertyType.PropertyBoolean,
                    BooleanValues = new[] {ProxyIncludeLocaleHostConnection}
                },
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyDnsLookupT", PropertyTypeID = AssetPropertyType.PropertyEnumeration,
                    IntegerValues = new[] {ProxyDnsLookup}
                },
                new AssetProperty
                {
                    PropertyDefinitionKey = "!ProxyTelnetComm", PropertyTypeID = AssetPropertyType.PropertyString,
                    StringValues = new[] {ProxyCommand}
                },
                new AssetProperty
                    {PropertyDefinitionKey = "!PKData", PropertyTypeID = AssetPropertyType.PropertyPassword, StringValues = new[] {PrivateKeyData}},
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

        /// <summary>
        /// Sets and returns Description, appending the port unless it is 22 or 0. Host "build01"
        /// with HostPort 2200 gives "build01:2200", with 22 or 0 it gives "build01", and an empty
        /// Host with 2200 gives ":2200".
        /// </summary>
        public override string UpdateDescription()
        {
            return Description = Host + (HostPort != 22 && HostPort != 0 ? $":{HostPort}" : "");
        }

        /// <summary>
        /// Hands the Credential to the instance; Decrypt below does the reverse step the same way,
        /// so the two are kept in step.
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
