/*
 * Exposes settings held by a backing options object, stored in c243c40e8506061110f9ed0179cedfe3e,
 * as Objective-C key-value properties so AppKit bindings and observers can read and edit them.
 * Each property passes straight through: the getter reads the matching member of the backing
 * object and returns false, 0 or null while that object is absent. The setter writes through to
 * the backing object. When a write changes the value, the assignment is wrapped in WillChangeValue
 * and DidChangeValue under the property's exported key, then reported through OnPropertyChanged
 * with the same key, so key-value observers and property-changed listeners both see each edit. The
 * backing object must be assigned before any setter runs, because every setter reads it before
 * comparing.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{  
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// The Export string is the key that bindings and observers use. The same literal appears
		/// again in WillChangeValue, DidChangeValue and OnPropertyChanged. Renaming the key means
		/// changing all four occurrences together, or observers of the key stop receiving changes.
		/// </summary>
		[Export("filterIgnoreDiacriticalMarks")]
		public bool FilterIgnoreDiacriticalMarks
		{
			// While the backing object is absent, this returns false, the same as a stored false.
			// A binding reading this key cannot tell an unset object from a cleared flag.
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.FilterIgnoreDiacriticalMarks;
			}
			set
			{
				// Comparing first keeps a write of an unchanged value silent. Setting true over a
				// stored true skips the assignment and all three notifications, so a binding that
				// writes back the value it just read causes no notification.
				if (c243c40e8506061110f9ed0179cedfe3e.FilterIgnoreDiacriticalMarks != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it.
					// Key-value observation takes the old value at the first call and the new one
					// at the second, so moving the assignment outside the pair would hand
					// observers the same value twice.
					WillChangeValue("filterIgnoreDiacriticalMarks");
					c243c40e8506061110f9ed0179cedfe3e.FilterIgnoreDiacriticalMarks = value;
					DidChangeValue("filterIgnoreDiacriticalMarks");
					// OnPropertyChanged gets the camelCase exported key, the same key the key-value
					// calls above use. Listeners of each mechanism must match the key form that
					// mechanism uses.
					OnPropertyChanged("filterIgnoreDiacriticalMarks");
				}
			}
		}

		/// <summary>
		/// Integer keys follow the same pattern. The getter returns 0 both when the backing object
		/// is absent and when the stored value really is 0.
		/// </summary>
		[Export("filterInterval")]
		public int FilterInterval
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return 0;

				return c243c40e8506061110f9ed0179cedfe3e.FilterInterval;
			}
			set
			{
				// This is a plain integer comparison. Writing 5 over a stored 5 notifies nothing,
				// while writing 5 over a stored 4 runs the assign-and-notify sequence once.
				if (c243c40e8506061110f9ed0179cedfe3e.FilterInterval != value)
				{
					WillChangeValue("filterInterval");
					c243c40e8506061110f9ed0179cedfe3e.FilterInterval = value;
					DidChangeValue("filterInterval");
					OnPropertyChanged("filterInterval");
				}
			}
		}

		/// <summary>
		/// No range limit is applied here. Zero, negative numbers and very large ints reach the
		/// backing object exactly as given.
		/// </summary>
		[Export("filterMaxItem")]
		public int FilterMaxItem
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return 0;

				return c243c40e8506061110f9ed0179cedfe3e.FilterMaxItem;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.FilterMaxItem != value)
				{
					WillChangeValue("filterMaxItem");
					c243c40e8506061110f9ed0179cedfe3e.FilterMaxItem = value;
					DidChangeValue("filterMaxItem");
					OnPropertyChanged("filterMaxItem");
				}
			}
		}

		[Export("filterTreeListOnlyOnEnterKey")]
		public bool FilterTreeListOnlyOnEnterKey
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.FilterTreeListOnlyOnEnterKey;
			}
			set
			{
				// As with the other flags, only a real change from false to true or from true to
				// false reaches the backing object and raises the notifications.
				if (c243c40e8506061110f9ed0179cedfe3e.FilterTreeListOnlyOnEnterKey != value)
				{
					WillChangeValue("filterTreeListOnlyOnEnterKey");
					c243c40e8506061110f9ed0179cedfe3e.FilterTreeListOnlyOnEnterKey = value;
					DidChangeValue("filterTreeListOnlyOnEnterKey");
					OnPropertyChanged("filterTreeListOnlyOnEnterKey");
				}
			}
		}

		[Export("filterTreeListOnlyOnEnterKeySearchOption")]
		public bool FilterTreeListOnlyOnEnterKeySearchOption
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.FilterTreeListOnlyOnEnterKeySearchOption;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.FilterTreeListOnlyOnEnterKeySearchOption != value)
				{
					WillChangeValue("filterTreeListOnlyOnEnterKeySearchOption");
					c243c40e8506061110f9ed0179cedfe3e.FilterTreeListOnlyOnEnterKeySearchOption = value;
					DidChangeValue("filterTreeListOnlyOnEnterKeySearchOption");
					OnPropertyChanged("filterTreeListOnlyOnEnterKeySearchOption");
				}
			}
		}

		[Export("findRDPGatewayInWindowsVault")]
		public bool FindRDPGatewayInWindowsVault
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.FindRDPGatewayInWindowsVault;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.FindRDPGatewayInWindowsVault != value)
				{
					WillChangeValue("findRDPGatewayInWindowsVault");
					c243c40e8506061110f9ed0179cedfe3e.FindRDPGatewayInWindowsVault = value;
					DidChangeValue("findRDPGatewayInWindowsVault");
					OnPropertyChanged("findRDPGatewayInWindowsVault");
				}
			}
		}

		[Export("firefoxInstallationPath")]
		public string FirefoxInstallationPath
		{
			get 
			{
				// There are two different empty results. The getter returns null when there is no
				// backing object, and an empty string when the object exists but its path is
				// unset. For example, a present object with a null path gives "", while an absent
				// object gives null.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return null;

				if (c243c40e8506061110f9ed0179cedfe3e.FirefoxInstallationPath == null)
					return string.Empty;

				return c243c40e8506061110f9ed0179cedfe3e.FirefoxInstallationPath;
			}
			set
			{
				// String != compares contents, not references, so writing an equal string built
				// elsewhere fires nothing. The getter's null-to-empty mapping is not applied here.
				// If the stored path is null and a binding writes back the "" it read, "" != null
				// holds, so "" is stored and the three notifications fire even though the getter
				// returned "" before and after.
				if (c243c40e8506061110f9ed0179cedfe3e.FirefoxInstallationPath != value)
				{
					WillChangeValue("firefoxInstallationPath");
					// The value is stored as given, so null can be written. The getter then
					// reports it as an empty string again.
					c243c40e8506061110f9ed0179cedfe3e.FirefoxInstallationPath = value;
					DidChangeValue("firefoxInstallationPath");
					OnPropertyChanged("firefoxInstallationPath");
				}
			}
		}

		[Export("focusListByDefault")]
		public bool FocusListByDefault
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.FocusListByDefault;
			}
			set
			{
				// This compares the stored flag with the incoming one before anything is written,
				// the same guard every setter here uses.
				if (c243c40e8506061110f9ed0179cedfe3e.FocusListByDefault != value)
				{
					WillChangeValue("focusListByDefault");
					c243c40e8506061110f9ed0179cedfe3e.FocusListByDefault = value;
					DidChangeValue("focusListByDefault");
					OnPropertyChanged("focusListByDefault");
				}
			}
		}

		[Export("forceFullReconnectWithRDPGateway")]
		public bool ForceFullReconnectWithRDPGateway
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.ForceFullReconnectWithRDPGateway;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.ForceFullReconnectWithRDPGateway != value)
				{
					WillChangeValue("forceFullReconnectWithRDPGateway");
					c243c40e8506061110f9ed0179cedfe3e.ForceFullReconnectWithRDPGateway = value;
					DidChangeValue("forceFullReconnectWithRDPGateway");
					OnPropertyChanged("forceFullReconnectWithRDPGateway");
				}
			}
		}

		[Export("forceRestoreWithDesktopShortcut")]
		public bool ForceRestoreWithDesktopShortcut
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.ForceRestoreWithDesktopShortcut;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.ForceRestoreWithDesktopShortcut != value)
				{
					WillChangeValue("forceRestoreWithDesktopShortcut");
					c243c40e8506061110f9ed0179cedfe3e.ForceRestoreWithDesktopShortcut = value;
					DidChangeValue("forceRestoreWithDesktopShortcut");
					OnPropertyChanged("forceRestoreWithDesktopShortcut");
				}
			}
		}

		[Export("forceShowSessionListAtStartup")]
		public bool ForceShowSessionListAtStartup
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.ForceShowSessionListAtStartup;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.ForceShowSessionListAtStartup != value)
				{
					WillChangeValue("forceShowSessionListAtStartup");
					c243c40e8506061110f9ed0179cedfe3e.ForceShowSessionListAtStartup = value;
					DidChangeValue("forceShowSessionListAtStartup");
					OnPropertyChanged("forceShowSessionListAtStartup");
				}
			}
		}

		[Export("forceUpdate")]
		public bool ForceUpdate
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.ForceUpdate;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.ForceUpdate != value)
				{
					WillChangeValue("forceUpdate");
					c243c40e8506061110f9ed0179cedfe3e.ForceUpdate = value;
					DidChangeValue("forceUpdate");
					OnPropertyChanged("forceUpdate");
				}
			}
		}

		[Export("getFileIconsFromTheirApparentType")]
		public bool GetFileIconsFromTheirApparentType
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.GetFileIconsFromTheirApparentType;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.GetFileIconsFromTheirApparentType != value)
				{
					WillChangeValue("getFileIconsFromTheirApparentType");
					c243c40e8506061110f9ed0179cedfe3e.GetFileIconsFromTheirApparentType = value;
					DidChangeValue("getFileIconsFromTheirApparentType");
					OnPropertyChanged("getFileIconsFromTheirApparentType");
				}
			}
		}

		[Export("googleAuthenticatorAccountNameOverride")]
		public string GoogleAuthenticatorAccountNameOverride
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return null;

				// The null-to-empty mapping is the same as for the other string keys. To detect an
				// unset override, callers should test for an empty string, because null only
				// appears while the backing object is absent.
				if (c243c40e8506061110f9ed0179cedfe3e.GoogleAuthenticatorAccountNameOverride == null)
					return string.Empty;

				return c243c40e8506061110f9ed0179cedfe3e.GoogleAuthenticatorAccountNameOverride;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.GoogleAuthenticatorAccountNameOverride != value)
				{
					WillChangeValue("googleAuthenticatorAccountNameOverride");
					c243c40e8506061110f9ed0179cedfe3e.GoogleAuthenticatorAccountNameOverride = value;
					DidChangeValue("googleAuthenticatorAccountNameOverride");
					OnPropertyChanged("googleAuthenticatorAccountNameOverride");
				}
			}
		}

		[Export("googleChromeInstallationPath")]
		public string GoogleChromeInstallationPath
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return null;

				if (c243c40e8506061110f9ed0179cedfe3e.GoogleChromeInstallationPath == null)
					return string.Empty;

				return c243c40e8506061110f9ed0179cedfe3e.GoogleChromeInstallationPath;
			}
			set
			{
				// Writing null when the stored path is "" counts as a change and stores null. The
				// getter still reports "", so observers are told of an edit whose visible value
				// did not change.
				if (c243c40e8506061110f9ed0179cedfe3e.GoogleChromeInstallationPath != value)
				{
					WillChangeValue("googleChromeInstallationPath");
					c243c40e8506061110f9ed0179cedfe3e.GoogleChromeInstallationPath = value;
					DidChangeValue("googleChromeInstallationPath");
					OnPropertyChanged("googleChromeInstallationPath");
				}
			}
		}

		[Export("grabInput")]
		public bool GrabInput
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.GrabInput;
			}
			set
			{
				// The setter keeps the usual order, with the store in the backing object between
				// the two key-value calls and OnPropertyChanged last. Listeners on either
				// mechanism therefore read the new value when they are called.
				if (c243c40e8506061110f9ed0179cedfe3e.GrabInput != value)
				{
					WillChangeValue("grabInput");
					c243c40e8506061110f9ed0179cedfe3e.GrabInput = value;
					DidChangeValue("grabInput");
					OnPropertyChanged("grabInput");
				}
			}
		}

		[Export("groupDashboardDisplayMax")]
		public int GroupDashboardDisplayMax
		{
			get 
			{
				// An absent backing object reads as 0 here. Anything that treats this value as a
				// count sees zero items until the object is assigned.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return 0;

				return c243c40e8506061110f9ed0179cedfe3e.GroupDashboardDisplayMax;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.GroupDashboardDisplayMax != value)
				{
					WillChangeValue("groupDashboardDisplayMax");
					c243c40e8506061110f9ed0179cedfe3e.GroupDashboardDisplayMax = value;
					DidChangeValue("groupDashboardDisplayMax");
					OnPropertyChanged("groupDashboardDisplayMax");
				}
			}
		}

		/// <summary>
		/// The exported key lowercases only the first letter of the property name, giving "hDPI…"
		/// rather than "hdpi…". Key-value keys are case-sensitive, so the notification strings must
		/// keep exactly this form.
		/// </summary>
		[Export("hDPIForceScaleToolStrip")]
		public bool HDPIForceScaleToolStrip
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HDPIForceScaleToolStrip;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HDPIForceScaleToolStrip != value)
				{
					WillChangeValue("hDPIForceScaleToolStrip");
					c243c40e8506061110f9ed0179cedfe3e.HDPIForceScaleToolStrip = value;
					DidChangeValue("hDPIForceScaleToolStrip");
					OnPropertyChanged("hDPIForceScaleToolStrip");
				}
			}
		}

		/// <summary>
		/// The Hide keys from here on are independent bool flags. Each setter stores and notifies
		/// only its own key and touches no other property.
		/// </summary>
		[Export("hideConnectionInformationPanel")]
		public bool HideConnectionInformationPanel
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideConnectionInformationPanel;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideConnectionInformationPanel != value)
				{
					WillChangeValue("hideConnectionInformationPanel");
					c243c40e8506061110f9ed0179cedfe3e.HideConnectionInformationPanel = value;
					DidChangeValue("hideConnectionInformationPanel");
					OnPropertyChanged("hideConnectionInformationPanel");
				}
			}
		}

		[Export("hideConnectionMacroScriptPanel")]
		public bool HideConnectionMacroScriptPanel
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideConnectionMacroScriptPanel;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideConnectionMacroScriptPanel != value)
				{
					WillChangeValue("hideConnectionMacroScriptPanel");
					c243c40e8506061110f9ed0179cedfe3e.HideConnectionMacroScriptPanel = value;
					DidChangeValue("hideConnectionMacroScriptPanel");
					OnPropertyChanged("hideConnectionMacroScriptPanel");
				}
			}
		}

		[Export("hideConnectionOverviewPanel")]
		public bool HideConnectionOverviewPanel
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideConnectionOverviewPanel;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideConnectionOverviewPanel != value)
				{
					WillChangeValue("hideConnectionOverviewPanel");
					c243c40e8506061110f9ed0179cedfe3e.HideConnectionOverviewPanel = value;
					DidChangeValue("hideConnectionOverviewPanel");
					OnPropertyChanged("hideConnectionOverviewPanel");
				}
			}
		}

		[Export("hideConnectionRemoteManagementPanel")]
		public bool HideConnectionRemoteManagementPanel
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideConnectionRemoteManagementPanel;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideConnectionRemoteManagementPanel != value)
				{
					WillChangeValue("hideConnectionRemoteManagementPanel");
					c243c40e8506061110f9ed0179cedfe3e.HideConnectionRemoteManagementPanel = value;
					DidChangeValue("hideConnectionRemoteManagementPanel");
					OnPropertyChanged("hideConnectionRemoteManagementPanel");
				}
			}
		}

		[Export("hideDetailsPanel")]
		public bool HideDetailsPanel
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideDetailsPanel;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideDetailsPanel != value)
				{
					WillChangeValue("hideDetailsPanel");
					c243c40e8506061110f9ed0179cedfe3e.HideDetailsPanel = value;
					DidChangeValue("hideDetailsPanel");
					OnPropertyChanged("hideDetailsPanel");
				}
			}
		}

		[Export("hideEntryCountLabel")]
		public bool HideEntryCountLabel
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideEntryCountLabel;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideEntryCountLabel != value)
				{
					WillChangeValue("hideEntryCountLabel");
					c243c40e8506061110f9ed0179cedfe3e.HideEntryCountLabel = value;
					DidChangeValue("hideEntryCountLabel");
					OnPropertyChanged("hideEntryCountLabel");
				}
			}
		}

		[Export("hideFollowUs")]
		public bool HideFollowUs
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideFollowUs;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideFollowUs != value)
				{
					WillChangeValue("hideFollowUs");
					c243c40e8506061110f9ed0179cedfe3e.HideFollowUs = value;
					DidChangeValue("hideFollowUs");
					OnPropertyChanged("hideFollowUs");
				}
			}
		}

		/// <summary>
		/// Long keys like this one must stay identical, character for character, across the Export
		/// attribute and the three notification calls. A single mismatched letter leaves observers
		/// of the exported key without updates.
		/// </summary>
		[Export("hideLastOpenedPlayListInPlayListManagement")]
		public bool HideLastOpenedPlayListInPlayListManagement
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideLastOpenedPlayListInPlayListManagement;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideLastOpenedPlayListInPlayListManagement != value)
				{
					WillChangeValue("hideLastOpenedPlayListInPlayListManagement");
					c243c40e8506061110f9ed0179cedfe3e.HideLastOpenedPlayListInPlayListManagement = value;
					DidChangeValue("hideLastOpenedPlayListInPlayListManagement");
					OnPropertyChanged("hideLastOpenedPlayListInPlayListManagement");
				}
			}
		}

		[Export("hideMacroScriptToolNode")]
		public bool HideMacroScriptToolNode
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideMacroScriptToolNode;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideMacroScriptToolNode != value)
				{
					WillChangeValue("hideMacroScriptToolNode");
					c243c40e8506061110f9ed0179cedfe3e.HideMacroScriptToolNode = value;
					DidChangeValue("hideMacroScriptToolNode");
					OnPropertyChanged("hideMacroScriptToolNode");
				}
			}
		}

		[Export("hideMdiOverflow")]
		public bool HideMdiOverflow
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideMdiOverflow;
			}
			set
			{
				// If the value changes, DidChangeValue and OnPropertyChanged run once each for
				// this one write. No batching or deferral happens across different keys.
				if (c243c40e8506061110f9ed0179cedfe3e.HideMdiOverflow != value)
				{
					WillChangeValue("hideMdiOverflow");
					c243c40e8506061110f9ed0179cedfe3e.HideMdiOverflow = value;
					DidChangeValue("hideMdiOverflow");
					OnPropertyChanged("hideMdiOverflow");
				}
			}
		}

		[Export("hideTabStripPageIcons")]
		public bool HideTabStripPageIcons
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideTabStripPageIcons;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideTabStripPageIcons != value)
				{
					WillChangeValue("hideTabStripPageIcons");
					c243c40e8506061110f9ed0179cedfe3e.HideTabStripPageIcons = value;
					DidChangeValue("hideTabStripPageIcons");
					OnPropertyChanged("hideTabStripPageIcons");
				}
			}
		}

		/// <summary>
		/// Another option added in this pattern needs all of the same pieces to behave like the
		/// others: the Export attribute, a getter guarded against the absent backing object, and a
		/// setter that compares before notifying, with one key string used in every place.
		/// </summary>
		[Export("hideVersionLabel")]
		public bool HideVersionLabel
		{
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
					return false;

				return c243c40e8506061110f9ed0179cedfe3e.HideVersionLabel;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.HideVersionLabel != value)
				{
					WillChangeValue("hideVersionLabel");
					c243c40e8506061110f9ed0179cedfe3e.HideVersionLabel = value;
					DidChangeValue("hideVersionLabel");
					OnPropertyChanged("hideVersionLabel");
				}
			}
		}
	}
}
