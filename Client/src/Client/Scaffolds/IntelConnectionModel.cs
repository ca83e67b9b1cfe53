/*
 * Exposes one IntelConnection settings object to Cocoa key-value coding and observing, so bound
 * controls can read and write its settings through exported keys. Plain properties forward to the
 * wrapped object, and each plain setter writes only when the value differs. It brackets the write
 * with WillChangeValue and DidChangeValue, then raises the .NET PropertyChanged event under an
 * underscore-prefixed name. Enum settings travel as EnumValueModel items whose lists are built
 * once per instance and cached, and their setters fall back to a default on null or an undefined
 * number. AutomaticallyNotifiesObserversForKey turns off automatic observer notification for the
 * keys whose setters notify by hand.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager.Localizations;
using Foundation;

namespace Client.Scaffolds
{
	public class IntelConnectionModel : NSObject
	{
		#region Constructors

		// Called when created from unmanaged code
		public IntelConnectionModel(IntPtr handle) : base(handle)
		{
			// Objects created from the Objective-C side get a fresh, empty IntelConnection, so the
			// setters, which use the field without a null check, have an object to write to.
			intelConnection = new Daldevel.RemoteDesktopManager.Business.IntelConnection();
		}

		/// <summary>
		/// The getters check for a null connection and return null, 0 or false, but the setters and
		/// the enum getters do not, so a caller that writes through this model needs to pass a
		/// non-null connection.
		/// </summary>
		public IntelConnectionModel(Daldevel.RemoteDesktopManager.Business.IntelConnection intelConnection)
		{
			this.intelConnection = intelConnection;
		}
		#endregion

		#region Events

		/// <summary>
		/// Raised only by the plain setters, after their KVO notification, and with names such as
		/// "_Host" rather than the KVO key "host". The enum setters never raise it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate first means an unsubscribe on another thread between the null
			// check and the call cannot leave a null handler to invoke.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
		#endregion

		#region Methods

		/// <summary>
		/// Cocoa key-value observing calls this class method to decide whether it should send
		/// change notifications for a key by itself.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(String key)
		{
			// The underscore names in exportedKeys, the ones handed to OnPropertyChanged, also
			// answer false.
			if (exportedKeys != null && exportedKeys.Contains(key))
				return false;

			// Each key listed here has a setter that calls WillChangeValue and DidChangeValue
			// itself. Answering false stops observers from also getting automatic notifications,
			// so each change yields one notification pair.
			switch(key)
			{
				case "configFileName":
				case "customCompressionLevel":
				case "disableClipboard":
				case "dSM":
				case "embeddedDelayx64Only":
				case "emulateThreeButton":
				case "fullScreen":
				case "host":
				case "jPEGCompressionLevel":
				case "otherParameters":
				case "password":
				case "port":
				case "proxyHost":
				case "requestSharedSession":
				case "safePassword":
				case "scaled":
				case "showStatus":
				case "stretchMode":
				case "swapMouseButtons":
				case "trackMouseMovement":
				case "username":
				case "viewOnly":
				case "altKeySymbol":
				case "commandKeySymbol":
				case "ctrlKeySymbol":
				case "redirectionType":
				case "renderingEngine":
				case "screenColorDepth":
				case "shiftKeySymbol":
				case "vncEmbeddedType":
				case "vncMouseCursorModeValue":
				case "vncPreferredEncodingValue":
				case "vncType":
				case "windowsKeySymbol":
					return false;
			}

			// Every key not listed keeps automatic notification.
			return true;
		}

		/// <summary>
		/// This property is write-only. A null model, or a number that VNCKeySymbol does not
		/// define, stores AltLeft, so this setter only ever stores a defined symbol. Unlike the
		/// plain setters, it notifies even when the value does not change, and it raises no
		/// PropertyChanged.
		/// </summary>
		[Export("altKeySymbol")]
		public EnumValueModel AltKeySymbolValue
		{
			set
			{
				// WillChangeValue has to come before the write and DidChangeValue after it, so
				// observers see the change bracketed by the old and the new value.
				WillChangeValue("altKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					intelConnection.AltKeySymbol = VNCKeySymbol.AltLeft;
				}
				else
				{
					intelConnection.AltKeySymbol = (VNCKeySymbol)value.Value;
				}

				DidChangeValue("altKeySymbol");
			}
		}

		/// <summary>
		/// The array is built on first read and then reused, so every later read returns the same
		/// NSArray instance.
		/// </summary>
		[Export("availableColorDepths")]
		public NSArray AvailableColorDepth 
		{ 
			get 
			{ 
				if (availableColorDepth == null)
				{
					availableColorDepth = UIHelper.GetEnumValues<VNCColorDepth>();
				}

				return availableColorDepth; 
			} 
		}

		/// <summary>
		/// This array lists the choices for the redirectionType key. RedirectionTypeValue validates
		/// numbers with Enum.IsDefined itself and does not consult this array.
		/// </summary>
		[Export("availableRedirectionType")]
		public NSArray AvailableRedirectionType 
		{ 
			get 
			{ 
				if (availableRedirectionType == null)
				{
					availableRedirectionType = UIHelper.GetEnumValues<IntelAMTKVMRedirectionType>();
				}

				return availableRedirectionType; 
			} 
		}

		/// <summary>
		/// This array lists the choices for the renderingEngine key, whose setter stores into
		/// RenderingEngineMac.
		/// </summary>
		[Export("availableRenderingEngines")]
		public NSArray AvailableRenderingEngines 
		{ 
			get 
			{ 
				if (availableRenderingEngines == null)
				{
					availableRenderingEngines = UIHelper.GetEnumValues<RenderingEngine>();
				}

				return availableRenderingEngines; 
			} 
		}

		/// <summary>
		/// The getter of VNCEmbeddedTypeValue searches this cached array, so reading that key
		/// builds the array if nothing has read it yet.
		/// </summary>
		[Export("availableVNCEmbeddedType")]
		public NSArray AvailableVNCEmbeddedType 
		{ 
			get 
			{ 
				if (availableVncEmbeddedType == null)
				{
					availableVncEmbeddedType = UIHelper.GetEnumValues<VNCEmbeddedType>();
				}

				return availableVncEmbeddedType; 
			} 
		}

		/// <summary>
		/// The getter of VNCPreferredEncodingValue searches this array, so an encoding missing from
		/// it reads back as null.
		/// </summary>
		[Export("availableVNCEncoding")]
		public NSArray AvailableVNCEncoding 
		{ 
			get 
			{ 
				if (availableVncEncoding == null)
				{
					availableVncEncoding = UIHelper.GetEnumValues<VNCEncoding>();
				}

				return availableVncEncoding; 
			} 
		}

		/// <summary>
		/// This array lists the choices for vncMouseCursorModeValue. That key has only a setter,
		/// which checks its input against the enum and not against this list.
		/// </summary>
		[Export("availableVNCMouseCursorMode")]
		public NSArray AvailableVNCMouseCursorMode 
		{ 
			get 
			{ 
				if (availableVncMouseCursorMode == null)
				{
					availableVncMouseCursorMode = UIHelper.GetEnumValues<VNCCursorMode>();
				}

				return availableVncMouseCursorMode; 
			} 
		}

		/// <summary>
		/// The getter of VNCTypeValue matches the stored VNCType against this array.
		/// </summary>
		[Export("availableVNCType")]
		public NSArray AvailableVNCTypes 
		{ 
			get 
			{ 
				if (availableVncTypes == null)
				{
					// The result is cached after the first read. This version's VNCType has no Auto
					// value to leave out, so every type is offered.
					availableVncTypes = UIHelper.GetEnumValues<VNCType>(new List<VNCType>());
				}

				return availableVncTypes; 
			} 
		}

		/// <summary>
		/// A null model or an undefined number stores MetaLeft. The write notifies observers even
		/// if the value is unchanged.
		/// </summary>
		[Export("commandKeySymbol")]
		public EnumValueModel CommandKeySymbolValue
		{
			set
			{
				WillChangeValue("commandKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					intelConnection.CommandKeySymbol = VNCKeySymbol.MetaLeft;
				}
				else
				{
					intelConnection.CommandKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("commandKeySymbol");
			}
		}
     
		/// <summary>
		/// Reads as an empty string when the connection holds null, and as null only when there is
		/// no connection. For example, if null is stored and a binding writes "", then null != ""
		/// so notifications fire and "" is stored, although the getter showed "" both before and
		/// after.
		/// </summary>
		[Export("configFileName")]
		public string ConfigFileName
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.ConfigFileName == null)
					return String.Empty;

				return intelConnection.ConfigFileName;
			}
			set
			{
				// String != compares contents, so writing the same text again sends neither KVO
				// nor PropertyChanged notifications.
				if (intelConnection.ConfigFileName != value)
				{
                    WillChangeValue("configFileName");
					intelConnection.ConfigFileName = value;
                    DidChangeValue("configFileName");
					// Raised after DidChangeValue under the underscore name, which also appears in
					// exportedKeys.
					OnPropertyChanged("_ConfigFileName");
				}
			}
		}
     
		/// <summary>
		/// A null model or an undefined number stores ControlLeft.
		/// </summary>
		[Export("ctrlKeySymbol")]
		public EnumValueModel CtrlKeySymbolValue
		{
			set
			{
				WillChangeValue("ctrlKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					intelConnection.CtrlKeySymbol = VNCKeySymbol.ControlLeft;
				}
				else
				{
					intelConnection.CtrlKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("ctrlKeySymbol");
			}
		}
     
		/// <summary>
		/// Any Int32 is passed through with no range check here. A missing connection reads as 0.
		/// </summary>
		[Export("customCompressionLevel")]
		public Int32 CustomCompressionLevel
		{
			get
			{
				if (intelConnection == null)
					return 0;

				return intelConnection.CustomCompressionLevel;
			}
			set
			{
				// Equal numbers skip both notification paths, so rewriting the current level is
				// silent.
				if (intelConnection.CustomCompressionLevel != value)
				{
                    WillChangeValue("customCompressionLevel");
					intelConnection.CustomCompressionLevel = value;
                    DidChangeValue("customCompressionLevel");
					OnPropertyChanged("_CustomCompressionLevel");
				}
			}
		}
     
		/// <summary>
		/// A missing connection reads as false. The setter only notifies when the flag actually
		/// flips.
		/// </summary>
		[Export("disableClipboard")]
		public bool DisableClipboard
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.DisableClipboard;
			}
			set
			{
				if (intelConnection.DisableClipboard != value)
				{
                    WillChangeValue("disableClipboard");
					intelConnection.DisableClipboard = value;
                    DidChangeValue("disableClipboard");
					OnPropertyChanged("_DisableClipboard");
				}
			}
		}
     
		/// <summary>
		/// Uses the same null-to-empty rule as ConfigFileName: null only without a connection, and
		/// "" when the stored text is null.
		/// </summary>
		[Export("dSM")]
		public string DSM
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.DSM == null)
					return String.Empty;

				return intelConnection.DSM;
			}
			set
			{
				if (intelConnection.DSM != value)
				{
                    WillChangeValue("dSM");
					intelConnection.DSM = value;
                    DidChangeValue("dSM");
					OnPropertyChanged("_DSM");
				}
			}
		}
     
		/// <summary>
		/// The number is stored as given. Reads return 0 without a connection.
		/// </summary>
		[Export("embeddedDelayx64Only")]
		public Int32 EmbeddedDelayx64Only
		{
			get
			{
				if (intelConnection == null)
					return 0;

				return intelConnection.EmbeddedDelayx64Only;
			}
			set
			{
				if (intelConnection.EmbeddedDelayx64Only != value)
				{
                    WillChangeValue("embeddedDelayx64Only");
					intelConnection.EmbeddedDelayx64Only = value;
                    DidChangeValue("embeddedDelayx64Only");
					OnPropertyChanged("_EmbeddedDelayx64Only");
				}
			}
		}
     
		[Export("emulateThreeButton")]
		public bool EmulateThreeButton
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.EmulateThreeButton;
			}
			set
			{
				if (intelConnection.EmulateThreeButton != value)
				{
                    WillChangeValue("emulateThreeButton");
					intelConnection.EmulateThreeButton = value;
                    DidChangeValue("emulateThreeButton");
					OnPropertyChanged("_EmulateThreeButton");
				}
			}
		}
     
		/// <summary>
		/// Toggling this flag notifies through KVO first and PropertyChanged second, as every plain
		/// setter does.
		/// </summary>
		[Export("fullScreen")]
		public bool FullScreen
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.FullScreen;
			}
			set
			{
				if (intelConnection.FullScreen != value)
				{
                    WillChangeValue("fullScreen");
					intelConnection.FullScreen = value;
                    DidChangeValue("fullScreen");
					OnPropertyChanged("_FullScreen");
				}
			}
		}
     
		/// <summary>
		/// Writing the same host text again is silent. Writing "" over a stored null notifies once
		/// and stores "".
		/// </summary>
		[Export("host")]
		public string Host
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.Host == null)
					return String.Empty;

				return intelConnection.Host;
			}
			set
			{
				if (intelConnection.Host != value)
				{
                    WillChangeValue("host");
					intelConnection.Host = value;
                    DidChangeValue("host");
					OnPropertyChanged("_Host");
				}
			}
		}

		/// <summary>
		/// No clamping happens here, so out-of-range levels reach the connection unchanged.
		/// </summary>
		[Export("jPEGCompressionLevel")]
		public Int32 JPEGCompressionLevel
		{
			get
			{
				if (intelConnection == null)
					return 0;

				return intelConnection.JPEGCompressionLevel;
			}
			set
			{
				if (intelConnection.JPEGCompressionLevel != value)
				{
                    WillChangeValue("jPEGCompressionLevel");
					intelConnection.JPEGCompressionLevel = value;
                    DidChangeValue("jPEGCompressionLevel");
					OnPropertyChanged("_JPEGCompressionLevel");
				}
			}
		}

		/// <summary>
		/// This property is read-only and absent from the switch in
		/// AutomaticallyNotifiesObserversForKey, so it keeps automatic notification. Nothing in
		/// this class changes it.
		/// </summary>
		[Export("msDomain")]
		public string MsDomain
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.MsDomain == null)
					return String.Empty;

				return intelConnection.MsDomain;
			}
		}

		/// <summary>
		/// Read-only, with the same null handling as MsDomain: null without a connection, and ""
		/// for stored null.
		/// </summary>
		[Export("msPassword")]
		public string MsPassword
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.MsPassword == null)
					return String.Empty;

				return intelConnection.MsPassword;
			}
		}

		/// <summary>
		/// Read-only. It never raises PropertyChanged and has no entry in exportedKeys.
		/// </summary>
		[Export("msUser")]
		public string MsUser
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.MsUser == null)
					return String.Empty;

				return intelConnection.MsUser;
			}
		}
     
		/// <summary>
		/// The text is stored verbatim. No parsing or splitting happens in this class.
		/// </summary>
		[Export("otherParameters")]
		public string OtherParameters
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.OtherParameters == null)
					return String.Empty;

				return intelConnection.OtherParameters;
			}
			set
			{
				if (intelConnection.OtherParameters != value)
				{
                    WillChangeValue("otherParameters");
					intelConnection.OtherParameters = value;
                    DidChangeValue("otherParameters");
					OnPropertyChanged("_OtherParameters");
				}
			}
		}
     
		/// <summary>
		/// Returns the stored text unchanged, with only the null-to-empty mapping applied.
		/// </summary>
		[Export("password")]
		public string Password
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.Password == null)
					return String.Empty;

				return intelConnection.Password;
			}
			set
			{
				if (intelConnection.Password != value)
				{
                    WillChangeValue("password");
					intelConnection.Password = value;
                    DidChangeValue("password");
					OnPropertyChanged("_Password");
				}
			}
		}
     
		/// <summary>
		/// Any Int32 is accepted, including 0 or negative numbers. A missing connection also reads
		/// as 0, so 0 cannot tell the two cases apart.
		/// </summary>
		[Export("port")]
		public Int32 Port
		{
			get
			{
				if (intelConnection == null)
					return 0;

				return intelConnection.Port;
			}
			set
			{
				if (intelConnection.Port != value)
				{
                    WillChangeValue("port");
					intelConnection.Port = value;
                    DidChangeValue("port");
					OnPropertyChanged("_Port");
				}
			}
		}
     
		[Export("proxyHost")]
		public string ProxyHost
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.ProxyHost == null)
					return String.Empty;

				return intelConnection.ProxyHost;
			}
			set
			{
				if (intelConnection.ProxyHost != value)
				{
                    WillChangeValue("proxyHost");
					intelConnection.ProxyHost = value;
                    DidChangeValue("proxyHost");
					OnPropertyChanged("_ProxyHost");
				}
			}
		}
     
		/// <summary>
		/// A null model or an undefined number stores default(IntelAMTKVMRedirectionType), that is,
		/// the enum's zero value.
		/// </summary>
		[Export("redirectionType")]
		public EnumValueModel RedirectionTypeValue
		{
			set
			{
				WillChangeValue("redirectionType");
				if (value == null || !Enum.IsDefined(typeof(IntelAMTKVMRedirectionType), value.Value))
				{
					intelConnection.RedirectionType = default(IntelAMTKVMRedirectionType);
				}
				else
				{
					intelConnection.RedirectionType = (IntelAMTKVMRedirectionType)value.Value;
				}
				DidChangeValue("redirectionType");
			}
		}
     
		/// <summary>
		/// The KVO key is renderingEngine, but the value lands in the connection's
		/// RenderingEngineMac property. Fallbacks store the zero value of RenderingEngine.
		/// </summary>
		[Export("renderingEngine")]
		public EnumValueModel RenderingEngineValue
		{
			set
			{
				WillChangeValue("renderingEngine");
				if (value == null || !Enum.IsDefined(typeof(RenderingEngine), value.Value))
				{
					intelConnection.RenderingEngineMac = default(RenderingEngine);
				}
				else
				{
					intelConnection.RenderingEngineMac = (RenderingEngine)value.Value;
				}
				DidChangeValue("renderingEngine");
			}
		}
     
		/// <summary>
		/// This setter follows the same compare-then-notify pattern as the other boolean settings.
		/// </summary>
		[Export("requestSharedSession")]
		public bool RequestSharedSession
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.RequestSharedSession;
			}
			set
			{
				if (intelConnection.RequestSharedSession != value)
				{
                    WillChangeValue("requestSharedSession");
					intelConnection.RequestSharedSession = value;
                    DidChangeValue("requestSharedSession");
					OnPropertyChanged("_RequestSharedSession");
				}
			}
		}
     
		/// <summary>
		/// Kept apart from Password, and each has its own key, its own notifications and its own
		/// underscore name.
		/// </summary>
		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.SafePassword == null)
					return String.Empty;

				return intelConnection.SafePassword;
			}
			set
			{
				if (intelConnection.SafePassword != value)
				{
                    WillChangeValue("safePassword");
					intelConnection.SafePassword = value;
                    DidChangeValue("safePassword");
					OnPropertyChanged("_SafePassword");
				}
			}
		}
     
		/// <summary>
		/// Unlike the key symbol setters, the fallback here is default(VNCColorDepth), the zero
		/// value, rather than a named member.
		/// </summary>
		[Export("screenColorDepth")]
		public EnumValueModel ScreenColorDepthValue
		{
			set
			{
				WillChangeValue("screenColorDepth");
				if (value == null || !Enum.IsDefined(typeof(VNCColorDepth), value.Value))
				{
					intelConnection.ScreenColorDepth = default(VNCColorDepth);
				}
				else
				{
					intelConnection.ScreenColorDepth = (VNCColorDepth)value.Value;
				}
				DidChangeValue("screenColorDepth");
			}
		}
     
		/// <summary>
		/// Reads false both when the flag is off and when there is no connection.
		/// </summary>
		[Export("scaled")]
		public bool Scaled
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.Scaled;
			}
			set
			{
				if (intelConnection.Scaled != value)
				{
                    WillChangeValue("scaled");
					intelConnection.Scaled = value;
                    DidChangeValue("scaled");
					OnPropertyChanged("_Scaled");
				}
			}
		}
     
		/// <summary>
		/// A null model or an undefined number stores ShiftLeft.
		/// </summary>
		[Export("shiftKeySymbol")]
		public EnumValueModel ShiftKeySymbolValue
		{
			set
			{
				WillChangeValue("shiftKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					intelConnection.ShiftKeySymbol = VNCKeySymbol.ShiftLeft;
				}
				else
				{
					intelConnection.ShiftKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("shiftKeySymbol");
			}
		}
		
		[Export("showStatus")]
		public bool ShowStatus
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.ShowStatus;
			}
			set
			{
				if (intelConnection.ShowStatus != value)
				{
                    WillChangeValue("showStatus");
					intelConnection.ShowStatus = value;
                    DidChangeValue("showStatus");
					OnPropertyChanged("_ShowStatus");
				}
			}
		}
     
		/// <summary>
		/// This flag is stored independently of Scaled. This class does not keep the two in step.
		/// </summary>
		[Export("stretchMode")]
		public bool StretchMode
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.StretchMode;
			}
			set
			{
				if (intelConnection.StretchMode != value)
				{
                    WillChangeValue("stretchMode");
					intelConnection.StretchMode = value;
                    DidChangeValue("stretchMode");
					OnPropertyChanged("_StretchMode");
				}
			}
		}
     
		/// <summary>
		/// A missing connection reads as false. The setter compares before notifying.
		/// </summary>
		[Export("swapMouseButtons")]
		public bool SwapMouseButtons
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.SwapMouseButtons;
			}
			set
			{
				if (intelConnection.SwapMouseButtons != value)
				{
                    WillChangeValue("swapMouseButtons");
					intelConnection.SwapMouseButtons = value;
                    DidChangeValue("swapMouseButtons");
					OnPropertyChanged("_SwapMouseButtons");
				}
			}
		}
     
		/// <summary>
		/// Repeated writes of the same value produce no notifications.
		/// </summary>
		[Export("trackMouseMovement")]
		public bool TrackMouseMovement
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.TrackMouseMovement;
			}
			set
			{
				if (intelConnection.TrackMouseMovement != value)
				{
                    WillChangeValue("trackMouseMovement");
					intelConnection.TrackMouseMovement = value;
                    DidChangeValue("trackMouseMovement");
					OnPropertyChanged("_TrackMouseMovement");
				}
			}
		}
     
		/// <summary>
		/// Follows the string pattern: null without a connection, "" for stored null, and silent on
		/// equal text.
		/// </summary>
		[Export("username")]
		public string Username
		{
			get
			{
				if (intelConnection == null)
					return null;

				if (intelConnection.Username == null)
					return String.Empty;

				return intelConnection.Username;
			}
			set
			{
				if (intelConnection.Username != value)
				{
                    WillChangeValue("username");
					intelConnection.Username = value;
                    DidChangeValue("username");
					OnPropertyChanged("_Username");
				}
			}
		}
     
		[Export("vncEmbeddedType")]
		public EnumValueModel VNCEmbeddedTypeValue
		{
			// Converts the cached list to a managed array and returns the entry whose Value equals
			// the stored enum cast to int. For example, a stored value of 2 returns the item with
			// Value 2, and null comes back if no item matches.
			get => AvailableVNCEmbeddedType.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)intelConnection.VNCEmbeddedType);
			set
			{
				WillChangeValue("vncEmbeddedType");
				// Invalid input stores the zero value of VNCEmbeddedType, so the getter then
				// searches the list for Value 0.
				if (value == null || !Enum.IsDefined(typeof(VNCEmbeddedType), value.Value))
				{
					intelConnection.VNCEmbeddedType = default(VNCEmbeddedType);
				}
				else
				{
					intelConnection.VNCEmbeddedType = (VNCEmbeddedType)value.Value;
				}
				DidChangeValue("vncEmbeddedType");
			}
		}
     
		/// <summary>
		/// The key carries a Value suffix, unlike most enum keys here, and the setter writes the
		/// connection's MouseCursorMode.
		/// </summary>
		[Export("vncMouseCursorModeValue")]
		public EnumValueModel VNCMouseCursorModeValue
		{
			set
			{
				WillChangeValue("vncMouseCursorModeValue");
				if (value == null || !Enum.IsDefined(typeof(VNCCursorMode), value.Value))
				{
					intelConnection.MouseCursorMode = default(VNCCursorMode);
				}
				else
				{
					intelConnection.MouseCursorMode = (VNCCursorMode)value.Value;
				}
				DidChangeValue("vncMouseCursorModeValue");
			}
		}
     
		[Export("vncPreferredEncodingValue")]
		public EnumValueModel VNCPreferredEncodingValue
		{
			// Same lookup as the embedded type getter, applied to the cached encoding list and
			// PreferredEncoding.
			get => AvailableVNCEncoding.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)intelConnection.PreferredEncoding);
			set
			{
				WillChangeValue("vncPreferredEncodingValue");
				if (value == null || !Enum.IsDefined(typeof(VNCEncoding), value.Value))
				{
					intelConnection.PreferredEncoding = default(VNCEncoding);
				}
				else
				{
					intelConnection.PreferredEncoding = (VNCEncoding)value.Value;
				}
				DidChangeValue("vncPreferredEncodingValue");
			}
		}
     
		[Export("vncType")]
		public EnumValueModel VNCTypeValue
		{
			// Returns null when the stored VNCType has no matching entry in AvailableVNCTypes.
			get => AvailableVNCTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)intelConnection.VNCType);
			set
			{
				WillChangeValue("vncType");
				if (value == null || !Enum.IsDefined(typeof(VNCType), value.Value))
				{
					// The fallback here is the named member DefaultEmbeddedConfiguration, not the
					// enum's zero value.
					intelConnection.VNCType = VNCType.DefaultEmbeddedConfiguration;
				}
				else
				{
					intelConnection.VNCType = (VNCType)value.Value;
				}
				DidChangeValue("vncType");
			}
		}
     
		/// <summary>
		/// Reads false when there is no connection. The setter notifies only on a real change.
		/// </summary>
		[Export("viewOnly")]
		public bool ViewOnly
		{
			get
			{
				if (intelConnection == null)
					return false;

				return intelConnection.ViewOnly;
			}
			set
			{
				if (intelConnection.ViewOnly != value)
				{
                    WillChangeValue("viewOnly");
					intelConnection.ViewOnly = value;
                    DidChangeValue("viewOnly");
					OnPropertyChanged("_ViewOnly");
				}
			}
		}
     
		/// <summary>
		/// A null model or an undefined number stores SuperLeft.
		/// </summary>
		[Export("windowsKeySymbol")]
		public EnumValueModel WindowsKeySymbolValue
		{
			set
			{
				WillChangeValue("windowsKeySymbol");
				if (value == null || !Enum.IsDefined(typeof(VNCKeySymbol), value.Value))
				{
					intelConnection.WindowsKeySymbol = VNCKeySymbol.SuperLeft;
				}
				else
				{
					intelConnection.WindowsKeySymbol = (VNCKeySymbol)value.Value;
				}
				DidChangeValue("windowsKeySymbol");
			}
		}


		#endregion

		#region Fields

		/// <summary>
		/// These are the 22 underscore names the plain setters pass to OnPropertyChanged, one per
		/// setter. AutomaticallyNotifiesObserversForKey answers false for each of them.
		/// </summary>
		static readonly String[] exportedKeys = new string[] {
			"_ConfigFileName",
			"_CustomCompressionLevel",
			"_DisableClipboard",
			"_DSM",
			"_EmbeddedDelayx64Only",
			"_EmulateThreeButton",
			"_FullScreen",
			"_Host",
			"_JPEGCompressionLevel",
			"_OtherParameters",
			"_Password",
			"_Port",
			"_ProxyHost",
			"_RequestSharedSession",
			"_SafePassword",
			"_Scaled",
			"_ShowStatus",
			"_StretchMode",
			"_SwapMouseButtons",
			"_TrackMouseMovement",
			"_Username",
			"_ViewOnly",
		};

		/// <summary>
		/// This is the wrapped settings object that every exported property reads or writes.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.IntelConnection intelConnection;
		/// <summary>
		/// Each of these caches stays null until its Available property is first read, and is
		/// reused after that.
		/// </summary>
		private NSArray availableColorDepth;
		private NSArray availableRedirectionType;
		private NSArray availableRenderingEngines;
		private NSArray availableVncEmbeddedType;
		private NSArray availableVncEncoding;
		private NSArray availableVncKeySymbols;
		private NSArray availableVncMouseCursorMode;
		private NSArray availableVncTypes;

		#endregion
	}
}
