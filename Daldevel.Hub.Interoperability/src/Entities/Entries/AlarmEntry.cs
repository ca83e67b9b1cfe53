/*
 * Converts an alarm record between the hub's generic AssetEntry form and three typed string
 * properties. The AssetEntry constructor fills the properties by matching each stored key to a
 * property name. ToAsset writes them back on top of the base entry, and UpdateDescription builds
 * Description from the employee fields.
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
    /// Alarm entry
    /// </summary>
    [EntryDefinitionKey(EntryDefinitionKey = "!Alarm")]
    public class AlarmEntry : HubEntry
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AlarmEntry()
        {
            // The key is read from the class attribute, here "!Alarm". If the type carried no such
            // attribute, the lookup would return null and this line would throw.
            EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }

        /// <summary>
        /// Constructor with AssetEntrySummary
        /// </summary>
        /// <param name="assetEntrySummary"></param>
        public AlarmEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {
        }

        /// <summary>
        /// Constructor with AssetEntry
        /// </summary>
        /// <param name="assetEntry"></param>
        public AlarmEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            var typeInfo = typeof(AlarmEntry);
            // All serves only as a loop: the lambda always returns true, so every property is
            // visited. A key such as "!EmpCode" loses its leading '!' and sets the public property
            // "EmpCode". A key with no matching property is skipped by the null check. Only the
            // first string value is used, and First throws if StringValues is empty.
            assetEntry.Properties.All((p) => { typeInfo.GetProperty(p.PropertyDefinitionKey.TrimStart('!'))?.SetValue(this, p?.StringValues.First()); return true; });
        }
        
        /// <summary>
        /// Entry Property : AlarmCode
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!AlarmCode")]
        public string AlarmCode { get; set; }

        /// <summary>
        /// Entry Property : EmpName
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!EmpName")]
        public string EmpName { get; set; } = "";

        /// <summary>
        /// Entry Property : EmpCode
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!EmpCode")]
        public string EmpCode { get; set; }

        public override string GetEntryTypeName()
        {
            return "Alarm";
        }
        
        public override AssetEntry ToAsset()
        {
            var result = base.ToAsset();
            
            // This replaces the whole property array from the base. AlarmCode is the only value
            // typed SensitiveString.
            result.Properties = new List<AssetProperty>()
            {
                new AssetProperty("!AlarmCode", AssetPropertyType.SensitiveString, AlarmCode),
                new AssetProperty("!EmpName", AssetPropertyType.String, EmpName),
                new AssetProperty("!EmpCode", AssetPropertyType.String, EmpCode)
            }.ToArray();

            return result;
        }

        public override string UpdateDescription()
        {
            // For example, EmpName "Desk" with EmpCode "7" gives "Desk (7)". An empty or null
            // EmpCode gives just "Desk". The result is stored in Description and also returned.
            return Description = EmpName + (String.IsNullOrEmpty(EmpCode) ? "" : $" ({EmpCode})");
        }
    }
}
