/*
 * Exposes native string settings as ordinary string properties of NativeRdp, each tied to one
 * Settings member. Every getter and setter first turns that member's name into a key through
 * GetKeyForName and throws if the key is negative, before any native call. Getters then read
 * through GetString on the pointer that Ffi.GetSettings returns for Handle. Setters write through
 * SetString and raise OnSettingChanged with the matching Settings member only when SetString
 * returns true. Nothing is cached, so every access repeats the lookup and the settings fetch.
 */
namespace Daldevel.Rdp.Native;

public partial class NativeRdp: IDisposable
{
	/// <summary>
	/// Every property below has exactly this shape, so a change to the lookup, the error or the
	/// event here needs the same change in each of them.
	/// </summary>
	public string ContainerName
	{
		get
		{
			// nameof produces the text FreeRDP_ContainerName at compile time. Renaming the
			// Settings member changes the name passed to GetKeyForName, and if the new name yields
			// a negative key, access throws at run time rather than failing the build.
			var key = GetKeyForName(nameof(Settings.FreeRDP_ContainerName));

			// Only negative keys are rejected; zero and every positive key pass. For example, a
			// lookup result of -1 gives ToInt64() == -1, which throws with the message "key
			// FreeRDP_ContainerName not found".
			if(key.ToInt64() < 0)
			{
				// A plain Exception is thrown, so callers cannot catch this case by a narrower
				// type. The message holds only the setting name, never a value.
				throw new Exception($"key {nameof(Settings.FreeRDP_ContainerName)} not found");
			}

			// The key check runs before Ffi.GetSettings, so an unknown name throws without reading
			// Handle. Whatever GetString returns is passed back as it is, with no trimming or null
			// handling here.
			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			// The setter does its own lookup instead of sharing one with the getter, so a get
			// followed by a set performs two lookups.
			var key = GetKeyForName(nameof(Settings.FreeRDP_ContainerName));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_ContainerName)} not found");
			}
			// value goes to SetString unchanged, with no null or empty check. When SetString
			// returns false, the setter simply returns: it throws nothing and raises no event.
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				// The event argument is the Settings member, not the key or the new value, so a
				// handler that needs the value must read the property back. The ?. operator skips
				// the call when there are no subscribers.
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_ContainerName);
			}
		}
	}

	/// <summary>
	/// Keyed by FreeRDP_CorrelationId. The text is read and written whole, and this accessor checks
	/// no format.
	/// </summary>
	public string CorrelationId
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_CorrelationId));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_CorrelationId)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_CorrelationId));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_CorrelationId)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_CorrelationId);
			}
		}
	}

	/// <summary>
	/// Reading throws just as writing does when FreeRDP_CspName yields a negative key, so even a
	/// get can raise an exception.
	/// </summary>
	public string CspName
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_CspName));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_CspName)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_CspName));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_CspName)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_CspName);
			}
		}
	}

	/// <summary>
	/// Path text passes through as given; nothing here normalises it or checks that it exists
	/// before SetString.
	/// </summary>
	public string CurrentPath
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_CurrentPath));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_CurrentPath)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_CurrentPath));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_CurrentPath)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_CurrentPath);
			}
		}
	}

	/// <summary>
	/// Assigning the value Domain already holds still calls SetString, and the event fires whenever
	/// that call returns true, because nothing here compares against the old value.
	/// </summary>
	public string Domain
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_Domain));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_Domain)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_Domain));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_Domain)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_Domain);
			}
		}
	}

	/// <summary>
	/// The value is one string; any list inside it is neither split nor joined by this property.
	/// </summary>
	public string DrivesToRedirect
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_DrivesToRedirect));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_DrivesToRedirect)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_DrivesToRedirect));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_DrivesToRedirect)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_DrivesToRedirect);
			}
		}
	}

	/// <summary>
	/// Only the text is stored through SetString; this property opens no file.
	/// </summary>
	public string DumpRemoteFxFile
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_DumpRemoteFxFile));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_DumpRemoteFxFile)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_DumpRemoteFxFile));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_DumpRemoteFxFile)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_DumpRemoteFxFile);
			}
		}
	}

	/// <summary>
	/// The property name drops the FreeRDP_ prefix that the nameof lookup keeps, the same mapping
	/// every property here uses.
	/// </summary>
	public string DynamicDSTTimeZoneKeyName
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_DynamicDSTTimeZoneKeyName));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_DynamicDSTTimeZoneKeyName)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_DynamicDSTTimeZoneKeyName));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_DynamicDSTTimeZoneKeyName)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_DynamicDSTTimeZoneKeyName);
			}
		}
	}

	/// <summary>
	/// The not-found message comes from nameof, so it names FreeRDP_EndpointFedAuthToken and never
	/// contains the token text.
	/// </summary>
	public string EndpointFedAuthToken
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_EndpointFedAuthToken));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_EndpointFedAuthToken)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_EndpointFedAuthToken));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_EndpointFedAuthToken)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_EndpointFedAuthToken);
			}
		}
	}

	/// <summary>
	/// Certificate text is handed to SetString without any parsing in this accessor.
	/// </summary>
	public string GatewayAcceptedCert
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAcceptedCert));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAcceptedCert)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAcceptedCert));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAcceptedCert)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAcceptedCert);
			}
		}
	}

	/// <summary>
	/// No copy is kept in this class, so each get goes back through GetString for this key.
	/// </summary>
	public string GatewayAccessToken
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAccessToken));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAccessToken)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAccessToken));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAccessToken)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAccessToken);
			}
		}
	}

	/// <summary>
	/// The nameof text must match the Settings member exactly, including its lowercase tail,
	/// because that text is what GetKeyForName receives.
	/// </summary>
	public string GatewayAvdAadtenantid
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdAadtenantid));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdAadtenantid)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdAadtenantid));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdAadtenantid)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdAadtenantid);
			}
		}
	}

	/// <summary>
	/// The key name appears in five places: two nameof lookups, two error messages and the event
	/// argument. Changing one without the others mislabels errors or events.
	/// </summary>
	public string GatewayAvdAccessAadFormat
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdAccessAadFormat));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdAccessAadFormat)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdAccessAadFormat));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdAccessAadFormat)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdAccessAadFormat);
			}
		}
	}

	/// <summary>
	/// Format text goes to SetString as is; this setter checks no placeholders.
	/// </summary>
	public string GatewayAvdAccessTokenFormat
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdAccessTokenFormat));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdAccessTokenFormat)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdAccessTokenFormat));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdAccessTokenFormat)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdAccessTokenFormat);
			}
		}
	}

	/// <summary>
	/// Because the setter throws before SetString when the key is negative, a failed lookup never
	/// reaches SetString and never raises the event.
	/// </summary>
	public string GatewayAvdActivityhint
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdActivityhint));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdActivityhint)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdActivityhint));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdActivityhint)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdActivityhint);
			}
		}
	}

	/// <summary>
	/// After a successful write, subscribers receive Settings.FreeRDP_GatewayAvdArmpath, which lets
	/// one handler tell this setting apart from the others.
	/// </summary>
	public string GatewayAvdArmpath
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdArmpath));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdArmpath)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdArmpath));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdArmpath)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdArmpath);
			}
		}
	}

	/// <summary>
	/// An empty string goes to SetString like any other value; only SetString's return decides
	/// whether the event fires.
	/// </summary>
	public string GatewayAvdClientID
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdClientID));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdClientID)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdClientID));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdClientID)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdClientID);
			}
		}
	}

	/// <summary>
	/// The URL is not parsed or validated here and reaches SetString unchanged.
	/// </summary>
	public string GatewayAvdDiagnosticserviceurl
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdDiagnosticserviceurl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdDiagnosticserviceurl)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdDiagnosticserviceurl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdDiagnosticserviceurl)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdDiagnosticserviceurl);
			}
		}
	}

	/// <summary>
	/// The event is raised synchronously inside the setter, so handlers run before the assignment
	/// returns to the caller.
	/// </summary>
	public string GatewayAvdGeo
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdGeo));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdGeo)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdGeo));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdGeo)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdGeo);
			}
		}
	}

	/// <summary>
	/// A handler that throws propagates out of this setter after SetString has already returned
	/// true, so the written value stays in place.
	/// </summary>
	public string GatewayAvdHubdiscoverygeourl
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdHubdiscoverygeourl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdHubdiscoverygeourl)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdHubdiscoverygeourl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdHubdiscoverygeourl)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdHubdiscoverygeourl);
			}
		}
	}

	/// <summary>
	/// The getter returns whatever GetString gives for this key; no default is substituted here.
	/// </summary>
	public string GatewayAvdScope
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdScope));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdScope)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdScope));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdScope)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdScope);
			}
		}
	}

	/// <summary>
	/// Handle is read on every access and passed straight to Ffi.GetSettings; this accessor adds no
	/// check of it.
	/// </summary>
	public string GatewayAvdWvdEndpointPool
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdWvdEndpointPool));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdWvdEndpointPool)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAvdWvdEndpointPool));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAvdWvdEndpointPool)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAvdWvdEndpointPool);
			}
		}
	}

	/// <summary>
	/// The Settings member passed to the event is the same one used in nameof, so the notified
	/// setting and the looked-up key always refer to one setting.
	/// </summary>
	public string GatewayAzureActiveDirectory
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAzureActiveDirectory));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAzureActiveDirectory)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayAzureActiveDirectory));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayAzureActiveDirectory)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayAzureActiveDirectory);
			}
		}
	}

	/// <summary>
	/// Separate from Domain: it resolves its own key, FreeRDP_GatewayDomain, so setting one never
	/// raises the event for the other.
	/// </summary>
	public string GatewayDomain
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayDomain));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayDomain)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayDomain));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayDomain)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayDomain);
			}
		}
	}

	/// <summary>
	/// Host text is stored unchanged; this accessor does no port splitting or name resolution.
	/// </summary>
	public string GatewayHostname
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHostname));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHostname)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHostname));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHostname)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHostname);
			}
		}
	}

	/// <summary>
	/// A missing key reports only the name FreeRDP_GatewayHttpExtAuthBearer, never the bearer text.
	/// </summary>
	public string GatewayHttpExtAuthBearer
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpExtAuthBearer));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpExtAuthBearer)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpExtAuthBearer));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpExtAuthBearer)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHttpExtAuthBearer);
			}
		}
	}

	/// <summary>
	/// Distinct from GatewayHttpUserAgent, with its own Settings member and its own lookup; writing
	/// one does not touch the other through this code.
	/// </summary>
	public string GatewayHttpMsUserAgent
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpMsUserAgent));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpMsUserAgent)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpMsUserAgent));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpMsUserAgent)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHttpMsUserAgent);
			}
		}
	}

	/// <summary>
	/// Nothing here takes a lock, so concurrent sets of this property reach SetString in whatever
	/// order the threads arrive.
	/// </summary>
	public string GatewayHttpReferer
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpReferer));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpReferer)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpReferer));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpReferer)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHttpReferer);
			}
		}
	}

	/// <summary>
	/// Each read calls GetKeyForName, Ffi.GetSettings and GetString in that order, so a loop that
	/// reads it repeatedly repeats all three.
	/// </summary>
	public string GatewayHttpUserAgent
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpUserAgent));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpUserAgent)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayHttpUserAgent));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayHttpUserAgent)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayHttpUserAgent);
			}
		}
	}

	/// <summary>
	/// The exception carries only the name FreeRDP_GatewayPassword, and the event sends the
	/// Settings member rather than the new password.
	/// </summary>
	public string GatewayPassword
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayPassword));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayPassword)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayPassword));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayPassword)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayPassword);
			}
		}
	}

	/// <summary>
	/// The URL is treated as plain text; this property does not split it into parts.
	/// </summary>
	public string GatewayUrl
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayUrl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayUrl)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayUrl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayUrl)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayUrl);
			}
		}
	}

	/// <summary>
	/// GatewayUsername, GatewayDomain and GatewayPassword each write their own key, so setting all
	/// three raises up to three events, one for each SetString call that returns true.
	/// </summary>
	public string GatewayUsername
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayUsername));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayUsername)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_GatewayUsername));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_GatewayUsername)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GatewayUsername);
			}
		}
	}

	/// <summary>
	/// No expansion of ~ or environment variables happens here; the path text is stored and
	/// returned as is.
	/// </summary>
	public string HomePath
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_HomePath));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_HomePath)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_HomePath));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_HomePath)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_HomePath);
			}
		}
	}

	/// <summary>
	/// A null value is not replaced here; it reaches SetString, and that call's return decides
	/// whether the event fires.
	/// </summary>
	public string ImeFileName
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_ImeFileName));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_ImeFileName)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_ImeFileName));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_ImeFileName)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_ImeFileName);
			}
		}
	}

	/// <summary>
	/// Kept as a string; this accessor does not interpret its content.
	/// </summary>
	public string KerberosArmor
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosArmor));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosArmor)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosArmor));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosArmor)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosArmor);
			}
		}
	}

	/// <summary>
	/// Reading can throw, so code that reads many of these properties in turn, for example to copy
	/// settings, must handle the not-found exception on any of them.
	/// </summary>
	public string KerberosCache
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosCache));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosCache)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosCache));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosCache)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosCache);
			}
		}
	}

	/// <summary>
	/// Written through SetString as plain text, behind the same negative-key guard as the others.
	/// </summary>
	public string KerberosKdcUrl
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosKdcUrl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosKdcUrl)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosKdcUrl));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosKdcUrl)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosKdcUrl);
			}
		}
	}

	/// <summary>
	/// The keytab location is stored as text; nothing here opens or checks the file.
	/// </summary>
	public string KerberosKeytab
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosKeytab));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosKeytab)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosKeytab));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosKeytab)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosKeytab);
			}
		}
	}

	/// <summary>
	/// Although it names a lifetime, the property is typed string, so callers pass text and this
	/// accessor does no numeric conversion or range check.
	/// </summary>
	public string KerberosLifeTime
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosLifeTime));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosLifeTime)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosLifeTime));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosLifeTime)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosLifeTime);
			}
		}
	}

	/// <summary>
	/// Realm text is passed through with no case change.
	/// </summary>
	public string KerberosRealm
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosRealm));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosRealm)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosRealm));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosRealm)} not found");
			}
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosRealm);
			}
		}
	}

	/// <summary>
	/// Like KerberosLifeTime, this value is exchanged as text, and the notes on ContainerName about
	/// negative keys and the true-only event apply here too.
	/// </summary>
	public string KerberosRenewableLifeTime
	{
		get
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosRenewableLifeTime));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosRenewableLifeTime)} not found");
			}

			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName(nameof(Settings.FreeRDP_KerberosRenewableLifeTime));

			if(key.ToInt64() < 0)
			{
				throw new Exception($"key {nameof(Settings.FreeRDP_KerberosRenewableLifeTime)} not found");
			}
			// The event fires only after SetString returns true, so a handler that reads the
			// property back sees the write that SetString reported.
			if(SetString(Ffi.GetSettings(Handle), key, value))
			{
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosRenewableLifeTime);
			}
		}
	}
}
