using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class VPNConnectionMacModel : NSObject
	{
		/// <summary>
		/// String getters return null only when there is no backing object; a stored null comes
		/// back as an empty string, so bindings can tell "no object" from "no text".
		/// </summary>
		[Export("embeddedMicrosoftConfigurationFileName")]
		public string EmbeddedMicrosoftConfigurationFileName
		{
			get
			{
				// No backing object yet: answer null rather than empty so the caller can see
				// nothing is loaded.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				// The coalesce keeps text fields from receiving null; a stored null reads as "".
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.EmbeddedMicrosoftConfigurationFileName ?? string.Empty;
			}
			// Every setter follows the same pattern: compare, announce, store, confirm, then raise
			// the property-changed event.
			set
			{
				// String != compares by value, so "" and null count as different. A stored null
				// that reads as "" will still fire notifications when "" is written back.
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.EmbeddedMicrosoftConfigurationFileName != value)
				{
					// WillChangeValue must come before the store and DidChangeValue after it.
					// Observers read the old value between the two calls, and an unpaired call
					// leaves observers out of step.
					WillChangeValue("EmbeddedMicrosoftConfigurationFileName");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.EmbeddedMicrosoftConfigurationFileName = value;
					DidChangeValue("EmbeddedMicrosoftConfigurationFileName");
					// OnPropertyChanged gets the camel-case exported name, while the key-value
					// calls above get the C# property name. Keep each pair as it is when renaming.
					OnPropertyChanged("embeddedMicrosoftConfigurationFileName");
				}
			}
		}
		/// <summary>
		/// Bool getters fall back to false when no backing object is attached, so an empty model
		/// shows every option as off.
		/// </summary>
		[Export("enabled")]
		public bool Enabled
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.Enabled;
			}
			set
			{
				// The equality guard keeps repeated writes of the same value from producing change
				// notifications or re-entrant binding updates.
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.Enabled != value)
				{
					WillChangeValue("Enabled");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Enabled = value;
					DidChangeValue("Enabled");
					// This event name differs from both the exported key and the property name.
					// Listeners that filter on the event name must use this exact string.
					OnPropertyChanged("isEnabled");
				}
			}
		}
		[Export("executableFileName")]
		public string ExecutableFileName
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ExecutableFileName ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ExecutableFileName != value)
				{
					WillChangeValue("ExecutableFileName");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExecutableFileName = value;
					DidChangeValue("ExecutableFileName");
					OnPropertyChanged("executableFileName");
				}
			}
		}
		[Export("existingGatewayID")]
		public string ExistingGatewayID
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingGatewayID ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingGatewayID != value)
				{
					WillChangeValue("ExistingGatewayID");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingGatewayID = value;
					DidChangeValue("ExistingGatewayID");
					OnPropertyChanged("existingGatewayID");
				}
			}
		}
		[Export("existingSessionID")]
		public string ExistingSessionID
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionID ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionID != value)
				{
					WillChangeValue("ExistingSessionID");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionID = value;
					DidChangeValue("ExistingSessionID");
					OnPropertyChanged("existingSessionID");
				}
			}
		}
		/// <summary>
		/// Int getters fall back to 0 when there is no backing object. A bound control therefore
		/// shows 0 until an object is attached.
		/// </summary>
		[Export("existingSessionWaitTime")]
		public int ExistingSessionWaitTime
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return 0;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionWaitTime;
			}
			set
			{
				// A write equal to the stored number, for example 30 over 30, raises nothing. Only
				// a real change, such as 30 to 45, notifies.
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionWaitTime != value)
				{
					WillChangeValue("ExistingSessionWaitTime");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionWaitTime = value;
					DidChangeValue("ExistingSessionWaitTime");
					OnPropertyChanged("existingSessionWaitTime");
				}
			}
		}
		[Export("force64Bit")]
		public bool Force64Bit
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.Force64Bit;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.Force64Bit != value)
				{
					WillChangeValue("Force64Bit");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Force64Bit = value;
					DidChangeValue("Force64Bit");
					OnPropertyChanged("force64Bit");
				}
			}
		}
		[Export("forceAllowMultipleConnections")]
		public bool ForceAllowMultipleConnections
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceAllowMultipleConnections;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceAllowMultipleConnections != value)
				{
					WillChangeValue("ForceAllowMultipleConnections");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceAllowMultipleConnections = value;
					DidChangeValue("ForceAllowMultipleConnections");
					OnPropertyChanged("forceAllowMultipleConnections");
				}
			}
		}
		[Export("forceBackground")]
		public bool ForceBackground
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceBackground;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceBackground != value)
				{
					WillChangeValue("ForceBackground");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceBackground = value;
					DidChangeValue("ForceBackground");
					OnPropertyChanged("forceBackground");
				}
			}
		}
		[Export("goOfflineOnConnect")]
		public bool GoOfflineOnConnect
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOfflineOnConnect;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOfflineOnConnect != value)
				{
					WillChangeValue("GoOfflineOnConnect");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOfflineOnConnect = value;
					DidChangeValue("GoOfflineOnConnect");
					OnPropertyChanged("goOfflineOnConnect");
				}
			}
		}
		[Export("goOnlineOnDisconnect")]
		public bool GoOnlineOnDisconnect
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnect;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnect != value)
				{
					WillChangeValue("GoOnlineOnDisconnect");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnect = value;
					DidChangeValue("GoOnlineOnDisconnect");
					OnPropertyChanged("goOnlineOnDisconnect");
				}
			}
		}
		/// <summary>
		/// With no backing object this reads as 0, the same as an explicit zero delay. Callers
		/// cannot tell the two cases apart from this property.
		/// </summary>
		[Export("goOnlineOnDisconnectDelay")]
		public int GoOnlineOnDisconnectDelay
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return 0;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnectDelay;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnectDelay != value)
				{
					WillChangeValue("GoOnlineOnDisconnectDelay");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnectDelay = value;
					DidChangeValue("GoOnlineOnDisconnectDelay");
					OnPropertyChanged("goOnlineOnDisconnectDelay");
				}
			}
		}
		[Export("ignoreErrorCode")]
		public bool IgnoreErrorCode
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.IgnoreErrorCode;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.IgnoreErrorCode != value)
				{
					WillChangeValue("IgnoreErrorCode");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IgnoreErrorCode = value;
					DidChangeValue("IgnoreErrorCode");
					OnPropertyChanged("ignoreErrorCode");
				}
			}
		}
		[Export("isAfterConnectCommandEnabled")]
		public bool IsAfterConnectCommandEnabled
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.IsAfterConnectCommandEnabled;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.IsAfterConnectCommandEnabled != value)
				{
					WillChangeValue("IsAfterConnectCommandEnabled");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IsAfterConnectCommandEnabled = value;
					DidChangeValue("IsAfterConnectCommandEnabled");
					OnPropertyChanged("isAfterConnectCommandEnabled");
				}
			}
		}
		[Export("isBeforeDisconnectCommandEnabled")]
		public bool IsBeforeDisconnectCommandEnabled
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.IsBeforeDisconnectCommandEnabled;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.IsBeforeDisconnectCommandEnabled != value)
				{
					WillChangeValue("IsBeforeDisconnectCommandEnabled");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IsBeforeDisconnectCommandEnabled = value;
					DidChangeValue("IsBeforeDisconnectCommandEnabled");
					OnPropertyChanged("isBeforeDisconnectCommandEnabled");
				}
			}
		}
		[Export("isCompressed")]
		public bool IsCompressed
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.IsCompressed;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.IsCompressed != value)
				{
					WillChangeValue("IsCompressed");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IsCompressed = value;
					DidChangeValue("IsCompressed");
					OnPropertyChanged("isCompressed");
				}
			}
		}
		/// <summary>
		/// The preshared key is passed straight to the backing object; this model stores no copy of
		/// its own.
		/// </summary>
		[Export("microsoftVPNPresharedKey")]
		public string MicrosoftVPNPresharedKey
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNPresharedKey ?? string.Empty;
			}
			set
			{
				// Setting the key to its current value raises no notification, so views bound to
				// it do not refresh on an identical write.
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNPresharedKey != value)
				{
					WillChangeValue("MicrosoftVPNPresharedKey");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNPresharedKey = value;
					DidChangeValue("MicrosoftVPNPresharedKey");
					OnPropertyChanged("microsoftVPNPresharedKey");
				}
			}
		}
		/// <summary>
		/// This key has its own backing member and its own notifications. Changing it raises
		/// nothing for MicrosoftVPNPresharedKey, and the reverse is also true.
		/// </summary>
		[Export("microsoftVPNSafePresharedKey")]
		public string MicrosoftVPNSafePresharedKey
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNSafePresharedKey ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNSafePresharedKey != value)
				{
					WillChangeValue("MicrosoftVPNSafePresharedKey");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNSafePresharedKey = value;
					DidChangeValue("MicrosoftVPNSafePresharedKey");
					OnPropertyChanged("microsoftVPNSafePresharedKey");
				}
			}
		}
		[Export("microsoftVPNServerAddress")]
		public string MicrosoftVPNServerAddress
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNServerAddress ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNServerAddress != value)
				{
					WillChangeValue("MicrosoftVPNServerAddress");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNServerAddress = value;
					DidChangeValue("MicrosoftVPNServerAddress");
					OnPropertyChanged("microsoftVPNServerAddress");
				}
			}
		}
		/// <summary>
		/// Name follows the same null rules as the other strings: null only when no backing object
		/// exists, otherwise at least "".
		/// </summary>
		[Export("name")]
		public string Name
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.Name ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.Name != value)
				{
					WillChangeValue("Name");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Name = value;
					DidChangeValue("Name");
					OnPropertyChanged("name");
				}
			}
		}
		[Export("openArguments")]
		public string OpenArguments
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.OpenArguments ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.OpenArguments != value)
				{
					WillChangeValue("OpenArguments");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.OpenArguments = value;
					DidChangeValue("OpenArguments");
					OnPropertyChanged("openArguments");
				}
			}
		}
		/// <summary>
		/// Each override flag notifies on its own, so changing one never raises a notification for
		/// the other.
		/// </summary>
		[Export("overrideParent")]
		public bool OverrideParent
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideParent;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideParent != value)
				{
					WillChangeValue("OverrideParent");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideParent = value;
					DidChangeValue("OverrideParent");
					OnPropertyChanged("overrideParent");
				}
			}
		}
		[Export("overrideVisibility")]
		public bool OverrideVisibility
		{
			get
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideVisibility;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideVisibility != value)
				{
					WillChangeValue("OverrideVisibility");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideVisibility = value;
					DidChangeValue("OverrideVisibility");
					OnPropertyChanged("overrideVisibility");
				}
			}
		}
	}
}
