using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Attributes;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    /// <summary>
    /// Represents the driver license entry type.
    /// </summary>
    [EntryDefinitionKey(EntryDefinitionKey = "!DriverLicense")]
    public class DriverLicenseEntry : HubEntry
    {
        /// <summary>
        /// The license number.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!LicenseNumber")]
        public string LicenseNumber { get; set; }

        /// <summary>
        /// Expiration Date of the license.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!ExpirationDate")]
        public DateTime ExpirationDate { get; set; }

        /// <inheritdoc />
        public override string GetEntryTypeName() {
            return "Driver License";
        }

        /// <summary>
        /// Initializes a new instance with the entry definition key of its type.
        /// </summary>
        public DriverLicenseEntry()
        {
            // Reads the key from the class's own EntryDefinitionKey attribute, so the attribute
            // and the key stored on the entry cannot drift apart; removing the attribute makes
            // this constructor throw.
            EntryDefinitionKey = this.GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }


        /// <summary>
        /// Constructs an instance from an <see ref="AssetEntrySummary"/>.
        /// </summary>
        /// <param name="assetEntrySummary"></param>
        public DriverLicenseEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {
        }

        /// <summary>
        /// Constructs an instance from an <see ref="AssetEntry"/>
        /// </summary>
        /// <remarks>Properties are mapped to their respective property definition keys.</remarks>
        /// <param name="assetEntry"></param>
        public DriverLicenseEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // All is used only to visit every property; the lambda always returns true, so no
            // property is skipped and the result is discarded.
            var e = assetEntry.Properties.All(p => {
                switch (p.PropertyDefinitionKey) {
                    case "!LicenseNumber":
                        // First throws if the property carries no string values, so an empty value
                        // array fails the whole construction.
                        this.LicenseNumber = p.StringValues.First();
                        break;
                    case "!ExpirationDate":
                        // Like the licence number, an empty date array throws here instead of
                        // leaving the default date.
                        this.ExpirationDate = p.DateValues.First();
                        break;
                }
                return true;
            });
        }


        /// <inheritdoc />
        public override AssetEntry ToAsset() {
            AssetEntry asset = base.ToAsset();
            asset.Description = Description;

            var properties = new List<AssetProperty>()
            {
                new AssetProperty("!LicenseNumber", AssetPropertyType.Sensitive, new string[] { LicenseNumber })
            };

            // DateTime.MinValue stands for "no expiration date", so that value is left out of the
            // asset rather than stored as a date.
            if (this.ExpirationDate != DateTime.MinValue) {
                properties.Add(new AssetProperty("!ExpirationDate", AssetPropertyType.DateTime, new DateTime[] { ExpirationDate }));
            }
            asset.Properties = properties.ToArray();
            return asset;
        }

        /// <inheritdoc />
        public override string UpdateDescription()
        {
            if (string.IsNullOrEmpty(LicenseNumber)) {
                // An empty or null licence number gives an empty description rather than a row of
                // asterisks.
                Description = "";
            } else {
                string n = LicenseNumber;
                // Replaces the last eight characters with asterisks; numbers of eight characters
                // or fewer are fully masked. Example: "AB123456789" becomes "ABC" minus the tail,
                // that is "AB1" followed by "********".
                Description = n.Length > 8 ? LicenseNumber.Remove(LicenseNumber.Length - 8, 8) + "********" : "********";

            }
            return Description;
        }
    }
}
