/*
 * Defines INativeViewController, the contract NativeContainer depends on, and a hand-written
 * binding to a native Objective-C class named iTermViewController that implements it. Each
 * constructor and method sends its selector through API.Messaging. When the runtime type lives in
 * the same assembly as API.Messaging, the message goes straight to Handle; otherwise
 * objc_msgSendSuper is used on SuperHandle. Every constructor sets IsDirectBinding first, because
 * each later send branches on it. Selector and class handles are looked up once, in static fields.
 */
using System;
using System.ComponentModel;
using Foundation;
using AppKit;
using ObjCRuntime;

namespace Daldevel.iTerm {
    public interface INativeViewController {
        NSView NativeView { get; }
        void Connect(NSDictionary options);
        void SendInput(NSData data);
    }

	/// <summary>
	/// The true flag marks this type as a wrapper around an existing Objective-C class of that
	/// name, rather than a new class to register.
	/// </summary>
	[Register("iTermViewController",true)]
	public class iTermViewController : NSViewController, INativeViewController
	{
		const string selConnectWithOptions_ = "connectWithOptions:";
		static readonly IntPtr selConnectWithOptions_Handle = ObjCRuntime.Selector.GetHandle(selConnectWithOptions_);

		const string selInitWithOwner_AndSettings_AndBroadcastingDelegate_ = "initWithOwner:andSettings:andBroadcastingDelegate:";
		static readonly IntPtr selInitWithOwner_AndSettings_AndBroadcastingDelegate_Handle = ObjCRuntime.Selector.GetHandle(selInitWithOwner_AndSettings_AndBroadcastingDelegate_);

		const string selNativeView = "nativeView";
		static readonly IntPtr selNativeViewHandle = ObjCRuntime.Selector.GetHandle(selNativeView);

		const string selSendInput_ = "sendInput:";
		static readonly IntPtr selSendInput_Handle = ObjCRuntime.Selector.GetHandle(selSendInput_);

		/// <summary>
		/// The native class handle is resolved by name once, and ClassHandle reports it to the
		/// runtime for every instance.
		/// </summary>
		static readonly IntPtr class_ptr = ObjCRuntime.Class.GetHandle("iTermViewController");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("init")]
		public iTermViewController()
			: base(NSObjectFlag.Empty)
		{
			// Example: a plain iTermViewController gets true and messages Handle directly. A
			// subclass defined in another assembly gets false and sends to SuperHandle.
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
			if (IsDirectBinding) {
				// init is sent to the already allocated object, and the pointer it returns becomes
				// this wrapper's handle through InitializeHandle.
				InitializeHandle(API.Messaging.IntPtr_objc_msgSend(this.Handle, ObjCRuntime.Selector.GetHandle("init")), "init");
			} else {
				InitializeHandle(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, ObjCRuntime.Selector.GetHandle("init")), "init");
			}
		}

		[DesignatedInitializer]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("initWithCoder:")]
		public iTermViewController(NSCoder coder)
			: base(NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
			var selector = ObjCRuntime.Selector.GetHandle("initWithCoder:");
			if (IsDirectBinding) {
				// The coder's handle is passed as the single argument, so coder must not be null
				// here.
				InitializeHandle(API.Messaging.IntPtr_objc_msgSend_IntPtr(this.Handle, selector, coder.Handle), "initWithCoder:");
			} else {
				InitializeHandle(API.Messaging.IntPtr_objc_msgSendSuper_IntPtr(this.SuperHandle, selector, coder.Handle), "initWithCoder:");
			}
		}

		/// <summary>
		/// Neither this constructor nor the IntPtr one below sends an init message. The IntPtr form
		/// wraps a native object that already exists.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public iTermViewController(NSObjectFlag t)
			: base(t)
		{
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public iTermViewController(IntPtr handle)
			: base(handle)
		{
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
		}

		[Export("initWithOwner:andSettings:andBroadcastingDelegate:")]
		public iTermViewController(NSObject parent, NSDictionary settings, NSObject broadcastingDelegate)
			: base(NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;

			// Null managed arguments are sent as nil pointers instead of throwing.
			var parentHandle = parent == null ? IntPtr.Zero : parent.Handle;
			var settingsHandle = settings == null ? IntPtr.Zero : settings.Handle;
			var delegateHandle = broadcastingDelegate == null ? IntPtr.Zero : broadcastingDelegate.Handle;

			IntPtr handle;
			if (IsDirectBinding) {
				handle = API.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr(this.Handle, selInitWithOwner_AndSettings_AndBroadcastingDelegate_Handle, parentHandle, settingsHandle, delegateHandle);
			} else {
				handle = API.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr(this.SuperHandle, selInitWithOwner_AndSettings_AndBroadcastingDelegate_Handle, parentHandle, settingsHandle, delegateHandle);
			}

			// The pointer returned by the initializer, not the one allocated earlier, becomes the
			// handle of this wrapper.
			InitializeHandle(handle, selInitWithOwner_AndSettings_AndBroadcastingDelegate_);
		}

		[Export("connectWithOptions:")]
		public virtual void Connect(NSDictionary options)
		{
			// Null options are passed to the native side as nil.
			var optionsHandle = options == null ? IntPtr.Zero : options.Handle;
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selConnectWithOptions_Handle, optionsHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selConnectWithOptions_Handle, optionsHandle);
			}
		}

		[Export("sendInput:")]
		public virtual void SendInput(NSData data)
		{
			// Unlike Connect, a null argument is rejected before anything is sent.
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr(this.Handle, selSendInput_Handle, data.Handle);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr(this.SuperHandle, selSendInput_Handle, data.Handle);
			}
		}

		public virtual NSView NativeView {
			[Export("nativeView")]
			get {
				IntPtr result;
				if (IsDirectBinding) {
					result = API.Messaging.IntPtr_objc_msgSend(this.Handle, selNativeViewHandle);
				} else {
					result = API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selNativeViewHandle);
				}

				// The raw pointer returned by nativeView is wrapped as an NSView for managed
				// callers such as NativeContainer.SessionView.
				return Runtime.GetNSObject<NSView>(result);
			}
		}
    }
}
