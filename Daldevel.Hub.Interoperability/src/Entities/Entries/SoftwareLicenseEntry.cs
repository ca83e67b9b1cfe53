/*
 * Converts a software license entry between typed properties and the AssetEntry property list,
 * keyed by definition strings. The AssetEntry constructor reads each recognised key into its
 * property, and ToAsset writes all fifteen back with their matching value types, so the key
 * strings in both places must agree. UpdateDescription uses the version as the display text.
 */
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Instances;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    /// <summary>
    /// The parameterless constructor reads this key back through reflection, so the attribute must
    /// stay on the class.
    /// </summary>
    [EntryDefinitionKey(EntryDefinitionKey = "!SoftwareLicense")]
    public class SoftwareLicenseEntry : HubEntry
    {
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Software")]
        public string Software { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Version")]
        public string Version { get; set; } = "";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Build")]
        public string Build { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!LicensedTo")]
        public string LicensedTo { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!LicenseCount")]
        public long LicenseCount { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Licenses")]
        public string Licenses { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!AssociatedEmail")]
        public string AssociatedEmail { get; set; }

        /// <summary>
        /// DateTime cannot be null, so an unset date holds DateTime.MinValue, and ToAsset writes
        /// that value out.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!PurchaseDate")]
        public DateTime PurchaseDate { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!RenewalDate")]
        public DateTime RenewalDate { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Language")]
        public string Language { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Manufacturer")]
        public string Manufacturer { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Supplier")]
        public string Supplier { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!Subscription")]
        public bool Subscription { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!AutoRenewal")]
        public bool AutoRenewal { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!DownloadUrl")]
        public string DownloadUrl { get; set; }

        public SoftwareLicenseEntry() : base()
        {
            // GetCustomAttribute returns null when the attribute is missing, and this line would
            // then throw.
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }

        /// <summary>
        /// Only the base summary data is loaded; every license property keeps its default.
        /// </summary>
        public SoftwareLicenseEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {

        }

        public SoftwareLicenseEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // All serves as a loop: the lambda always returns true, so every property is visited.
            // Unknown keys are ignored, a repeated key overwrites the earlier value, and First()
            // throws on a matched property with no values.
            assetEntry.Properties.All((AssetProperty p) =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!Software": Software = p.StringValues.First(); break;
                    case "!Version": Version = p.StringValues.First(); break;
                    case "!Build": Build = p.StringValues.First(); break;
                    case "!LicensedTo": LicensedTo = p.StringValues.First(); break;
                    // IntegerValues holds longs, which matches the long LicenseCount.
                    case "!LicenseCount": LicenseCount = p.IntegerValues.First(); break;
                    case "!Licenses": Licenses = p.StringValues.First(); break;
                    case "!AssociatedEmail": AssociatedEmail = p.StringValues.First(); break;
                    // Dates come from DateValues; a matched property with no date makes First()
                    // throw.
                    case "!PurchaseDate": PurchaseDate = p.DateValues.First(); break;
                    case "!RenewalDate": RenewalDate = p.DateValues.First(); break;
                    case "!Language": Language = p.StringValues.First(); break;
                    case "!Manufacturer": Manufacturer = p.StringValues.First(); break;
                    case "!Supplier": Supplier = p.StringValues.First(); break;
                    case "!Subscription": Subscription = p.BooleanValues.First(); break;
                    case "!AutoRenewal": AutoRenewal = p.BooleanValues.First(); break;
                    case "!DownloadUrl": DownloadUrl = p.StringValues.First(); break;
                }
                return true;
            });
        }

        public override string GetEntryTypeName()
        {
            return "Software License";
        }

        public override AssetEntry ToAsset()
        {
            // base.ToAsset fills the common fields. No credentials are set here, unlike the SSH
            // entry.
            var asset = base.ToAsset();

            var properties = new List<AssetProperty>();
            // Every property is written even when unset, so a null string becomes a one-element
            // array holding null.
            properties.Add(new AssetProperty("!Software", AssetPropertyType.String, new string[] { Software }));
            properties.Add(new AssetProperty("!Version", AssetPropertyType.String, new string[] { Version }));
            properties.Add(new AssetProperty("!Build", AssetPropertyType.String, new string[] { Build }));
            properties.Add(new AssetProperty("!LicensedTo", AssetPropertyType.String, new string[] { LicensedTo }));
            properties.Add(new AssetProperty("!LicenseCount", AssetPropertyType.Integer, new long[] { LicenseCount }));
            properties.Add(new AssetProperty("!Licenses", AssetPropertyType.String, new string[] { Licenses }));
            properties.Add(new AssetProperty("!AssociatedEmail", AssetPropertyType.String, new string[] { AssociatedEmail }));
            properties.Add(new AssetProperty("!PurchaseDate", AssetPropertyType.Date, new DateTime[] { PurchaseDate }));
            properties.Add(new AssetProperty("!RenewalDate", AssetPropertyType.Date, new DateTime[] { RenewalDate }));
            properties.Add(new AssetProperty("!Language", AssetPropertyType.String, new string[] { Language }));
            properties.Add(new AssetProperty("!Manufacturer", AssetPropertyType.String, new string[] { Manufacturer }));
            properties.Add(new AssetProperty("!Supplier", AssetPropertyType.String, new string[] { Supplier }));
            properties.Add(new AssetProperty("!Subscription", AssetPropertyType.Boolean, new bool[] { Subscription }));
            properties.Add(new AssetProperty("!AutoRenewal", AssetPropertyType.Boolean, new bool[] { AutoRenewal }));
            properties.Add(new AssetProperty("!DownloadUrl", AssetPropertyType.String, new string[] { DownloadUrl }));

            // Assigning here replaces any Properties array that base.ToAsset produced.
            asset.Properties = properties.ToArray();

            return asset;
        }

        public override string UpdateDescription()
        {
            // Sets Description as well as returning it, so the displayed text is always the
            // current Version.
            return Description = Version;
        }
    }
}
