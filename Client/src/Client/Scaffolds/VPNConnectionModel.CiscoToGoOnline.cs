/*
 * Exposes the settings held by the object in field c52f5a4b5da7c853b8068889fe9dc3069 as
 * key-value-coding properties, so Cocoa bindings can read and write them under the camelCase keys
 * given by each Export attribute. When that field is null, each getter returns a default: null for
 * strings, false for booleans and 0 for integers. When the object is present but holds a null
 * string, the getter returns an empty string instead. Each setter writes through to the same
 * object only when the new value differs from the stored one. It brackets the write with
 * WillChangeValue and DidChangeValue for the export key, then calls OnPropertyChanged with the C#
 * property name, so observers on both sides see each real change once.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class VPNConnectionModel : NSObject
    {
		/// <summary>
		/// The Export string is the key that Objective-C code and bindings use to reach this
		/// property, and it must match the string passed to WillChangeValue and DidChangeValue
		/// below. If they differ, observers of the key are not told about changes.
		/// </summary>
		[Export("ciscoPassword")]
		public string CiscoPassword
		{
			// With a backing object present but holding null, callers get an empty string rather
			// than null, so only a missing backing object shows up as null here.
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CiscoPassword ?? string.Empty;}
			set
			{
				// The comparison uses the stored raw value, not the getter's coerced one. If the
				// stored value is null and the view sets "", then null != "" holds, so observers
				// are notified and "" is stored. Setting null over a stored null sends nothing,
				// even though the getter keeps returning "".
				if (c52f5a4b5da7c853b8068889fe9dc3069.CiscoPassword != value)
				{
					// WillChangeValue runs before the assignment so that key-value observers
					// asking for the old value still see the previous one.
					WillChangeValue ("ciscoPassword");
					c52f5a4b5da7c853b8068889fe9dc3069.CiscoPassword = value;
					// DidChangeValue closes the pair opened above, and both calls use the same
					// key; an unmatched or mismatched pair would leave key-value observing without
					// a completed change for this key.
					DidChangeValue ("ciscoPassword");
					// OnPropertyChanged receives the PascalCase C# name, not the camelCase export
					// key, so listeners on that side must match "CiscoPassword".
					OnPropertyChanged ("CiscoPassword");
				}
			}
		}
		/// <summary>
		/// Binding key paths use the lowercase-first export string "ciscoProfile", not the C#
		/// property name.
		/// </summary>
		[Export("ciscoProfile")]
		public string CiscoProfile
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CiscoProfile ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CiscoProfile != value)
				{
					WillChangeValue ("ciscoProfile");
					c52f5a4b5da7c853b8068889fe9dc3069.CiscoProfile = value;
					DidChangeValue ("ciscoProfile");
					OnPropertyChanged ("CiscoProfile");
				}
			}
		}
		/// <summary>
		/// For booleans the getter returns false both when there is no backing object and when the
		/// stored flag is false, so the two cases look the same to callers.
		/// </summary>
		[Export("ciscoPromptForPassword")]
		public bool CiscoPromptForPassword
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.CiscoPromptForPassword;}
			set
			{
				// Re-setting the value the object already holds, for example ticking a checkbox
				// that is already on, fails this test and sends no notifications.
				if (c52f5a4b5da7c853b8068889fe9dc3069.CiscoPromptForPassword != value)
				{
					WillChangeValue ("ciscoPromptForPassword");
					c52f5a4b5da7c853b8068889fe9dc3069.CiscoPromptForPassword = value;
					DidChangeValue ("ciscoPromptForPassword");
					OnPropertyChanged ("CiscoPromptForPassword");
				}
			}
		}
		/// <summary>
		/// This key is separate from "ciscoPassword": setting one property notifies only its own
		/// key and leaves the other's stored value untouched.
		/// </summary>
		[Export("ciscoSafePassword")]
		public string CiscoSafePassword
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CiscoSafePassword ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CiscoSafePassword != value)
				{
					WillChangeValue ("ciscoSafePassword");
					c52f5a4b5da7c853b8068889fe9dc3069.CiscoSafePassword = value;
					DidChangeValue ("ciscoSafePassword");
					OnPropertyChanged ("CiscoSafePassword");
				}
			}
		}
		/// <summary>
		/// String != compares content ordinally. Setting "admin" over a stored "admin" sends
		/// nothing, while setting "Admin" counts as a change and notifies.
		/// </summary>
		[Export("ciscoUserName")]
		public string CiscoUserName
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CiscoUserName ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CiscoUserName != value)
				{
					WillChangeValue ("ciscoUserName");
					c52f5a4b5da7c853b8068889fe9dc3069.CiscoUserName = value;
					DidChangeValue ("ciscoUserName");
					OnPropertyChanged ("CiscoUserName");
				}
			}
		}
		/// <summary>
		/// With no backing object this reads as false, the same value a stored false gives.
		/// </summary>
		[Export("ciscoWaitForExit")]
		public bool CiscoWaitForExit
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.CiscoWaitForExit;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CiscoWaitForExit != value)
				{
					WillChangeValue ("ciscoWaitForExit");
					c52f5a4b5da7c853b8068889fe9dc3069.CiscoWaitForExit = value;
					DidChangeValue ("ciscoWaitForExit");
					OnPropertyChanged ("CiscoWaitForExit");
				}
			}
		}
		[Export("ciscoWaitTimeCommand")]
		public int CiscoWaitTimeCommand
		{
			// An int property returns 0 without a backing object, which cannot be told apart from
			// a stored 0.
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? 0 : c52f5a4b5da7c853b8068889fe9dc3069.CiscoWaitTimeCommand;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CiscoWaitTimeCommand != value)
				{
					WillChangeValue ("ciscoWaitTimeCommand");
					c52f5a4b5da7c853b8068889fe9dc3069.CiscoWaitTimeCommand = value;
					DidChangeValue ("ciscoWaitTimeCommand");
					OnPropertyChanged ("CiscoWaitTimeCommand");
				}
			}
		}
		[Export("closeArguments")]
		public string CloseArguments
		{
			// The arguments are kept as one string, and the setter neither splits nor trims them:
			// " -x " is stored with its spaces.
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CloseArguments ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CloseArguments != value)
				{
					WillChangeValue ("closeArguments");
					c52f5a4b5da7c853b8068889fe9dc3069.CloseArguments = value;
					DidChangeValue ("closeArguments");
					OnPropertyChanged ("CloseArguments");
				}
			}
		}
		/// <summary>
		/// No range check is applied here, so negative values reach the backing object unchanged.
		/// </summary>
		[Export("closeConnectionAfterTime")]
		public int CloseConnectionAfterTime
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? 0 : c52f5a4b5da7c853b8068889fe9dc3069.CloseConnectionAfterTime;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CloseConnectionAfterTime != value)
				{
					WillChangeValue ("closeConnectionAfterTime");
					c52f5a4b5da7c853b8068889fe9dc3069.CloseConnectionAfterTime = value;
					DidChangeValue ("closeConnectionAfterTime");
					OnPropertyChanged ("CloseConnectionAfterTime");
				}
			}
		}
		[Export("credentialConnectionGroup")]
		public string CredentialConnectionGroup
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CredentialConnectionGroup ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CredentialConnectionGroup != value)
				{
					WillChangeValue ("credentialConnectionGroup");
					c52f5a4b5da7c853b8068889fe9dc3069.CredentialConnectionGroup = value;
					DidChangeValue ("credentialConnectionGroup");
					OnPropertyChanged ("CredentialConnectionGroup");
				}
			}
		}
		/// <summary>
		/// The description and value below are separate keys; changing one sends no notification
		/// for the other.
		/// </summary>
		[Export("credentialDynamicDescription")]
		public string CredentialDynamicDescription
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CredentialDynamicDescription ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CredentialDynamicDescription != value)
				{
					WillChangeValue ("credentialDynamicDescription");
					c52f5a4b5da7c853b8068889fe9dc3069.CredentialDynamicDescription = value;
					DidChangeValue ("credentialDynamicDescription");
					OnPropertyChanged ("CredentialDynamicDescription");
				}
			}
		}
		[Export("credentialDynamicValue")]
		public string CredentialDynamicValue
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.CredentialDynamicValue ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CredentialDynamicValue != value)
				{
					WillChangeValue ("credentialDynamicValue");
					c52f5a4b5da7c853b8068889fe9dc3069.CredentialDynamicValue = value;
					DidChangeValue ("credentialDynamicValue");
					OnPropertyChanged ("CredentialDynamicValue");
				}
			}
		}
		/// <summary>
		/// This flag is independent of CiscoWaitForExit, so each keeps its own stored value and
		/// notifications.
		/// </summary>
		[Export("customWaitForExit")]
		public bool CustomWaitForExit
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.CustomWaitForExit;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.CustomWaitForExit != value)
				{
					WillChangeValue ("customWaitForExit");
					c52f5a4b5da7c853b8068889fe9dc3069.CustomWaitForExit = value;
					DidChangeValue ("customWaitForExit");
					OnPropertyChanged ("CustomWaitForExit");
				}
			}
		}
		[Export("detectNetworkAdapterName")]
		public string DetectNetworkAdapterName
		{
			// An adapter name stored as null reads back as "", which an empty text field would
			// also produce when set.
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.DetectNetworkAdapterName ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.DetectNetworkAdapterName != value)
				{
					WillChangeValue ("detectNetworkAdapterName");
					c52f5a4b5da7c853b8068889fe9dc3069.DetectNetworkAdapterName = value;
					DidChangeValue ("detectNetworkAdapterName");
					OnPropertyChanged ("DetectNetworkAdapterName");
				}
			}
		}
		/// <summary>
		/// The Export key keeps the exact capitalisation of the property name, so bindings must use
		/// "daldevelGatewayID".
		/// </summary>
		[Export("daldevelGatewayID")]
		public string DaldevelGatewayID
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.DaldevelGatewayID ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.DaldevelGatewayID != value)
				{
					// The notification key repeats the mixed-case export string exactly; a key
					// that differed only in letter case would be a different key to observers.
					WillChangeValue ("daldevelGatewayID");
					c52f5a4b5da7c853b8068889fe9dc3069.DaldevelGatewayID = value;
					DidChangeValue ("daldevelGatewayID");
					OnPropertyChanged ("DaldevelGatewayID");
				}
			}
		}
		[Export("domain")]
		public string Domain
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.Domain ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.Domain != value)
				{
					WillChangeValue ("domain");
					c52f5a4b5da7c853b8068889fe9dc3069.Domain = value;
					DidChangeValue ("domain");
					OnPropertyChanged ("Domain");
				}
			}
		}
		/// <summary>
		/// The whole value is compared on each set, so an unchanged long string costs a full
		/// comparison whenever the lengths match.
		/// </summary>
		[Export("embeddedMicrosoftConfiguration")]
		public string EmbeddedMicrosoftConfiguration
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.EmbeddedMicrosoftConfiguration ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.EmbeddedMicrosoftConfiguration != value)
				{
					WillChangeValue ("embeddedMicrosoftConfiguration");
					c52f5a4b5da7c853b8068889fe9dc3069.EmbeddedMicrosoftConfiguration = value;
					DidChangeValue ("embeddedMicrosoftConfiguration");
					OnPropertyChanged ("EmbeddedMicrosoftConfiguration");
				}
			}
		}
		/// <summary>
		/// The file name and the configuration content are stored separately; setting one does not
		/// update or clear the other.
		/// </summary>
		[Export("embeddedMicrosoftConfigurationFileName")]
		public string EmbeddedMicrosoftConfigurationFileName
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.EmbeddedMicrosoftConfigurationFileName ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.EmbeddedMicrosoftConfigurationFileName != value)
				{
					WillChangeValue ("embeddedMicrosoftConfigurationFileName");
					c52f5a4b5da7c853b8068889fe9dc3069.EmbeddedMicrosoftConfigurationFileName = value;
					DidChangeValue ("embeddedMicrosoftConfigurationFileName");
					OnPropertyChanged ("EmbeddedMicrosoftConfigurationFileName");
				}
			}
		}
		/// <summary>
		/// The key is plain "enabled", so bindings of this model use that key for the flag, not a
		/// prefixed one.
		/// </summary>
		[Export("enabled")]
		public bool Enabled
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.Enabled;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.Enabled != value)
				{
					WillChangeValue ("enabled");
					c52f5a4b5da7c853b8068889fe9dc3069.Enabled = value;
					DidChangeValue ("enabled");
					OnPropertyChanged ("Enabled");
				}
			}
		}
		[Export("executableFileName")]
		public string ExecutableFileName
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.ExecutableFileName ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.ExecutableFileName != value)
				{
					WillChangeValue ("executableFileName");
					c52f5a4b5da7c853b8068889fe9dc3069.ExecutableFileName = value;
					DidChangeValue ("executableFileName");
					OnPropertyChanged ("ExecutableFileName");
				}
			}
		}
		/// <summary>
		/// This ID and ExistingSessionID below are set independently, and nothing here checks that
		/// they agree.
		/// </summary>
		[Export("existingGatewayID")]
		public string ExistingGatewayID
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.ExistingGatewayID ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.ExistingGatewayID != value)
				{
					WillChangeValue ("existingGatewayID");
					c52f5a4b5da7c853b8068889fe9dc3069.ExistingGatewayID = value;
					DidChangeValue ("existingGatewayID");
					OnPropertyChanged ("ExistingGatewayID");
				}
			}
		}
		[Export("existingSessionID")]
		public string ExistingSessionID
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : c52f5a4b5da7c853b8068889fe9dc3069.ExistingSessionID ?? string.Empty;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.ExistingSessionID != value)
				{
					WillChangeValue ("existingSessionID");
					c52f5a4b5da7c853b8068889fe9dc3069.ExistingSessionID = value;
					DidChangeValue ("existingSessionID");
					OnPropertyChanged ("ExistingSessionID");
				}
			}
		}
		[Export("existingSessionWaitTime")]
		public int ExistingSessionWaitTime
		{
			// Reads 0 when there is no backing object.
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? 0 : c52f5a4b5da7c853b8068889fe9dc3069.ExistingSessionWaitTime;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.ExistingSessionWaitTime != value)
				{
					WillChangeValue ("existingSessionWaitTime");
					c52f5a4b5da7c853b8068889fe9dc3069.ExistingSessionWaitTime = value;
					DidChangeValue ("existingSessionWaitTime");
					OnPropertyChanged ("ExistingSessionWaitTime");
				}
			}
		}
		/// <summary>
		/// The digits stay in the key, "force64Bit", and bindings must spell it exactly that way.
		/// </summary>
		[Export("force64Bit")]
		public bool Force64Bit
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.Force64Bit;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.Force64Bit != value)
				{
					WillChangeValue ("force64Bit");
					c52f5a4b5da7c853b8068889fe9dc3069.Force64Bit = value;
					DidChangeValue ("force64Bit");
					OnPropertyChanged ("Force64Bit");
				}
			}
		}
		[Export("forceAllowMultipleConnections")]
		public bool ForceAllowMultipleConnections
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.ForceAllowMultipleConnections;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.ForceAllowMultipleConnections != value)
				{
					WillChangeValue ("forceAllowMultipleConnections");
					c52f5a4b5da7c853b8068889fe9dc3069.ForceAllowMultipleConnections = value;
					DidChangeValue ("forceAllowMultipleConnections");
					OnPropertyChanged ("ForceAllowMultipleConnections");
				}
			}
		}
		[Export("forceBackground")]
		public bool ForceBackground
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.ForceBackground;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.ForceBackground != value)
				{
					WillChangeValue ("forceBackground");
					c52f5a4b5da7c853b8068889fe9dc3069.ForceBackground = value;
					DidChangeValue ("forceBackground");
					OnPropertyChanged ("ForceBackground");
				}
			}
		}
		/// <summary>
		/// This flag and GoOnlineOnDisconnect below are independent; both can be true at once,
		/// since neither setter looks at the other.
		/// </summary>
		[Export("goOfflineOnConnect")]
		public bool GoOfflineOnConnect
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.GoOfflineOnConnect;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.GoOfflineOnConnect != value)
				{
					WillChangeValue ("goOfflineOnConnect");
					c52f5a4b5da7c853b8068889fe9dc3069.GoOfflineOnConnect = value;
					DidChangeValue ("goOfflineOnConnect");
					OnPropertyChanged ("GoOfflineOnConnect");
				}
			}
		}
		[Export("goOnlineOnDisconnect")]
		public bool GoOnlineOnDisconnect
		{
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.GoOnlineOnDisconnect;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.GoOnlineOnDisconnect != value)
				{
					WillChangeValue ("goOnlineOnDisconnect");
					c52f5a4b5da7c853b8068889fe9dc3069.GoOnlineOnDisconnect = value;
					DidChangeValue ("goOnlineOnDisconnect");
					OnPropertyChanged ("GoOnlineOnDisconnect");
				}
			}
		}
		[Export("goOnlineOnDisconnectDelay")]
		public int GoOnlineOnDisconnectDelay
		{
			// The delay is stored whether or not GoOnlineOnDisconnect is set, because this setter
			// does not read that flag.
			get {return c52f5a4b5da7c853b8068889fe9dc3069 == null ? 0 : c52f5a4b5da7c853b8068889fe9dc3069.GoOnlineOnDisconnectDelay;}
			set
			{
				if (c52f5a4b5da7c853b8068889fe9dc3069.GoOnlineOnDisconnectDelay != value)
				{
					// As with every property here, the export key announced to key-value observers
					// ("goOnlineOnDisconnectDelay") differs from the name passed to
					// OnPropertyChanged two lines below.
					WillChangeValue ("goOnlineOnDisconnectDelay");
					c52f5a4b5da7c853b8068889fe9dc3069.GoOnlineOnDisconnectDelay = value;
					DidChangeValue ("goOnlineOnDisconnectDelay");
					OnPropertyChanged ("GoOnlineOnDisconnectDelay");
				}
			}
		}
    }
}
