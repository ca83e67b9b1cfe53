/*
 * Exposes a native Objective-C controller object to managed code. Callers can read and write its
 * settings by numeric identifier, call its configure, start, stop and restart messages, send keys
 * and keystroke strings, and read its connection flag, view, shortcut list and delegate. Every
 * member sends one fixed selector, either to Handle or, through the Super helpers, to SuperHandle,
 * depending on the IsDirectBinding flag that each constructor sets before any member can run.
 * Managed strings and arrays become temporary native objects that live only for one call, while
 * numbers and pointers are passed as they are.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System.ComponentModel;
using System.Drawing;

namespace Daldevel.FreeRDP {
	/// <summary>
	/// The true flag marks this as a wrapper over an Objective-C class that already exists under
	/// this name, instead of a new class exported from managed code.
	/// </summary>
	[Register ("MRDPViewController", true)]
	public class MRDPViewController : NSObject {
		/// <summary>
		/// Selector names as strings, matching the Export attributes on the members below; the
		/// handles further down are looked up from the same literals.
		/// </summary>
		const string selAddServerDrive_ = "addServerDrive:";
		const string selAlternateKeyMask = "alternateKeyMask";
		const string selCommandKeyMask = "commandKeyMask";
		const string selConfigure = "configure";
		const string selContext = "context";
		const string selControlKeyMask = "controlKeyMask";
		const string selDelegate = "delegate";
		const string selGetBooleanSettingForIdentifier_ = "getBooleanSettingForIdentifier:";
		const string selGetErrorInfoString_ = "getErrorInfoString:";
		const string selGetInt32SettingForIdentifier_ = "getInt32SettingForIdentifier:";
		const string selGetInt64SettingForIdentifier_ = "getInt64SettingForIdentifier:";
		const string selGetIntegerSettingForIdentifier_ = "getIntegerSettingForIdentifier:";
		const string selGetStringSettingForIdentifier_ = "getStringSettingForIdentifier:";
		const string selInitLoggingWithFilter_FilePath_FileName_ = "initLoggingWithFilter:filePath:fileName:";
		const string selInvertHungarianCharacter = "invertHungarianCharacter";
		const string selIsConnected = "isConnected";
		const string selMappedShortcuts = "mappedShortcuts";
		const string selRdpView = "rdpView";
		const string selRestart = "restart";
		const string selSendAppSwitch = "sendAppSwitch";
		const string selSendCtrlAltDelete = "sendCtrlAltDelete";
		const string selSendKey_ = "sendKey:";
		const string selSendKey_WithModifier_ = "sendKey:withModifier:";
		const string selSendKeystrokes_ = "sendKeystrokes:";
		const string selSendStart = "sendStart";
		const string selSetAlternateKeyMask_ = "setAlternateKeyMask:";
		const string selSetBooleanSettingForIdentifier_WithValue_ = "setBooleanSettingForIdentifier:withValue:";
		const string selSetCommandKeyMask_ = "setCommandKeyMask:";
		const string selSetContext_ = "setContext:";
		const string selSetControlKeyMask_ = "setControlKeyMask:";
		const string selSetDelegate_ = "setDelegate:";
		const string selSetInt32SettingForIdentifier_WithValue_ = "setInt32SettingForIdentifier:withValue:";
		const string selSetInt64SettingForIdentifier_WithValue_ = "setInt64SettingForIdentifier:withValue:";
		const string selSetIntegerSettingForIdentifier_WithValue_ = "setIntegerSettingForIdentifier:withValue:";
		const string selSetInvertHungarianCharacter_ = "setInvertHungarianCharacter:";
		const string selSetIsReadOnly_ = "setIsReadOnly:";
		const string selSetLoadBalanceInfo_ = "setLoadBalanceInfo:";
		const string selSetMappedShortcuts_ = "setMappedShortcuts:";
		const string selSetShiftKeyMask_ = "setShiftKeyMask:";
		const string selSetStringSettingForIdentifier_WithValue_ = "setStringSettingForIdentifier:withValue:";
		const string selShiftKeyMask = "shiftKeyMask";
		const string selStart = "start";
		const string selStop = "stop";

		/// <summary>
		/// Selector handles are resolved once, when the type is initialised, so each call passes a
		/// ready handle and does no name lookup of its own.
		/// </summary>
		static readonly IntPtr selAddServerDrive_Handle = Selector.GetHandle ("addServerDrive:");
		static readonly IntPtr selAlternateKeyMaskHandle = Selector.GetHandle ("alternateKeyMask");
		static readonly IntPtr selCommandKeyMaskHandle = Selector.GetHandle ("commandKeyMask");
		static readonly IntPtr selConfigureHandle = Selector.GetHandle ("configure");
		static readonly IntPtr selContextHandle = Selector.GetHandle ("context");
		static readonly IntPtr selControlKeyMaskHandle = Selector.GetHandle ("controlKeyMask");
		static readonly IntPtr selDelegateHandle = Selector.GetHandle ("delegate");
		static readonly IntPtr selGetBooleanSettingForIdentifier_Handle = Selector.GetHandle ("getBooleanSettingForIdentifier:");
		static readonly IntPtr selGetErrorInfoString_Handle = Selector.GetHandle ("getErrorInfoString:");
		static readonly IntPtr selGetInt32SettingForIdentifier_Handle = Selector.GetHandle ("getInt32SettingForIdentifier:");
		static readonly IntPtr selGetInt64SettingForIdentifier_Handle = Selector.GetHandle ("getInt64SettingForIdentifier:");
		static readonly IntPtr selGetIntegerSettingForIdentifier_Handle = Selector.GetHandle ("getIntegerSettingForIdentifier:");
		static readonly IntPtr selGetStringSettingForIdentifier_Handle = Selector.GetHandle ("getStringSettingForIdentifier:");
		static readonly IntPtr selInitLoggingWithFilter_FilePath_FileName_Handle = Selector.GetHandle ("initLoggingWithFilter:filePath:fileName:");
		static readonly IntPtr selInvertHungarianCharacterHandle = Selector.GetHandle ("invertHungarianCharacter");
		static readonly IntPtr selIsConnectedHandle = Selector.GetHandle ("isConnected");
		static readonly IntPtr selMappedShortcutsHandle = Selector.GetHandle ("mappedShortcuts");
		static readonly IntPtr selRdpViewHandle = Selector.GetHandle ("rdpView");
		static readonly IntPtr selRestartHandle = Selector.GetHandle ("restart");
		static readonly IntPtr selSendAppSwitchHandle = Selector.GetHandle ("sendAppSwitch");
		static readonly IntPtr selSendCtrlAltDeleteHandle = Selector.GetHandle ("sendCtrlAltDelete");
		static readonly IntPtr selSendKey_Handle = Selector.GetHandle ("sendKey:");
		static readonly IntPtr selSendKey_WithModifier_Handle = Selector.GetHandle ("sendKey:withModifier:");
		static readonly IntPtr selSendKeystrokes_Handle = Selector.GetHandle ("sendKeystrokes:");
		static readonly IntPtr selSendStartHandle = Selector.GetHandle ("sendStart");
		static readonly IntPtr selSetAlternateKeyMask_Handle = Selector.GetHandle ("setAlternateKeyMask:");
		static readonly IntPtr selSetBooleanSettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setBooleanSettingForIdentifier:withValue:");
		static readonly IntPtr selSetCommandKeyMask_Handle = Selector.GetHandle ("setCommandKeyMask:");
		static readonly IntPtr selSetContext_Handle = Selector.GetHandle ("setContext:");
		static readonly IntPtr selSetControlKeyMask_Handle = Selector.GetHandle ("setControlKeyMask:");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selSetInt32SettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setInt32SettingForIdentifier:withValue:");
		static readonly IntPtr selSetInt64SettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setInt64SettingForIdentifier:withValue:");
		static readonly IntPtr selSetIntegerSettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setIntegerSettingForIdentifier:withValue:");
		static readonly IntPtr selSetInvertHungarianCharacter_Handle = Selector.GetHandle ("setInvertHungarianCharacter:");
		static readonly IntPtr selSetIsReadOnly_Handle = Selector.GetHandle ("setIsReadOnly:");
		static readonly IntPtr selSetLoadBalanceInfo_Handle = Selector.GetHandle ("setLoadBalanceInfo:");
		static readonly IntPtr selSetMappedShortcuts_Handle = Selector.GetHandle ("setMappedShortcuts:");
		static readonly IntPtr selSetShiftKeyMask_Handle = Selector.GetHandle ("setShiftKeyMask:");
		static readonly IntPtr selSetStringSettingForIdentifier_WithValue_Handle = Selector.GetHandle ("setStringSettingForIdentifier:withValue:");
		static readonly IntPtr selShiftKeyMaskHandle = Selector.GetHandle ("shiftKeyMask");
		static readonly IntPtr selStartHandle = Selector.GetHandle ("start");
		static readonly IntPtr selStopHandle = Selector.GetHandle ("stop");

		/// <summary>
		/// Handle of the native class registered under this name; ClassHandle returns it so the
		/// NSObject base allocates instances of that class.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("MRDPViewController");

		public override IntPtr ClassHandle { get { return class_ptr; } }
		
		/// <summary>
		/// Default constructor: the NSObjectFlag.Empty base call does not run the native
		/// initialiser, so this constructor sends init itself.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
               [Export ("init")]
		public MRDPViewController () : base (NSObjectFlag.Empty)
		{
			// True only when the runtime type lives in the same assembly as the Messaging helpers,
			// that is, for this class itself and not for a subclass from another assembly; every
			// member below branches on it.
			IsDirectBinding = GetType ().Assembly == global::Daldevel.FreeRDP.API.Messaging.this_assembly;
			if (IsDirectBinding) {
				// InitializeHandle adopts the pointer that init returns, which may differ from the
				// allocated one, so the wrapper keeps whatever object init produced.
				InitializeHandle (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				// A subclass from another assembly sends init to the superclass implementation
				// through SuperHandle, so any init that the subclass exports is not entered again.
				InitializeHandle (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}	
		}

		/// <summary>
		/// For subclasses that run their own native initialisation; only the binding mode is set
		/// here and no init message is sent.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MRDPViewController (NSObjectFlag t) : base (t) {
			IsDirectBinding = GetType ().Assembly == global::Daldevel.FreeRDP.API.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps an existing native instance by its pointer, for example when a native object
		/// reaches managed code; no init is sent, because the object already exists.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MRDPViewController (IntPtr handle) : base (handle) {
			IsDirectBinding = GetType ().Assembly == global::Daldevel.FreeRDP.API.Messaging.this_assembly;
		}

		[Export ("addServerDrive:")]
		public virtual void AddServerDrive (ServerDrive drive)
		{
			// Checked here because drive.Handle is read below, and a null drive would otherwise
			// fail with a NullReferenceException rather than a named argument error.
			if (drive == null)
				throw new ArgumentNullException ("drive");
			// Only the drive's native handle crosses over; the managed ServerDrive wrapper itself
			// is not stored by this method.
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selAddServerDrive_Handle, drive.Handle);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selAddServerDrive_Handle, drive.Handle);
			}
		}
		
		[Export ("configure")]
		public virtual bool Configure ()
		{
			// Returns the native BOOL result as is; this wrapper gives false no meaning of its own
			// and throws nothing.
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSend (this.Handle, selConfigureHandle);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selConfigureHandle);
			}
		}
		
		[Export ("getBooleanSettingForIdentifier:")]
		public virtual bool GetBooleanSetting (int identifier)
		{
			// Identifiers are plain ints passed straight through, with no range check on the
			// managed side; an unknown identifier is left to the native code.
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSend_int (this.Handle, selGetBooleanSettingForIdentifier_Handle, identifier);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSendSuper_int (this.SuperHandle, selGetBooleanSettingForIdentifier_Handle, identifier);
			}
		}
		
		[Export ("getErrorInfoString:")]
		public virtual string GetErrorInfo (int code)
		{
			if (IsDirectBinding) {
				// NSString.FromHandle copies the returned native string into a managed string and
				// gives null when the native side returns a zero pointer.
				return NSString.FromHandle (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSend_int (this.Handle, selGetErrorInfoString_Handle, code));
			} else {
				return NSString.FromHandle (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selGetErrorInfoString_Handle, code));
			}
		}
		
		[Export ("getInt32SettingForIdentifier:")]
		public virtual uint GetInt32Setting (int identifier)
		{
			// The result is unsigned 32-bit despite the Int32 name, so a native value of
			// 0xFFFFFFFF comes back as 4294967295, not as -1.
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSend_int (this.Handle, selGetInt32SettingForIdentifier_Handle, identifier);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSendSuper_int (this.SuperHandle, selGetInt32SettingForIdentifier_Handle, identifier);
			}
		}
		
		[Export ("getInt64SettingForIdentifier:")]
		public virtual ulong GetInt64Setting (int identifier)
		{
			// Unsigned 64-bit, like GetInt32Setting; use GetIntegerSetting when a signed int is
			// wanted.
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSend_int (this.Handle, selGetInt64SettingForIdentifier_Handle, identifier);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSendSuper_int (this.SuperHandle, selGetInt64SettingForIdentifier_Handle, identifier);
			}
		}
		
		[Export ("getIntegerSettingForIdentifier:")]
		public virtual int GetIntegerSetting (int identifier)
		{
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSend_int (this.Handle, selGetIntegerSettingForIdentifier_Handle, identifier);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSendSuper_int (this.SuperHandle, selGetIntegerSettingForIdentifier_Handle, identifier);
			}
		}
		
		[Export ("getStringSettingForIdentifier:")]
		public virtual string GetStringSetting (int identifier)
		{
			if (IsDirectBinding) {
				// Same conversion as GetErrorInfo: a zero pointer from the native side yields
				// null, never an empty string.
				return NSString.FromHandle (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSend_int (this.Handle, selGetStringSettingForIdentifier_Handle, identifier));
			} else {
				return NSString.FromHandle (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selGetStringSettingForIdentifier_Handle, identifier));
			}
		}
		
		[Export ("initLoggingWithFilter:filePath:fileName:")]
		public virtual void InitLogging (string filter, string filePath, string fileName)
		{
			// All three arguments are checked before any native string is created, so a null
			// argument throws without allocating anything.
			if (filter == null)
				throw new ArgumentNullException ("filter");
			if (filePath == null)
				throw new ArgumentNullException ("filePath");
			if (fileName == null)
				throw new ArgumentNullException ("fileName");
			// CreateNative builds native NSString copies that this method owns; they must stay
			// alive until the message send has returned.
			var nsfilter = NSString.CreateNative (filter);
			var nsfilePath = NSString.CreateNative (filePath);
			var nsfileName = NSString.CreateNative (fileName);
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_IntPtr_IntPtr_IntPtr (this.Handle, selInitLoggingWithFilter_FilePath_FileName_Handle, nsfilter, nsfilePath, nsfileName);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (this.SuperHandle, selInitLoggingWithFilter_FilePath_FileName_Handle, nsfilter, nsfilePath, nsfileName);
			}
			// Each temporary string is released after the call, in the order it was created; the
			// native side keeps a string only if it retains it.
			NSString.ReleaseNative (nsfilter);
			NSString.ReleaseNative (nsfilePath);
			NSString.ReleaseNative (nsfileName);
		}
		
		[Export ("restart")]
		public virtual void Restart ()
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend (this.Handle, selRestartHandle);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selRestartHandle);
			}
		}
		
		[Export ("sendAppSwitch")]
		public virtual void SendAppSwitch ()
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend (this.Handle, selSendAppSwitchHandle);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selSendAppSwitchHandle);
			}
		}
		
		[Export ("sendCtrlAltDelete")]
		public virtual void SendCtrlAltDelete ()
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend (this.Handle, selSendCtrlAltDeleteHandle);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selSendCtrlAltDeleteHandle);
			}
		}
		
		/// <summary>
		/// The key is sent as a 16-bit value without a modifier; the overload below adds a second
		/// 16-bit modifier argument.
		/// </summary>
		[Export ("sendKey:")]
		public virtual void SendKey (ushort key)
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt16 (this.Handle, selSendKey_Handle, key);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt16 (this.SuperHandle, selSendKey_Handle, key);
			}
		}
		
		/// <summary>
		/// Both values are ushort and are passed unchanged, so any bit pattern the caller builds
		/// reaches the native code as given.
		/// </summary>
		[Export ("sendKey:withModifier:")]
		public virtual void SendKey (ushort key, ushort modifier)
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt16_UInt16 (this.Handle, selSendKey_WithModifier_Handle, key, modifier);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt16_UInt16 (this.SuperHandle, selSendKey_WithModifier_Handle, key, modifier);
			}
		}
		
		[Export ("sendKeystrokes:")]
		public virtual void SendKeystrokes (string keys)
		{
			// Null is rejected because it cannot become a native string; an empty string still
			// passes and is sent as an empty NSString.
			if (keys == null)
				throw new ArgumentNullException ("keys");
			// Temporary native copy of the keystroke text, released right after the send.
			var nskeys = NSString.CreateNative (keys);
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSendKeystrokes_Handle, nskeys);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSendKeystrokes_Handle, nskeys);
			}
			NSString.ReleaseNative (nskeys);
		}
		
		[Export ("sendStart")]
		public virtual void SendStart ()
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend (this.Handle, selSendStartHandle);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selSendStartHandle);
			}
		}
		
		/// <summary>
		/// Every typed setter returns the native int result unchanged; this wrapper neither
		/// interprets it nor throws on it.
		/// </summary>
		[Export ("setBooleanSettingForIdentifier:withValue:")]
		public virtual int SetBooleanSetting (int identifier, bool value)
		{
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSend_int_bool (this.Handle, selSetBooleanSettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSendSuper_int_bool (this.SuperHandle, selSetBooleanSettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}
		
		[Export ("setInt32SettingForIdentifier:withValue:")]
		public virtual int SetInt32Setting (int identifier, uint value)
		{
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSend_int_UInt32 (this.Handle, selSetInt32SettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSendSuper_int_UInt32 (this.SuperHandle, selSetInt32SettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}
		
		[Export ("setInt64SettingForIdentifier:withValue:")]
		public virtual int SetInt64Setting (int identifier, ulong value)
		{
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSend_int_UInt64 (this.Handle, selSetInt64SettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSendSuper_int_UInt64 (this.SuperHandle, selSetInt64SettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}
		
		[Export ("setIntegerSettingForIdentifier:withValue:")]
		public virtual int SetIntegerSetting (int identifier, int value)
		{
			if (IsDirectBinding) {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSend_int_int (this.Handle, selSetIntegerSettingForIdentifier_WithValue_Handle, identifier, value);
			} else {
				return global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSendSuper_int_int (this.SuperHandle, selSetIntegerSettingForIdentifier_WithValue_Handle, identifier, value);
			}
		}
		
		/// <summary>
		/// A plain flag setter with no getter in this class, so the current value cannot be read
		/// back through it.
		/// </summary>
		[Export ("setIsReadOnly:")]
		public virtual void SetIsReadOnly (bool isReadOnly)
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_bool (this.Handle, selSetIsReadOnly_Handle, isReadOnly);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsReadOnly_Handle, isReadOnly);
			}
		}
		
		[Export ("setLoadBalanceInfo:")]
		public virtual void SetLoadBalanceInfo (string info)
		{
			// Same pattern as SendKeystrokes: null is refused, then a temporary native string
			// lives only for the duration of the send.
			if (info == null)
				throw new ArgumentNullException ("info");
			var nsinfo = NSString.CreateNative (info);
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetLoadBalanceInfo_Handle, nsinfo);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetLoadBalanceInfo_Handle, nsinfo);
			}
			NSString.ReleaseNative (nsinfo);
		}
		
		[Export ("setStringSettingForIdentifier:withValue:")]
		public virtual int SetStringSetting (int identifier, string value)
		{
			if (value == null)
				throw new ArgumentNullException ("value");
			var nsvalue = NSString.CreateNative (value);
			// The result is held in rv so the native string can be released before returning;
			// returning straight from the send would skip ReleaseNative.
			int rv;
			if (IsDirectBinding) {
				rv = global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSend_int_IntPtr (this.Handle, selSetStringSettingForIdentifier_WithValue_Handle, identifier, nsvalue);
			} else {
				rv = global::Daldevel.FreeRDP.API.Messaging.int_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selSetStringSettingForIdentifier_WithValue_Handle, identifier, nsvalue);
			}
			NSString.ReleaseNative (nsvalue);
			return rv;
		}
		
		[Export ("start")]
		public virtual void Start ()
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend (this.Handle, selStartHandle);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selStartHandle);
			}
		}
		
		[Export ("stop")]
		public virtual void Stop ()
		{
			if (IsDirectBinding) {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend (this.Handle, selStopHandle);
			} else {
				global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selStopHandle);
			}
		}
		
		/// <summary>
		/// Each modifier-mask property reads and writes a pointer-sized unsigned value, so the
		/// width of the call depends on whether the process is 64-bit or 32-bit.
		/// </summary>
		public virtual NSEventModifierMask AlternateKeyMask {
			[Export ("alternateKeyMask")]
			get {
				NSEventModifierMask rv;
				if (IsDirectBinding) {
					// IntPtr.Size is 8 in a 64-bit process, where the native value is read as 64
					// bits; otherwise it is read as 32 bits and widened.
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSend (this.Handle, selAlternateKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSend (this.Handle, selAlternateKeyMaskHandle);
				} else {
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSendSuper (this.SuperHandle, selAlternateKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selAlternateKeyMaskHandle);
				}
				return rv;
			}

			// The setter uses the same width split as the getter, so reads and writes match the
			// native argument size.
			[Export ("setAlternateKeyMask:")]
			set {
				if (IsDirectBinding) {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt64 (this.Handle, selSetAlternateKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetAlternateKeyMask_Handle, (uint) (int) value);
				} else {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt64 (this.SuperHandle, selSetAlternateKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetAlternateKeyMask_Handle, (uint) (int) value);
				}
			}
		}
		
		/// <summary>
		/// Same width handling as AlternateKeyMask, for a separate native property.
		/// </summary>
		public virtual NSEventModifierMask CommandKeyMask {
			[Export ("commandKeyMask")]
			get {
				NSEventModifierMask rv;
				if (IsDirectBinding) {
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSend (this.Handle, selCommandKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSend (this.Handle, selCommandKeyMaskHandle);
				} else {
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSendSuper (this.SuperHandle, selCommandKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selCommandKeyMaskHandle);
				}
				return rv;
			}

			[Export ("setCommandKeyMask:")]
			set {
				if (IsDirectBinding) {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt64 (this.Handle, selSetCommandKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetCommandKeyMask_Handle, (uint) (int) value);
				} else {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt64 (this.SuperHandle, selSetCommandKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetCommandKeyMask_Handle, (uint) (int) value);
				}
			}
		}
		
		/// <summary>
		/// A raw pointer stored and returned by the native object; this wrapper neither retains nor
		/// frees what it points to, so its owner must keep it valid for as long as it is set.
		/// </summary>
		public virtual IntPtr Context {
			[Export ("context")]
			get {
				if (IsDirectBinding) {
					return global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSend (this.Handle, selContextHandle);
				} else {
					return global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selContextHandle);
				}
			}

			[Export ("setContext:")]
			set {
				if (IsDirectBinding) {
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetContext_Handle, value);
				} else {
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetContext_Handle, value);
				}
			}
		}
		
		/// <summary>
		/// Same width handling as AlternateKeyMask, for the control mask.
		/// </summary>
		public virtual NSEventModifierMask ControlKeyMask {
			[Export ("controlKeyMask")]
			get {
				NSEventModifierMask rv;
				if (IsDirectBinding) {
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSend (this.Handle, selControlKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSend (this.Handle, selControlKeyMaskHandle);
				} else {
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSendSuper (this.SuperHandle, selControlKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selControlKeyMaskHandle);
				}
				return rv;
			}

			[Export ("setControlKeyMask:")]
			set {
				if (IsDirectBinding) {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt64 (this.Handle, selSetControlKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetControlKeyMask_Handle, (uint) (int) value);
				} else {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt64 (this.SuperHandle, selSetControlKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetControlKeyMask_Handle, (uint) (int) value);
				}
			}
		}
		
        /// <summary>
        /// Typed view over WeakDelegate; both properties share the one native delegate slot.
        /// </summary>
        public MRDPViewControllerDelegate Delegate
        {
            // The as-cast yields null when the stored delegate is some other NSObject or when none
            // is set.
            get { return WeakDelegate as MRDPViewControllerDelegate; }

            // Goes through WeakDelegate's setter, which throws on null, so the delegate cannot be
            // cleared through this property either.
            set { WeakDelegate = value; }
        }
		
		/// <summary>
		/// Boolean property passed through as is in both directions; the wrapper keeps no cached
		/// copy, so each read asks the native object.
		/// </summary>
		public virtual bool InvertHungarianCharacter {
			[Export ("invertHungarianCharacter")]
			get {
				if (IsDirectBinding) {
					return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSend (this.Handle, selInvertHungarianCharacterHandle);
				} else {
					return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selInvertHungarianCharacterHandle);
				}
			}

			[Export ("setInvertHungarianCharacter:")]
			set {
				if (IsDirectBinding) {
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_bool (this.Handle, selSetInvertHungarianCharacter_Handle, value);
				} else {
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetInvertHungarianCharacter_Handle, value);
				}
			}
		}
		
		/// <summary>
		/// Read-only; each access sends isConnected again, so the value can change between two
		/// reads.
		/// </summary>
		public virtual bool IsConnected {
			[Export ("isConnected")]
			get {
				if (IsDirectBinding) {
					return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSend (this.Handle, selIsConnectedHandle);
				} else {
					return global::Daldevel.FreeRDP.API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsConnectedHandle);
				}
			}
		}
		
		/// <summary>
		/// The shortcut list is an array of dictionaries; the wrapper passes the dictionaries
		/// through without checking their keys or contents.
		/// </summary>
		public virtual NSDictionary[] MappedShortcuts {
			[Export ("mappedShortcuts")]
			get {
				NSDictionary[] rv;
				if (IsDirectBinding) {
					// NSArray.ArrayFromHandle builds a new managed array of wrappers on each read,
					// so changing that array does not change the native list; a zero pointer gives
					// null.
					rv = NSArray.ArrayFromHandle<NSDictionary> (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSend (this.Handle, selMappedShortcutsHandle));
				} else {
					rv = NSArray.ArrayFromHandle<NSDictionary> (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMappedShortcutsHandle));
				}
				return rv;
			}

			[Export ("setMappedShortcuts:")]
			set {
				// Null is refused because a native array is built from the value; an empty managed
				// array is allowed and sends an empty NSArray.
				if (value == null)
					throw new ArgumentNullException ("value");
				// Temporary NSArray that holds the dictionaries for the duration of the send.
				var nsa_value = NSArray.FromNSObjects<NSDictionary> (value);
				if (IsDirectBinding) {
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetMappedShortcuts_Handle, nsa_value.Handle);
				} else {
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetMappedShortcuts_Handle, nsa_value.Handle);
				}
				// Disposing drops only this wrapper's reference; the native object keeps the array
				// alive only if it retains it.
				nsa_value.Dispose ();
			}
		}
		
		/// <summary>
		/// Read-only access to the controller's view; no setter is bound.
		/// </summary>
		public virtual NSView RDPView {
			[Export ("rdpView")]
			get {
				NSView rv;
				if (IsDirectBinding) {
					// Runtime.GetNSObject returns the existing managed wrapper for the pointer if
					// there is one, otherwise creates one, and gives null for a zero pointer.
					rv = Runtime.GetNSObject<NSView> (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSend (this.Handle, selRdpViewHandle));
				} else {
					rv = Runtime.GetNSObject<NSView> (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRdpViewHandle));
				}
				return rv;
			}
		}
		
		/// <summary>
		/// Same width handling as AlternateKeyMask, for the shift mask.
		/// </summary>
		public virtual NSEventModifierMask ShiftKeyMask {
			[Export ("shiftKeyMask")]
			get {
				NSEventModifierMask rv;
				if (IsDirectBinding) {
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSend (this.Handle, selShiftKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSend (this.Handle, selShiftKeyMaskHandle);
				} else {
					if (IntPtr.Size == 8)
						rv = (NSEventModifierMask) (long) global::Daldevel.FreeRDP.API.Messaging.UInt64_objc_msgSendSuper (this.SuperHandle, selShiftKeyMaskHandle);
					else
						rv = (NSEventModifierMask) (long) (ulong) global::Daldevel.FreeRDP.API.Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selShiftKeyMaskHandle);
				}
				return rv;
			}

			[Export ("setShiftKeyMask:")]
			set {
				if (IsDirectBinding) {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt64 (this.Handle, selSetShiftKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_UInt32 (this.Handle, selSetShiftKeyMask_Handle, (uint) (int) value);
				} else {
					if (IntPtr.Size == 8)
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt64 (this.SuperHandle, selSetShiftKeyMask_Handle, (ulong) (long) value);
					else
						global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_UInt32 (this.SuperHandle, selSetShiftKeyMask_Handle, (uint) (int) value);
				}
			}
		}
		
		/// <summary>
		/// Untyped delegate slot; Delegate reads and writes through this property.
		/// </summary>
		public virtual NSObject WeakDelegate {
			[Export ("delegate")]
			get {
				NSObject rv;
				if (IsDirectBinding) {
					// The non-generic GetNSObject can return a wrapper of any NSObject type, which
					// is why Delegate does a type test instead of a direct cast.
					rv = (NSObject) Runtime.GetNSObject (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSend (this.Handle, selDelegateHandle));
				} else {
					rv = (NSObject) Runtime.GetNSObject (global::Daldevel.FreeRDP.API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDelegateHandle));
				}
				return rv;
			}

			[Export ("setDelegate:")]
			set {
				// Null throws here, so once a delegate has been assigned, this property cannot
				// clear it.
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					// Only the handle is sent; whether the native side keeps a strong or weak
					// reference to the delegate depends on the native property, so keep the
					// managed delegate referenced while it is assigned.
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, value.Handle);
				} else {
					global::Daldevel.FreeRDP.API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, value.Handle);
				}
			}
		}
	}
}
