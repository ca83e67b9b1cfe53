/*
 * Maps a single masked identification number between SINEntry and the generic AssetEntry property
 * list. UpdateDescription builds a starred preview of that number for Description.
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
	[EntryDefinitionKey(EntryDefinitionKey = "!SIN")]
	public class SINEntry : HubEntry
	{
		/// <summary>
		/// Starts as "", so an asset without "!SIN" leads UpdateDescription to return an empty
		/// Description.
		/// </summary>
		[PropertyDefinitionKey(PropertyDefinitionKey = "!SIN")]
		public string SIN { get; set; } = "";
		
		public SINEntry()
		{
			EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
		}

		public SINEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
		{
		}

		public SINEntry(AssetEntry assetEntry) : base(assetEntry)
		{
			// Every property returns true, so All() reads the whole list and finds "!SIN"
			// wherever it sits.
			assetEntry.Properties.All(p =>
			{
				// Only "!SIN" is taken. First throws if its value list is empty, and a repeated
				// key keeps the last value read.
				if (p.PropertyDefinitionKey == "!SIN")
				{
					SIN = p.StringValues.First();
				}
				else
				{
					return true;
				}

				return true;
			});
		}

		public override string GetEntryTypeName()
		{
			return "Social Security Number";
		}

		public override AssetEntry ToAsset()
		{
			var result = base.ToAsset();

			var properties = new List<AssetProperty>
			{
				new AssetProperty("!SIN", AssetPropertyType.RequireOneValue | AssetPropertyType.String | AssetPropertyType.Masked, SIN),
			};
			
			result.Properties = properties.ToArray();

			return result;
		}

		public override string UpdateDescription()
		{
			if (string.IsNullOrEmpty(SIN))
			{
				return Description = "";
			}

			// Keeps the characters from index 6 on, so "123456789" gives "***-***-789". Six or
			// fewer characters become all stars, so "12345" gives "*****".
			return Description = SIN.Length > 6 ? "***-***-" + SIN.Substring(6) : new string('*', SIN.Length);
		}
	}
}
