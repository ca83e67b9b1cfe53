/*
 * Exposes the settings of the wrapped object c99c100e8a4fcd7ab1ac51bd97262fb0e to Cocoa key-value
 * coding and bindings by republishing each one as an Export-ed property of this NSObject class.
 * Each getter reads straight through to the wrapped object and falls back to null, false or 0 when
 * that object is null. String getters also turn a stored null into an empty string. Each setter
 * writes straight through, but only when the new value differs, and wraps the write in
 * WillChangeValue and DidChangeValue before calling OnPropertyChanged, so that key-value observers
 * and property-changed listeners both see the change.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class VPNConnectionMacModel : NSObject
	{
		/// <summary>
		/// The Export name is the key that bindings and key-value observing use. It matches the
		/// string passed to WillChangeValue, DidChangeValue and OnPropertyChanged in the setter, so
		/// renaming one means renaming all of them together.
		/// </summary>
		[Export("embeddedMicrosoftConfigurationFileName")]
		public string EmbeddedMicrosoftConfigurationFileName
		{
			get
			{
				// A null return means there is no wrapped object at all. A wrapped object with no
				// file name yields an empty string instead, so callers can tell the two cases
				// apart.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.EmbeddedMicrosoftConfigurationFileName ?? string.Empty;
			}
			set
			{
				// The setter dereferences the wrapped object without a null check, so the wrapped
				// object must be assigned before any write. String != compares by value. Setting
				// "" over a stored null counts as a change, so it notifies and stores "", even
				// though the getter already showed "" before the write.
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.EmbeddedMicrosoftConfigurationFileName != value)
				{
					// WillChangeValue must come before the store and DidChangeValue after it, with
					// each pair matched. Observers see the old value at the first call and the new
					// value at the second.
					WillChangeValue("embeddedMicrosoftConfigurationFileName");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.EmbeddedMicrosoftConfigurationFileName = value;
					DidChangeValue("embeddedMicrosoftConfigurationFileName");
					// OnPropertyChanged gets the camel-case exported name, as do the key-value
					// calls above. Keep each pair as it is when renaming.
					OnPropertyChanged("embeddedMicrosoftConfigurationFileName");
				}
			}
		}
		[Export("enabled")]
		public bool Enabled
		{
			get
			{
				// Bool properties fall back to false when there is no wrapped object, which reads
				// the same as a stored false.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return false;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.Enabled;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.Enabled != value)
				{
					WillChangeValue("enabled");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Enabled = value;
					DidChangeValue("enabled");
					// This notification uses isEnabled rather than enabled, the exported key used
					// by the two key-value calls above. OnPropertyChanged listeners must therefore
					// watch isEnabled to see this change.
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
				// Follows the same pattern as the first string property: null when there is no
				// wrapped object, otherwise the stored text with null turned into "".
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ExecutableFileName ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ExecutableFileName != value)
				{
					WillChangeValue("executableFileName");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExecutableFileName = value;
					DidChangeValue("executableFileName");
					OnPropertyChanged("executableFileName");
				}
			}
		}
		[Export("existingGatewayID")]
		public string ExistingGatewayID
		{
			get
			{
				// IDs are kept as strings. An empty result can mean either that no ID is stored or
				// that an empty one is.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingGatewayID ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingGatewayID != value)
				{
					WillChangeValue("existingGatewayID");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingGatewayID = value;
					DidChangeValue("existingGatewayID");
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
					WillChangeValue("existingSessionID");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionID = value;
					DidChangeValue("existingSessionID");
					OnPropertyChanged("existingSessionID");
				}
			}
		}
		/// <summary>
		/// Int properties read 0 when there is no wrapped object. No range check is made on reads
		/// or writes, so negative values are stored and returned as given.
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
				// Writing the same number, for example 30 over a stored 30, skips all three
				// notifications; only a real change is announced.
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionWaitTime != value)
				{
					WillChangeValue("existingSessionWaitTime");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ExistingSessionWaitTime = value;
					DidChangeValue("existingSessionWaitTime");
					OnPropertyChanged("existingSessionWaitTime");
				}
			}
		}
		/// <summary>
		/// Each bool flag below follows one shape: false without a wrapped object, and notify only
		/// when the flag actually flips.
		/// </summary>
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
					WillChangeValue("force64Bit");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Force64Bit = value;
					DidChangeValue("force64Bit");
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
					WillChangeValue("forceAllowMultipleConnections");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceAllowMultipleConnections = value;
					DidChangeValue("forceAllowMultipleConnections");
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
					WillChangeValue("forceBackground");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceBackground = value;
					DidChangeValue("forceBackground");
					OnPropertyChanged("forceBackground");
				}
			}
		}
		/// <summary>
		/// GoOfflineOnConnect and GoOnlineOnDisconnect are independent flags on the wrapped object.
		/// Setting one neither changes nor notifies the other.
		/// </summary>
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
					WillChangeValue("goOfflineOnConnect");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOfflineOnConnect = value;
					DidChangeValue("goOfflineOnConnect");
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
					WillChangeValue("goOnlineOnDisconnect");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnect = value;
					DidChangeValue("goOnlineOnDisconnect");
					OnPropertyChanged("goOnlineOnDisconnect");
				}
			}
		}
		/// <summary>
		/// Like ExistingSessionWaitTime, this reads 0 when there is no wrapped object. The stored
		/// number passes through unchanged; nothing here converts or clamps it.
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
					WillChangeValue("goOnlineOnDisconnectDelay");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.GoOnlineOnDisconnectDelay = value;
					DidChangeValue("goOnlineOnDisconnectDelay");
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
					WillChangeValue("ignoreErrorCode");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IgnoreErrorCode = value;
					DidChangeValue("ignoreErrorCode");
					OnPropertyChanged("ignoreErrorCode");
				}
			}
		}
		/// <summary>
		/// IsAfterConnectCommandEnabled and IsBeforeDisconnectCommandEnabled keep their is prefix
		/// in both the exported key and the notification name, unlike Enabled above.
		/// </summary>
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
					WillChangeValue("isAfterConnectCommandEnabled");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IsAfterConnectCommandEnabled = value;
					DidChangeValue("isAfterConnectCommandEnabled");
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
					WillChangeValue("isBeforeDisconnectCommandEnabled");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IsBeforeDisconnectCommandEnabled = value;
					DidChangeValue("isBeforeDisconnectCommandEnabled");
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
					WillChangeValue("isCompressed");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.IsCompressed = value;
					DidChangeValue("isCompressed");
					OnPropertyChanged("isCompressed");
				}
			}
		}
		/// <summary>
		/// Returned as stored, with only a null replaced by an empty string; no transformation is
		/// applied on read or write.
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
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNPresharedKey != value)
				{
					WillChangeValue("microsoftVPNPresharedKey");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNPresharedKey = value;
					DidChangeValue("microsoftVPNPresharedKey");
					OnPropertyChanged("microsoftVPNPresharedKey");
				}
			}
		}
		/// <summary>
		/// This is a separate value on the wrapped object from MicrosoftVPNPresharedKey. Writing
		/// one does not update or notify the other.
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
					WillChangeValue("microsoftVPNSafePresharedKey");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNSafePresharedKey = value;
					DidChangeValue("microsoftVPNSafePresharedKey");
					OnPropertyChanged("microsoftVPNSafePresharedKey");
				}
			}
		}
		/// <summary>
		/// Compared and stored as plain text. Setting the same address again sends no notification.
		/// </summary>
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
					WillChangeValue("microsoftVPNServerAddress");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.MicrosoftVPNServerAddress = value;
					DidChangeValue("microsoftVPNServerAddress");
					OnPropertyChanged("microsoftVPNServerAddress");
				}
			}
		}
		[Export("name")]
		public string Name
		{
			get
			{
				// Null here again means no wrapped object, while an unnamed wrapped object reads
				// as "".
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.Name ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.Name != value)
				{
					WillChangeValue("name");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("name");
				}
			}
		}
		[Export("openArguments")]
		public string OpenArguments
		{
			get
			{
				// The argument string is passed through unchanged in both directions.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e == null) return null;
				return c99c100e8a4fcd7ab1ac51bd97262fb0e.OpenArguments ?? string.Empty;
			}
			set
			{
				if (c99c100e8a4fcd7ab1ac51bd97262fb0e.OpenArguments != value)
				{
					WillChangeValue("openArguments");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.OpenArguments = value;
					DidChangeValue("openArguments");
					OnPropertyChanged("openArguments");
				}
			}
		}
		/// <summary>
		/// Adding a property means repeating the whole pattern in the same order: the Export key,
		/// the null fallback in the getter, then the compare, WillChangeValue, store,
		/// DidChangeValue and OnPropertyChanged in the setter.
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
					WillChangeValue("overrideParent");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideParent = value;
					DidChangeValue("overrideParent");
					OnPropertyChanged("overrideParent");
				}
			}
		}
		/// <summary>
		/// Reading false cannot tell a cleared flag from a missing wrapped object. Check for the
		/// wrapped object separately when the difference matters.
		/// </summary>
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
					WillChangeValue("overrideVisibility");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.OverrideVisibility = value;
					DidChangeValue("overrideVisibility");
					OnPropertyChanged("overrideVisibility");
				}
			}
		}
	}
}
