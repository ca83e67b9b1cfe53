/*
 * Exposes an Objective-C class registered as FreeRDPClientWrapper to C#, with one managed method
 * per native selector. The selectors cover starting and stopping a session, key and mouse
 * forwarding, typed settings looked up by integer identifier, modifier-key masks, logging and
 * drives. Each exported instance method follows one path: take the cached selector handle, choose
 * plain or superclass dispatch from IsDirectBinding, pass the arguments as native values or
 * handles, then turn an optional NSException pointer into the out exception parameter. Errors the
 * native side reports come back only through that out parameter, so callers must check it after
 * every call. The only state shared across calls is the per-type class and selector handles and
 * the IsDirectBinding flag that each constructor sets.
 */
namespace Daldevel.FreeRDP.Wrapper {
	/// <summary>
	/// Maps this managed class to the Objective-C class name FreeRDPClientWrapper. The true
	/// argument marks it as a wrapper over an existing native class, so the runtime binds to that
	/// class instead of registering a new one from this type.
	/// </summary>
	[Foundation.RegisterAttribute ("FreeRDPClientWrapper", true)]
	public class FreeRDPClientWrapper : global::Foundation.NSObject {
		/// <summary>
		/// class_ptr is resolved once per type from the native class name and returned by
		/// ClassHandle. Every instance, and the superclass dispatch path, relies on this pointer
		/// naming the native FreeRDPClientWrapper class.
		/// </summary>
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		static readonly global::System.IntPtr class_ptr = global::ObjCRuntime.Class.GetHandle ("FreeRDPClientWrapper");
		/// <summary>
		/// Each selector appears twice: as a string constant and as a static handle resolved from
		/// the same text. Calls use the handle so that no name lookup is repeated on each call, and
		/// initWithClient: also passes its constant to InitializeHandle.
		/// </summary>
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selAddServerDrive_ReturnException_ = "addServerDrive:returnException:";
		/// <summary>
		/// A selector handle is resolved from the exact text, colons included. A name that differs
		/// by one colon or one letter resolves to a different selector, so the native object would
		/// get a message it does not implement.
		/// </summary>
		static readonly global::System.IntPtr selAddServerDrive_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("addServerDrive:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selApplicationResignActiveReturnException_ = "applicationResignActiveReturnException:";
		/// <summary>
		/// Every selector that ends in returnException: takes a pointer to a pointer as its last
		/// argument. The managed side always passes the address of a local IntPtr that starts at
		/// zero.
		/// </summary>
		static readonly global::System.IntPtr selApplicationResignActiveReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("applicationResignActiveReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selConfigureReturnException_ = "configureReturnException:";
		static readonly global::System.IntPtr selConfigureReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("configureReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selFlagsChanged_ReturnException_ = "flagsChanged:returnException:";
		/// <summary>
		/// flagsChanged:returnException:, keyDown:returnException: and keyUp:returnException: each
		/// take one NSEvent handle before the exception slot. The matching methods below all throw
		/// before sending if the event is null.
		/// </summary>
		static readonly global::System.IntPtr selFlagsChanged_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("flagsChanged:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selForwardMouseEvent_ReturnException_ = "forwardMouseEvent:returnException:";
		static readonly global::System.IntPtr selForwardMouseEvent_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("forwardMouseEvent:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetAlternateKeyMaskReturnException_ = "getAlternateKeyMaskReturnException:";
		static readonly global::System.IntPtr selGetAlternateKeyMaskReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getAlternateKeyMaskReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetBooleanSettingForIdentifier_ReturnException_ = "getBooleanSettingForIdentifier:returnException:";
		static readonly global::System.IntPtr selGetBooleanSettingForIdentifier_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getBooleanSettingForIdentifier:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetCommandKeyMaskReturnException_ = "getCommandKeyMaskReturnException:";
		static readonly global::System.IntPtr selGetCommandKeyMaskReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getCommandKeyMaskReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetContextReturnException_ = "getContextReturnException:";
		static readonly global::System.IntPtr selGetContextReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getContextReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetControlKeyMaskReturnException_ = "getControlKeyMaskReturnException:";
		static readonly global::System.IntPtr selGetControlKeyMaskReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getControlKeyMaskReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetDelegateReturnException_ = "getDelegateReturnException:";
		static readonly global::System.IntPtr selGetDelegateReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getDelegateReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetErrorInfoString_ReturnException_ = "getErrorInfoString:returnException:";
		static readonly global::System.IntPtr selGetErrorInfoString_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getErrorInfoString:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetInt32SettingForIdentifier_ReturnException_ = "getInt32SettingForIdentifier:returnException:";
		static readonly global::System.IntPtr selGetInt32SettingForIdentifier_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getInt32SettingForIdentifier:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetInt64SettingForIdentifier_ReturnException_ = "getInt64SettingForIdentifier:returnException:";
		static readonly global::System.IntPtr selGetInt64SettingForIdentifier_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getInt64SettingForIdentifier:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetIntegerSettingForIdentifier_ReturnException_ = "getIntegerSettingForIdentifier:returnException:";
		static readonly global::System.IntPtr selGetIntegerSettingForIdentifier_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getIntegerSettingForIdentifier:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetInvertHungarianCharacterReturnException_ = "getInvertHungarianCharacterReturnException:";
		static readonly global::System.IntPtr selGetInvertHungarianCharacterReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getInvertHungarianCharacterReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetIsConnectedReturnException_ = "getIsConnectedReturnException:";
		static readonly global::System.IntPtr selGetIsConnectedReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getIsConnectedReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetMappedShortcutsReturnException_ = "getMappedShortcutsReturnException:";
		static readonly global::System.IntPtr selGetMappedShortcutsReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getMappedShortcutsReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetRdpViewReturnException_ = "getRdpViewReturnException:";
		static readonly global::System.IntPtr selGetRdpViewReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getRdpViewReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetShiftKeyMaskReturnException_ = "getShiftKeyMaskReturnException:";
		static readonly global::System.IntPtr selGetShiftKeyMaskReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getShiftKeyMaskReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selGetStringSettingForIdentifier_ReturnException_ = "getStringSettingForIdentifier:returnException:";
		static readonly global::System.IntPtr selGetStringSettingForIdentifier_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("getStringSettingForIdentifier:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selInitLoggingWithFilter_FilePath_FileName_ReturnException_ = "initLoggingWithFilter:filePath:fileName:returnException:";
		/// <summary>
		/// This selector takes three object arguments before the exception slot, and they match the
		/// three native strings that InitLogging builds in this order: filter, path and name.
		/// </summary>
		static readonly global::System.IntPtr selInitLoggingWithFilter_FilePath_FileName_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("initLoggingWithFilter:filePath:fileName:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selInitWithClient_ = "initWithClient:";
		/// <summary>
		/// initWithClient: is the only selector in this class without a returnException: part. The
		/// constructor that uses it therefore has no way to return an NSException and instead
		/// relies on InitializeHandle for the result.
		/// </summary>
		static readonly global::System.IntPtr selInitWithClient_Handle = global::ObjCRuntime.Selector.GetHandle ("initWithClient:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selKeyDown_ReturnException_ = "keyDown:returnException:";
		static readonly global::System.IntPtr selKeyDown_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("keyDown:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selKeyUp_ReturnException_ = "keyUp:returnException:";
		static readonly global::System.IntPtr selKeyUp_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("keyUp:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selRestartReturnException_ = "restartReturnException:";
		static readonly global::System.IntPtr selRestartReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("restartReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSendAppSwitchReturnException_ = "sendAppSwitchReturnException:";
		static readonly global::System.IntPtr selSendAppSwitchReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("sendAppSwitchReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSendCtrlAltDeleteReturnException_ = "sendCtrlAltDeleteReturnException:";
		static readonly global::System.IntPtr selSendCtrlAltDeleteReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("sendCtrlAltDeleteReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSendKey_ReturnException_ = "sendKey:returnException:";
		static readonly global::System.IntPtr selSendKey_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("sendKey:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSendKey_WithModifier_ReturnException_ = "sendKey:withModifier:returnException:";
		/// <summary>
		/// The two SendKey overloads go to different native selectors. The C# overload picked by
		/// argument count decides whether the modifier variant runs.
		/// </summary>
		static readonly global::System.IntPtr selSendKey_WithModifier_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("sendKey:withModifier:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSendKeystrokes_ReturnException_ = "sendKeystrokes:returnException:";
		static readonly global::System.IntPtr selSendKeystrokes_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("sendKeystrokes:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSendStartReturnException_ = "sendStartReturnException:";
		static readonly global::System.IntPtr selSendStartReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("sendStartReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetAlternateKeyMask_ReturnException_ = "setAlternateKeyMask:returnException:";
		static readonly global::System.IntPtr selSetAlternateKeyMask_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setAlternateKeyMask:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetBooleanSettingForIdentifier_WithValue_ReturnException_ = "setBooleanSettingForIdentifier:withValue:returnException:";
		static readonly global::System.IntPtr selSetBooleanSettingForIdentifier_WithValue_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setBooleanSettingForIdentifier:withValue:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetCommandKeyMask_ReturnException_ = "setCommandKeyMask:returnException:";
		static readonly global::System.IntPtr selSetCommandKeyMask_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setCommandKeyMask:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetContext_ReturnException_ = "setContext:returnException:";
		static readonly global::System.IntPtr selSetContext_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setContext:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetControlKeyMask_ReturnException_ = "setControlKeyMask:returnException:";
		static readonly global::System.IntPtr selSetControlKeyMask_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setControlKeyMask:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetDelegate_ReturnException_ = "setDelegate:returnException:";
		static readonly global::System.IntPtr selSetDelegate_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setDelegate:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetInt32SettingForIdentifier_WithValue_ReturnException_ = "setInt32SettingForIdentifier:withValue:returnException:";
		static readonly global::System.IntPtr selSetInt32SettingForIdentifier_WithValue_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setInt32SettingForIdentifier:withValue:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetInt64SettingForIdentifier_WithValue_ReturnException_ = "setInt64SettingForIdentifier:withValue:returnException:";
		static readonly global::System.IntPtr selSetInt64SettingForIdentifier_WithValue_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setInt64SettingForIdentifier:withValue:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetIntegerSettingForIdentifier_WithValue_ReturnException_ = "setIntegerSettingForIdentifier:withValue:returnException:";
		static readonly global::System.IntPtr selSetIntegerSettingForIdentifier_WithValue_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setIntegerSettingForIdentifier:withValue:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetInvertHungarianCharacter_ReturnException_ = "setInvertHungarianCharacter:returnException:";
		static readonly global::System.IntPtr selSetInvertHungarianCharacter_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setInvertHungarianCharacter:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetIsReadOnly_ReturnException_ = "setIsReadOnly:returnException:";
		static readonly global::System.IntPtr selSetIsReadOnly_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setIsReadOnly:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetLoadBalanceInfo_ReturnException_ = "setLoadBalanceInfo:returnException:";
		static readonly global::System.IntPtr selSetLoadBalanceInfo_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setLoadBalanceInfo:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetMappedShortcuts_ReturnException_ = "setMappedShortcuts:returnException:";
		static readonly global::System.IntPtr selSetMappedShortcuts_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setMappedShortcuts:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetShiftKeyMask_ReturnException_ = "setShiftKeyMask:returnException:";
		static readonly global::System.IntPtr selSetShiftKeyMask_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setShiftKeyMask:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selSetStringSettingForIdentifier_WithValue_ReturnException_ = "setStringSettingForIdentifier:withValue:returnException:";
		static readonly global::System.IntPtr selSetStringSettingForIdentifier_WithValue_ReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("setStringSettingForIdentifier:withValue:returnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selStartReturnException_ = "startReturnException:";
		static readonly global::System.IntPtr selStartReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("startReturnException:");
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		const string selStopReturnException_ = "stopReturnException:";
		static readonly global::System.IntPtr selStopReturnException_Handle = global::ObjCRuntime.Selector.GetHandle ("stopReturnException:");

		/// <summary>
		/// Returning the cached class pointer lets the NSObject base work with the native class
		/// directly. It also supplies the class that SuperHandle dispatch starts from.
		/// </summary>
		public override global::System.IntPtr ClassHandle { get { return class_ptr; } }

		/// <summary>
		/// Default constructor. Passing NSObjectFlag.Empty to the base stops the base from running
		/// its own init, and then init is sent here. The pointer that init returns becomes the
		/// handle of this object through InitializeHandle.
		/// </summary>
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::Foundation.ExportAttribute ("init")]
		public FreeRDPClientWrapper () : base (global::Foundation.NSObjectFlag.Empty)
		{
			// IsDirectBinding is true only when the runtime type of the object is defined in the
			// assembly that API.Messaging.this_assembly holds. A subclass declared in another
			// assembly gets false here and takes the superclass dispatch branch in every method
			// below.
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;

			if (IsDirectBinding) {
				// init is looked up by name on each construction rather than through a cached
				// field. Its result replaces the handle, because an Objective-C init may return an
				// object other than the receiver.
				InitializeHandle (global::API.Messaging.IntPtr_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			} else {
				// objc_msgSendSuper starts the method lookup at the class that SuperHandle names,
				// not at the object's own class. This lets the native implementation run even when
				// a managed subclass exports its own method for the same selector.
				InitializeHandle (global::API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Used when no init message should be sent, for example by subclasses that run their own
		/// native initialiser. Only IsDirectBinding is set, so the object must get a native handle
		/// some other way before any method here is called.
		/// </summary>
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public FreeRDPClientWrapper (global::Foundation.NSObjectFlag t) : base (t)
		{
			// The flag still has to be set on this path, because every exported method below reads
			// it to choose between direct and superclass dispatch.
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native object that already exists, given its pointer. No init is sent, so the
		/// object must already be initialised on the native side.
		/// </summary>
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public FreeRDPClientWrapper (global::System.IntPtr handle) : base (handle)
		{
			// IsDirectBinding is set the same way as in the other constructors, so a wrapped
			// pointer of a subclass type also takes the superclass path.
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
		}

		/// <summary>
		/// Creates the native object through initWithClient: and passes the client as its handle. A
		/// zero result from the native initialiser is handled by InitializeHandle, not by an out
		/// parameter.
		/// </summary>
		[global::Foundation.ExportAttribute ("initWithClient:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public FreeRDPClientWrapper (global::Foundation.NSObject client) : base (global::Foundation.NSObjectFlag.Empty)
		{
			// The null check runs before IsDirectBinding is set and before any message is sent, so
			// a null client stops construction with ArgumentNullException before initWithClient:
			// is reached.
			if (client is null)
				throw new global::System.ArgumentNullException ("client");

			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
			if (IsDirectBinding) {
				// Unlike the default constructor, this one uses the cached selector handle and
				// passes the constant selector name to InitializeHandle, which uses it to identify
				// the initialiser that was called.
				InitializeHandle (global::API.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, selInitWithClient_Handle, client.Handle), selInitWithClient_);
			} else {
				InitializeHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, selInitWithClient_Handle, client.Handle), selInitWithClient_);
			}
		}

		/// <summary>
		/// Sends a drive object to the native side as its handle. drive must not be null, and any
		/// native error comes back in exception, not as a thrown exception.
		/// </summary>
		[global::Foundation.ExportAttribute ("addServerDrive:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void AddServerDrive (global::Foundation.NSObject drive, out global::Foundation.NSException exception)
		{
			if (drive is null)
				throw new global::System.ArgumentNullException ("drive");
			// arg0_ptr is the slot the native method may write an NSException pointer into. It
			// must start at IntPtr.Zero, because any value left in it afterwards is read as an
			// exception.
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				// The direct branch sends to this.Handle. The other branch uses SuperHandle, as in
				// the constructors, so that dispatch matches IsDirectBinding.
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selAddServerDrive_ReturnException_Handle, drive.Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selAddServerDrive_ReturnException_Handle, drive.Handle, ref arg0_ptr);
			}
			// Zero in the slot means no error, and exception becomes null. Any other value is
			// wrapped as a managed NSException through GetNSObject, so callers test exception for
			// null after each call.
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Takes no input besides the exception slot. It sends the
		/// applicationResignActiveReturnException: message to the native object and reports any
		/// error through exception.
		/// </summary>
		[global::Foundation.ExportAttribute ("applicationResignActiveReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void ApplicationResignActive (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				// With no argument other than the slot, the call uses the
				// void_objc_msgSend_ref_IntPtr signature, and so do the other parameterless
				// commands below.
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selApplicationResignActiveReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selApplicationResignActiveReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Parameterless command sent as configureReturnException:. Whatever order it needs
		/// relative to Start or other calls is decided on the native side, not checked here.
		/// </summary>
		[global::Foundation.ExportAttribute ("configureReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void Configure (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selConfigureReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selConfigureReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Forwards an AppKit modifier-key event to the native object as its handle. theEvent must
		/// not be null.
		/// </summary>
		[global::Foundation.ExportAttribute ("flagsChanged:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void FlagsChanged (global::AppKit.NSEvent theEvent, out global::Foundation.NSException exception)
		{
			if (theEvent is null)
				throw new global::System.ArgumentNullException ("theEvent");
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selFlagsChanged_ReturnException_Handle, theEvent.Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selFlagsChanged_ReturnException_Handle, theEvent.Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Forwards an NSArray of arguments for a mouse event. The binding checks only that args is
		/// not null, and the element types and count are interpreted on the native side.
		/// </summary>
		[global::Foundation.ExportAttribute ("forwardMouseEvent:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void ForwardMouseEvent (global::Foundation.NSArray args, out global::Foundation.NSException exception)
		{
			if (args is null)
				throw new global::System.ArgumentNullException ("args");
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selForwardMouseEvent_ReturnException_Handle, args.Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selForwardMouseEvent_ReturnException_Handle, args.Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Reads a modifier mask whose native width follows the process. A 64-bit process reads a
		/// UInt64, and a 32-bit process reads a UInt32 that is widened to 64 bits.
		/// </summary>
		[global::Foundation.ExportAttribute ("getAlternateKeyMaskReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual global::AppKit.NSEventModifierMask GetAlternateKeyMask (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::AppKit.NSEventModifierMask ret;
			if (IsDirectBinding) {
				// IntPtr.Size is 8 in a 64-bit process, where the native return value is 64 bits
				// wide. Reading it through the 32-bit signature there would drop its upper half.
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSend_ref_IntPtr (this.Handle, selGetAlternateKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					// In the 32-bit branch the value goes uint to ulong to long, so it is
					// zero-extended. For example, 0x80000000 becomes 2147483648 before the cast to
					// NSEventModifierMask.
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSend_ref_IntPtr (this.Handle, selGetAlternateKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetAlternateKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetAlternateKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			}
			// The exception slot is read after the return value is stored, so exception and the
			// mask are both set even when the native side reported an error.
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Reads a boolean setting chosen by an integer identifier. The identifier is passed
		/// through unchanged, and which values it may take is decided on the native side.
		/// </summary>
		[global::Foundation.ExportAttribute ("getBooleanSettingForIdentifier:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual bool GetBooleanSetting (int identifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				// The identifier travels as a 32-bit int ahead of the exception slot, which is the
				// argument order that getBooleanSettingForIdentifier:returnException: expects.
				ret = global::API.Messaging.bool_objc_msgSend_int_ref_IntPtr (this.Handle, selGetBooleanSettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selGetBooleanSettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Same width switch as GetAlternateKeyMask, here for the command-key mask. On a 32-bit
		/// process the UInt32 result is zero-extended into the enum.
		/// </summary>
		[global::Foundation.ExportAttribute ("getCommandKeyMaskReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual global::AppKit.NSEventModifierMask GetCommandKeyMask (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::AppKit.NSEventModifierMask ret;
			if (IsDirectBinding) {
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSend_ref_IntPtr (this.Handle, selGetCommandKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSend_ref_IntPtr (this.Handle, selGetCommandKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetCommandKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetCommandKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Returns a pointer-sized integer as a plain nint. Nothing is wrapped or retained, and
		/// SetContext sends a value of the same width the other way.
		/// </summary>
		[global::Foundation.ExportAttribute ("getContextReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual nint GetContext (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			nint ret;
			if (IsDirectBinding) {
				// The IntPtr returned by the native call is stored straight into the nint result,
				// with no conversion to a managed object.
				ret = global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetContextReturnException_Handle, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetContextReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Same width switch as GetAlternateKeyMask, here for the control-key mask. Both dispatch
		/// branches pick the 32-bit or 64-bit messaging signature from IntPtr.Size.
		/// </summary>
		[global::Foundation.ExportAttribute ("getControlKeyMaskReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual global::AppKit.NSEventModifierMask GetControlKeyMask (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::AppKit.NSEventModifierMask ret;
			if (IsDirectBinding) {
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSend_ref_IntPtr (this.Handle, selGetControlKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSend_ref_IntPtr (this.Handle, selGetControlKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetControlKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetControlKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Returns the delegate the native object holds. GetNSObject gives back the managed wrapper
		/// already bound to that native pointer if one exists, and otherwise creates one.
		/// </summary>
		[global::Foundation.ExportAttribute ("getDelegateReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual global::Foundation.NSObject GetDelegate (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::Foundation.NSObject ret;
			if (IsDirectBinding) {
				// The returned pointer is converted right away, while the exception slot is
				// checked only afterwards, so both the conversion and the slot check run on every
				// call.
				ret = global::ObjCRuntime.Runtime.GetNSObject (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetDelegateReturnException_Handle, ref arg0_ptr));
			} else {
				ret = global::ObjCRuntime.Runtime.GetNSObject (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDelegateReturnException_Handle, ref arg0_ptr));
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Asks the native side for text that matches an integer code. NSString.FromHandle turns
		/// the returned NSString handle into a managed string.
		/// </summary>
		[global::Foundation.ExportAttribute ("getErrorInfoString:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual string GetErrorInfo (int code, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = global::Foundation.NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_int_ref_IntPtr (this.Handle, selGetErrorInfoString_ReturnException_Handle, code, ref arg0_ptr));
			} else {
				ret = global::Foundation.NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selGetErrorInfoString_ReturnException_Handle, code, ref arg0_ptr));
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Returns the setting as an unsigned uint, even though the selector name says Int32. For
		/// example, the bit pattern 0xFFFFFFFF reads as 4294967295, so a caller that needs a signed
		/// value must cast it.
		/// </summary>
		[global::Foundation.ExportAttribute ("getInt32SettingForIdentifier:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual uint GetInt32Setting (int identifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			uint ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.UInt32_objc_msgSend_int_ref_IntPtr (this.Handle, selGetInt32SettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.UInt32_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selGetInt32SettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Returns the setting as an unsigned ulong. For example, the bit pattern
		/// 0xFFFFFFFFFFFFFFFF reads as 18446744073709551615, so a caller that needs a signed value
		/// must cast it.
		/// </summary>
		[global::Foundation.ExportAttribute ("getInt64SettingForIdentifier:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual ulong GetInt64Setting (int identifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			ulong ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.UInt64_objc_msgSend_int_ref_IntPtr (this.Handle, selGetInt64SettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.UInt64_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selGetInt64SettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Unlike the Int32 and Int64 getters, this one returns a signed int, so negative native
		/// values keep their sign.
		/// </summary>
		[global::Foundation.ExportAttribute ("getIntegerSettingForIdentifier:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual int GetIntegerSetting (int identifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_int_ref_IntPtr (this.Handle, selGetIntegerSettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selGetIntegerSettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Boolean getter that pairs with SetInvertHungarianCharacter, and both use the same bool
		/// messaging shape.
		/// </summary>
		[global::Foundation.ExportAttribute ("getInvertHungarianCharacterReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual bool GetInvertHungarianCharacter (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetInvertHungarianCharacterReturnException_Handle, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetInvertHungarianCharacterReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Reads the connection flag from the native object. There is no caching, so each call asks
		/// the native side again.
		/// </summary>
		[global::Foundation.ExportAttribute ("getIsConnectedReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual bool GetIsConnected (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetIsConnectedReturnException_Handle, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetIsConnectedReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// The returned NSArray handle is turned into a managed NSDictionary[] by
		/// NSArray.ArrayFromHandle. SetMappedShortcuts accepts the same shape back.
		/// </summary>
		[global::Foundation.ExportAttribute ("getMappedShortcutsReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual global::Foundation.NSDictionary[] GetMappedShortcuts (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::Foundation.NSDictionary[] ret;
			if (IsDirectBinding) {
				ret = global::Foundation.NSArray.ArrayFromHandle<global::Foundation.NSDictionary> (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetMappedShortcutsReturnException_Handle, ref arg0_ptr));
			} else {
				ret = global::Foundation.NSArray.ArrayFromHandle<global::Foundation.NSDictionary> (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetMappedShortcutsReturnException_Handle, ref arg0_ptr));
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Returns the view the native object exposes as a typed NSView wrapper, built through
		/// GetNSObject&lt;NSView&gt; from the returned handle.
		/// </summary>
		[global::Foundation.ExportAttribute ("getRdpViewReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual global::AppKit.NSView GetRdpView (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::AppKit.NSView ret;
			if (IsDirectBinding) {
				ret = global::ObjCRuntime.Runtime.GetNSObject<global::AppKit.NSView> (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetRdpViewReturnException_Handle, ref arg0_ptr));
			} else {
				ret = global::ObjCRuntime.Runtime.GetNSObject<global::AppKit.NSView> (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRdpViewReturnException_Handle, ref arg0_ptr));
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Same width switch as GetAlternateKeyMask, here for the shift-key mask. The exception
		/// slot is shared by all four branches.
		/// </summary>
		[global::Foundation.ExportAttribute ("getShiftKeyMaskReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual global::AppKit.NSEventModifierMask GetShiftKeyMask (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::AppKit.NSEventModifierMask ret;
			if (IsDirectBinding) {
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSend_ref_IntPtr (this.Handle, selGetShiftKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSend_ref_IntPtr (this.Handle, selGetShiftKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					ret = (global::AppKit.NSEventModifierMask) (long) global::API.Messaging.UInt64_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetShiftKeyMaskReturnException_Handle, ref arg0_ptr);
				} else {
					ret = (global::AppKit.NSEventModifierMask) (long) (ulong) global::API.Messaging.UInt32_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetShiftKeyMaskReturnException_Handle, ref arg0_ptr);
				}
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Reads a string setting chosen by an integer identifier. The returned NSString handle is
		/// turned into a managed string by NSString.FromHandle.
		/// </summary>
		[global::Foundation.ExportAttribute ("getStringSettingForIdentifier:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual string GetStringSetting (int identifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = global::Foundation.NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_int_ref_IntPtr (this.Handle, selGetStringSettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr));
			} else {
				ret = global::Foundation.NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selGetStringSettingForIdentifier_ReturnException_Handle, identifier, ref arg0_ptr));
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Sets up native logging from three strings. The code builds a native NSString for each
		/// string, sends all three in one call and releases them afterwards. None of the three is
		/// checked for null before conversion.
		/// </summary>
		[global::Foundation.ExportAttribute ("initLoggingWithFilter:filePath:fileName:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void InitLogging (string filter, string filePath, string fileName, out global::Foundation.NSException exception)
		{
			// The exception slot is named arg3_ptr because it is the fourth native argument, while
			// the three strings take positions 0 to 2.
			global::System.IntPtr arg3_ptr = global::System.IntPtr.Zero;
			// Each CreateNative here is matched by one ReleaseNative after the call. Adding a
			// string argument means adding both halves of that pair.
			global::System.IntPtr arg0 = global::Foundation.NSString.CreateNative (filter);
			global::System.IntPtr arg1 = global::Foundation.NSString.CreateNative (filePath);
			global::System.IntPtr arg2 = global::Foundation.NSString.CreateNative (fileName);
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_IntPtr_IntPtr_ref_IntPtr (this.Handle, selInitLoggingWithFilter_FilePath_FileName_ReturnException_Handle, arg0, arg1, arg2, ref arg3_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_ref_IntPtr (this.SuperHandle, selInitLoggingWithFilter_FilePath_FileName_ReturnException_Handle, arg0, arg1, arg2, ref arg3_ptr);
			}
			// The strings are released only after the message returns, because the native method
			// receives nothing but their handles while it runs.
			global::Foundation.NSString.ReleaseNative (arg0);
			global::Foundation.NSString.ReleaseNative (arg1);
			global::Foundation.NSString.ReleaseNative (arg2);
			exception = arg3_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg3_ptr);
		}

		/// <summary>
		/// Forwards a key-down NSEvent as its handle. theEvent must not be null, and matching it
		/// with KeyUp is up to the caller.
		/// </summary>
		[global::Foundation.ExportAttribute ("keyDown:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void KeyDown (global::AppKit.NSEvent theEvent, out global::Foundation.NSException exception)
		{
			if (theEvent is null)
				throw new global::System.ArgumentNullException ("theEvent");
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selKeyDown_ReturnException_Handle, theEvent.Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selKeyDown_ReturnException_Handle, theEvent.Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Forwards a key-up NSEvent, following the same steps as KeyDown apart from the selector.
		/// </summary>
		[global::Foundation.ExportAttribute ("keyUp:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void KeyUp (global::AppKit.NSEvent theEvent, out global::Foundation.NSException exception)
		{
			if (theEvent is null)
				throw new global::System.ArgumentNullException ("theEvent");
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selKeyUp_ReturnException_Handle, theEvent.Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selKeyUp_ReturnException_Handle, theEvent.Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Parameterless command sent as restartReturnException:. Any failure is reported only
		/// through exception.
		/// </summary>
		[global::Foundation.ExportAttribute ("restartReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void Restart (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selRestartReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selRestartReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Parameterless command sent as sendAppSwitchReturnException:. It shares the exception
		/// handling of the other commands.
		/// </summary>
		[global::Foundation.ExportAttribute ("sendAppSwitchReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SendAppSwitch (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selSendAppSwitchReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selSendAppSwitchReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Parameterless command sent as sendCtrlAltDeleteReturnException:. No key codes are
		/// passed, so the native side picks the sequence.
		/// </summary>
		[global::Foundation.ExportAttribute ("sendCtrlAltDeleteReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SendCtrlAltDelete (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selSendCtrlAltDeleteReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selSendCtrlAltDeleteReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Sends a single 16-bit key code with no modifier. Its meaning is interpreted on the
		/// native side.
		/// </summary>
		[global::Foundation.ExportAttribute ("sendKey:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SendKey (ushort key, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_UInt16_ref_IntPtr (this.Handle, selSendKey_ReturnException_Handle, key, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_UInt16_ref_IntPtr (this.SuperHandle, selSendKey_ReturnException_Handle, key, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// The key and the modifier both travel as 16-bit values in that order. The modifier here
		/// is a ushort, not the NSEventModifierMask that the mask setters take.
		/// </summary>
		[global::Foundation.ExportAttribute ("sendKey:withModifier:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SendKey (ushort key, ushort modifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_UInt16_UInt16_ref_IntPtr (this.Handle, selSendKey_WithModifier_ReturnException_Handle, key, modifier, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_UInt16_UInt16_ref_IntPtr (this.SuperHandle, selSendKey_WithModifier_ReturnException_Handle, key, modifier, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Sends a string of keystrokes. Null is rejected before the native string is built, and
		/// that string is released right after the call.
		/// </summary>
		[global::Foundation.ExportAttribute ("sendKeystrokes:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SendKeystrokes (string keystrokes, out global::Foundation.NSException exception)
		{
			if (keystrokes is null)
				throw new global::System.ArgumentNullException ("keystrokes");
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			// arg1 holds the keystroke string and arg0_ptr holds the exception slot, so the local
			// names do not follow argument order: arg1 is sent first.
			global::System.IntPtr arg1 = global::Foundation.NSString.CreateNative (keystrokes);
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSendKeystrokes_ReturnException_Handle, arg1, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSendKeystrokes_ReturnException_Handle, arg1, ref arg0_ptr);
			}
			global::Foundation.NSString.ReleaseNative (arg1);
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Parameterless command sent as sendStartReturnException:. It is a separate selector from
		/// startReturnException:, which Start uses.
		/// </summary>
		[global::Foundation.ExportAttribute ("sendStartReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SendStart (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selSendStartReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selSendStartReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Writes the alternate-key mask at the native width of the process, choosing a 64-bit or
		/// 32-bit messaging signature from IntPtr.Size.
		/// </summary>
		[global::Foundation.ExportAttribute ("setAlternateKeyMask:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetAlternateKeyMask (global::AppKit.NSEventModifierMask modifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				if (global::System.IntPtr.Size == 8) {
					// On 64 bits the enum is passed as its full value through long to ulong, so no
					// bits are lost.
					global::API.Messaging.void_objc_msgSend_UInt64_ref_IntPtr (this.Handle, selSetAlternateKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					// On 32 bits the mask is narrowed through int to uint, so only its low 32 bits
					// reach the native side. For example, 0x100000002 arrives as 2.
					global::API.Messaging.void_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selSetAlternateKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					global::API.Messaging.void_objc_msgSendSuper_UInt64_ref_IntPtr (this.SuperHandle, selSetAlternateKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					global::API.Messaging.void_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selSetAlternateKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Sets a boolean setting by identifier and returns the int result of the native method
		/// unchanged, together with the exception. The binding gives that int no meaning.
		/// </summary>
		[global::Foundation.ExportAttribute ("setBooleanSettingForIdentifier:withValue:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual int SetBooleanSetting (int identifier, bool value, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				// The arguments go in the order identifier, value, exception slot, which is the
				// order of the selector's parts.
				ret = global::API.Messaging.int_objc_msgSend_int_bool_ref_IntPtr (this.Handle, selSetBooleanSettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_int_bool_ref_IntPtr (this.SuperHandle, selSetBooleanSettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Writes the command-key mask with the same width handling as SetAlternateKeyMask,
		/// including truncation to 32 bits on a 32-bit process.
		/// </summary>
		[global::Foundation.ExportAttribute ("setCommandKeyMask:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetCommandKeyMask (global::AppKit.NSEventModifierMask modifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				if (global::System.IntPtr.Size == 8) {
					global::API.Messaging.void_objc_msgSend_UInt64_ref_IntPtr (this.Handle, selSetCommandKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					global::API.Messaging.void_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selSetCommandKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					global::API.Messaging.void_objc_msgSendSuper_UInt64_ref_IntPtr (this.SuperHandle, selSetCommandKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					global::API.Messaging.void_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selSetCommandKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Sends a pointer-sized value as a bare number. The binding neither wraps nor retains
		/// anything for it, and GetContext reads it back the same way.
		/// </summary>
		[global::Foundation.ExportAttribute ("setContext:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetContext (nint context, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetContext_ReturnException_Handle, context, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetContext_ReturnException_Handle, context, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Writes the control-key mask with the same width handling as SetAlternateKeyMask.
		/// </summary>
		[global::Foundation.ExportAttribute ("setControlKeyMask:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetControlKeyMask (global::AppKit.NSEventModifierMask modifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				if (global::System.IntPtr.Size == 8) {
					global::API.Messaging.void_objc_msgSend_UInt64_ref_IntPtr (this.Handle, selSetControlKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					global::API.Messaging.void_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selSetControlKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					global::API.Messaging.void_objc_msgSendSuper_UInt64_ref_IntPtr (this.SuperHandle, selSetControlKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					global::API.Messaging.void_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selSetControlKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Hands the native object a delegate as its handle. Because del must not be null, this
		/// method cannot be used to clear the delegate.
		/// </summary>
		[global::Foundation.ExportAttribute ("setDelegate:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetDelegate (global::Foundation.NSObject del, out global::Foundation.NSException exception)
		{
			if (del is null)
				throw new global::System.ArgumentNullException ("del");
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetDelegate_ReturnException_Handle, del.Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetDelegate_ReturnException_Handle, del.Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// The value is an unsigned uint. For example, passing 4294967295 sends the bit pattern
		/// 0xFFFFFFFF, and the native int result comes back unchanged.
		/// </summary>
		[global::Foundation.ExportAttribute ("setInt32SettingForIdentifier:withValue:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual int SetInt32Setting (int identifier, uint value, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_int_UInt32_ref_IntPtr (this.Handle, selSetInt32SettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_int_UInt32_ref_IntPtr (this.SuperHandle, selSetInt32SettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// The value is an unsigned ulong, sent after the identifier, and the native int result
		/// comes back unchanged.
		/// </summary>
		[global::Foundation.ExportAttribute ("setInt64SettingForIdentifier:withValue:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual int SetInt64Setting (int identifier, ulong value, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_int_UInt64_ref_IntPtr (this.Handle, selSetInt64SettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_int_UInt64_ref_IntPtr (this.SuperHandle, selSetInt64SettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// The signed counterpart of SetInt32Setting. A negative value such as -1 is sent with its
		/// sign, and the native int result is returned as is.
		/// </summary>
		[global::Foundation.ExportAttribute ("setIntegerSettingForIdentifier:withValue:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual int SetIntegerSetting (int identifier, int value, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_int_int_ref_IntPtr (this.Handle, selSetIntegerSettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_int_int_ref_IntPtr (this.SuperHandle, selSetIntegerSettingForIdentifier_WithValue_ReturnException_Handle, identifier, value, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Boolean setter that pairs with GetInvertHungarianCharacter.
		/// </summary>
		[global::Foundation.ExportAttribute ("setInvertHungarianCharacter:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetInvertHungarianCharacter (bool invert, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetInvertHungarianCharacter_ReturnException_Handle, invert, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetInvertHungarianCharacter_ReturnException_Handle, invert, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Sends a boolean read-only flag to the native object. GetIsConnected and the other
		/// getters do not read this flag back.
		/// </summary>
		[global::Foundation.ExportAttribute ("setIsReadOnly:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetIsReadOnly (bool isReadOnly, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetIsReadOnly_ReturnException_Handle, isReadOnly, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetIsReadOnly_ReturnException_Handle, isReadOnly, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Sends a string to the native object. info is converted with CreateNative without a null
		/// check, and the native string is released after the call.
		/// </summary>
		[global::Foundation.ExportAttribute ("setLoadBalanceInfo:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetLoadBalanceInfo (string info, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::System.IntPtr arg0 = global::Foundation.NSString.CreateNative (info);
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetLoadBalanceInfo_ReturnException_Handle, arg0, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetLoadBalanceInfo_ReturnException_Handle, arg0, ref arg0_ptr);
			}
			global::Foundation.NSString.ReleaseNative (arg0);
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Packs the managed dictionaries into an NSArray for one call. shortcuts must not be null,
		/// and the array wrapper is disposed once the message returns.
		/// </summary>
		[global::Foundation.ExportAttribute ("setMappedShortcuts:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetMappedShortcuts (global::Foundation.NSDictionary[] shortcuts, out global::Foundation.NSException exception)
		{
			if (shortcuts is null)
				throw new global::System.ArgumentNullException ("shortcuts");
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			// NSArray.FromNSObjects builds a new native array from the managed elements. Its
			// handle is what the native method receives.
			var arg0 = global::Foundation.NSArray.FromNSObjects (shortcuts);
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetMappedShortcuts_ReturnException_Handle, arg0.Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetMappedShortcuts_ReturnException_Handle, arg0.Handle, ref arg0_ptr);
			}
			// The array wrapper is disposed only after the call, because the native method must be
			// able to read the array while it runs.
			arg0.Dispose ();
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Writes the shift-key mask with the same width handling as SetAlternateKeyMask.
		/// </summary>
		[global::Foundation.ExportAttribute ("setShiftKeyMask:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void SetShiftKeyMask (global::AppKit.NSEventModifierMask modifier, out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				if (global::System.IntPtr.Size == 8) {
					global::API.Messaging.void_objc_msgSend_UInt64_ref_IntPtr (this.Handle, selSetShiftKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					global::API.Messaging.void_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selSetShiftKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			} else {
				if (global::System.IntPtr.Size == 8) {
					global::API.Messaging.void_objc_msgSendSuper_UInt64_ref_IntPtr (this.SuperHandle, selSetShiftKeyMask_ReturnException_Handle, (ulong) (long) modifier, ref arg0_ptr);
				} else {
					global::API.Messaging.void_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selSetShiftKeyMask_ReturnException_Handle, (uint) (int) modifier, ref arg0_ptr);
				}
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Sets a string setting by identifier and returns the int result of the native method
		/// unchanged. value is converted with CreateNative without a null check.
		/// </summary>
		[global::Foundation.ExportAttribute ("setStringSettingForIdentifier:withValue:returnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual int SetStringSetting (int identifier, string value, out global::Foundation.NSException exception)
		{
			// arg1 carries the value string and arg0_ptr the exception slot. The call sends
			// identifier, then arg1, then the slot.
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			global::System.IntPtr arg1 = global::Foundation.NSString.CreateNative (value);
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_int_IntPtr_ref_IntPtr (this.Handle, selSetStringSettingForIdentifier_WithValue_ReturnException_Handle, identifier, arg1, ref arg0_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_int_IntPtr_ref_IntPtr (this.SuperHandle, selSetStringSettingForIdentifier_WithValue_ReturnException_Handle, identifier, arg1, ref arg0_ptr);
			}
			// The value string is released before the exception slot is examined, so the release
			// also happens when the native side reported an error.
			global::Foundation.NSString.ReleaseNative (arg1);
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
			return ret;
		}

		/// <summary>
		/// Parameterless command sent as startReturnException:. Its result is reported only through
		/// exception, and GetIsConnected can be called afterwards to read the connection state.
		/// </summary>
		[global::Foundation.ExportAttribute ("startReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void Start (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selStartReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selStartReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}

		/// <summary>
		/// Parameterless command sent as stopReturnException:. Like the other commands, it reports
		/// any error through exception rather than by throwing.
		/// </summary>
		[global::Foundation.ExportAttribute ("stopReturnException:")]
		[global::ObjCRuntime.BindingImplAttribute ((global::ObjCRuntime.BindingImplOptions) 0x3)]
		public virtual void Stop (out global::Foundation.NSException exception)
		{
			global::System.IntPtr arg0_ptr = global::System.IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selStopReturnException_Handle, ref arg0_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selStopReturnException_Handle, ref arg0_ptr);
			}
			exception = arg0_ptr == global::System.IntPtr.Zero ? null : global::ObjCRuntime.Runtime.GetNSObject<global::Foundation.NSException> (arg0_ptr);
		}
	}
}
