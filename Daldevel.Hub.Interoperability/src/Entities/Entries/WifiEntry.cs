/*
 * Converts a wireless router entry between typed properties and the generic AssetEntry. The
 * AssetEntry constructor fills up to nine properties from their keys, ToAsset writes the same nine
 * back, and the description is the network name. It writes no credentials and has no Encrypt or
 * Decrypt override. Its three passwords are carried as Password-typed properties.
 */
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using System;
using System.Linq;
using System.Reflection;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    [EntryDefinitionKey(EntryDefinitionKey = "!Wifi")]
    public class WifiEntry : HubEntry
    {
        public WifiEntry()
        : base()
        {
            // The key comes from the class attribute, which must stay in place or this line
            // throws.
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>()
              .EntryDefinitionKey;
        }

        /// <summary>
        /// Only the base constructor runs here. NetworkName stays empty and the other strings stay
        /// null.
        /// </summary>
        public WifiEntry(AssetEntrySummary assetEntrySummary)
        : base(assetEntrySummary)
        {
        }

        public WifiEntry(AssetEntry assetEntry)
        : base(assetEntry)
        {
            // The predicate always returns true, so All walks every property. A repeated key keeps
            // the last value, and an empty value list makes First throw.
            assetEntry.Properties.All(p =>
            {
                switch (p.PropertyDefinitionKey)
                {
                    case "!StationName":
                        StationName = p.StringValues.First();
                        break;
                    case "!WSecurity":
                        // This is the only numeric key and is read from IntegerValues; all the
                        // others come from StringValues.
                        WirelessSecurity = p.IntegerValues.First();
                        break;
                    case "!StationPwd":
                        StationPassword = p.StringValues.First();
                        break;
                    case "!WPwd":
                        WirelessNetworkPassword = p.StringValues.First();
                        break;
                    case "!IPAddress":
                        IPAddress = p.StringValues.First();
                        break;
                    case "!APwd":
                        AttachStoragePassword = p.StringValues.First();
                        break;
                    case "!AirportID":
                        AirportID = p.StringValues.First();
                        break;
                    case "!Network":
                        NetworkName = p.StringValues.First();
                        break;
                    case "!SupportPhone":
                        SupportPhone = p.StringValues.First();
                        break;
                }

                return true;
            });
        }

        /// <summary>
        /// This is the only property initialised to an empty string, which keeps UpdateDescription
        /// from yielding null when no "!Network" key was read.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!Network")]
        public string NetworkName { get; set; } = "";

        [PropertyDefinitionKey(PropertyDefinitionKey = "!StationName")]
        public string StationName { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!WSecurity")]
        public long WirelessSecurity { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!StationPwd")]
        public string StationPassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!WPwd")]
        public string WirelessNetworkPassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!IPAddress")]
        public string IPAddress { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!APwd")]
        public string AttachStoragePassword { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!AirportID")]
        public string AirportID { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!SupportPhone")]
        public string SupportPhone { get; set; }

        public override string GetEntryTypeName() => "Wireless Router";

        public override AssetEntry ToAsset()
        {
            var assetEntry = base.ToAsset();
            // The base result's Properties are replaced by this list. Its order differs from the
            // constructor's switch, but the constructor looks values up by key, so order does not
            // matter when reading them back.
            assetEntry.Properties = new[]
            {
                new AssetProperty("!StationName",
                    AssetPropertyType.String, new[] {StationName}),
                new AssetProperty("!WSecurity",
                    AssetPropertyType.RatioNumber, new long[] {WirelessSecurity}),
                new AssetProperty("!StationPwd",
                    AssetPropertyType.Password, new[] {StationPassword}),
                new AssetProperty("!WPwd",
                    AssetPropertyType.Password, new[] {WirelessNetworkPassword}),
                new AssetProperty("!IPAddress",
                    AssetPropertyType.String, new[] {IPAddress}),
                new AssetProperty("!APwd",
                    AssetPropertyType.Password, new[] {AttachStoragePassword}),
                new AssetProperty("!AirportID",
                    AssetPropertyType.String, new[] {AirportID}),
                new AssetProperty("!SupportPhone",
                    AssetPropertyType.String, new[] {SupportPhone}),
                new AssetProperty("!Network",
                    AssetPropertyType.String, new[] {NetworkName})
            };
            return assetEntry;
        }

        public override string UpdateDescription()
        {
            // The network name is stored in Description and returned. The other fields play no
            // part in the description.
            return Description = NetworkName;
        }
    }
}
