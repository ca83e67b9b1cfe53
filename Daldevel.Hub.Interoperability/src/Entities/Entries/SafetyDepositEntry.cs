/*
 * Maps a safety deposit box record between SafetyDepositEntry and the generic AssetEntry property
 * list. The AssetEntry constructor reads the institution, address, phone, box number and passcode
 * as strings by key. ToAsset writes the same five keys back with box number and passcode flagged
 * Masked, and UpdateDescription shows only the institution.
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
	[EntryDefinitionKey(EntryDefinitionKey = "!SafetyDeposit")]
	public class SafetyDepositEntry : HubEntry
	{
		/// <summary>
		/// Initialized to "", so Description is empty rather than null when the asset has no
		/// "!Institution". The other strings stay null when absent.
		/// </summary>
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Institution")]
		public string Institution { get; set; } = "";
		
		public SafetyDepositEntry()
		{
			EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
		}

		public SafetyDepositEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
		{
		}

		public SafetyDepositEntry(AssetEntry assetEntry) : base(assetEntry)
		{
			// Every property is visited because the lambda always returns true. Unrecognized keys
			// are ignored, a repeated key keeps its last value, and First throws on a matched key
			// with no values.
			assetEntry.Properties.All(p =>
			{
				switch (p.PropertyDefinitionKey)
				{
					case "!Institution":
						Institution = p.StringValues.First();
						break;
					case "!Address":
						Address = p.StringValues.First();
						break;
					case "!Phone":
						Phone = p.StringValues.First();
						break;
					case "!BoxNumber":
						BoxNumber = p.StringValues.First();
						break;
					case "!Passcode":
						Passcode = p.StringValues.First();
						break;
				}

				return true;
			});
		}
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Address")]
		public string Address { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!Phone")]
		public string Phone { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!BoxNumber")]
		public string BoxNumber { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!Passcode")]
		public string Passcode { get; set; }

		public override string GetEntryTypeName() => "Safety Deposit";

		public override AssetEntry ToAsset()
		{
			var result = base.ToAsset();

			// All five properties are emitted on every call, including null values for fields that
			// were never set.
			var properties = new List<AssetProperty>
			{
				new AssetProperty("!Institution", AssetPropertyType.RequireOneValue | AssetPropertyType.String, Institution),
				new AssetProperty("!Address", AssetPropertyType.RequireOneValue | AssetPropertyType.String, Address),
				new AssetProperty("!Phone", AssetPropertyType.RequireOneValue | AssetPropertyType.String, Phone),
				new AssetProperty("!BoxNumber", AssetPropertyType.RequireOneValue | AssetPropertyType.String | AssetPropertyType.Masked, BoxNumber),
				new AssetProperty("!Passcode", AssetPropertyType.RequireOneValue | AssetPropertyType.String | AssetPropertyType.Masked, Passcode),
			};
			
			result.Properties = properties.ToArray();

			return result;
		}

		public override string UpdateDescription()
		{
			// Address, phone and the masked box number and passcode stay out of Description, which
			// carries only the institution name.
			return Description = Institution;
		}
	}
}
