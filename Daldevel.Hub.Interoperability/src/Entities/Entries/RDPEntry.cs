/*
 * Maps a remote desktop connection between RDPEntry and the generic AssetEntry. The AssetEntry
 * constructor reads the host, port, connection type, Azure role and instance, admin mode and
 * network level authentication by key. ToAsset writes them back with a credentials block copied
 * from the inherited Credential, and Encrypt and Decrypt pass the HubInstance on to that
 * Credential. UpdateDescription shows the host, adding the port only when it is neither 3389 nor
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Daldevel.Hub.Interoperability.Attributes;
using System.Linq;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
	[EntryDefinitionKey(EntryDefinitionKey = "!RDPConnection")]
	public class RDPEntry : HubEntry
	{
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Hostname")]
		public string HostName { get; set; } = "";
		
		public RDPEntry()
		{
			EntryDefinitionKey = GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
		}

		public RDPEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
		{
		}

		public RDPEntry(AssetEntry assetEntry) : base(assetEntry)
		{
			// All with an always-true lambda walks every property. Integer keys are read from
			// IntegerValues and flags from BooleanValues. Keys missing from the asset leave zero,
			// false or null, and First throws on a matched key with no values.
			assetEntry.Properties.All(p =>
			{
				switch (p.PropertyDefinitionKey)
				{
					case "!Hostname":
						HostName = p.StringValues.First();
						break;
					case "!Port":
						Port = p.IntegerValues.First();
						break;
					case "!RdpType":
						RDPType = p.IntegerValues.First();
						break;
					case "!AzureRoleName":
						AzureRoleName = p.StringValues.First();
						break;
					case "!AzureInstID":
						AzureInstanceID = p.IntegerValues.First();
						break;
					case "!AdminMode":
						AdminMode = p.BooleanValues.First();
						break;
					case "!NwLvlAuth":
						EnableNetworkLevelAuthentication = p.BooleanValues.First();
						break;
				}

				return true;
			});

		}
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!Port")]
		public long Port { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!RdpType")]
		public long RDPType { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!AzureRoleName")]
		public string AzureRoleName { get; set; }
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!AzureInstID")]
		public long AzureInstanceID { get; set; }

		[PropertyDefinitionKey(PropertyDefinitionKey = "!AdminMode")]
		public bool AdminMode { get; set; }
		
		[PropertyDefinitionKey(PropertyDefinitionKey = "!NwLvlAuth")]
		public bool EnableNetworkLevelAuthentication { get; set; }

		public override string GetEntryTypeName() => "Microsoft Remote Desktop";

		public override AssetEntry ToAsset()
		{
			var result = base.ToAsset();

			// Copies username, password, domain and password quality field by field from
			// Credential into a fresh AssetCredentials on the result.
			result.Credentials = new AssetCredentials()
			{
				Username = Credential.Username,
				Password = Credential.Password,
				Domain = Credential.Domain,
				PasswordQuality = Credential.PasswordQuality
			};
			
			// A non-empty SourceCredentialID turns the credentials into a link. Only the ID is
			// placed in an AssetEntrySummary as SourceEntry, and the fields copied above stay set
			// as well.
			if (Credential.SourceCredentialID != Guid.Empty)
			{
				result.Credentials.Source = AssetCredentialsSource.CredentialLink;
				var sourceEntry = new AssetEntrySummary(){ID = Credential.SourceCredentialID};
				result.Credentials.SourceEntry = sourceEntry;
			}

			// Port and RdpType also carry UpdateOnKeyUp, and RdpType carries Adapt as well. The
			// rest are plain required values, and all seven are emitted on every call.
			var properties = new List<AssetProperty>
			{
				new AssetProperty("!Hostname", AssetPropertyType.RequireOneValue | AssetPropertyType.String, HostName),
				new AssetProperty("!Port", AssetPropertyType.RequireOneValue | AssetPropertyType.UpdateOnKeyUp | AssetPropertyType.Integer, Port),
				new AssetProperty("!RdpType", AssetPropertyType.RequireOneValue | AssetPropertyType.Adapt | AssetPropertyType.UpdateOnKeyUp | AssetPropertyType.Integer, RDPType),
				new AssetProperty("!AzureRoleName", AssetPropertyType.RequireOneValue | AssetPropertyType.String, AzureRoleName),
				new AssetProperty("!AzureInstID", AssetPropertyType.RequireOneValue | AssetPropertyType.Integer, AzureInstanceID),
				new AssetProperty("!AdminMode", AssetPropertyType.RequireOneValue | AssetPropertyType.Boolean, AdminMode),
				new AssetProperty("!NwLvlAuth", AssetPropertyType.RequireOneValue | AssetPropertyType.Boolean, EnableNetworkLevelAuthentication),
			};
			
			result.Properties = properties.ToArray();

			return result;
		}

		public override string UpdateDescription()
		{
			// Port 3389 and an unset port of 0 both show as the bare host: "srv" with 3389 gives
			// "srv", and with 3390 gives "srv:3390".
			return Description = HostName + (Port != 3389 && Port != 0 ? $":{Port}" : "");
		}
		
		/// <summary>
		/// Only the Credential is handed the instance here; the connection properties are left as
		/// they are.
		/// </summary>
		public override void Encrypt(HubInstance instance)
		{
			Credential.Encrypt(instance);
		}

		public override void Decrypt(HubInstance instance)
		{
			Credential.Decrypt(instance);
		}
	}
}
