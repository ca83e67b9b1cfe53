/*
 * Exposes a run of option values held by the object in c243c40e8506061110f9ed0179cedfe3e as
 * key-value-observable properties, so Objective-C code and Cocoa bindings can read and write them
 * under their exported keys. Each getter reads straight through to that object and returns a fixed
 * default (null, false or 0) when the object is absent, and string getters turn a stored null into
 * an empty string. Each setter writes through only when the new value differs. It brackets the
 * write with WillChangeValue and DidChangeValue on the exported key, then calls OnPropertyChanged
 * with the C# property name. These properties keep no value of their own, so every read reflects
 * the current state of that object.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// The exported key is the property name with only its first character lowered, so
		/// SSHTerminalColorNormalWhite becomes sSHTerminalColorNormalWhite, not
		/// sshTerminalColorNormalWhite. A binding must use this exact spelling or it will not match
		/// the property.
		/// </summary>
		[Export("sSHTerminalColorNormalWhite")] 
		public string SSHTerminalColorNormalWhite 
		{ 
			get 
			{
				// A missing backing object yields null, while a present object with a null
				// property yields an empty string below. This difference is the only way a caller
				// can tell the two cases apart.
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalWhite == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalWhite;
			} 
			set 
			{ 
				// String != in C# compares contents, so assigning an equal string sends no
				// notifications. The getter maps null to empty, but this test sees the raw stored
				// value. So assigning an empty string over a stored null counts as a change: it
				// stores the empty string and notifies, although the getter returned an empty
				// string both before and after.
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalWhite != value) 
				{
					// WillChangeValue must come before the write and DidChangeValue after it, both
					// with the same exported key. Observers can read the old value on the first
					// call and the new one on the second; an unpaired call would leave key-value
					// observing out of step.
					WillChangeValue("sSHTerminalColorNormalWhite"); 
					c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalWhite = value; 
					DidChangeValue("sSHTerminalColorNormalWhite"); 
					// OnPropertyChanged takes the C# name, not the exported key, and runs after
					// both Cocoa notifications. Listeners of either kind therefore find the new
					// value already stored.
					OnPropertyChanged("SSHTerminalColorNormalWhite"); 
				} 
			} 
		}
		[Export("sSHTerminalColorNormalYellow")] 
		public string SSHTerminalColorNormalYellow 
		{ 
			get 
			{
				// Same two-level default as the white colour entry: null for no backing object,
				// empty for a null stored colour.
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalYellow == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalYellow;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalYellow != value) 
				{
					WillChangeValue("sSHTerminalColorNormalYellow"); 
					c243c40e8506061110f9ed0179cedfe3e.SSHTerminalColorNormalYellow = value; 
					DidChangeValue("sSHTerminalColorNormalYellow"); 
					OnPropertyChanged("SSHTerminalColorNormalYellow"); 
				} 
			} 
		}
		/// <summary>
		/// Held as a string, so no date parsing or validation happens at this layer. Whatever text
		/// the backing object stores is passed through unchanged, with null shown as empty.
		/// </summary>
		[Export("standardRegistrationDate")] 
		public string StandardRegistrationDate 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationDate == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationDate;
			} 
			set 
			{ 
				// Setting the same text again, for example an identical date string, skips the
				// write and all three notifications.
				if (c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationDate != value) 
				{
					WillChangeValue("standardRegistrationDate"); 
					c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationDate = value; 
					DidChangeValue("standardRegistrationDate"); 
					OnPropertyChanged("StandardRegistrationDate"); 
				} 
			} 
		}
		/// <summary>
		/// Uses the same pattern as the other registration entries. Each registration value has its
		/// own key, so changing one never notifies observers of another.
		/// </summary>
		[Export("standardRegistrationEmail")] 
		public string StandardRegistrationEmail 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationEmail == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationEmail;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationEmail != value) 
				{
					WillChangeValue("standardRegistrationEmail"); 
					c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationEmail = value; 
					DidChangeValue("standardRegistrationEmail"); 
					OnPropertyChanged("StandardRegistrationEmail"); 
				} 
			} 
		}
		[Export("standardRegistrationTag")] 
		public string StandardRegistrationTag 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationTag == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationTag;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationTag != value) 
				{
					WillChangeValue("standardRegistrationTag"); 
					c243c40e8506061110f9ed0179cedfe3e.StandardRegistrationTag = value; 
					DidChangeValue("standardRegistrationTag"); 
					OnPropertyChanged("StandardRegistrationTag"); 
				} 
			} 
		}
		/// <summary>
		/// A value-type getter cannot use null for the missing case. A missing backing object
		/// therefore reads as false, which looks the same as a stored false.
		/// </summary>
		[Export("startKeyAgentOnApplicationStart")] 
		public bool StartKeyAgentOnApplicationStart 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.StartKeyAgentOnApplicationStart;
			} 
			set 
			{ 
				// Bool comparison is exact, so setting true over true returns without touching the
				// backing object or notifying anyone.
				if (c243c40e8506061110f9ed0179cedfe3e.StartKeyAgentOnApplicationStart != value) 
				{
					WillChangeValue("startKeyAgentOnApplicationStart"); 
					c243c40e8506061110f9ed0179cedfe3e.StartKeyAgentOnApplicationStart = value; 
					DidChangeValue("startKeyAgentOnApplicationStart"); 
					OnPropertyChanged("StartKeyAgentOnApplicationStart"); 
				} 
			} 
		}
		/// <summary>
		/// Like the other bool entries, this returns false when the backing object is absent, so a
		/// bound checkbox shows unchecked in that case.
		/// </summary>
		[Export("startMinimized")] 
		public bool StartMinimized 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.StartMinimized;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.StartMinimized != value) 
				{
					WillChangeValue("startMinimized"); 
					c243c40e8506061110f9ed0179cedfe3e.StartMinimized = value; 
					DidChangeValue("startMinimized"); 
					OnPropertyChanged("StartMinimized"); 
				} 
			} 
		}
		/// <summary>
		/// With no backing object this reads as 0, the same as a stored zero delay. The setter
		/// applies no range check, so any int, negative ones included, is stored and announced as
		/// given.
		/// </summary>
		[Export("startupDelay")] 
		public int StartupDelay 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return 0; }
				return c243c40e8506061110f9ed0179cedfe3e.StartupDelay;
			} 
			set 
			{ 
				// Int comparison is exact. Assigning 5 when 5 is stored skips all three
				// notifications; assigning 6 runs all of them in order.
				if (c243c40e8506061110f9ed0179cedfe3e.StartupDelay != value) 
				{
					WillChangeValue("startupDelay"); 
					c243c40e8506061110f9ed0179cedfe3e.StartupDelay = value; 
					DidChangeValue("startupDelay"); 
					OnPropertyChanged("StartupDelay"); 
				} 
			} 
		}
		/// <summary>
		/// A plain pass-through bool: the getter defaults to false, and the setter notifies only on
		/// a real change.
		/// </summary>
		[Export("supportsAutomaticGraphicsSwitching")] 
		public bool SupportsAutomaticGraphicsSwitching 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.SupportsAutomaticGraphicsSwitching;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.SupportsAutomaticGraphicsSwitching != value) 
				{
					WillChangeValue("supportsAutomaticGraphicsSwitching"); 
					c243c40e8506061110f9ed0179cedfe3e.SupportsAutomaticGraphicsSwitching = value; 
					DidChangeValue("supportsAutomaticGraphicsSwitching"); 
					OnPropertyChanged("SupportsAutomaticGraphicsSwitching"); 
				} 
			} 
		}
		/// <summary>
		/// No unit conversion is applied here; the int goes to and from the backing object exactly
		/// as stored.
		/// </summary>
		[Export("synchronizerAutomaticRefreshTimer")] 
		public int SynchronizerAutomaticRefreshTimer 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return 0; }
				return c243c40e8506061110f9ed0179cedfe3e.SynchronizerAutomaticRefreshTimer;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.SynchronizerAutomaticRefreshTimer != value) 
				{
					WillChangeValue("synchronizerAutomaticRefreshTimer"); 
					c243c40e8506061110f9ed0179cedfe3e.SynchronizerAutomaticRefreshTimer = value; 
					DidChangeValue("synchronizerAutomaticRefreshTimer"); 
					OnPropertyChanged("SynchronizerAutomaticRefreshTimer"); 
				} 
			} 
		}
		/// <summary>
		/// The two synchronizer flags below have independent keys, so toggling one sends no
		/// notification for the other.
		/// </summary>
		[Export("synchronizerEnableExecution")] 
		public bool SynchronizerEnableExecution 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.SynchronizerEnableExecution;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.SynchronizerEnableExecution != value) 
				{
					WillChangeValue("synchronizerEnableExecution"); 
					c243c40e8506061110f9ed0179cedfe3e.SynchronizerEnableExecution = value; 
					DidChangeValue("synchronizerEnableExecution"); 
					OnPropertyChanged("SynchronizerEnableExecution"); 
				} 
			} 
		}
		[Export("synchronizerForceAutomaticRefresh")] 
		public bool SynchronizerForceAutomaticRefresh 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.SynchronizerForceAutomaticRefresh;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.SynchronizerForceAutomaticRefresh != value) 
				{
					WillChangeValue("synchronizerForceAutomaticRefresh"); 
					c243c40e8506061110f9ed0179cedfe3e.SynchronizerForceAutomaticRefresh = value; 
					DidChangeValue("synchronizerForceAutomaticRefresh"); 
					OnPropertyChanged("SynchronizerForceAutomaticRefresh"); 
				} 
			} 
		}
		/// <summary>
		/// 0 is returned both when the backing object is missing and when it stores 0, so a bound
		/// control cannot use 0 to detect absence.
		/// </summary>
		[Export("tabMaxWidth")] 
		public int TabMaxWidth 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return 0; }
				return c243c40e8506061110f9ed0179cedfe3e.TabMaxWidth;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TabMaxWidth != value) 
				{
					WillChangeValue("tabMaxWidth"); 
					c243c40e8506061110f9ed0179cedfe3e.TabMaxWidth = value; 
					DidChangeValue("tabMaxWidth"); 
					OnPropertyChanged("TabMaxWidth"); 
				} 
			} 
		}
		/// <summary>
		/// A path is kept as plain text. Nothing here checks that it exists, and a null stored path
		/// is shown as an empty string.
		/// </summary>
		[Export("teamViewerInstallationPath")] 
		public string TeamViewerInstallationPath 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TeamViewerInstallationPath == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TeamViewerInstallationPath;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TeamViewerInstallationPath != value) 
				{
					WillChangeValue("teamViewerInstallationPath"); 
					c243c40e8506061110f9ed0179cedfe3e.TeamViewerInstallationPath = value; 
					DidChangeValue("teamViewerInstallationPath"); 
					OnPropertyChanged("TeamViewerInstallationPath"); 
				} 
			} 
		}
		/// <summary>
		/// The Export string is written out separately from the property name. Renaming the
		/// property leaves the key, including its Formated spelling, unchanged unless this string
		/// is edited too. The names inside the setter must also be updated by hand.
		/// </summary>
		[Export("teamViewerIsIDAutoFormated")] 
		public bool TeamViewerIsIDAutoFormated 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.TeamViewerIsIDAutoFormated;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TeamViewerIsIDAutoFormated != value) 
				{
					WillChangeValue("teamViewerIsIDAutoFormated"); 
					c243c40e8506061110f9ed0179cedfe3e.TeamViewerIsIDAutoFormated = value; 
					DidChangeValue("teamViewerIsIDAutoFormated"); 
					OnPropertyChanged("TeamViewerIsIDAutoFormated"); 
				} 
			} 
		}
		/// <summary>
		/// Passes through whatever string the backing object holds, with no parsing of its contents
		/// at this layer.
		/// </summary>
		[Export("teamViewerManagerDatabaseInfo")] 
		public string TeamViewerManagerDatabaseInfo 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerDatabaseInfo == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerDatabaseInfo;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerDatabaseInfo != value) 
				{
					WillChangeValue("teamViewerManagerDatabaseInfo"); 
					c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerDatabaseInfo = value; 
					DidChangeValue("teamViewerManagerDatabaseInfo"); 
					OnPropertyChanged("TeamViewerManagerDatabaseInfo"); 
				} 
			} 
		}
		[Export("teamViewerManagerIgnoreExistingSession")] 
		public bool TeamViewerManagerIgnoreExistingSession 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerIgnoreExistingSession;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerIgnoreExistingSession != value) 
				{
					WillChangeValue("teamViewerManagerIgnoreExistingSession"); 
					c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerIgnoreExistingSession = value; 
					DidChangeValue("teamViewerManagerIgnoreExistingSession"); 
					OnPropertyChanged("TeamViewerManagerIgnoreExistingSession"); 
				} 
			} 
		}
		/// <summary>
		/// This entry is separate from TeamViewerManagerDatabaseInfo above. Each has its own key
		/// and backing property, so assigning one fires no notifications for the other.
		/// </summary>
		[Export("teamViewerManagerSafeDatabaseInfo")] 
		public string TeamViewerManagerSafeDatabaseInfo 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerSafeDatabaseInfo == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerSafeDatabaseInfo;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerSafeDatabaseInfo != value) 
				{
					WillChangeValue("teamViewerManagerSafeDatabaseInfo"); 
					c243c40e8506061110f9ed0179cedfe3e.TeamViewerManagerSafeDatabaseInfo = value; 
					DidChangeValue("teamViewerManagerSafeDatabaseInfo"); 
					OnPropertyChanged("TeamViewerManagerSafeDatabaseInfo"); 
				} 
			} 
		}
		/// <summary>
		/// As with every bool entry here, the default for a missing backing object is false, not
		/// the value of any other option.
		/// </summary>
		[Export("terminalAutoCopySelection")] 
		public bool TerminalAutoCopySelection 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.TerminalAutoCopySelection;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalAutoCopySelection != value) 
				{
					WillChangeValue("terminalAutoCopySelection"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalAutoCopySelection = value; 
					DidChangeValue("terminalAutoCopySelection"); 
					OnPropertyChanged("TerminalAutoCopySelection"); 
				} 
			} 
		}
		/// <summary>
		/// The custom colour entries are plain strings with no colour parsing here. A value in any
		/// format is stored and announced like any other, and null reads back as empty.
		/// </summary>
		[Export("terminalColorCustomBackground")] 
		public string TerminalColorCustomBackground 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBackground == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBackground;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBackground != value) 
				{
					WillChangeValue("terminalColorCustomBackground"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBackground = value; 
					DidChangeValue("terminalColorCustomBackground"); 
					OnPropertyChanged("TerminalColorCustomBackground"); 
				} 
			} 
		}
		/// <summary>
		/// Setting the bold colour notifies only observers of terminalColorCustomBold. The
		/// foreground and background entries are not re-announced, even if a view derives one from
		/// another.
		/// </summary>
		[Export("terminalColorCustomBold")] 
		public string TerminalColorCustomBold 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBold == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBold;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBold != value) 
				{
					WillChangeValue("terminalColorCustomBold"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomBold = value; 
					DidChangeValue("terminalColorCustomBold"); 
					OnPropertyChanged("TerminalColorCustomBold"); 
				} 
			} 
		}
		/// <summary>
		/// The double and single underline colours are separate entries, so setting one leaves the
		/// other unchanged.
		/// </summary>
		[Export("terminalColorCustomDoubleUnderline")] 
		public string TerminalColorCustomDoubleUnderline 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomDoubleUnderline == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomDoubleUnderline;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomDoubleUnderline != value) 
				{
					WillChangeValue("terminalColorCustomDoubleUnderline"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomDoubleUnderline = value; 
					DidChangeValue("terminalColorCustomDoubleUnderline"); 
					OnPropertyChanged("TerminalColorCustomDoubleUnderline"); 
				} 
			} 
		}
		/// <summary>
		/// Same read rule as the other custom colours: null only when the backing object is absent,
		/// and empty for a null stored colour.
		/// </summary>
		[Export("terminalColorCustomForeground")] 
		public string TerminalColorCustomForeground 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomForeground == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomForeground;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomForeground != value) 
				{
					WillChangeValue("terminalColorCustomForeground"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomForeground = value; 
					DidChangeValue("terminalColorCustomForeground"); 
					OnPropertyChanged("TerminalColorCustomForeground"); 
				} 
			} 
		}
		[Export("terminalColorCustomSingleUnderline")] 
		public string TerminalColorCustomSingleUnderline 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomSingleUnderline == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomSingleUnderline;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomSingleUnderline != value) 
				{
					WillChangeValue("terminalColorCustomSingleUnderline"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalColorCustomSingleUnderline = value; 
					DidChangeValue("terminalColorCustomSingleUnderline"); 
					OnPropertyChanged("TerminalColorCustomSingleUnderline"); 
				} 
			} 
		}
		/// <summary>
		/// Stored as a string; nothing here checks it against a list of known encodings, and a null
		/// stored value reads as empty.
		/// </summary>
		[Export("terminalEncoding")] 
		public string TerminalEncoding 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TerminalEncoding == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TerminalEncoding;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalEncoding != value) 
				{
					WillChangeValue("terminalEncoding"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalEncoding = value; 
					DidChangeValue("terminalEncoding"); 
					OnPropertyChanged("TerminalEncoding"); 
				} 
			} 
		}
		/// <summary>
		/// Font name and size are separate properties with separate keys. Changing both sends two
		/// independent notification sequences, so an observer may see the new name with the old
		/// size in between.
		/// </summary>
		[Export("terminalFont")] 
		public string TerminalFont 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return null; }
				if(c243c40e8506061110f9ed0179cedfe3e.TerminalFont == null) 
				{
					return string.Empty;
				}
				
				return c243c40e8506061110f9ed0179cedfe3e.TerminalFont;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalFont != value) 
				{
					WillChangeValue("terminalFont"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalFont = value; 
					DidChangeValue("terminalFont"); 
					OnPropertyChanged("TerminalFont"); 
				} 
			} 
		}
		/// <summary>
		/// Defaults to false without a backing object, like the other bool entries, so a bound
		/// control shows the option as off.
		/// </summary>
		[Export("terminalFontEnableExtraWidth")] 
		public bool TerminalFontEnableExtraWidth 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return false; }
				return c243c40e8506061110f9ed0179cedfe3e.TerminalFontEnableExtraWidth;
			} 
			set 
			{ 
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalFontEnableExtraWidth != value) 
				{
					WillChangeValue("terminalFontEnableExtraWidth"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalFontEnableExtraWidth = value; 
					DidChangeValue("terminalFontEnableExtraWidth"); 
					OnPropertyChanged("TerminalFontEnableExtraWidth"); 
				} 
			} 
		}
		/// <summary>
		/// Unlike the string entries, a missing backing object reads as 0 rather than null, so the
		/// bound control receives a number in either case.
		/// </summary>
		[Export("terminalFontSize")] 
		public int TerminalFontSize 
		{ 
			get 
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return 0; }
				return c243c40e8506061110f9ed0179cedfe3e.TerminalFontSize;
			} 
			set 
			{ 
				// A size of 0 stored over 0 sends nothing. Any other change runs the same
				// three-step notification sequence as the font name.
				if (c243c40e8506061110f9ed0179cedfe3e.TerminalFontSize != value) 
				{
					WillChangeValue("terminalFontSize"); 
					c243c40e8506061110f9ed0179cedfe3e.TerminalFontSize = value; 
					DidChangeValue("terminalFontSize"); 
					OnPropertyChanged("TerminalFontSize"); 
				} 
			} 
		}
	}
}
