/*
 * Exposes the native Objective-C class ModernFreeRDPProtocol to managed code. Each method and
 * property forwards to exactly one Objective-C selector through a Messaging send function and
 * converts arguments and results at the boundary. Selector handles and the native class handle are
 * resolved once into static fields and reused on every call. Each instance decides at
 * construction, through IsDirectBinding, whether calls go to its own handle with objc_msgSend or
 * to the superclass implementation with objc_msgSendSuper, and every member branches on that flag.
 * The class declares no instance fields: every property value is written to and read back from the
 * native object, and managed strings exist natively only for the length of one send.
 */
using System;
using System.ComponentModel;
using API;
using Foundation;
using ObjCRuntime;

namespace Daldevel.FreeRDP.Wrapper {
	/// <summary>
	/// The registered name ties this managed type to the Objective-C class of the same name, which
	/// class_ptr below also looks up by that exact string.
	/// </summary>
	[Register ("ModernFreeRDPProtocol", false)]
	public class ModernFreeRDPProtocol : NSObject {
		/// <summary>
		/// Reports the native class resolved in class_ptr, so the runtime treats instances of this
		/// managed type as instances of that Objective-C class.
		/// </summary>
		public override IntPtr ClassHandle {
			get { return class_ptr; }
		}

		/// <summary>
		/// Creates and initializes a new native object. The base constructor is given
		/// NSObjectFlag.Empty so that init is not sent there; it is sent below, and the returned
		/// pointer goes to InitializeHandle, which adopts it as this object's handle.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public ModernFreeRDPProtocol () : base (NSObjectFlag.Empty)
		{
			// True when the runtime type's assembly is the one Messaging records as this_assembly.
			// A managed subclass declared in another assembly gets false, and every member then
			// uses the superclass send path.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// Direct case: init goes straight to the object's own handle.
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				// Subclass case: sending init through SuperHandle runs the inherited native init.
				// It does not dispatch back into a managed override of init, which could otherwise
				// call itself again.
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Sends no init; only the dispatch flag is computed. Whatever calls this constructor has
		/// to bring the native side into a usable state itself before any member below is used.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public ModernFreeRDPProtocol (NSObjectFlag t) : base (t)
		{
			// Every constructor sets this flag, because each member below picks its send function
			// from it.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native object whose pointer already exists. No init is sent, so the object
		/// behind handle must already be initialized when it is passed in.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public ModernFreeRDPProtocol (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Selector handles are resolved once, when the type is first used, and are shared by all
		/// instances. Each property has a getter selector named after it and a setter selector with
		/// a set prefix and a trailing colon. For example, gatewayPort pairs with setGatewayPort:.
		/// Each colon in a selector stands for one argument of the send.
		/// </summary>
		static readonly IntPtr selAddRedirectedDriveWithName_WithPath_Handle = Selector.GetHandle ("addRedirectedDriveWithName:withPath:");
		static readonly IntPtr selAllowDesktopCompositionHandle = Selector.GetHandle ("allowDesktopComposition");
		static readonly IntPtr selAllowFontSmoothingHandle = Selector.GetHandle ("allowFontSmoothing");
		static readonly IntPtr selAlternateShellHandle = Selector.GetHandle ("alternateShell");
		static readonly IntPtr selBitmapCacheEnabledHandle = Selector.GetHandle ("bitmapCacheEnabled");
		static readonly IntPtr selCodecLevelHandle = Selector.GetHandle ("codecLevel");
		static readonly IntPtr selColorDepthHandle = Selector.GetHandle ("colorDepth");
		/// <summary>
		/// connect is an action that returns a value, while connected further down is a separate
		/// read-only property. The two selectors are unrelated as far as this class is concerned.
		/// </summary>
		static readonly IntPtr selConnectHandle = Selector.GetHandle ("connect");
		/// <summary>
		/// Only a getter selector exists for connected. No setConnected: handle is resolved, which
		/// is why Connected below has no setter.
		/// </summary>
		static readonly IntPtr selConnectedHandle = Selector.GetHandle ("connected");
		static readonly IntPtr selConsoleModeHandle = Selector.GetHandle ("consoleMode");
		static readonly IntPtr selDesktopScaleFactorHandle = Selector.GetHandle ("desktopScaleFactor");
		static readonly IntPtr selDeviceScaleFactorHandle = Selector.GetHandle ("deviceScaleFactor");
		static readonly IntPtr selDisableFullWindowDragHandle = Selector.GetHandle ("disableFullWindowDrag");
		static readonly IntPtr selDisableMenuAnimsHandle = Selector.GetHandle ("disableMenuAnims");
		static readonly IntPtr selDisableThemesHandle = Selector.GetHandle ("disableThemes");
		static readonly IntPtr selDisableWallpaperHandle = Selector.GetHandle ("disableWallpaper");
		static readonly IntPtr selDisconnectHandle = Selector.GetHandle ("disconnect");
		static readonly IntPtr selDomainHandle = Selector.GetHandle ("domain");
		static readonly IntPtr selGatewayBypassLocalHandle = Selector.GetHandle ("gatewayBypassLocal");
		static readonly IntPtr selGatewayDomainHandle = Selector.GetHandle ("gatewayDomain");
		static readonly IntPtr selGatewayHostnameHandle = Selector.GetHandle ("gatewayHostname");
		static readonly IntPtr selGatewayPasswordHandle = Selector.GetHandle ("gatewayPassword");
		static readonly IntPtr selGatewayPortHandle = Selector.GetHandle ("gatewayPort");
		static readonly IntPtr selGatewayUsernameHandle = Selector.GetHandle ("gatewayUsername");
		/// <summary>
		/// The single colon means one argument, the int code passed by GetErrorInfoString.
		/// </summary>
		static readonly IntPtr selGetErrorInfoString_Handle = Selector.GetHandle ("getErrorInfoString:");
		static readonly IntPtr selHeightHandle = Selector.GetHandle ("height");
		static readonly IntPtr selHostHandle = Selector.GetHandle ("host");
		static readonly IntPtr selIsJumpHostHandle = Selector.GetHandle ("isJumpHost");
		static readonly IntPtr selKeyboardLayoutHandle = Selector.GetHandle ("keyboardLayout");
		static readonly IntPtr selLoadBalanceInfoHandle = Selector.GetHandle ("loadBalanceInfo");
		static readonly IntPtr selLogFileNameHandle = Selector.GetHandle ("logFileName");
		static readonly IntPtr selLogFilePathHandle = Selector.GetHandle ("logFilePath");
		static readonly IntPtr selPasswordHandle = Selector.GetHandle ("password");
		static readonly IntPtr selPortHandle = Selector.GetHandle ("port");
		static readonly IntPtr selPreConnectionBlobHandle = Selector.GetHandle ("preConnectionBlob");
		static readonly IntPtr selRedirectAllDrivesHandle = Selector.GetHandle ("redirectAllDrives");
		static readonly IntPtr selRedirectAudioHandle = Selector.GetHandle ("redirectAudio");
		static readonly IntPtr selRedirectCaptureHandle = Selector.GetHandle ("redirectCapture");
		static readonly IntPtr selRedirectClipboardHandle = Selector.GetHandle ("redirectClipboard");
		static readonly IntPtr selRedirectHomeDriveHandle = Selector.GetHandle ("redirectHomeDrive");
		static readonly IntPtr selRedirectPrintersHandle = Selector.GetHandle ("redirectPrinters");
		static readonly IntPtr selRedirectSmartcardsHandle = Selector.GetHandle ("redirectSmartcards");
		static readonly IntPtr selRestrictedAdminModeHandle = Selector.GetHandle ("restrictedAdminMode");
		/// <summary>
		/// Two colons, two arguments: the text pointer and the int length, in that order.
		/// </summary>
		static readonly IntPtr selSendClipboardWithText_WithLength_Handle = Selector.GetHandle ("sendClipboardWithText:withLength:");
		static readonly IntPtr selSendKeyboardInputWithKeyFlags_WithScancode_Handle = Selector.GetHandle ("sendKeyboardInputWithKeyFlags:withScancode:");
		/// <summary>
		/// Three colons match the flags, x and y ints, which SendMouseInput passes in this order.
		/// </summary>
		static readonly IntPtr selSendMouseInputWithFlags_WithX_WithY_Handle = Selector.GetHandle ("sendMouseInputWithFlags:withX:withY:");
		/// <summary>
		/// The channel name and the data are both sent as NSString pointers, matching the
		/// IntPtr_IntPtr send variant used by SendOnVirtualChannel.
		/// </summary>
		static readonly IntPtr selSendOnVirtualChannelWithChannelName_WithData_Handle = Selector.GetHandle ("sendOnVirtualChannelWithChannelName:withData:");
		static readonly IntPtr selSendUnicodeKeyboardInputWithUnicode_Handle = Selector.GetHandle ("sendUnicodeKeyboardInputWithUnicode:");
		static readonly IntPtr selSetAllowDesktopComposition_Handle = Selector.GetHandle ("setAllowDesktopComposition:");
		static readonly IntPtr selSetAllowFontSmoothing_Handle = Selector.GetHandle ("setAllowFontSmoothing:");
		static readonly IntPtr selSetAlternateShell_Handle = Selector.GetHandle ("setAlternateShell:");
		static readonly IntPtr selSetBitmapCacheEnabled_Handle = Selector.GetHandle ("setBitmapCacheEnabled:");
		static readonly IntPtr selSetCodecLevel_Handle = Selector.GetHandle ("setCodecLevel:");
		static readonly IntPtr selSetColorDepth_Handle = Selector.GetHandle ("setColorDepth:");
		static readonly IntPtr selSetConsoleMode_Handle = Selector.GetHandle ("setConsoleMode:");
		static readonly IntPtr selSetDesktopScaleFactor_Handle = Selector.GetHandle ("setDesktopScaleFactor:");
		static readonly IntPtr selSetDeviceScaleFactor_Handle = Selector.GetHandle ("setDeviceScaleFactor:");
		static readonly IntPtr selSetDisableFullWindowDrag_Handle = Selector.GetHandle ("setDisableFullWindowDrag:");
		static readonly IntPtr selSetDisableMenuAnims_Handle = Selector.GetHandle ("setDisableMenuAnims:");
		static readonly IntPtr selSetDisableThemes_Handle = Selector.GetHandle ("setDisableThemes:");
		static readonly IntPtr selSetDisableWallpaper_Handle = Selector.GetHandle ("setDisableWallpaper:");
		static readonly IntPtr selSetDomain_Handle = Selector.GetHandle ("setDomain:");
		static readonly IntPtr selSetGatewayBypassLocal_Handle = Selector.GetHandle ("setGatewayBypassLocal:");
		static readonly IntPtr selSetGatewayDomain_Handle = Selector.GetHandle ("setGatewayDomain:");
		static readonly IntPtr selSetGatewayHostname_Handle = Selector.GetHandle ("setGatewayHostname:");
		static readonly IntPtr selSetGatewayPassword_Handle = Selector.GetHandle ("setGatewayPassword:");
		static readonly IntPtr selSetGatewayPort_Handle = Selector.GetHandle ("setGatewayPort:");
		static readonly IntPtr selSetGatewayUsername_Handle = Selector.GetHandle ("setGatewayUsername:");
		static readonly IntPtr selSetHeight_Handle = Selector.GetHandle ("setHeight:");
		static readonly IntPtr selSetHost_Handle = Selector.GetHandle ("setHost:");
		static readonly IntPtr selSetIsJumpHost_Handle = Selector.GetHandle ("setIsJumpHost:");
		static readonly IntPtr selSetKeyboardLayout_Handle = Selector.GetHandle ("setKeyboardLayout:");
		static readonly IntPtr selSetLoadBalanceInfo_Handle = Selector.GetHandle ("setLoadBalanceInfo:");
		static readonly IntPtr selSetLogFileName_Handle = Selector.GetHandle ("setLogFileName:");
		static readonly IntPtr selSetLogFilePath_Handle = Selector.GetHandle ("setLogFilePath:");
		static readonly IntPtr selSetPassword_Handle = Selector.GetHandle ("setPassword:");
		static readonly IntPtr selSetPort_Handle = Selector.GetHandle ("setPort:");
		static readonly IntPtr selSetPreConnectionBlob_Handle = Selector.GetHandle ("setPreConnectionBlob:");
		static readonly IntPtr selSetRedirectAllDrives_Handle = Selector.GetHandle ("setRedirectAllDrives:");
		static readonly IntPtr selSetRedirectAudio_Handle = Selector.GetHandle ("setRedirectAudio:");
		static readonly IntPtr selSetRedirectCapture_Handle = Selector.GetHandle ("setRedirectCapture:");
		static readonly IntPtr selSetRedirectClipboard_Handle = Selector.GetHandle ("setRedirectClipboard:");
		static readonly IntPtr selSetRedirectHomeDrive_Handle = Selector.GetHandle ("setRedirectHomeDrive:");
		static readonly IntPtr selSetRedirectPrinters_Handle = Selector.GetHandle ("setRedirectPrinters:");
		static readonly IntPtr selSetRedirectSmartcards_Handle = Selector.GetHandle ("setRedirectSmartcards:");
		static readonly IntPtr selSetRestrictedAdminMode_Handle = Selector.GetHandle ("setRestrictedAdminMode:");
		static readonly IntPtr selSetShellWorkingDirectory_Handle = Selector.GetHandle ("setShellWorkingDirectory:");
		static readonly IntPtr selSetSmartSizing_Handle = Selector.GetHandle ("setSmartSizing:");
		static readonly IntPtr selSetUseNLA_Handle = Selector.GetHandle ("setUseNLA:");
		static readonly IntPtr selSetUseTLS_Handle = Selector.GetHandle ("setUseTLS:");
		static readonly IntPtr selSetUsername_Handle = Selector.GetHandle ("setUsername:");
		static readonly IntPtr selSetWidth_Handle = Selector.GetHandle ("setWidth:");
		static readonly IntPtr selShellWorkingDirectoryHandle = Selector.GetHandle ("shellWorkingDirectory");
		static readonly IntPtr selSmartSizingHandle = Selector.GetHandle ("smartSizing");
		static readonly IntPtr selStartUpdateProcessHandle = Selector.GetHandle ("startUpdateProcess");
		static readonly IntPtr selUseNLAHandle = Selector.GetHandle ("useNLA");
		static readonly IntPtr selUseTLSHandle = Selector.GetHandle ("useTLS");
		static readonly IntPtr selUsernameHandle = Selector.GetHandle ("username");
		static readonly IntPtr selWidthHandle = Selector.GetHandle ("width");
		/// <summary>
		/// Looked up by name in the Objective-C runtime when the type is initialized; this is the
		/// value ClassHandle returns for every instance.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("ModernFreeRDPProtocol");

		/// <summary>
		/// Registers one drive by name and local path on the native object. Neither argument is
		/// checked for null here, unlike SendOnVirtualChannel, which throws before it converts
		/// anything.
		/// </summary>
		[Export ("addRedirectedDriveWithName:withPath:")]
		public virtual void AddRedirectedDrive (string name, string path)
		{
			// Both strings become native NSString references before the send, because the selector
			// takes two object pointers.
			var nsname = NSString.CreateNative (name);
			var nspath = NSString.CreateNative (path);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selAddRedirectedDriveWithName_WithPath_Handle, nsname, nspath);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selAddRedirectedDriveWithName_WithPath_Handle, nsname, nspath);
			}
			// Both native strings are released right after the send. If the native method keeps
			// the name or the path past this call, it has to retain or copy them itself.
			NSString.ReleaseNative (nsname);
			NSString.ReleaseNative (nspath);
		}

		/// <summary>
		/// Returns the native connect result as an int without interpreting it. No managed
		/// exception is raised for any value, so callers have to inspect the number themselves.
		/// </summary>
		[Export ("connect")]
		public virtual int Connect ()
		{
			if (IsDirectBinding) {
				return Messaging.int_objc_msgSend (this.Handle, selConnectHandle);
			} else {
				return Messaging.int_objc_msgSendSuper (this.SuperHandle, selConnectHandle);
			}
		}

		/// <summary>
		/// The native disconnect returns void, so no status comes back through this call.
		/// </summary>
		[Export ("disconnect")]
		public virtual void Disconnect ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selDisconnectHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selDisconnectHandle);
			}
		}

		/// <summary>
		/// Passes the int code to the native method unchanged, with no range check. The returned
		/// NSString handle is turned into a managed string with NSString.FromHandle.
		/// </summary>
		[Export ("getErrorInfoString:")]
		public virtual string GetErrorInfoString (int code)
		{
			if (IsDirectBinding) {
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSend_int (this.Handle, selGetErrorInfoString_Handle, code));
			} else {
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selGetErrorInfoString_Handle, code));
			}
		}

		/// <summary>
		/// length is not derived from text here. Passing "abc" with 5 hands the native side 5
		/// regardless, so keeping the two values consistent is the caller's job.
		/// </summary>
		[Export ("sendClipboardWithText:withLength:")]
		public virtual void SendClipboard (string text, int length)
		{
			var nstext = NSString.CreateNative (text);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr_int (this.Handle, selSendClipboardWithText_WithLength_Handle, nstext, length);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_int (this.SuperHandle, selSendClipboardWithText_WithLength_Handle, nstext, length);
			}
			// The native copy of text is released once the send returns, so it exists only for the
			// duration of this call.
			NSString.ReleaseNative (nstext);
		}

		/// <summary>
		/// Forwards the flags and scancode unchanged. keyFlags goes as a signed int and scancode as
		/// an unsigned 32-bit value, which is why the int_UInt32 send variant is used. Changing
		/// either parameter type means choosing a matching Messaging function.
		/// </summary>
		[Export ("sendKeyboardInputWithKeyFlags:withScancode:")]
		public virtual void SendKeyboardInput (int keyFlags, uint scancode)
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_UInt32 (this.Handle, selSendKeyboardInputWithKeyFlags_WithScancode_Handle, keyFlags, scancode);
			} else {
				Messaging.void_objc_msgSendSuper_int_UInt32 (this.SuperHandle, selSendKeyboardInputWithKeyFlags_WithScancode_Handle, keyFlags, scancode);
			}
		}

		/// <summary>
		/// Passes flags, x and y as three ints in selector order. Nothing is clamped here, so
		/// negative or out-of-range coordinates reach the native side exactly as given.
		/// </summary>
		[Export ("sendMouseInputWithFlags:withX:withY:")]
		public virtual void SendMouseInput (int flags, int x, int y)
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_int_int (this.Handle, selSendMouseInputWithFlags_WithX_WithY_Handle, flags, x, y);
			} else {
				Messaging.void_objc_msgSendSuper_int_int_int (this.SuperHandle, selSendMouseInputWithFlags_WithX_WithY_Handle, flags, x, y);
			}
		}

		/// <summary>
		/// The only method in this class that rejects null arguments. Both checks run before any
		/// native string is created, so an ArgumentNullException leaves nothing allocated that
		/// would need releasing.
		/// </summary>
		[Export ("sendOnVirtualChannelWithChannelName:withData:")]
		public virtual void SendOnVirtualChannel (string channelName, string data)
		{
			if (channelName == null)
				throw new ArgumentNullException ("channelName");
			if (data == null)
				throw new ArgumentNullException ("data");
			// data travels as a string converted to NSString, so any payload has to be expressed
			// as text before it reaches this call.
			var nschannelName = NSString.CreateNative (channelName);
			var nsdata = NSString.CreateNative (data);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selSendOnVirtualChannelWithChannelName_WithData_Handle, nschannelName, nsdata);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selSendOnVirtualChannelWithChannelName_WithData_Handle, nschannelName, nsdata);
			}
			// Released in creation order after the send; the native method must copy either value
			// if it needs it later.
			NSString.ReleaseNative (nschannelName);
			NSString.ReleaseNative (nsdata);
		}

		/// <summary>
		/// A C# char is one UTF-16 code unit, so each call carries one unit. A character outside
		/// the Basic Multilingual Plane spans two chars and cannot be passed in a single call.
		/// </summary>
		[Export ("sendUnicodeKeyboardInputWithUnicode:")]
		public virtual void SendUnicodeKeyboardInput (char unicode)
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_Char (this.Handle, selSendUnicodeKeyboardInputWithUnicode_Handle, unicode);
			} else {
				Messaging.void_objc_msgSendSuper_Char (this.SuperHandle, selSendUnicodeKeyboardInputWithUnicode_Handle, unicode);
			}
		}

		/// <summary>
		/// Sends startUpdateProcess with no arguments and no result. Nothing in this wrapper waits
		/// for or observes what it starts.
		/// </summary>
		[Export ("startUpdateProcess")]
		public virtual void StartUpdateProcess ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selStartUpdateProcessHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selStartUpdateProcessHandle);
			}
		}

		/// <summary>
		/// Each bool property reads through bool_objc_msgSend and writes through
		/// void_objc_msgSend_bool with its set selector. Values are not cached in managed code, so
		/// every read queries the native object again.
		/// </summary>
		[Export ("allowDesktopComposition")]
		public virtual bool AllowDesktopComposition {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selAllowDesktopCompositionHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selAllowDesktopCompositionHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetAllowDesktopComposition_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetAllowDesktopComposition_Handle, value);
				}
			}
		}

		/// <summary>
		/// Getter and setter use different selectors, allowFontSmoothing and
		/// setAllowFontSmoothing:, held in two separate static handles.
		/// </summary>
		[Export ("allowFontSmoothing")]
		public virtual bool AllowFontSmoothing {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selAllowFontSmoothingHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selAllowFontSmoothingHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetAllowFontSmoothing_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetAllowFontSmoothing_Handle, value);
				}
			}
		}

		/// <summary>
		/// Unlike most string properties here, the setter rejects null with ArgumentNullException,
		/// so null cannot be used to clear this value.
		/// </summary>
		[Export ("alternateShell")]
		public virtual string AlternateShell {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selAlternateShellHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAlternateShellHandle));
				}
			}
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				// The null check comes before this conversion, so a thrown exception leaves no
				// native string behind.
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetAlternateShell_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetAlternateShell_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// A plain flag forwarded in both directions, with no managed-side logic of its own.
		/// </summary>
		[Export ("bitmapCacheEnabled")]
		public virtual bool BitmapCacheEnabled {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selBitmapCacheEnabledHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selBitmapCacheEnabledHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetBitmapCacheEnabled_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetBitmapCacheEnabled_Handle, value);
				}
			}
		}

		/// <summary>
		/// A plain int in both directions. No range is enforced here, so any int, including a
		/// negative one, reaches the native setter.
		/// </summary>
		[Export ("codecLevel")]
		public virtual int CodecLevel {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selCodecLevelHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selCodecLevelHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetCodecLevel_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetCodecLevel_Handle, value);
				}
			}
		}

		/// <summary>
		/// Sent unchanged through the int send variant. A value such as 24 is passed as 24, and no
		/// managed code checks it against a set of allowed depths.
		/// </summary>
		[Export ("colorDepth")]
		public virtual int ColorDepth {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selColorDepthHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selColorDepthHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetColorDepth_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetColorDepth_Handle, value);
				}
			}
		}

		/// <summary>
		/// Read-only and fetched from the native object on every access. Two reads in a row can
		/// differ if the native connection state changes between them.
		/// </summary>
		[Export ("connected")]
		public virtual bool Connected {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selConnectedHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selConnectedHandle);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool both ways, with no dependence on the other properties in managed
		/// code.
		/// </summary>
		[Export ("consoleMode")]
		public virtual bool ConsoleMode {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selConsoleModeHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selConsoleModeHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetConsoleMode_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetConsoleMode_Handle, value);
				}
			}
		}

		/// <summary>
		/// Typed as int in both directions, so any scale has to be expressed as a whole number
		/// before it is set.
		/// </summary>
		[Export ("desktopScaleFactor")]
		public virtual int DesktopScaleFactor {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selDesktopScaleFactorHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selDesktopScaleFactorHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetDesktopScaleFactor_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetDesktopScaleFactor_Handle, value);
				}
			}
		}

		/// <summary>
		/// Kept separate from DesktopScaleFactor. Each has its own selector pair, and setting one
		/// does not touch the other in this wrapper.
		/// </summary>
		[Export ("deviceScaleFactor")]
		public virtual int DeviceScaleFactor {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selDeviceScaleFactorHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selDeviceScaleFactorHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetDeviceScaleFactor_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetDeviceScaleFactor_Handle, value);
				}
			}
		}

		/// <summary>
		/// Like the other Disable flags that follow, each assignment is one native send. Setting
		/// several of them means several separate calls with no batching.
		/// </summary>
		[Export ("disableFullWindowDrag")]
		public virtual bool DisableFullWindowDrag {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selDisableFullWindowDragHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selDisableFullWindowDragHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDisableFullWindowDrag_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDisableFullWindowDrag_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("disableMenuAnims")]
		public virtual bool DisableMenuAnims {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selDisableMenuAnimsHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selDisableMenuAnimsHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDisableMenuAnims_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDisableMenuAnims_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("disableThemes")]
		public virtual bool DisableThemes {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selDisableThemesHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selDisableThemesHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDisableThemes_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDisableThemes_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("disableWallpaper")]
		public virtual bool DisableWallpaper {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selDisableWallpaperHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selDisableWallpaperHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDisableWallpaper_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDisableWallpaper_Handle, value);
				}
			}
		}

		/// <summary>
		/// The setter has no null check, unlike AlternateShell, so a null value is handed to
		/// NSString.CreateNative as is.
		/// </summary>
		[Export ("domain")]
		public virtual string Domain {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selDomainHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDomainHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDomain_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDomain_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("gatewayBypassLocal")]
		public virtual bool GatewayBypassLocal {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selGatewayBypassLocalHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selGatewayBypassLocalHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetGatewayBypassLocal_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetGatewayBypassLocal_Handle, value);
				}
			}
		}

		/// <summary>
		/// The gateway string properties each copy the value into a short-lived native string. The
		/// managed string is not kept, so reading back returns whatever the native object now
		/// holds.
		/// </summary>
		[Export ("gatewayDomain")]
		public virtual string GatewayDomain {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selGatewayDomainHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selGatewayDomainHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetGatewayDomain_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetGatewayDomain_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Same conversion as the other gateway strings: create a native string, send, release.
		/// </summary>
		[Export ("gatewayHostname")]
		public virtual string GatewayHostname {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selGatewayHostnameHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selGatewayHostnameHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetGatewayHostname_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetGatewayHostname_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Both readable and writable. The getter converts the native string back to a managed one
		/// with NSString.FromHandle.
		/// </summary>
		[Export ("gatewayPassword")]
		public virtual string GatewayPassword {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selGatewayPasswordHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selGatewayPasswordHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetGatewayPassword_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetGatewayPassword_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Typed as uint, like Port, and sent with the UInt32 send variants. No range check happens
		/// here, so values above 65535 are passed through unchanged.
		/// </summary>
		[Export ("gatewayPort")]
		public virtual uint GatewayPort {
			get {
				if (IsDirectBinding) {
					return Messaging.UInt32_objc_msgSend (this.Handle, selGatewayPortHandle);
				} else {
					return Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selGatewayPortHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetGatewayPort_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetGatewayPort_Handle, value);
				}
			}
		}

		/// <summary>
		/// Same conversion as the other gateway strings, again with no null check in the setter.
		/// </summary>
		[Export ("gatewayUsername")]
		public virtual string GatewayUsername {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selGatewayUsernameHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selGatewayUsernameHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetGatewayUsername_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetGatewayUsername_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Height and Width are separate int properties with no combined setter. Each assignment is
		/// its own send, so the native object sees one of them updated before the other.
		/// </summary>
		[Export ("height")]
		public virtual int Height {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selHeightHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selHeightHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetHeight_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetHeight_Handle, value);
				}
			}
		}

		/// <summary>
		/// The setter converts and releases a native string around a single send; null is not
		/// rejected here.
		/// </summary>
		[Export ("host")]
		public virtual string Host {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selHostHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selHostHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetHost_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetHost_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("isJumpHost")]
		public virtual bool IsJumpHost {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selIsJumpHostHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsJumpHostHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetIsJumpHost_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsJumpHost_Handle, value);
				}
			}
		}

		/// <summary>
		/// An int code forwarded unchanged. This wrapper neither validates nor translates the
		/// layout value.
		/// </summary>
		[Export ("keyboardLayout")]
		public virtual int KeyboardLayout {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selKeyboardLayoutHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selKeyboardLayoutHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetKeyboardLayout_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetKeyboardLayout_Handle, value);
				}
			}
		}

		/// <summary>
		/// A string forwarded through a short-lived NSString, without a null check in the setter.
		/// </summary>
		[Export ("loadBalanceInfo")]
		public virtual string LoadBalanceInfo {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selLoadBalanceInfoHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLoadBalanceInfoHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetLoadBalanceInfo_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetLoadBalanceInfo_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// The file name and the path below are set through separate selectors. This wrapper never
		/// joins them, so each is sent exactly as given.
		/// </summary>
		[Export ("logFileName")]
		public virtual string LogFileName {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selLogFileNameHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLogFileNameHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetLogFileName_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetLogFileName_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Sent on its own, independently of LogFileName.
		/// </summary>
		[Export ("logFilePath")]
		public virtual string LogFilePath {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selLogFilePathHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLogFilePathHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetLogFilePath_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetLogFilePath_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Converted to a native string for the send and released right afterwards. The getter
		/// returns the value the native object currently holds.
		/// </summary>
		[Export ("password")]
		public virtual string Password {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selPasswordHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPasswordHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetPassword_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetPassword_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Unsigned 32-bit both ways, so a negative port cannot be expressed, but values above the
		/// usual port range are not rejected.
		/// </summary>
		[Export ("port")]
		public virtual uint Port {
			get {
				if (IsDirectBinding) {
					return Messaging.UInt32_objc_msgSend (this.Handle, selPortHandle);
				} else {
					return Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selPortHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetPort_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetPort_Handle, value);
				}
			}
		}

		/// <summary>
		/// A string forwarded like the others, with no null check in the setter.
		/// </summary>
		[Export ("preConnectionBlob")]
		public virtual string PreConnectionBlob {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selPreConnectionBlobHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPreConnectionBlobHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetPreConnectionBlob_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetPreConnectionBlob_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// A single flag. Individual drives are added separately through AddRedirectedDrive, and
		/// this wrapper does not relate the two.
		/// </summary>
		[Export ("redirectAllDrives")]
		public virtual bool RedirectAllDrives {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selRedirectAllDrivesHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRedirectAllDrivesHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRedirectAllDrives_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRedirectAllDrives_Handle, value);
				}
			}
		}

		/// <summary>
		/// Unlike the other Redirect members, which are bool, this one is an int read and written
		/// with the int send variants. A bool cannot be assigned to it without an explicit
		/// conversion.
		/// </summary>
		[Export ("redirectAudio")]
		public virtual int RedirectAudio {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selRedirectAudioHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selRedirectAudioHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetRedirectAudio_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetRedirectAudio_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("redirectCapture")]
		public virtual bool RedirectCapture {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selRedirectCaptureHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRedirectCaptureHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRedirectCapture_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRedirectCapture_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("redirectClipboard")]
		public virtual bool RedirectClipboard {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selRedirectClipboardHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRedirectClipboardHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRedirectClipboard_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRedirectClipboard_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("redirectHomeDrive")]
		public virtual bool RedirectHomeDrive {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selRedirectHomeDriveHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRedirectHomeDriveHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRedirectHomeDrive_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRedirectHomeDrive_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("redirectPrinters")]
		public virtual bool RedirectPrinters {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selRedirectPrintersHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRedirectPrintersHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRedirectPrinters_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRedirectPrinters_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("redirectSmartcards")]
		public virtual bool RedirectSmartcards {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selRedirectSmartcardsHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRedirectSmartcardsHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRedirectSmartcards_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRedirectSmartcards_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("restrictedAdminMode")]
		public virtual bool RestrictedAdminMode {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selRestrictedAdminModeHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selRestrictedAdminModeHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetRestrictedAdminMode_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetRestrictedAdminMode_Handle, value);
				}
			}
		}

		/// <summary>
		/// Like AlternateShell, the setter throws ArgumentNullException for null before any native
		/// string is created.
		/// </summary>
		[Export ("shellWorkingDirectory")]
		public virtual string ShellWorkingDirectory {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selShellWorkingDirectoryHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selShellWorkingDirectoryHandle));
				}
			}
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetShellWorkingDirectory_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetShellWorkingDirectory_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("smartSizing")]
		public virtual bool SmartSizing {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selSmartSizingHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selSmartSizingHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetSmartSizing_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetSmartSizing_Handle, value);
				}
			}
		}

		/// <summary>
		/// UseNLA and UseTLS below are independent flags with separate selectors. Setting one does
		/// not change the other in this wrapper.
		/// </summary>
		[Export ("useNLA")]
		public virtual bool UseNLA {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selUseNLAHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selUseNLAHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetUseNLA_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetUseNLA_Handle, value);
				}
			}
		}

		/// <summary>
		/// Forwarded as a bool through its own selector pair.
		/// </summary>
		[Export ("useTLS")]
		public virtual bool UseTLS {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selUseTLSHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selUseTLSHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetUseTLS_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetUseTLS_Handle, value);
				}
			}
		}

		/// <summary>
		/// Converted to a short-lived native string for the send; null is not rejected by this
		/// setter.
		/// </summary>
		[Export ("username")]
		public virtual string Username {
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selUsernameHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selUsernameHandle));
				}
			}
			set {
				var nsvalue = NSString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetUsername_Handle, nsvalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetUsername_Handle, nsvalue);
				}
				NSString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// The counterpart of Height, also an int, so zero or negative widths are not rejected in
		/// managed code.
		/// </summary>
		[Export ("width")]
		public virtual int Width {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selWidthHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selWidthHandle);
				}
			}
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetWidth_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetWidth_Handle, value);
				}
			}
		}
	}
}
