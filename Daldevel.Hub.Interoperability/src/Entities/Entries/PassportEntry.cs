/*
 * Converts a passport record to and from the generic AssetEntry property list. The AssetEntry
 * constructor fills the names, gender, number, country and expiration date by property key.
 * ToAsset emits the same keys with the number flagged Masked, and UpdateDescription builds a
 * partly starred preview of the number for Description.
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
	[EntryDefinitionKey(EntryDefinitionKey = "!Passport")]
	public class PassportEntry : HubEntry
	{
		[PropertyDefinitionKey(PropertyDefinitionKey = "!PassportNumber")]
		public string PassportNumber { get; set; } = "";

		/// <summary>
		/// Defaults to "US". Initializers run before the base constructor, so an asset without a
		/// "!Country" property keeps this value.
		/// </summary>
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Country")]
		public string Country { get; set; } = "US";
		
		public PassportEntry()
		{
			EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
		}

		public PassportEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
		{
		}

		public PassportEntry(AssetEntry assetEntry) : base(assetEntry)
		{
			// Every branch returns true, so all properties are read. Keys absent from the asset
			// leave their defaults: null names, zero gender and an empty number. A matched
			// property with an empty value list makes First throw.
			assetEntry.Properties.All(p =>
			{
				switch (p.PropertyDefinitionKey)
				{
					case "!FirstName":
						FirstName = p.StringValues.First();
						break;
					case "!MiddleName":
						MiddleName = p.StringValues.First();
						break;
					case "!LastName":
						LastName = p.StringValues.First();
						break;
					case "!Gender":
						Gender = p.IntegerValues.First();
						break;
					case "!ExpirationDate":
						ExpirationDate = p.DateValues.First();
						break;
					case "!PassportNumber":
						PassportNumber = p.StringValues.First();
						break;
					case "!Country":
						Country = p.StringValues.First();
						break;
				}

				return true;
			});
		}
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!FirstName")]
		public string FirstName { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!MiddleName")]
		public string MiddleName { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!LastName")]
		public string LastName { get; set; }

		/// <summary>
		/// Held as a long to match the IntegerValues read in the constructor and the Integer type
		/// written in ToAsset.
		/// </summary>
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Gender")]
		public long Gender { get; set; }
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!ExpirationDate")]
		public DateTime ExpirationDate { get; set; }

		public override string GetEntryTypeName() => "Passport";

		public override AssetEntry ToAsset()
		{
			var result = base.ToAsset();

			var properties = new List<AssetProperty>
			{
				new AssetProperty("!FirstName", AssetPropertyType.RequireOneValue | AssetPropertyType.String, FirstName),
				new AssetProperty("!MiddleName", AssetPropertyType.RequireOneValue | AssetPropertyType.String, MiddleName),
				new AssetProperty("!LastName", AssetPropertyType.RequireOneValue | AssetPropertyType.String, LastName),
				new AssetProperty("!Gender", AssetPropertyType.RequireOneValue | AssetPropertyType.Integer, Gender),
				new AssetProperty("!PassportNumber", AssetPropertyType.RequireOneValue | AssetPropertyType.String | AssetPropertyType.Masked, PassportNumber),
				new AssetProperty("!Country", AssetPropertyType.RequireOneValue | AssetPropertyType.String, Country),
			};
			
			// An unset date equals DateTime.MinValue and is left out rather than sent as a value.
			if (ExpirationDate != DateTime.MinValue)
			{
				properties.Add(new AssetProperty("!ExpirationDate", AssetPropertyType.Date, ExpirationDate));
			}
			
			result.Properties = properties.ToArray();

			return result;
		}

		public override string UpdateDescription()
		{
			if (string.IsNullOrEmpty(PassportNumber))
			{
				// An empty or null number gives an empty Description instead of a row of stars.
				return Description = "";
			}

			// A number longer than four characters has its first four replaced, so "AB1234567"
			// gives "****34567". A shorter one becomes all stars, so "123" gives "***".
			return Description = PassportNumber.Length > 4 ? "****" + PassportNumber.Substring(4) : new string('*', PassportNumber.Length);
		}
	}
}
