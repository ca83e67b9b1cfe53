/*
 * Adapts a VNC connection business object for AppKit Cocoa bindings: each setting is exported
 * under a key-value coding key and is read from or written straight into the wrapped connection.
 * Plain string, int and bool properties skip writes that change nothing. On a real change they
 * wrap the write in WillChangeValue/DidChangeValue and raise PropertyChanged, and
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for those keys so that
 * only the manual calls notify. Enum-typed settings are exposed as EnumValueModel choices. Lazily
 * built, cached NSArray lists supply the options; setters check the chosen value and fall back to
 * a fixed member; a few getters map the stored value back to its list entry. The wrapped
 * connection is held by reference, so every edit lands directly in the object the caller passed
 * in.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Business.Macintosh;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.UtilsMac;

namespace Client.Scaffolds
{
	/// <summary>
	/// An NSObject subclass, so Cocoa bindings and key-value observing can reach its exported
	/// members; it holds one connection plus ten option lists that stay null until first read.
	/// </summary>
	public class VNCConnectionModel : NSObject
	{
		/// <summary>
		/// Xamarin.Mac calls this native-handle constructor when Objective-C code, such as a nib,
		/// creates the instance; the managed side then needs its own connection object.
		/// </summary>
		public VNCConnectionModel(nint handle) : base(handle)
		{
			// A fresh connection is created so that the getters and setters always have an object
			// to work on.
			this._vncConnection = new Daldevel.RemoteDesktopManager.Business.VNCConnection();
		}

		/// <summary>
		/// Wraps an existing connection without copying it, and base() creates a new native object.
		/// With a null argument the getters return their defaults, but every setter dereferences
		/// the connection and would throw.
		/// </summary>
		public VNCConnectionModel(Daldevel.RemoteDesktopManager.Business.VNCConnection vNCConnection)
		{
			this._vncConnection = vNCConnection;
		}

		#region Observer Pattern

		/// <summary>
		/// Only the change-checked string, int and bool setters raise this event; the enum-choice
		/// setters notify key-value observers only.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// The delegate is copied to a local first, so a handler removed between the null test
			// and the call cannot leave a null to be invoked.
			var handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion

		/// <summary>
		/// Pattern shared by every string property: with no connection the getter returns null;
		/// with a connection it turns a stored null into an empty string, so bound text fields get
		/// "" instead of nil.
		/// </summary>
		[Export("configFileName")]
		public string ConfigFileName
		{
			get { return this._vncConnection == null ? null : this._vncConnection.ConfigFileName == null ? string.Empty : this._vncConnection.ConfigFileName; }
			set
			{
				// The test compares the raw stored value, not the getter's result. Example: stored
				// null and the field sets "" gives null != "", so "" is stored and all
				// notifications fire, even though the getter already returned "".
				if (this._vncConnection.ConfigFileName != value)
				{
					// Order matters: WillChangeValue before the write and DidChangeValue after it
					// let observers see the old and new values. Each key string must match the
					// Export name exactly, while OnPropertyChanged takes the C# property name.
					WillChangeValue("configFileName");
					this._vncConnection.ConfigFileName = value;
					DidChangeValue("configFileName");
					OnPropertyChanged("ConfigFileName");
				}
			}
		}

		/// <summary>
		/// Pattern shared by every int property: 0 when there is no connection. The setter does no
		/// range check, so any int, negative ones included, is stored as given.
		/// </summary>
		[Export("customCompressionLevel")]
		public int CustomCompressionLevel
		{
			get { return this._vncConnection == null ? 0 : this._vncConnection.CustomCompressionLevel; }
			set
			{
				if (this._vncConnection.CustomCompressionLevel != value)
				{
					WillChangeValue("customCompressionLevel");
					this._vncConnection.CustomCompressionLevel = value;
					DidChangeValue("customCompressionLevel");
					OnPropertyChanged("CustomCompressionLevel");
				}
			}
		}

		/// <summary>
		/// Pattern shared by every bool property: false when there is no connection, otherwise the
		/// stored flag.
		/// </summary>
		[Export("disableClipboard")]
		public bool DisableClipboard
		{
			get { return this._vncConnection == null ? false : this._vncConnection.DisableClipboard; }
			set
			{
				if (this._vncConnection.DisableClipboard != value)
				{
					WillChangeValue("disableClipboard");
					this._vncConnection.DisableClipboard = value;
					DidChangeValue("disableClipboard");
					OnPropertyChanged("DisableClipboard");
				}
			}
		}

		/// <summary>
		/// The exported key is exactly "dSM", with a lowercase d; a binding has to use that
		/// spelling, and so do the notification calls below.
		/// </summary>
		[Export("dSM")]
		public string DSM
		{
			get { return this._vncConnection == null ? null : this._vncConnection.DSM == null ? string.Empty : this._vncConnection.DSM; }
			set
			{
				if (this._vncConnection.DSM != value)
				{
					WillChangeValue("dSM");
					this._vncConnection.DSM = value;
					DidChangeValue("dSM");
					OnPropertyChanged("DSM");
				}
			}
		}

		[Export("embeddedConfiguration")]
		public string EmbeddedConfiguration
		{
			get { return this._vncConnection == null ? null : this._vncConnection.EmbeddedConfiguration == null ? string.Empty : this._vncConnection.EmbeddedConfiguration; }
			set
			{
				if (this._vncConnection.EmbeddedConfiguration != value)
				{
					WillChangeValue("embeddedConfiguration");
					this._vncConnection.EmbeddedConfiguration = value;
					DidChangeValue("embeddedConfiguration");
					OnPropertyChanged("EmbeddedConfiguration");
				}
			}
		}

		[Export("embeddedDelayx64Only")]
		public int EmbeddedDelayx64Only
		{
			get { return this._vncConnection == null ? 0 : this._vncConnection.EmbeddedDelayx64Only; }
			set
			{
				if (this._vncConnection.EmbeddedDelayx64Only != value)
				{
					WillChangeValue("embeddedDelayx64Only");
					this._vncConnection.EmbeddedDelayx64Only = value;
					DidChangeValue("embeddedDelayx64Only");
					OnPropertyChanged("EmbeddedDelayx64Only");
				}
			}
		}

		[Export("emulateThreeButton")]
		public bool EmulateThreeButton
		{
			get { return this._vncConnection == null ? false : this._vncConnection.EmulateThreeButton; }
			set
			{
				if (this._vncConnection.EmulateThreeButton != value)
				{
					WillChangeValue("emulateThreeButton");
					this._vncConnection.EmulateThreeButton = value;
					DidChangeValue("emulateThreeButton");
					OnPropertyChanged("EmulateThreeButton");
				}
			}
		}

		[Export("fullScreen")]
		public bool FullScreen
		{
			get { return this._vncConnection == null ? false : this._vncConnection.FullScreen; }
			set
			{
				if (this._vncConnection.FullScreen != value)
				{
					WillChangeValue("fullScreen");
					this._vncConnection.FullScreen = value;
					DidChangeValue("fullScreen");
					OnPropertyChanged("FullScreen");
				}
			}
		}

		[Export("hideToolStrip")]
		public bool HideToolStrip
		{
			get { return this._vncConnection == null ? false : this._vncConnection.HideToolStrip; }
			set
			{
				if (this._vncConnection.HideToolStrip != value)
				{
					WillChangeValue("hideToolStrip");
					this._vncConnection.HideToolStrip = value;
					DidChangeValue("hideToolStrip");
					OnPropertyChanged("HideToolStrip");
				}
			}
		}

		/// <summary>
		/// Host follows the string pattern; no trimming or format check is done, so the text is
		/// stored exactly as typed.
		/// </summary>
		[Export("host")]
		public string Host
		{
			get { return this._vncConnection == null ? null : this._vncConnection.Host == null ? string.Empty : this._vncConnection.Host; }
			set
			{
				if (this._vncConnection.Host != value)
				{
					WillChangeValue("host");
					this._vncConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}

		/// <summary>
		/// The key is "jPEGCompressionLevel", with a lowercase j; it differs from the C# name only
		/// in its first letter.
		/// </summary>
		[Export("jPEGCompressionLevel")]
		public int JPEGCompressionLevel
		{
			get { return this._vncConnection == null ? 0 : this._vncConnection.JPEGCompressionLevel; }
			set
			{
				if (this._vncConnection.JPEGCompressionLevel != value)
				{
					WillChangeValue("jPEGCompressionLevel");
					this._vncConnection.JPEGCompressionLevel = value;
					DidChangeValue("jPEGCompressionLevel");
					OnPropertyChanged("JPEGCompressionLevel");
				}
			}
		}

		[Export("logPath")]
		public string LogPath
		{
			get { return this._vncConnection == null ? null : this._vncConnection.LogPath == null ? string.Empty : this._vncConnection.LogPath; }
			set
			{
				if (this._vncConnection.LogPath != value)
				{
					WillChangeValue("logPath");
					this._vncConnection.LogPath = value;
					DidChangeValue("logPath");
					OnPropertyChanged("LogPath");
				}
			}
		}

		[Export("msDomain")]
		public string MsDomain
		{
			get { return this._vncConnection == null ? null : this._vncConnection.MsDomain == null ? string.Empty : this._vncConnection.MsDomain; }
			set
			{
				if (this._vncConnection.MsDomain != value)
				{
					WillChangeValue("msDomain");
					this._vncConnection.MsDomain = value;
					DidChangeValue("msDomain");
					OnPropertyChanged("MsDomain");
				}
			}
		}

		[Export("msPassword")]
		public string MsPassword
		{
			get { return this._vncConnection == null ? null : this._vncConnection.MsPassword == null ? string.Empty : this._vncConnection.MsPassword; }
			set
			{
				if (this._vncConnection.MsPassword != value)
				{
					WillChangeValue("msPassword");
					this._vncConnection.MsPassword = value;
					DidChangeValue("msPassword");
					OnPropertyChanged("MsPassword");
				}
			}
		}

		[Export("msSafePassword")]
		public string MsSafePassword
		{
			get { return this._vncConnection == null ? null : this._vncConnection.MsSafePassword == null ? string.Empty : this._vncConnection.MsSafePassword; }
			set
			{
				if (this._vncConnection.MsSafePassword != value)
				{
					WillChangeValue("msSafePassword");
					this._vncConnection.MsSafePassword = value;
					DidChangeValue("msSafePassword");
					OnPropertyChanged("MsSafePassword");
				}
			}
		}

		[Export("msUser")]
		public string MsUser
		{
			get { return this._vncConnection == null ? null : this._vncConnection.MsUser == null ? string.Empty : this._vncConnection.MsUser; }
			set
			{
				if (this._vncConnection.MsUser != value)
				{
					WillChangeValue("msUser");
					this._vncConnection.MsUser = value;
					DidChangeValue("msUser");
					OnPropertyChanged("MsUser");
				}
			}
		}

		[Export("options")]
		public string Options
		{
			get { return this._vncConnection == null ? null : this._vncConnection.Options == null ? string.Empty : this._vncConnection.Options; }
			set
			{
				if (this._vncConnection.Options != value)
				{
					WillChangeValue("options");
					this._vncConnection.Options = value;
					DidChangeValue("options");
					OnPropertyChanged("Options");
				}
			}
		}

		[Export("otherParameters")]
		public string OtherParameters
		{
			get { return this._vncConnection == null ? null : this._vncConnection.OtherParameters == null ? string.Empty : this._vncConnection.OtherParameters; }
			set
			{
				if (this._vncConnection.OtherParameters != value)
				{
					WillChangeValue("otherParameters");
					this._vncConnection.OtherParameters = value;
					DidChangeValue("otherParameters");
					OnPropertyChanged("OtherParameters");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get { return this._vncConnection == null ? null : this._vncConnection.Password == null ? string.Empty : this._vncConnection.Password; }
			set
			{
				if (this._vncConnection.Password != value)
				{
					WillChangeValue("password");
					this._vncConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		/// <summary>
		/// No port range is enforced here. A getter result of 0 can mean either a missing
		/// connection or a stored zero.
		/// </summary>
		[Export("port")]
		public int Port
		{
			get { return this._vncConnection == null ? 0 : this._vncConnection.Port; }
			set
			{
				if (this._vncConnection.Port != value)
				{
					WillChangeValue("port");
					this._vncConnection.Port = value;
					DidChangeValue("port");
					OnPropertyChanged("Port");
				}
			}
		}

		[Export("proxyHost")]
		public string ProxyHost
		{
			get { return this._vncConnection == null ? null : this._vncConnection.ProxyHost == null ? string.Empty : this._vncConnection.ProxyHost; }
			set
			{
				if (this._vncConnection.ProxyHost != value)
				{
					WillChangeValue("proxyHost");
					this._vncConnection.ProxyHost = value;
					DidChangeValue("proxyHost");
					OnPropertyChanged("ProxyHost");
				}
			}
		}

		[Export("requestSharedSession")]
		public bool RequestSharedSession
		{
			get { return this._vncConnection == null ? false : this._vncConnection.RequestSharedSession; }
			set
			{
				if (this._vncConnection.RequestSharedSession != value)
				{
					WillChangeValue("requestSharedSession");
					this._vncConnection.RequestSharedSession = value;
					DidChangeValue("requestSharedSession");
					OnPropertyChanged("RequestSharedSession");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get { return this._vncConnection == null ? null : this._vncConnection.SafePassword == null ? string.Empty : this._vncConnection.SafePassword; }
			set
			{
				if (this._vncConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					this._vncConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export("scaled")]
		public bool Scaled
		{
			get { return this._vncConnection == null ? false : this._vncConnection.Scaled; }
			set
			{
				if (this._vncConnection.Scaled != value)
				{
					WillChangeValue("scaled");
					this._vncConnection.Scaled = value;
					DidChangeValue("scaled");
					OnPropertyChanged("Scaled");
				}
			}
		}

		/// <summary>
		/// This int index is a separate stored value from the SelectDisplayMode enum that
		/// VNCSelectDisplayValue sets; changing one does not touch the other.
		/// </summary>
		[Export("selectDisplayIndex")]
		public int SelectDisplayIndex
		{
			get { return this._vncConnection == null ? 0 : this._vncConnection.SelectDisplayIndex; }
			set
			{
				if (this._vncConnection.SelectDisplayIndex != value)
				{
					WillChangeValue("selectDisplayIndex");
					this._vncConnection.SelectDisplayIndex = value;
					DidChangeValue("selectDisplayIndex");
					OnPropertyChanged("SelectDisplayIndex");
				}
			}
		}

		[Export("showStatus")]
		public bool ShowStatus
		{
			get { return this._vncConnection == null ? false : this._vncConnection.ShowStatus; }
			set
			{
				if (this._vncConnection.ShowStatus != value)
				{
					WillChangeValue("showStatus");
					this._vncConnection.ShowStatus = value;
					DidChangeValue("showStatus");
					OnPropertyChanged("ShowStatus");
				}
			}
		}

		[Export("stretchMode")]
		public bool StretchMode
		{
			get { return this._vncConnection == null ? false : this._vncConnection.StretchMode; }
			set
			{
				if (this._vncConnection.StretchMode != value)
				{
					WillChangeValue("stretchMode");
					this._vncConnection.StretchMode = value;
					DidChangeValue("stretchMode");
					OnPropertyChanged("StretchMode");
				}
			}
		}

		[Export("swapMouseButtons")]
		public bool SwapMouseButtons
		{
			get { return this._vncConnection == null ? false : this._vncConnection.SwapMouseButtons; }
			set
			{
				if (this._vncConnection.SwapMouseButtons != value)
				{
					WillChangeValue("swapMouseButtons");
					this._vncConnection.SwapMouseButtons = value;
					DidChangeValue("swapMouseButtons");
					OnPropertyChanged("SwapMouseButtons");
				}
			}
		}

		[Export("trackMouseMovement")]
		public bool TrackMouseMovement
		{
			get { return this._vncConnection == null ? false : this._vncConnection.TrackMouseMovement; }
			set
			{
				if (this._vncConnection.TrackMouseMovement != value)
				{
					WillChangeValue("trackMouseMovement");
					this._vncConnection.TrackMouseMovement = value;
					DidChangeValue("trackMouseMovement");
					OnPropertyChanged("TrackMouseMovement");
				}
			}
		}

		[Export("useConfigFile")]
		public bool UseConfigFile
		{
			get { return this._vncConnection == null ? false : this._vncConnection.UseConfigFile; }
			set
			{
				if (this._vncConnection.UseConfigFile != value)
				{
					WillChangeValue("useConfigFile");
					this._vncConnection.UseConfigFile = value;
					DidChangeValue("useConfigFile");
					OnPropertyChanged("UseConfigFile");
				}
			}
		}

		[Export("viewOnly")]
		public bool ViewOnly
		{
			get { return this._vncConnection == null ? false : this._vncConnection.ViewOnly; }
			set
			{
				if (this._vncConnection.ViewOnly != value)
				{
					WillChangeValue("viewOnly");
					this._vncConnection.ViewOnly = value;
					DidChangeValue("viewOnly");
					OnPropertyChanged("ViewOnly");
				}
			}
		}

		/// <summary>
		/// Cocoa asks the class once per key whether to send change notifications on its own.
		/// Returning false for keys whose setters already call WillChangeValue/DidChangeValue keeps
		/// each change from being reported by both routes, so a new manual property needs its key
		/// added to the switch.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(String key)
		{
			// IgnoredAutomaticNotify is checked first and Contains uses exact, case-sensitive
			// string equality, so a key is caught only when spelled exactly like an entry in that
			// array.
			if (IgnoredAutomaticNotify != null && IgnoredAutomaticNotify.Contains(key))
			{
				return false;
			}

			// The case labels must stay in step with the Export names of the change-checked
			// properties above; a key left out here falls through to true.
			switch (key)
			{
				case "configFileName":
				case "customCompressionLevel":
				case "disableClipboard":
				case "dSM":
				case "embeddedConfiguration":
				case "embeddedDelayx64Only":
				case "emulateThreeButton":
				case "fullScreen":
				case "hideToolStrip":
				case "host":
				case "jPEGCompressionLevel":
				case "logPath":
				case "msDomain":
				case "msPassword":
				case "msSafePassword":
				case "msUser":
				case "options":
				case "otherParameters":
				case "password":
				case "port":
				case "proxyHost":
				case "requestSharedSession":
				case "safePassword":
				case "scaled":
				case "selectDisplayIndex":
				case "showStatus":
				case "stretchMode":
				case "swapMouseButtons":
				case "trackMouseMovement":
				case "useConfigFile":
				case "viewOnly":
					return false;
			}
			// Any other key returns true, including the enum-choice keys and the option-list keys,
			// unless the check above caught it.
			return true;
		}

		/// <summary>
		/// This property has only a setter and no change check, so every assignment sends both
		/// notifications even when the value is the same; PropertyChanged is not raised.
		/// </summary>
		[Export("altKeySymbol")]
		public EnumValueModel AltKeySymbolValue
		{
			set
			{
				WillChangeValue("altKeySymbol");
				// A null choice, or one whose Value names no VNCKeySymbol member, stores AltLeft
				// instead. Example: Value 999 that matches no declared member gives AltLeft, while
				// a defined Value is cast and stored as is.
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					this._vncConnection.AltKeySymbol = VNCKeySymbol.AltLeft;
				}
				else
				{
					this._vncConnection.AltKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("altKeySymbol");
			}
		}

		/// <summary>
		/// This is stored apart from AltKeySymbol and has its own key, although it uses the same
		/// AltLeft fallback.
		/// </summary>
		[Export("ardAltKeySymbol")]
		public EnumValueModel ARDAltKeySymbolValue
		{
			set
			{
				WillChangeValue("ardAltKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					this._vncConnection.ARDAltKeySymbol = VNCKeySymbol.AltLeft;
				}
				else
				{
					this._vncConnection.ARDAltKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("ardAltKeySymbol");
			}
		}

		/// <summary>
		/// Pattern shared by every option list: the first read builds the list through UIHelper and
		/// caches it, and every later read on this instance returns that same NSArray object.
		/// </summary>
		[Export("availableClipboardEncodings")]
		public NSArray AvailableClipboardEncodings
		{
			get
			{
				if (this._availableClipboardEncodings == null)
				{
					this._availableClipboardEncodings = UIHelper.GetEnumValues<VNCClipboardEncoding>();
				}
				return this._availableClipboardEncodings;
			}
		}

		/// <summary>
		/// The exported key is plural ("availableColorDepths") while the C# name is singular;
		/// bindings use the key.
		/// </summary>
		[Export("availableColorDepths")]
		public NSArray AvailableColorDepth
		{
			get
			{
				if (this._availableColorDepths == null)
				{
					this._availableColorDepths = UIHelper.GetEnumValues<VNCColorDepth>();
				}
				return this._availableColorDepths;
			}
		}

		[Export("availableRenderingEngines")]
		public NSArray AvailableRenderingEngines
		{
			get
			{
				if (this._availableRenderingEngines == null)
				{
					this._availableRenderingEngines = UIHelper.GetEnumValues<RenderingEngine>();
				}
				return this._availableRenderingEngines;
			}
		}

		/// <summary>
		/// The key keeps the spelling "Authentification", which matches the enum and the connection
		/// property it lists.
		/// </summary>
		[Export("availableVNCAuthentificationType")]
		public NSArray AvailableVNCAuthentificationType
		{
			get
			{
				if (this._availableAuthentificationTypes == null)
				{
					this._availableAuthentificationTypes = UIHelper.GetEnumValues<VNCAuthentificationType>();
				}
				return this._availableAuthentificationTypes;
			}
		}

		/// <summary>
		/// The exported key "availableVNCEmbeddedApplication" does not follow the C# name
		/// AvailableVNCEmbeddedType; bindings must use the key.
		/// </summary>
		[Export("availableVNCEmbeddedApplication")]
		public NSArray AvailableVNCEmbeddedType
		{
			get
			{
				if (this._availableVNCEmbeddedTypes == null)
				{
					this._availableVNCEmbeddedTypes = UIHelper.GetEnumValues<VNCEmbeddedType>();
				}
				return this._availableVNCEmbeddedTypes;
			}
		}

		[Export("availableVNCEncoding")]
		public NSArray AvailableVNCEncoding
		{
			get
			{
				if (this._availableVNCEncodings == null)
				{
					this._availableVNCEncodings = UIHelper.GetEnumValues<VNCEncoding>();
				}
				return this._availableVNCEncodings;
			}
		}

		[Export("availableVNCMouseCursorMode")]
		public NSArray AvailableVNCMouseCursorMode
		{
			get
			{
				if (this._availableCursorModes == null)
				{
					this._availableCursorModes = UIHelper.GetEnumValues<VNCCursorMode>();
				}
				return this._availableCursorModes;
			}
		}

		[Export("availableVNCSelectDisplay")]
		public NSArray AvailableVNCSelectDisplay
		{
			get
			{
				if (this._availableDisplayModes == null)
				{
					this._availableDisplayModes = UIHelper.GetEnumValues<VNCSelectDisplayMode>();
				}
				return this._availableDisplayModes;
			}
		}

		/// <summary>
		/// Unlike the other lists, this one is built through an overload that takes an explicit
		/// VNCType array and a null second argument; the result is cached the same way.
		/// </summary>
		[Export("availableVNCType")]
		public NSArray AvailableVNCTypes
		{
			get
			{
				if (this._availableVNCTypes == null)
				{
					this._availableVNCTypes = UIHelper.GetEnumValues(new[] { VNCType.TightVNC }, null);
				}
				return this._availableVNCTypes;
			}
		}

		/// <summary>
		/// These are the options for VNCConfigValue; it follows the same lazy, cached pattern.
		/// </summary>
		[Export("availableConfigTypes")]
		public NSArray AvailableConfigTypes
		{
			get
			{
				if (this._availableConfigTypes == null)
				{
					this._availableConfigTypes = UIHelper.GetEnumValues<VNCConfig>();
				}
				return this._availableConfigTypes;
			}
		}

		/// <summary>
		/// A null or undefined choice resets the clipboard encoding to Raw.
		/// </summary>
		[Export("clipboardEncoding")]
		public EnumValueModel ClipboardEncodingValue
		{
			set
			{
				WillChangeValue("clipboardEncoding");

				if (value == null || !Enum.IsDefined(typeof(VNCClipboardEncoding), value.Value))
				{
					this._vncConnection.ClipboardEncoding = VNCClipboardEncoding.Raw;
				}
				else
				{
					this._vncConnection.ClipboardEncoding = (VNCClipboardEncoding)value.Value;
				}
				DidChangeValue("clipboardEncoding");
			}
		}

		/// <summary>
		/// A null or undefined choice resets the Command-key mapping to MetaLeft.
		/// </summary>
		[Export("commandKeySymbol")]
		public EnumValueModel CommandKeySymbolValue
		{
			set
			{
				WillChangeValue("commandKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					this._vncConnection.CommandKeySymbol = VNCKeySymbol.MetaLeft;
				}
				else
				{
					this._vncConnection.CommandKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("commandKeySymbol");
			}
		}

		/// <summary>
		/// A null or undefined choice resets the Control-key mapping to CtrlLeft.
		/// </summary>
		[Export("ctrlKeySymbol")]
		public EnumValueModel CtrlKeySymbolValue
		{
			set
			{
				WillChangeValue("ctrlKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					this._vncConnection.CtrlKeySymbol = VNCKeySymbol.CtrlLeft;
				}
				else
				{
					this._vncConnection.CtrlKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("ctrlKeySymbol");
			}
		}

		/// <summary>
		/// The choice is written to RenderingEngineMac, and a null or undefined one falls back to
		/// DefaultLowest.
		/// </summary>
		[Export("renderingEngine")]
		public EnumValueModel RenderingEngineValue
		{
			set
			{
				WillChangeValue("renderingEngine");
				if (value == null || !Enum.IsDefined(typeof(RenderingEngine), value.Value))
				{
					this._vncConnection.RenderingEngineMac = RenderingEngine.DefaultLowest;
				}
				else
				{
					this._vncConnection.RenderingEngineMac = (RenderingEngine)value.Value;
				}
				DidChangeValue("renderingEngine");
			}
		}

		/// <summary>
		/// A null or undefined choice resets the colour depth to C8Bit.
		/// </summary>
		[Export("screenColorDepth")]
		public EnumValueModel ScreenColorDepthValue
		{
			set
			{
				WillChangeValue("screenColorDepth");
				if (value == null || !Enum.IsDefined(typeof(VNCColorDepth), value.Value))
				{
					this._vncConnection.ScreenColorDepth = VNCColorDepth.C8Bit;
				}
				else
				{
					this._vncConnection.ScreenColorDepth = (VNCColorDepth)value.Value;
				}
				DidChangeValue("screenColorDepth");
			}
		}

		/// <summary>
		/// A null or undefined choice resets the Shift-key mapping to ShiftLeft.
		/// </summary>
		[Export("shiftKeySymbol")]
		public EnumValueModel ShiftKeySymbolValue
		{
			set
			{
				WillChangeValue("shiftKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					this._vncConnection.ShiftKeySymbol = VNCKeySymbol.ShiftLeft;
				}
				else
				{
					this._vncConnection.ShiftKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("shiftKeySymbol");
			}
		}

		/// <summary>
		/// A null or undefined choice resets the authentication type to VNC.
		/// </summary>
		[Export("vncAuthentificationType")]
		public EnumValueModel VNCAuthentificationTypeValue
		{
			set
			{
				WillChangeValue("vncAuthentificationType");
				if (value == null || !Enum.IsDefined(typeof(VNCAuthentificationType), value.Value))
				{
					this._vncConnection.AuthentificationType = VNCAuthentificationType.VNC;
				}
				else
				{
					this._vncConnection.AuthentificationType = (VNCAuthentificationType)value.Value;
				}
				DidChangeValue("vncAuthentificationType");
			}
		}

		/// <summary>
		/// The embedded type falls back to Default (the zero value).
		/// </summary>
		[Export("vncEmbeddedType")]
		public EnumValueModel VNCEmbeddedTypeValue
		{
			// The choice of AvailableVNCEmbeddedType that holds the stored value.
			get => AvailableVNCEmbeddedType.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this._vncConnection.VNCEmbeddedType);
			// After any assignment the getter finds the list entry whose Value equals the stored
			// enum; if the list has no such entry, FirstOrDefault yields null.
			set
			{
				WillChangeValue("vncEmbeddedType");
				if (value == null || !Enum.IsDefined(typeof(VNCEmbeddedType), value.Value))
				{
					this._vncConnection.VNCEmbeddedType = VNCEmbeddedType.Default;
				}
				else
				{
					this._vncConnection.VNCEmbeddedType = (VNCEmbeddedType)value.Value;
				}
				DidChangeValue("vncEmbeddedType");
			}
		}

		/// <summary>
		/// The exported key ends in "Value", unlike most enum keys here. A null or undefined choice
		/// resets the cursor mode to TrackLocally.
		/// </summary>
		[Export("vncMouseCursorModeValue")]
		public EnumValueModel VNCMouseCursorModeValue
		{
			set
			{
				WillChangeValue("vncMouseCursorModeValue");
				if (value == null || !Enum.IsDefined(typeof(VNCCursorMode), value.Value))
				{
					this._vncConnection.MouseCursorMode = VNCCursorMode.TrackLocally;
				}
				else
				{
					this._vncConnection.MouseCursorMode = (VNCCursorMode)value.Value;
				}
				DidChangeValue("vncMouseCursorModeValue");
			}
		}

		/// <summary>
		/// This key also ends in "Value". The getter converts the cached NSArray to a managed array
		/// on every read and searches it in order.
		/// </summary>
		[Export("vncPreferredEncodingValue")]
		public EnumValueModel VNCPreferredEncodingValue
		{
			// The choice of AvailableVNCEncoding that holds the stored value.
			get => AvailableVNCEncoding.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this._vncConnection.PreferredEncoding);
			// A null or undefined choice resets the preferred encoding to Raw; there is no change
			// check, so each assignment notifies.
			set
			{
				WillChangeValue("vncPreferredEncodingValue");
				if (value == null || !Enum.IsDefined(typeof(VNCEncoding), value.Value))
				{
					this._vncConnection.PreferredEncoding = VNCEncoding.Raw;
				}
				else
				{
					this._vncConnection.PreferredEncoding = (VNCEncoding)value.Value;
				}
				DidChangeValue("vncPreferredEncodingValue");
			}
		}

		/// <summary>
		/// A null or undefined choice resets the display mode to FirstDisplay; the getter returns
		/// null when AvailableVNCSelectDisplay holds no matching entry.
		/// </summary>
		[Export("vncSelectDisplay")]
		public EnumValueModel VNCSelectDisplayValue
		{
			// The choice of AvailableVNCSelectDisplay that holds the stored value.
			get => AvailableVNCSelectDisplay.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this._vncConnection.SelectDisplayMode);
			set
			{
				WillChangeValue("vncSelectDisplay");
				if (value == null || !Enum.IsDefined(typeof(VNCSelectDisplayMode), value.Value))
				{
					this._vncConnection.SelectDisplayMode = VNCSelectDisplayMode.FirstDisplay;
				}
				else
				{
					this._vncConnection.SelectDisplayMode = (VNCSelectDisplayMode)value.Value;
				}
				DidChangeValue("vncSelectDisplay");
			}
		}

		/// <summary>
		/// If the stored type has no entry in AvailableVNCTypes, the getter returns null, so a
		/// bound pop-up may show no selection.
		/// </summary>
		[Export("vncType")]
		public EnumValueModel VNCTypeValue
		{
			// The choice of AvailableVNCTypes that holds the stored value.
			get => AvailableVNCTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this._vncConnection.VNCType);
			// A null or undefined choice stores RealVNC; any defined VNCType is accepted here,
			// whether or not it appears in AvailableVNCTypes.
			set
			{
				WillChangeValue("vncType");
				if (value == null || !Enum.IsDefined(typeof(VNCType), value.Value))
				{
					this._vncConnection.VNCType = VNCType.RealVNC;
				}
				else
				{
					this._vncConnection.VNCType = (VNCType)value.Value;
				}
				DidChangeValue("vncType");
			}
		}

		/// <summary>
		/// A null or undefined choice resets the configuration setting to On.
		/// </summary>
		[Export("vncConfig")]
		public EnumValueModel VNCConfigValue
		{
			set
			{
				WillChangeValue("vncConfig");
				if (value == null || !Enum.IsDefined(typeof(VNCConfig), value.Value))
				{
					this._vncConnection.VNCConfig = VNCConfig.On;
				}
				else
				{
					this._vncConnection.VNCConfig = (VNCConfig)value.Value;
				}
				DidChangeValue("vncConfig");
			}
		}

		/// <summary>
		/// The choice is written to the connection's WindowskeySymbol, with that lowercase k. A
		/// null or undefined choice falls back to SuperLeft.
		/// </summary>
		[Export("windowsKeySymbol")]
		public EnumValueModel WindowsKeySymbolValue
		{
			set
			{
				WillChangeValue("windowsKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					this._vncConnection.WindowskeySymbol = VNCKeySymbol.SuperLeft;
				}
				else
				{
					this._vncConnection.WindowskeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("windowsKeySymbol");
			}
		}

		/// <summary>
		/// Pattern shared by every IsCurrent helper: true when the choice's Value equals the stored
		/// enum cast to Int32. Both the model and the connection must be non-null, or the member
		/// access throws.
		/// </summary>
		bool IsCurrentAltKeySymbol(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.AltKeySymbol;
		}

		bool IsCurrentARDAltKeySymbol(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.ARDAltKeySymbol;
		}

		bool IsCurrentClipboardEncoding(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.ClipboardEncoding;
		}

		bool IsCurrentCommandKeySymbol(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.CommandKeySymbol;
		}

		bool IsCurrentCtrlKeySymbol(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.CtrlKeySymbol;
		}

		bool IsCurrentRenderingEngine(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.RenderingEngineMac;
		}

		bool IsCurrentScreenColorDepth(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.ScreenColorDepth;
		}

		bool IsCurrentShiftKeySymbol(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.ShiftKeySymbol;
		}

		bool IsCurrentAuthentificationType(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.AuthentificationType;
		}

		/// <summary>
		/// This is the same test the VNCEmbeddedTypeValue getter applies inline while searching its
		/// list.
		/// </summary>
		bool IsCurrentEmbeddedType(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.VNCEmbeddedType;
		}

		bool IsCurrentMouseCursorMode(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.MouseCursorMode;
		}

		/// <summary>
		/// This is the same test the VNCPreferredEncodingValue getter applies inline.
		/// </summary>
		bool IsCurrentPreferredEncoding(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.PreferredEncoding;
		}

		bool IsCurrentSelectDisplayMode(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.SelectDisplayMode;
		}

		/// <summary>
		/// This compares against any stored VNCType, including one that has no entry in
		/// AvailableVNCTypes.
		/// </summary>
		bool IsCurrentVNCType(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.VNCType;
		}

		bool IsCurrentVNCConfig(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.VNCConfig;
		}

		bool IsCurrentWindowsKeySymbol(EnumValueModel model)
		{
			return model.Value == (Int32)this._vncConnection.WindowskeySymbol;
		}

		/// <summary>
		/// This is the only place settings are kept: every value property reads or writes through
		/// it, and the model keeps no copies of its own.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.VNCConnection _vncConnection;
		/// <summary>
		/// These are the names AutomaticallyNotifiesObserversForKey answers false for before its
		/// switch runs; each entry is written in the C# property-name form.
		/// </summary>
		private static readonly string[] IgnoredAutomaticNotify = new[] { "AvailableClipboardEncodings", "AvailableColorDepth", "AvailableRenderingEngines", "AvailableVNCAuthentificationType", "AvailableVNCEmbeddedType", "AvailableVNCEncoding", "AvailableVNCMouseCursorMode", "AvailableVNCSelectDisplay", "AvailableVNCTypes", "AvailableConfigTypes" };

		/// <summary>
		/// Each cache field stays null until its Available property is first read, then keeps the
		/// built NSArray for this instance's lifetime.
		/// </summary>
		NSArray _availableClipboardEncodings;
		NSArray _availableColorDepths;
		NSArray _availableRenderingEngines;
		NSArray _availableAuthentificationTypes;
		NSArray _availableVNCEmbeddedTypes;
		NSArray _availableVNCEncodings;
		NSArray _availableCursorModes;
		NSArray _availableDisplayModes;
		/// <summary>
		/// This cache is filled from the explicit-array overload rather than the generic one used
		/// by its neighbours.
		/// </summary>
		NSArray _availableVNCTypes;
		NSArray _availableConfigTypes;
	}
}
