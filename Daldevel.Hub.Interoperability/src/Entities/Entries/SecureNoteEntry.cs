/*
 * Maps a secure note between SecureNoteEntry and the generic AssetEntry property list. The note
 * text and a StartHidden flag are read by key from the asset, and ToAsset writes them back with
 * the text flagged Masked.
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
	[EntryDefinitionKey(EntryDefinitionKey = "!Note")]
	public class SecureNoteEntry : HubEntry
	{
		public SecureNoteEntry()
		{
			// The "!Note" entry key comes from the class attribute and is the same string used as
			// the note's property key.
			EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
		}

		public SecureNoteEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
		{
		}

		public SecureNoteEntry(AssetEntry assetEntry) : base(assetEntry)
		{
			// Reads every property. An asset without "!Note" leaves Note null and StartHidden
			// false, and First throws on a matched key with no values.
			assetEntry.Properties.All(p =>
			{
				switch (p.PropertyDefinitionKey)
				{
					case "!Note":
						Note = p.StringValues.First();
						break;
					case "!StartHidden":
						StartHidden = p.BooleanValues.First();
						break;
				}

				return true;
			});
		}
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Note")]
		public string Note { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!StartHidden")]
		public bool StartHidden { get; set; }

		public override string GetEntryTypeName() => "Secure Note";

		public override AssetEntry ToAsset()
		{
			var result = base.ToAsset();

			// Both properties are written on every call, so a false StartHidden is still sent
			// explicitly.
			var properties = new List<AssetProperty>
			{
				new AssetProperty("!Note", AssetPropertyType.RequireOneValue | AssetPropertyType.String | AssetPropertyType.Masked, Note),
				new AssetProperty("!StartHidden", AssetPropertyType.RequireOneValue | AssetPropertyType.Boolean, StartHidden),
			};
			
			result.Properties = properties.ToArray();

			return result;
		}
	}
}
