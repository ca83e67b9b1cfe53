/*
 * Keeps the authentication token cache stored in the keychain as one JSON string under a single
 * service and account pair. The constructor loads the stored entries at once. Each cache change
 * reported through HandleCacheChanged writes the whole dictionary back. Both loading and saving
 * run through the base class's ExecuteLocked. A custom contract resolver lets AuthenticationResult
 * properties with non-public setters survive the round trip.
 */
using Daldevel.ADAL;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using Newtonsoft.Json;

namespace Client
{
	public class KeychainTokenCache: TokenCache
	{
		readonly string _serviceName;
		readonly string _accountName;

		public KeychainTokenCache(string serviceName, string accountName)
		{
			_serviceName = serviceName;
			_accountName = accountName;
			Load();
		}

		static readonly JsonSerializerSettings s_jsonSerializerSettings = new JsonSerializerSettings() { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, ContractResolver = new PrivateResolver() };
        
		class PrivateResolver : DefaultContractResolver {
			public PrivateResolver() : base() {}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var prop = base.CreateProperty(member, memberSerialization);
				// A property the default resolver marks read-only becomes writable only when it
				// has a non-public setter, so a getter-only property still stays unwritten on
				// deserialization.
				if (!prop.Writable)
				{
					var property = member as PropertyInfo;
					var hasPrivateSetter = property?.GetSetMethod(true) != null;
					prop.Writable = hasPrivateSetter;
				}
				return prop;
			}
		}
        
		public void Load()
		{
			ExecuteLocked(() => Entries = DeserializeEntries(KeychainManager.LoadStringFromKeychain(_serviceName, _accountName)));
		}

		public void Save()
		{
			var success = ExecuteLocked(() => KeychainManager.SaveStringToKeychain(_serviceName, _accountName, SerializeEntries(Entries)));
		}

		protected override void HandleCacheChanged()
		{
			base.HandleCacheChanged();
			// Saving after the base handler runs persists the state that the change produced.
			Save();
		}

		private static Dictionary<string, AuthenticationResult> DeserializeEntries(string s)
		{
			// A missing or empty keychain entry gives an empty cache rather than null.
			if (string.IsNullOrEmpty(s))
			{
				return new Dictionary<string, AuthenticationResult>();
			}
            
			// Corrupt or incompatible JSON is thrown away and the cache starts empty, so callers
			// never see a parse failure.
			try
			{
                return JsonConvert.DeserializeObject<Dictionary<string, AuthenticationResult>>(s, s_jsonSerializerSettings);
			}
			catch 
			{
				return new Dictionary<string, AuthenticationResult>();
			}
		}

		static string SerializeEntries(Dictionary<string, AuthenticationResult> entries)
		{
			// A null dictionary is stored as an empty string, which DeserializeEntries later reads
			// back as an empty cache.
			if (entries == null)
			{
				return string.Empty;
			}
			try
			{
				return JsonConvert.SerializeObject(entries, s_jsonSerializerSettings);
			}
			catch 
			{
				return string.Empty;
			}
		}
	}
}
