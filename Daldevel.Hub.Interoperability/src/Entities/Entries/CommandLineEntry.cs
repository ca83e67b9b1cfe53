/*
 * Represents a command to run on a host, along with the credential used for it, and converts it to
 * and from the hub's AssetEntry form. The AssetEntry constructor maps each stored key to a
 * property through an explicit switch. ToAsset copies the credential into AssetCredentials and
 * rebuilds the property array. Encrypt and Decrypt act only on the credential, not on the command
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    /// <summary>
    /// Command Line entry
    /// </summary>
    [EntryDefinitionKey(EntryDefinitionKey = "!CommandLine")]
    public class CommandLineEntry : HubEntry
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CommandLineEntry() : base()
        {
            // The definition key, "!CommandLine", comes from the class attribute. A type without
            // that attribute would make the lookup return null and throw here.
            this.EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }

        /// <summary>
        /// Constructor with AssetEntrySummary
        /// </summary>
        /// <param name="assetEntrySummary"></param>
        public CommandLineEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {
        }

        /// <summary>
        /// Constructor with AssetEntry
        /// </summary>
        /// <param name="assetEntry"></param>
        public CommandLineEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // This file uses an explicit switch instead of the name-based reflection used by the
            // other entries. Two keys, "!UseDefaultWD" and "!WorkingDirec", do not match their
            // property names once the '!' is removed, and two values are not strings.
            assetEntry.Properties.All((p) =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Host": this.Host = p.StringValues.First(); break;
                    case "!Run": this.Run = p.StringValues.First(); break;
                    // The boolean is read from BooleanValues rather than StringValues. First
                    // throws if that array is empty.
                    case "!UseDefaultWD": this.UseDefaultWorkingDirectory = p.BooleanValues.First(); break;
                    case "!WorkingDirec": this.WorkingDirectory = p.StringValues.First(); break;
                    case "!ProcessName": this.ProcessName = p.StringValues.First(); break;
                    // The wait time is read from IntegerValues and stored in a long property. It
                    // is written back with the Number type in ToAsset.
                    case "!EmbeddedWait": this.EmbeddedWaitTime = p.IntegerValues.First(); break;
                    // Unknown keys are skipped so that later properties are still assigned.
                    default: break;
                }
                return true;
            });
        }
        
        /// <summary>
        /// Entry Property : Host
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Host")]
        public string Host { get; set; } = "";

        /// <summary>
        /// Entry Property : Run
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Run")]
        public string Run { get; set; }

        /// <summary>
        /// Entry Property : UseDefaultWorkingDirectory
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!UseDefaultWD")]
        public bool UseDefaultWorkingDirectory { get; set; }

        /// <summary>
        /// Entry Property : WorkingDirectory
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!WorkingDirec")]
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Entry Property : ProcessName
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!ProcessName")]
        public string ProcessName { get; set; }

        /// <summary>
        /// Entry Property : EmbeddedWaitTime
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!EmbeddedWait")]
        public long EmbeddedWaitTime { get; set; }

        public override string GetEntryTypeName() => "Command Line";
        
        public override AssetEntry ToAsset()
        {
            var result = base.ToAsset();

            // Credential must be non-null here, because each field is read from it directly.
            // Username, password, domain and password quality are copied as they are, with no
            // encryption applied in this method.
            result.Credentials = new AssetCredentials
            {
                Username = this.Credential.Username,
                Password = this.Credential.Password,
                Domain = this.Credential.Domain,
                PasswordQuality = this.Credential.PasswordQuality
            };

            // A non-empty SourceCredentialID marks the credential as coming from another entry.
            // The referenced entry is sent as a summary that carries only its ID. With Guid.Empty,
            // the credential source is left as constructed.
            if (this.Credential.SourceCredentialID != Guid.Empty)
            {
                result.Credentials.Source = AssetCredentialsSource.External;
                AssetEntrySummary summary = new AssetEntrySummary()
                {
                    ID = this.Credential.SourceCredentialID
                };
                result.Credentials.SourceEntry = summary;
            }

            // The keys and types here mirror the constructor's switch: Boolean for UseDefaultWD
            // and Number for EmbeddedWait, so a round trip reads them from the right value arrays.
            result.Properties = new List<AssetProperty>()
            {
                new AssetProperty("!Host", AssetPropertyType.String, this.Host),
                new AssetProperty("!Run", AssetPropertyType.String, this.Run),
                new AssetProperty("!UseDefaultWD", AssetPropertyType.Boolean, this.UseDefaultWorkingDirectory),
                new AssetProperty("!WorkingDirec", AssetPropertyType.String, this.WorkingDirectory),
                new AssetProperty("!ProcessName", AssetPropertyType.String, this.ProcessName),
                new AssetProperty("!EmbeddedWait", AssetPropertyType.Number, this.EmbeddedWaitTime)
            }.ToArray();

            return result;
        }

        public override string UpdateDescription()
        {
            return this.Description = this.Host;
        }

        /// <summary>
        /// Only the credential is encrypted, using the given instance. The host, command and
        /// directory properties are left as they are.
        /// </summary>
        public override void Encrypt(HubInstance instance)
        {
            this.Credential.Encrypt(instance);
        }
        public override void Decrypt(HubInstance instance)
        {
            this.Credential.Decrypt(instance);
        }
    }
}
