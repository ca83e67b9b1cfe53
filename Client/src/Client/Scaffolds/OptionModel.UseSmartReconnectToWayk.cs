using System;

using Foundation;
using AppKit;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
		// The [Export] value here needs to match the bound property key in the XIB
		[Export("useSmartReconnectFullscreen")]
		public Boolean UseSmartReconnectFullscreen
		{
			get
			{
				// With no m_option loaded, the check box shows unchecked rather than failing
				// during XIB loading.
				if (m_option == null)
				{
					return false;
				}
				return m_option.UseSmartReconnectFullscreen;
			}
			set
			{
				// Notify only on a real change. A binding that writes back the value it just read
				// then raises no second round of notifications.
				if (m_option.UseSmartReconnectFullscreen != value)
				{
					// WillChangeValue and DidChangeValue must bracket the assignment with the same
					// key as the Export attribute. Observers read the old value before the write
					// and the new value after it, and a mismatched key leaves the XIB binding
					// stale.
					WillChangeValue("useSmartReconnectFullscreen");
					m_option.UseSmartReconnectFullscreen = value;
					DidChangeValue("useSmartReconnectFullscreen");
					// OnPropertyChanged runs only after the Cocoa notification has finished. It
					// reuses the same camel-case key, so any listener must match on the export
					// name, not on the C# property name.
					OnPropertyChanged("useSmartReconnectFullscreen");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("useSQLConnection")]
		public Boolean UseSQLConnection
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.UseSQLConnection;
			}
			set
			{
				if (m_option.UseSQLConnection != value)
				{
					WillChangeValue("useSQLConnection");
					m_option.UseSQLConnection = value;
					DidChangeValue("useSQLConnection");
					OnPropertyChanged("useSQLConnection");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("useTempFolder")]
		public Boolean UseTempFolder
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.UseTempFolder;
			}
			set
			{
				if (m_option.UseTempFolder != value)
				{
					WillChangeValue("useTempFolder");
					m_option.UseTempFolder = value;
					DidChangeValue("useTempFolder");
					OnPropertyChanged("useTempFolder");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("useTouchUI")]
		public Boolean UseTouchUI
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.UseTouchUI;
			}
			set
			{
				if (m_option.UseTouchUI != value)
				{
					WillChangeValue("useTouchUI");
					m_option.UseTouchUI = value;
					DidChangeValue("useTouchUI");
					OnPropertyChanged("useTouchUI");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("useWebPageTitleAsMainTabText")]
		public Boolean UseWebPageTitleAsMainTabText
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.UseWebPageTitleAsMainTabText;
			}
			set
			{
				if (m_option.UseWebPageTitleAsMainTabText != value)
				{
					WillChangeValue("useWebPageTitleAsMainTabText");
					m_option.UseWebPageTitleAsMainTabText = value;
					DidChangeValue("useWebPageTitleAsMainTabText");
					OnPropertyChanged("useWebPageTitleAsMainTabText");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("videoRecorderFrameRate")]
		public Int32 VideoRecorderFrameRate
		{
			// Unlike the string properties, numeric keys cannot tell "nothing loaded" from a
			// stored zero.
			get
			{
				if (m_option == null)
				{
					// With no m_option loaded, this reads 0, the same value as a stored frame rate
					// of zero.
					return default(int);
				}
				return m_option.VideoRecorderFrameRate;
			}
			set
			{
				// The value is stored exactly as the control sends it; no range is applied here,
				// so zero or negative rates reach m_option unchanged.
				if (m_option.VideoRecorderFrameRate != value)
				{
					// The key string must stay the same in all four places: the Export attribute,
					// both Cocoa calls and OnPropertyChanged.
					WillChangeValue("videoRecorderFrameRate");
					m_option.VideoRecorderFrameRate = value;
					DidChangeValue("videoRecorderFrameRate");
					OnPropertyChanged("videoRecorderFrameRate");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("videoRecorderOpenFileLocation")]
		public Boolean VideoRecorderOpenFileLocation
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.VideoRecorderOpenFileLocation;
			}
			set
			{
				if (m_option.VideoRecorderOpenFileLocation != value)
				{
					WillChangeValue("videoRecorderOpenFileLocation");
					m_option.VideoRecorderOpenFileLocation = value;
					DidChangeValue("videoRecorderOpenFileLocation");
					OnPropertyChanged("videoRecorderOpenFileLocation");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("videoRecorderShowCursor")]
		public Boolean VideoRecorderShowCursor
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.VideoRecorderShowCursor;
			}
			set
			{
				if (m_option.VideoRecorderShowCursor != value)
				{
					WillChangeValue("videoRecorderShowCursor");
					m_option.VideoRecorderShowCursor = value;
					DidChangeValue("videoRecorderShowCursor");
					OnPropertyChanged("videoRecorderShowCursor");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("virtualBoxInstallationPath")]
		public String VirtualBoxInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					// With no m_option loaded, string keys give null, not string.Empty. Bindings
					// can tell "nothing loaded" apart from "loaded but blank" only through this
					// difference.
					return null;
				}
				// A stored null and a stored empty string both read back as string.Empty, so a
				// bound text field shows an empty field for either. Only a missing m_option yields
				// null.
				return string.IsNullOrEmpty(m_option.VirtualBoxInstallationPath) ? string.Empty : m_option.VirtualBoxInstallationPath;
			}
			set
			{
				// This compares the raw stored value, not the normalized one the getter returns.
				// If the stored value is null and the field sends "", the two differ, so the
				// change notifications fire and "" is stored even though the getter showed no
				// change.
				if (m_option.VirtualBoxInstallationPath != value)
				{
					WillChangeValue("virtualBoxInstallationPath");
					m_option.VirtualBoxInstallationPath = value;
					DidChangeValue("virtualBoxInstallationPath");
					OnPropertyChanged("virtualBoxInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("virtualMachineThumbnailHeight")]
		public Int32 VirtualMachineThumbnailHeight
		{
			get
			{
				// Height and width are separate keys, each notifying alone. Setting both triggers
				// two rounds of notifications, and observers may see a new height paired with the
				// old width in between.
				if (m_option == null)
				{
					return default(int);
				}
				return m_option.VirtualMachineThumbnailHeight;
			}
			set
			{
				// The value is passed through as given. Any limit on thumbnail size must be
				// enforced elsewhere or by the bound control's formatter.
				if (m_option.VirtualMachineThumbnailHeight != value)
				{
					WillChangeValue("virtualMachineThumbnailHeight");
					m_option.VirtualMachineThumbnailHeight = value;
					DidChangeValue("virtualMachineThumbnailHeight");
					OnPropertyChanged("virtualMachineThumbnailHeight");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("virtualMachineThumbnailWidth")]
		public Int32 VirtualMachineThumbnailWidth
		{
			get
			{
				if (m_option == null)
				{
					return default(int);
				}
				return m_option.VirtualMachineThumbnailWidth;
			}
			set
			{
				if (m_option.VirtualMachineThumbnailWidth != value)
				{
					WillChangeValue("virtualMachineThumbnailWidth");
					m_option.VirtualMachineThumbnailWidth = value;
					DidChangeValue("virtualMachineThumbnailWidth");
					OnPropertyChanged("virtualMachineThumbnailWidth");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("virtualPCInstallationPath")]
		public String VirtualPCInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.VirtualPCInstallationPath) ? string.Empty : m_option.VirtualPCInstallationPath;
			}
			set
			{
				if (m_option.VirtualPCInstallationPath != value)
				{
					WillChangeValue("virtualPCInstallationPath");
					m_option.VirtualPCInstallationPath = value;
					DidChangeValue("virtualPCInstallationPath");
					OnPropertyChanged("virtualPCInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vMRCInstallationPath")]
		public String VMRCInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.VMRCInstallationPath) ? string.Empty : m_option.VMRCInstallationPath;
			}
			set
			{
				if (m_option.VMRCInstallationPath != value)
				{
					// The key begins with a lower-case v followed by upper-case MRC. The XIB
					// binding must use exactly this spelling, because the key is not derived from
					// the property name.
					WillChangeValue("vMRCInstallationPath");
					m_option.VMRCInstallationPath = value;
					DidChangeValue("vMRCInstallationPath");
					OnPropertyChanged("vMRCInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vMwareInfrastructureInstallationPath")]
		public String VMwareInfrastructureInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.VMwareInfrastructureInstallationPath) ? string.Empty : m_option.VMwareInfrastructureInstallationPath;
			}
			set
			{
				if (m_option.VMwareInfrastructureInstallationPath != value)
				{
					// The key keeps the lower-case v then upper-case M spelling, like the other
					// vMware path keys. Renaming it here also requires changing the XIB binding.
					WillChangeValue("vMwareInfrastructureInstallationPath");
					m_option.VMwareInfrastructureInstallationPath = value;
					DidChangeValue("vMwareInfrastructureInstallationPath");
					OnPropertyChanged("vMwareInfrastructureInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vMwarePlayerInstallationPath")]
		public String VMwarePlayerInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.VMwarePlayerInstallationPath) ? string.Empty : m_option.VMwarePlayerInstallationPath;
			}
			set
			{
				if (m_option.VMwarePlayerInstallationPath != value)
				{
					WillChangeValue("vMwarePlayerInstallationPath");
					m_option.VMwarePlayerInstallationPath = value;
					DidChangeValue("vMwarePlayerInstallationPath");
					OnPropertyChanged("vMwarePlayerInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vmWareUseLegacyPowerCli")]
		public Boolean VmWareUseLegacyPowerCli
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.VmWareUseLegacyPowerCli;
			}
			set
			{
				// The flag is stored as given, and observers are told only when it actually flips.
				if (m_option.VmWareUseLegacyPowerCli != value)
				{
					// This key's spelling differs from the vMware path keys ("vmWare" rather than
					// "vMware"). Each key must be copied as written, not normalized.
					WillChangeValue("vmWareUseLegacyPowerCli");
					m_option.VmWareUseLegacyPowerCli = value;
					DidChangeValue("vmWareUseLegacyPowerCli");
					OnPropertyChanged("vmWareUseLegacyPowerCli");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vMwareWorkstationInstallationPath")]
		public String VMwareWorkstationInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.VMwareWorkstationInstallationPath) ? string.Empty : m_option.VMwareWorkstationInstallationPath;
			}
			set
			{
				if (m_option.VMwareWorkstationInstallationPath != value)
				{
					WillChangeValue("vMwareWorkstationInstallationPath");
					m_option.VMwareWorkstationInstallationPath = value;
					DidChangeValue("vMwareWorkstationInstallationPath");
					OnPropertyChanged("vMwareWorkstationInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vNCInstallationPath")]
		public String VNCInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.VNCInstallationPath) ? string.Empty : m_option.VNCInstallationPath;
			}
			set
			{
				if (m_option.VNCInstallationPath != value)
				{
					WillChangeValue("vNCInstallationPath");
					m_option.VNCInstallationPath = value;
					DidChangeValue("vNCInstallationPath");
					OnPropertyChanged("vNCInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vNCPlusInstallationPath")]
		public String VNCPlusInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.VNCPlusInstallationPath) ? string.Empty : m_option.VNCPlusInstallationPath;
			}
			set
			{
				if (m_option.VNCPlusInstallationPath != value)
				{
					WillChangeValue("vNCPlusInstallationPath");
					m_option.VNCPlusInstallationPath = value;
					DidChangeValue("vNCPlusInstallationPath");
					OnPropertyChanged("vNCPlusInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("vPNExistingSessionWaitTime")]
		public Int32 VPNExistingSessionWaitTime
		{
			get
			{
				if (m_option == null)
				{
					return default(int);
				}
				return m_option.VPNExistingSessionWaitTime;
			}
			set
			{
				// The wait time is stored as given, with no unit conversion or bounds. Zero or
				// negative values reach m_option as entered.
				if (m_option.VPNExistingSessionWaitTime != value)
				{
					WillChangeValue("vPNExistingSessionWaitTime");
					m_option.VPNExistingSessionWaitTime = value;
					DidChangeValue("vPNExistingSessionWaitTime");
					OnPropertyChanged("vPNExistingSessionWaitTime");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("wakeOnLanAutoCloseMessage")]
		public Boolean WakeOnLanAutoCloseMessage
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.WakeOnLanAutoCloseMessage;
			}
			set
			{
				if (m_option.WakeOnLanAutoCloseMessage != value)
				{
					WillChangeValue("wakeOnLanAutoCloseMessage");
					m_option.WakeOnLanAutoCloseMessage = value;
					DidChangeValue("wakeOnLanAutoCloseMessage");
					OnPropertyChanged("wakeOnLanAutoCloseMessage");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("wakeOnLanAutoCloseMessageSeconds")]
		public Int32 WakeOnLanAutoCloseMessageSeconds
		{
			get
			{
				if (m_option == null)
				{
					return default(int);
				}
				return m_option.WakeOnLanAutoCloseMessageSeconds;
			}
			set
			{
				// These seconds are independent of the auto-close flag above. The flag can be off
				// while a count is stored, and each key notifies on its own.
				if (m_option.WakeOnLanAutoCloseMessageSeconds != value)
				{
					WillChangeValue("wakeOnLanAutoCloseMessageSeconds");
					m_option.WakeOnLanAutoCloseMessageSeconds = value;
					DidChangeValue("wakeOnLanAutoCloseMessageSeconds");
					OnPropertyChanged("wakeOnLanAutoCloseMessageSeconds");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("wakeOnLANBroadcastIPAddress")]
		public String WakeOnLANBroadcastIPAddress
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				// An empty broadcast address and an unset one look identical to the bound field,
				// both showing string.Empty.
				return string.IsNullOrEmpty(m_option.WakeOnLANBroadcastIPAddress) ? string.Empty : m_option.WakeOnLANBroadcastIPAddress;
			}
			set
			{
				if (m_option.WakeOnLANBroadcastIPAddress != value)
				{
					// The text is stored verbatim and not parsed as an address here. Whatever the
					// field sends becomes the stored value.
					WillChangeValue("wakeOnLANBroadcastIPAddress");
					m_option.WakeOnLANBroadcastIPAddress = value;
					DidChangeValue("wakeOnLANBroadcastIPAddress");
					OnPropertyChanged("wakeOnLANBroadcastIPAddress");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("wakeOnLanPort")]
		public Int32 WakeOnLanPort
		{
			get
			{
				if (m_option == null)
				{
					return default(int);
				}
				return m_option.WakeOnLanPort;
			}
			set
			{
				// The port is stored as any Int32, with no check against the valid port range
				// here.
				if (m_option.WakeOnLanPort != value)
				{
					WillChangeValue("wakeOnLanPort");
					m_option.WakeOnLanPort = value;
					DidChangeValue("wakeOnLanPort");
					OnPropertyChanged("wakeOnLanPort");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("waykNowDefaultFriendlyName")]
		public String WaykNowDefaultFriendlyName
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				// When the name is unset, the field shows empty rather than a placeholder drawn
				// from elsewhere.
				return string.IsNullOrEmpty(m_option.WaykNowDefaultFriendlyName) ? string.Empty : m_option.WaykNowDefaultFriendlyName;
			}
			set
			{
				if (m_option.WaykNowDefaultFriendlyName != value)
				{
					WillChangeValue("waykNowDefaultFriendlyName");
					m_option.WaykNowDefaultFriendlyName = value;
					DidChangeValue("waykNowDefaultFriendlyName");
					OnPropertyChanged("waykNowDefaultFriendlyName");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("waykNowInstallationPath")]
		public String WaykNowInstallationPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.WaykNowInstallationPath) ? string.Empty : m_option.WaykNowInstallationPath;
			}
			set
			{
				if (m_option.WaykNowInstallationPath != value)
				{
					WillChangeValue("waykNowInstallationPath");
					m_option.WaykNowInstallationPath = value;
					DidChangeValue("waykNowInstallationPath");
					OnPropertyChanged("waykNowInstallationPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("waykNowLogFilter")]
		public String WaykNowLogFilter
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.WaykNowLogFilter) ? string.Empty : m_option.WaykNowLogFilter;
			}
			set
			{
				if (m_option.WaykNowLogFilter != value)
				{
					// The filter text is stored verbatim. The getter maps a stored null to
					// string.Empty, so reading back cannot tell the two apart.
					WillChangeValue("waykNowLogFilter");
					m_option.WaykNowLogFilter = value;
					DidChangeValue("waykNowLogFilter");
					OnPropertyChanged("waykNowLogFilter");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("waykNowLogPath")]
		public String WaykNowLogPath
		{
			get
			{
				if (m_option == null)
				{
					return null;
				}
				return string.IsNullOrEmpty(m_option.WaykNowLogPath) ? string.Empty : m_option.WaykNowLogPath;
			}
			set
			{
				if (m_option.WaykNowLogPath != value)
				{
					// The path is stored as typed. The getter normalizes only for display and does
					// not change what is persisted.
					WillChangeValue("waykNowLogPath");
					m_option.WaykNowLogPath = value;
					DidChangeValue("waykNowLogPath");
					OnPropertyChanged("waykNowLogPath");
				}
			}
		}

		// The [Export] value here needs to match the bound property key in the XIB
		[Export("waykUseOpenGL")]
		public Boolean WaykUseOpenGL
		{
			get
			{
				if (m_option == null)
				{
					return false;
				}
				return m_option.WaykUseOpenGL;
			}
			set
			{
				if (m_option.WaykUseOpenGL != value)
				{
					// This follows the same rule as every key here: the Will/Did pair surrounds
					// the write, and OnPropertyChanged comes last.
					WillChangeValue("waykUseOpenGL");
					m_option.WaykUseOpenGL = value;
					DidChangeValue("waykUseOpenGL");
					OnPropertyChanged("waykUseOpenGL");
				}
			}
		}
    }
}
