/*
 * Maps a membership record between the typed MembershipEntry and the generic AssetEntry property
 * list. The AssetEntry constructor reads the membership text and expiration date by property key.
 * ToAsset writes them back under the same keys, and UpdateDescription copies the membership text
 * into Description.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Daldevel.Hub.Interoperability.Attributes;
using System.Linq;
using Daldevel.Hub.Interoperability.Common;
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
	[EntryDefinitionKey(EntryDefinitionKey = "!Membership")]
	public class MembershipEntry : HubEntry
	{
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Membership")]
		public string Membership { get; set; } = "";
		
		public MembershipEntry()
		{
			// Takes the entry key from the class's own EntryDefinitionKey attribute, so a new
			// entry carries "!Membership" without the literal being repeated here.
			EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
		}

		public MembershipEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
		{
		}

		public MembershipEntry(AssetEntry assetEntry) : base(assetEntry)
		{
			// The lambda always returns true, so All visits every property. Unknown keys are
			// skipped, a repeated key keeps its last value, and First throws if a matched property
			// holds no values.
			assetEntry.Properties.All(p =>
			{
				switch (p.PropertyDefinitionKey)
				{
					case "!Membership":
						Membership = p.StringValues.First();
						break;
					case "!ExpirationDate":
						ExpirationDate = p.DateValues.First();
						break;
				}

				return true;
			});
		}
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!ExpirationDate")]
		public DateTime ExpirationDate { get; set; }

		public override string GetEntryTypeName() => "Membership";

		public override AssetEntry ToAsset()
		{
			var result = base.ToAsset();
			
			var properties = new List<AssetProperty>
			{
				new AssetProperty("!Membership", AssetPropertyType.RequireOneValue | AssetPropertyType.String, Membership)
			};
			
			// An unset ExpirationDate equals DateTime.MinValue, so an entry with no date emits no
			// "!ExpirationDate" property at all.
			if (ExpirationDate != DateTime.MinValue)
			{
				properties.Add(new AssetProperty("!ExpirationDate", AssetPropertyType.Date, ExpirationDate));
			}
			
			result.Properties = properties.ToArray();

			return result;
		}

		public override string UpdateDescription()
		{
			return Description = Membership;
		}
	}
}
