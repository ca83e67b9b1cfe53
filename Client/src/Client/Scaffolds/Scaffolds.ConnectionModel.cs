/*
 * Exposes the values of one backing object, held in the field c776a41b8682456bb5342249892ced939,
 * to Cocoa key-value coding under the camelCase keys named in each Export attribute, so AppKit
 * bindings can read and edit them. Getters return null, false or 0 when the backing field is null,
 * and turn a stored null string into an empty string. Setters write straight through to the
 * backing object. When a setter sees a different value, it brackets the write with WillChangeValue
 * and DidChangeValue on the exported key and then calls OnPropertyChanged with the C# property
 * name, so both key-value observers and property-change listeners are told.
 */
namespace Client.Scaffolds
{
	using Foundation;
	using AppKit;
	
	using Daldevel.RemoteDesktopManager.Business;
	
	public partial class ConnectionModel : NSObject
	{
		#pragma warning disable CS0168 // Variable is declared but never used
		#pragma warning disable CS0219 // Variable is assigned but its value is never used
		#pragma warning disable CS0414 // Private field is assigned but its value is never used

		/// <summary>
		/// The Export string is the key that bindings and key-value observers use. It must match,
		/// character for character, the key passed to WillChangeValue and DidChangeValue in the
		/// setter, or observers bound to this key will not be told of changes.
		/// </summary>
		[Export("templateName")]
		public string TemplateName
		{
			get
			{
				// A null backing field yields null, while a backing object with no template name
				// yields an empty string, so callers can tell "no object" from "no value".
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				// Only the stored null is mapped to string.Empty. Any other value, including
				// whitespace, is passed through unchanged.
				return (c776a41b8682456bb5342249892ced939.TemplateName == null) ? string.Empty : c776a41b8682456bb5342249892ced939.TemplateName;
			}
			set
			{
				// The setter has no null guard on the backing field, so the field must be assigned
				// before any write. The comparison uses the raw stored value, not the getter's
				// result. For example, if the stored name is null and the binding writes "", then
				// null != "" is true, so notifications fire and "" is stored, even though the
				// getter already showed "".
				if (c776a41b8682456bb5342249892ced939.TemplateName != value)
				{
				    // WillChangeValue has to run before the assignment and DidChangeValue after
				    // it, so that observers asking for old and new values see the value from
				    // before the write and the value from after it.
				    WillChangeValue("templateName");
					c776a41b8682456bb5342249892ced939.TemplateName = value;
					DidChangeValue("templateName");

					// This call comes after DidChangeValue and uses the PascalCase property name,
					// not the exported camelCase key.
					OnPropertyChanged("TemplateName");
				}
			}
		}

		[Export("templateSearchPath")]
		public string TemplateSearchPath
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.TemplateSearchPath == null) ? string.Empty : c776a41b8682456bb5342249892ced939.TemplateSearchPath;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.TemplateSearchPath != value)
				{
				    WillChangeValue("templateSearchPath");
					c776a41b8682456bb5342249892ced939.TemplateSearchPath = value;
					DidChangeValue("templateSearchPath");

					OnPropertyChanged("TemplateSearchPath");
				}
			}
		}

		[Export("templateSecurityGroup")]
		public string TemplateSecurityGroup
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.TemplateSecurityGroup == null) ? string.Empty : c776a41b8682456bb5342249892ced939.TemplateSecurityGroup;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.TemplateSecurityGroup != value)
				{
				    WillChangeValue("templateSecurityGroup");
					c776a41b8682456bb5342249892ced939.TemplateSecurityGroup = value;
					DidChangeValue("templateSecurityGroup");

					OnPropertyChanged("TemplateSecurityGroup");
				}
			}
		}

		/// <summary>
		/// The exported key keeps the C# name's casing after its first letter, so it is
		/// "templateSourceID", with an upper-case ID.
		/// </summary>
		[Export("templateSourceID")]
		public string TemplateSourceID
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.TemplateSourceID == null) ? string.Empty : c776a41b8682456bb5342249892ced939.TemplateSourceID;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.TemplateSourceID != value)
				{
				    WillChangeValue("templateSourceID");
					c776a41b8682456bb5342249892ced939.TemplateSourceID = value;
					DidChangeValue("templateSourceID");

					OnPropertyChanged("TemplateSourceID");
				}
			}
		}

		[Export("todoOpenCountLabel")]
		public string TodoOpenCountLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.TodoOpenCountLabel == null) ? string.Empty : c776a41b8682456bb5342249892ced939.TodoOpenCountLabel;
			}
		}

		[Export("undocked")]
		public bool Undocked
		{
			get
			{
				// With no backing object the flag reads as false, which looks the same as a stored
				// false.
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.Undocked;
			}
			set
			{
				// The stored flag and the new value are compared, so writing the current value
				// again raises no notifications. This is the same rule as in the string setters.
				if (c776a41b8682456bb5342249892ced939.Undocked != value)
				{
				    WillChangeValue("undocked");
					c776a41b8682456bb5342249892ced939.Undocked = value;
					DidChangeValue("undocked");

					OnPropertyChanged("Undocked");
				}
			}
		}

		/// <summary>
		/// The getter hands the stored string through as is. The class neither parses it nor
		/// formats it.
		/// </summary>
		[Export("updateDateTimeString")]
		public string UpdateDateTimeString
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				// A stored null comes back as string.Empty, the same mapping every string getter
				// in the class uses.
				return (c776a41b8682456bb5342249892ced939.UpdateDateTimeString == null) ? string.Empty : c776a41b8682456bb5342249892ced939.UpdateDateTimeString;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UpdateDateTimeString != value)
				{
				    WillChangeValue("updateDateTimeString");
					c776a41b8682456bb5342249892ced939.UpdateDateTimeString = value;
					DidChangeValue("updateDateTimeString");

					OnPropertyChanged("UpdateDateTimeString");
				}
			}
		}

		[Export("updatedBy")]
		public string UpdatedBy
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.UpdatedBy == null) ? string.Empty : c776a41b8682456bb5342249892ced939.UpdatedBy;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UpdatedBy != value)
				{
				    WillChangeValue("updatedBy");
					c776a41b8682456bb5342249892ced939.UpdatedBy = value;
					DidChangeValue("updatedBy");

					OnPropertyChanged("UpdatedBy");
				}
			}
		}

		/// <summary>
		/// Url is separate from VNCUrl and WebBrowserUrl. Each of these has its own key and its own
		/// stored value.
		/// </summary>
		[Export("url")]
		public string Url
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.Url == null) ? string.Empty : c776a41b8682456bb5342249892ced939.Url;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.Url != value)
				{
				    WillChangeValue("url");
					c776a41b8682456bb5342249892ced939.Url = value;
					DidChangeValue("url");

					OnPropertyChanged("Url");
				}
			}
		}

		[Export("usesClipboard")]
		public bool UsesClipboard
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.UsesClipboard;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UsesClipboard != value)
				{
				    WillChangeValue("usesClipboard");
					c776a41b8682456bb5342249892ced939.UsesClipboard = value;
					DidChangeValue("usesClipboard");

					OnPropertyChanged("UsesClipboard");
				}
			}
		}

		[Export("usesDevices")]
		public bool UsesDevices
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.UsesDevices;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UsesDevices != value)
				{
				    WillChangeValue("usesDevices");
					c776a41b8682456bb5342249892ced939.UsesDevices = value;
					DidChangeValue("usesDevices");

					OnPropertyChanged("UsesDevices");
				}
			}
		}

		[Export("usesHardDrives")]
		public bool UsesHardDrives
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.UsesHardDrives;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UsesHardDrives != value)
				{
				    WillChangeValue("usesHardDrives");
					c776a41b8682456bb5342249892ced939.UsesHardDrives = value;
					DidChangeValue("usesHardDrives");

					OnPropertyChanged("UsesHardDrives");
				}
			}
		}

		[Export("usesPrinters")]
		public bool UsesPrinters
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.UsesPrinters;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UsesPrinters != value)
				{
				    WillChangeValue("usesPrinters");
					c776a41b8682456bb5342249892ced939.UsesPrinters = value;
					DidChangeValue("usesPrinters");

					OnPropertyChanged("UsesPrinters");
				}
			}
		}

		[Export("usesSerialPorts")]
		public bool UsesSerialPorts
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.UsesSerialPorts;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UsesSerialPorts != value)
				{
				    WillChangeValue("usesSerialPorts");
					c776a41b8682456bb5342249892ced939.UsesSerialPorts = value;
					DidChangeValue("usesSerialPorts");

					OnPropertyChanged("UsesSerialPorts");
				}
			}
		}

		[Export("usesSmartDevices")]
		public bool UsesSmartDevices
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.UsesSmartDevices;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UsesSmartDevices != value)
				{
				    WillChangeValue("usesSmartDevices");
					c776a41b8682456bb5342249892ced939.UsesSmartDevices = value;
					DidChangeValue("usesSmartDevices");

					OnPropertyChanged("UsesSmartDevices");
				}
			}
		}

		/// <summary>
		/// The exported key is "useVPN", with no s, unlike the "uses" keys of the flags above it.
		/// </summary>
		[Export("useVPN")]
		public bool UseVPN
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.UseVPN;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.UseVPN != value)
				{
				    WillChangeValue("useVPN");
					c776a41b8682456bb5342249892ced939.UseVPN = value;
					DidChangeValue("useVPN");

					OnPropertyChanged("UseVPN");
				}
			}
		}

		/// <summary>
		/// The key lowercases only the first letter of the property name, giving "vNCOptions". Any
		/// binding or observer must use this exact spelling.
		/// </summary>
		[Export("vNCOptions")]
		public string VNCOptions
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.VNCOptions == null) ? string.Empty : c776a41b8682456bb5342249892ced939.VNCOptions;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.VNCOptions != value)
				{
				    WillChangeValue("vNCOptions");
					c776a41b8682456bb5342249892ced939.VNCOptions = value;
					DidChangeValue("vNCOptions");

					OnPropertyChanged("VNCOptions");
				}
			}
		}

		[Export("vNCUrl")]
		public string VNCUrl
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.VNCUrl == null) ? string.Empty : c776a41b8682456bb5342249892ced939.VNCUrl;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.VNCUrl != value)
				{
				    WillChangeValue("vNCUrl");
					c776a41b8682456bb5342249892ced939.VNCUrl = value;
					DidChangeValue("vNCUrl");

					OnPropertyChanged("VNCUrl");
				}
			}
		}

		[Export("vPNDomain")]
		public string VPNDomain
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.VPNDomain == null) ? string.Empty : c776a41b8682456bb5342249892ced939.VPNDomain;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.VPNDomain != value)
				{
				    WillChangeValue("vPNDomain");
					c776a41b8682456bb5342249892ced939.VPNDomain = value;
					DidChangeValue("vPNDomain");

					OnPropertyChanged("VPNDomain");
				}
			}
		}

		[Export("vPNName")]
		public string VPNName
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.VPNName == null) ? string.Empty : c776a41b8682456bb5342249892ced939.VPNName;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.VPNName != value)
				{
				    WillChangeValue("vPNName");
					c776a41b8682456bb5342249892ced939.VPNName = value;
					DidChangeValue("vPNName");

					OnPropertyChanged("VPNName");
				}
			}
		}

		/// <summary>
		/// The value is passed to and from the backing object as a plain string. This class applies
		/// no transformation of its own.
		/// </summary>
		[Export("vPNSafePassword")]
		public string VPNSafePassword
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.VPNSafePassword == null) ? string.Empty : c776a41b8682456bb5342249892ced939.VPNSafePassword;
			}
			set
			{
				// Like the other setters, this one compares with != on strings, which compares by
				// value. So a write of equal text raises no notifications and does not reassign
				// the stored value.
				if (c776a41b8682456bb5342249892ced939.VPNSafePassword != value)
				{
				    WillChangeValue("vPNSafePassword");
					c776a41b8682456bb5342249892ced939.VPNSafePassword = value;
					DidChangeValue("vPNSafePassword");

					OnPropertyChanged("VPNSafePassword");
				}
			}
		}

		[Export("vPNUserName")]
		public string VPNUserName
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.VPNUserName == null) ? string.Empty : c776a41b8682456bb5342249892ced939.VPNUserName;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.VPNUserName != value)
				{
				    WillChangeValue("vPNUserName");
					c776a41b8682456bb5342249892ced939.VPNUserName = value;
					DidChangeValue("vPNUserName");

					OnPropertyChanged("VPNUserName");
				}
			}
		}

		[Export("wakeOnLANBroadcastIPAddress")]
		public string WakeOnLANBroadcastIPAddress
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.WakeOnLANBroadcastIPAddress == null) ? string.Empty : c776a41b8682456bb5342249892ced939.WakeOnLANBroadcastIPAddress;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.WakeOnLANBroadcastIPAddress != value)
				{
				    WillChangeValue("wakeOnLANBroadcastIPAddress");
					c776a41b8682456bb5342249892ced939.WakeOnLANBroadcastIPAddress = value;
					DidChangeValue("wakeOnLANBroadcastIPAddress");

					OnPropertyChanged("WakeOnLANBroadcastIPAddress");
				}
			}
		}

		/// <summary>
		/// This is the only int property in the class. Bindings receive it through the exported int
		/// key.
		/// </summary>
		[Export("wakeOnLANPort")]
		public int WakeOnLANPort
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					// Without a backing object the port reads as 0, which cannot be told apart
					// from a stored port of 0.
					return 0;
				}

				return c776a41b8682456bb5342249892ced939.WakeOnLANPort;
			}
			set
			{
				// The new value is not checked against a port range. Any int, including a negative
				// number, is stored as given.
				if (c776a41b8682456bb5342249892ced939.WakeOnLANPort != value)
				{
				    WillChangeValue("wakeOnLANPort");
					c776a41b8682456bb5342249892ced939.WakeOnLANPort = value;
					DidChangeValue("wakeOnLANPort");

					OnPropertyChanged("WakeOnLANPort");
				}
			}
		}

		[Export("webBrowserUrl")]
		public string WebBrowserUrl
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.WebBrowserUrl == null) ? string.Empty : c776a41b8682456bb5342249892ced939.WebBrowserUrl;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.WebBrowserUrl != value)
				{
				    WillChangeValue("webBrowserUrl");
					c776a41b8682456bb5342249892ced939.WebBrowserUrl = value;
					DidChangeValue("webBrowserUrl");

					OnPropertyChanged("WebBrowserUrl");
				}
			}
		}

		[Export("webBrowserUrlMain")]
		public string WebBrowserUrlMain
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}
				
				return (c776a41b8682456bb5342249892ced939.WebBrowserUrlMain == null) ? string.Empty : c776a41b8682456bb5342249892ced939.WebBrowserUrlMain;
			}
		}
	}
}
