/*
 * Maps a Telnet connection entry to and from the generic AssetEntry form. The AssetEntry
 * constructor copies each recognised property key into a typed property. ToAsset rebuilds the
 * credentials and the full property list from those typed values, and UpdateDescription derives
 * the display text from host and port. The same key strings appear in the attributes, the
 * constructor switch and ToAsset, so a key change must be made in all three places.
 */
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Instances;
using System;
using System.Linq;
using System.Reflection;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!Telnet")]
    public class TelnetEntry : HubEntry
    {
        public TelnetEntry()
        : base()
        {
            // The key is read from the class attribute, so the string lives in one place. If the
            // attribute is removed, GetCustomAttribute returns null and this member access throws
            // NullReferenceException.
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>()
              .EntryDefinitionKey;
        }

        /// <summary>
        /// Only the base constructor runs here. The Telnet properties keep their initial values:
        /// Host is empty, the other strings are null, numbers are 0 and flags are false.
        /// </summary>
        public TelnetEntry(AssetEntrySummary assetEntrySummary)
        : base(assetEntrySummary)
        {
        }

        public TelnetEntry(AssetEntry assetEntry)
        : base(assetEntry)
        {
            // All is used as a loop: its predicate always returns true, so enumeration never stops
            // early and every property is visited. Keys absent from the asset leave their property
            // at its initial value, and unknown keys are skipped. If a key repeats, the last value
            // seen wins.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Host":
                        // First throws InvalidOperationException when a recognised property
                        // carries an empty value list, and this holds for every case below.
                        Host = p.StringValues.First();
                        break;
                    case "!ProxyHost":
                        ProxyHost = p.StringValues.First();
                        break;
                    case "!ProxyUsername":
                        ProxyUsername = p.StringValues.First();
                        break;
                    case "!ProxyPwd":
                        ProxyPassword = p.StringValues.First();
                        break;
                    case "!ProxyExclusion":
                        ProxyExcludedHosts = p.StringValues.First();
                        break;
                    case "!ProxyConCmd":
                        ProxyCommand = p.StringValues.First();
                        break;
                    case "!HostPort":
                        // Numeric keys are read from IntegerValues and flags from BooleanValues,
                        // so the asset must carry each value in the matching list.
                        HostPort = p.IntegerValues.First();
                        break;
                    case "!ProxyType":
                        ProxyType = p.IntegerValues.First();
                        break;
                    case "!ProxyPort":
                        ProxyPort = p.IntegerValues.First();
                        break;
                    case "!ProxyDnsLookup":
                        ProxyDnsLookup = p.IntegerValues.First();
                        break;
                    case "!AlwaysAskForPw":
                        AlwaysAskForPassword = p.BooleanValues.First();
                        break;
                    case "!ProxyIncludeLoc":
                        ProxyIncludeLocaleHostConnection = p.BooleanValues.First();
                        break;
                }

                return true;
            });
        }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Host")]
        public string Host { get; set; } = "";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!HostPort")]
        public long HostPort { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!AlwaysAskForPw")]
        public bool AlwaysAskForPassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyType")]
        public long ProxyType { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyHost")]
        public string ProxyHost { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyPort")]
        public long ProxyPort { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyUsername")]
        public string ProxyUsername { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyPwd")]
        public string ProxyPassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyExclusion")]
        public string ProxyExcludedHosts { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyIncludeLoc")]
        public bool ProxyIncludeLocaleHostConnection { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyDnsLookup")]
        public long ProxyDnsLookup { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProxyConCmd")]
        public string ProxyCommand { get; set; }

        public override string GetEntryTypeName() => "Telnet";

        public override AssetEntry ToAsset()
        {
            // ToAsset starts from the base conversion and then overwrites its Credentials and
            // Properties, so whatever the base put in those two members is replaced.
            var assetEntry = base.ToAsset();
            assetEntry.Credentials = new AssetCredentials
                {Username = Credential.Username, Password = Credential.Password, PasswordQuality = Credential.PasswordQuality};
            // A non-empty SourceCredentialID marks the credentials as taken from another entry,
            // referenced only by ID. With Guid.Empty, Source keeps whatever AssetCredentials
            // starts with.
            if (Credential.SourceCredentialID != Guid.Empty)
            {
                assetEntry.Credentials.Source = AssetCredentialsSource.Entry;
                assetEntry.Credentials.SourceEntry =
                    new AssetEntrySummary {ID = Credential.SourceCredentialID};
            }

            // Each typed property goes out as a one-element array under the same key the
            // constructor reads. An unset string becomes an array holding a single null.
            assetEntry.Properties = new[]
            {
                new AssetProperty("!Host",
                    AssetPropertyType.String, new[] {Host}),
                new AssetProperty("!HostPort",
                    AssetPropertyType.Integer, new long[] {HostPort}),
                new AssetProperty("!AlwaysAskForPw",
                    AssetPropertyType.Boolean, new[] {AlwaysAskForPassword}),
                new AssetProperty("!ProxyType",
                    AssetPropertyType.ConnectionProxyTypeIndex, new long[] {ProxyType}),
                new AssetProperty("!ProxyHost",
                    AssetPropertyType.String, new[] {ProxyHost}),
                new AssetProperty("!ProxyPort",
                    AssetPropertyType.RatioNumber, new long[] {ProxyPort}),
                new AssetProperty("!ProxyUsername",
                    AssetPropertyType.String, new[] {ProxyUsername}),
                new AssetProperty("!ProxyPwd",
                    AssetPropertyType.Password, new[] {ProxyPassword}),
                new AssetProperty("!ProxyExclusion",
                    AssetPropertyType.String, new[] {ProxyExcludedHosts}),
                new AssetProperty("!ProxyIncludeLoc",
                    AssetPropertyType.Boolean, new[] {ProxyIncludeLocaleHostConnection}),
                new AssetProperty("!ProxyDnsLookup",
                    AssetPropertyType.ConnectionProxyDnsResolutionIndex, new long[] {ProxyDnsLookup}),
                new AssetProperty("!ProxyConCmd",
                    AssetPropertyType.String, new[] {ProxyCommand})
            };
            return assetEntry;
        }

        public override string UpdateDescription()
        {
            // Port 23 and port 0 are left out of the description. For example, Host "srv" with
            // port 2323 gives "srv:2323", and with port 23 gives "srv". The result is stored in
            // Description and also returned.
            return Description = Host + (HostPort != 23L && HostPort != 0 ? $":{HostPort}" : "");
        }

        /// <summary>
        /// Encryption covers only Credential, and Decrypt below reverses it with the same instance.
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
