/*
 * Holds bank account details as ten string properties and converts them to and from the hub's
 * AssetEntry form. Reading goes through reflection: each stored property key, with its leading '!'
 * trimmed, names the property to set. ToAsset writes the same keys back, so an entry read and
 * written again keeps its values. Description is derived from the bank name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    /// <summary>
    /// Bank Account entry
    /// </summary>
    [EntryDefinitionKey(EntryDefinitionKey = "!BankInformation")]
    public class BankAccountEntry : HubEntry
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public BankAccountEntry()
        {
            // The definition key, "!BankInformation", comes from the class attribute so it is
            // declared in one place. The lookup returns null, and this line throws, if the
            // attribute is absent.
            this.EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }

        /// <summary>
        /// Constructor with AssetEntrySummary
        /// </summary>
        /// <param name="assetEntrySummary"></param>
        public BankAccountEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {
        }

        /// <summary>
        /// Constructor with AssetEntry
        /// </summary>
        /// <param name="assetEntry"></param>
        public BankAccountEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            var typeInfo = typeof(BankAccountEntry);
            // Each property key loses its leading '!', so "!RoutingNumber" sets RoutingNumber.
            // Unknown keys find no property and are skipped through the null-conditional call.
            // Every property here is a string, so assigning the first string value fits. First
            // throws if a property carries no string values.
            assetEntry.Properties.All((p) => { typeInfo.GetProperty(p.PropertyDefinitionKey.TrimStart('!'))?.SetValue(this, p?.StringValues.First()); return true; });
        }


        /// <summary>
        /// Bank Name
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!BankName")]
        public string BankName { get; set; } = "";
        
        /// <summary>
        /// Branch
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!BankBranch")]
        public string BankBranch { get; set; }
        
        /// <summary>
        /// AccountType
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!AccountType")]
        public string AccountType { get; set; }
        
        /// <summary>
        /// Account Owner
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!AccountOwner")]
        public string AccountOwner { get; set; }
        
        /// <summary>
        /// Routing Number
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!RoutingNumber")]
        public string RoutingNumber { get; set; }

        /// <summary>
        /// PIN
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!PIN")]
        public string PIN { get; set; }
        
        /// <summary>
        /// SWIFT
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SWIFT")]
        public string SWIFT { get; set; }

        /// <summary>
        /// Phone
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Phone")]
        public string Phone { get; set; }
       
        /// <summary>
        /// Bank Address
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Address")]
        public string Address { get; set; }
        
        /// <summary>
        /// Contact
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Contact")]
        public string Contact { get; set; }

        public override string GetEntryTypeName()
        {
            return "Bank Account";
        }
        
        public override AssetEntry ToAsset()
        {
            var result = base.ToAsset();
            
            // The keys written here match the keys the AssetEntry constructor reads back, so a
            // round trip restores every field. PIN is the only value typed SensitiveString; the
            // other nine are plain strings. Null fields are passed through as they are.
            result.Properties = new List<AssetProperty>()
            {
                new AssetProperty("!BankName", AssetPropertyType.String, this.BankName),
                new AssetProperty("!BankBranch", AssetPropertyType.String, this.BankBranch),
                new AssetProperty("!AccountType", AssetPropertyType.String, this.AccountType),
                new AssetProperty("!AccountOwner", AssetPropertyType.String, this.AccountOwner),
                new AssetProperty("!RoutingNumber", AssetPropertyType.String, this.RoutingNumber),
                new AssetProperty("!PIN", AssetPropertyType.SensitiveString, this.PIN),
                new AssetProperty("!SWIFT", AssetPropertyType.String, this.SWIFT),
                new AssetProperty("!Phone", AssetPropertyType.String, this.Phone),
                new AssetProperty("!Address", AssetPropertyType.String, this.Address),
                new AssetProperty("!Contact", AssetPropertyType.String, this.Contact),
            }.ToArray();

            return result;
        }

        public override string UpdateDescription()
        {
            // Only BankName feeds the description. It defaults to an empty string, so an untouched
            // entry gets an empty description rather than null, unless BankName is later set to
            // null.
            return this.Description = this.BankName;
        }
    }
}
