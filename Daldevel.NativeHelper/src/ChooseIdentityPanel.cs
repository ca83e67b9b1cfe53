/*
 * Exposes the native Objective-C class ChooseIdentityPanel to .NET by sending Objective-C messages
 * through the ObjCRuntime Messaging helpers. Selector handles are looked up once and shared by
 * every instance. Each instance member chooses between sending to its own Handle and sending to
 * its SuperHandle, based on the IsDirectBinding flag set in every constructor. String arguments
 * become native CFString handles just for the duration of a send and are released right after it.
 * The shared panel is reached through the class object, configured through its properties, and
 * shown with RunModal or BeginSheet.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CoreFoundation;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using AppKit;
using WebKit;
using Security;
using API;
#nullable enable
namespace Daldevel.NativeHelper {
	[Register ("ChooseIdentityPanel", true)]
	public class ChooseIdentityPanel : NSObject
	{
		/// <summary>
		/// Selector handles are resolved once, when the type is initialized, so each call only
		/// passes a cached pointer instead of looking the selector name up again.
		/// </summary>
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selDomain = Selector.GetHandle ("domain");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selHelpAnchor = Selector.GetHandle ("helpAnchor");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selIdentity = Selector.GetHandle ("identity");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selInformativeText = Selector.GetHandle ("informativeText");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selPolicies = Selector.GetHandle ("policies");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selRunModalForIdentities_Message_ = Selector.GetHandle ("runModalForIdentities:message:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetAlternateButtonTitle_ = Selector.GetHandle ("setAlternateButtonTitle:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetDefaultButtonTitle_ = Selector.GetHandle ("setDefaultButtonTitle:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetDomain_ = Selector.GetHandle ("setDomain:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetHelpAnchor_ = Selector.GetHandle ("setHelpAnchor:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetInformativeText_ = Selector.GetHandle ("setInformativeText:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetPolicies_ = Selector.GetHandle ("setPolicies:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetShowsHelp_ = Selector.GetHandle ("setShowsHelp:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSharedChooseIdentityPanel = Selector.GetHandle ("sharedChooseIdentityPanel");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selShowsHelp = Selector.GetHandle ("showsHelp");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selBeginSheetForWindow_ModalDelegate_DidEndSelector_ContextInfo_Identities_Message_ = Selector.GetHandle ("beginSheetForWindow:modalDelegate:didEndSelector:contextInfo:identities:message:");

		/// <summary>
		/// Native class object for ChooseIdentityPanel; in this class it is used only as the
		/// receiver of the static SharedChooseIdentityPanel call.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint class_ptr = Class.GetHandle ("ChooseIdentityPanel");

		/// <summary>
		/// The base constructor with NSObjectFlag.Empty allocates the native object without
		/// initializing it, so this constructor then sends init and passes the returned pointer to
		/// InitializeHandle to become the object's handle.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public ChooseIdentityPanel () : base (NSObjectFlag.Empty)
		{
			// True only when the runtime type is exactly ChooseIdentityPanel. For a managed
			// subclass it is false, so every call goes through objc_msgSendSuper to the native
			// implementation and is not sent back into an override on the subclass.
			IsDirectBinding = GetType () == typeof (ChooseIdentityPanel);

			if (IsDirectBinding) {
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Leaves initialization to the caller, for subclasses that send their own init message; it
		/// only records the binding mode.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public ChooseIdentityPanel (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType () == typeof (ChooseIdentityPanel);
		}

		/// <summary>
		/// Wraps a native object that already exists, such as the one Runtime.GetNSObject receives
		/// from SharedChooseIdentityPanel; no init message is sent.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public ChooseIdentityPanel (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType () == typeof (ChooseIdentityPanel);
			}

		/// <summary>
		/// docWindow, didEndSelector and identities each throw ArgumentNullException through
		/// GetNonNullHandle when null. theDelegate and contextInfo are passed on unchecked as raw
		/// pointers, so a zero value reaches the native side as nil or NULL. All six arguments keep
		/// the order of the selector's parts.
		/// </summary>
		[Export ("beginSheetForWindow:modalDelegate:didEndSelector:contextInfo:identities:message:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void BeginSheet (NSWindow? docWindow, IntPtr theDelegate, Selector? didEndSelector, IntPtr contextInfo, NSArray? identities, string message)
		{
			NativeHandle arg0 = docWindow.GetNonNullHandle (nameof(docWindow));
			NativeHandle arg1 = didEndSelector.GetNonNullHandle (nameof(didEndSelector));
			NativeHandle arg2 = identities.GetNonNullHandle (nameof(identities));
			NativeHandle native_message;
			if (message is null)
				ThrowHelper.ThrowArgumentNullException (nameof (message));
			// The native string lives only until the ReleaseNative call after the send, so the
			// native method must retain or copy it if it keeps the message.
			native_message = CFString.CreateNative (message);

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, selBeginSheetForWindow_ModalDelegate_DidEndSelector_ContextInfo_Identities_Message_, arg0, theDelegate, arg1, contextInfo, arg2, native_message);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, selBeginSheetForWindow_ModalDelegate_DidEndSelector_ContextInfo_Identities_Message_, arg0, theDelegate, arg1, contextInfo, arg2, native_message);
			}
			CFString.ReleaseNative (native_message);
		}

		/// <summary>
		/// Shares the argument checks and the message handling of BeginSheet, but blocks until the
		/// native call returns. Its int result is passed back unchanged.
		/// </summary>
		[Export ("runModalForIdentities:message:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual int RunModal (NSArray? identities, string message)
		{
			NativeHandle arg0 = identities.GetNonNullHandle (nameof(identities));
			NativeHandle native_message;
			if (message is null)
				ThrowHelper.ThrowArgumentNullException (nameof (message));
			native_message = CFString.CreateNative (message);
			int ret;
			if (IsDirectBinding) {
				ret = Messaging.int_objc_msgSend_IntPtr_IntPtr (this.Handle, selRunModalForIdentities_Message_, arg0, native_message);
			} else {
				ret = Messaging.int_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selRunModalForIdentities_Message_, arg0, native_message);
			}
			CFString.ReleaseNative (native_message);
			return ret;
		}

		/// <summary>
		/// Write-only. Although the type is nullable, assigning null throws ArgumentNullException
		/// before anything is sent to the native object.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string? AlternateButtonTitle {
			[Export ("setAlternateButtonTitle:")]
			set { 
				if (value is null)
					ThrowHelper.ThrowArgumentNullException(nameof (value));
				var nativevalue = CFString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetAlternateButtonTitle_, nativevalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetAlternateButtonTitle_, nativevalue);
				}
				CFString.ReleaseNative (nativevalue);
			}
		}

		/// <summary>
		/// Write-only, with the same null check and string lifetime as AlternateButtonTitle.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string? DefaultButtonTitle {
			[Export ("setDefaultButtonTitle:")]
			set { 
				if (value is null)
					ThrowHelper.ThrowArgumentNullException(nameof (value));
				var nativevalue = CFString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDefaultButtonTitle_, nativevalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDefaultButtonTitle_, nativevalue);
				}
				CFString.ReleaseNative (nativevalue);
			}
		}

		/// <summary>
		/// The getter returns null when the native side answers nil, because CFString.FromHandle
		/// maps a zero handle to null. The setter still rejects null.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string? Domain {
			[Export ("domain")]
			get {
				if (IsDirectBinding) {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selDomain));
				} else {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDomain));
				}
			}
			[Export ("setDomain:")]
			set { 
				if (value is null)
					ThrowHelper.ThrowArgumentNullException(nameof (value));
				var nativevalue = CFString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDomain_, nativevalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDomain_, nativevalue);
				}
				CFString.ReleaseNative (nativevalue);
			}
		}

		/// <summary>
		/// Same read and write rules as Domain: a nil result reads as null, and assigning null
		/// throws.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string? HelpAnchor {
			[Export ("helpAnchor")]
			get {
				if (IsDirectBinding) {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selHelpAnchor));
				} else {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selHelpAnchor));
				}
			}
			[Export ("setHelpAnchor:")]
			set { 
				if (value is null)
					ThrowHelper.ThrowArgumentNullException(nameof (value));
				var nativevalue = CFString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetHelpAnchor_, nativevalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetHelpAnchor_, nativevalue);
				}
				CFString.ReleaseNative (nativevalue);
			}
		}

		/// <summary>
		/// Returns the native pointer as it is. No managed wrapper is created and no reference is
		/// retained here, so callers have to wrap it themselves to use it as an object.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual nint Identity {
			[Export ("identity")]
			get {
				if (IsDirectBinding) {
					return Messaging.IntPtr_objc_msgSend (this.Handle, selIdentity);
				} else {
					return Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selIdentity);
				}
			}
		}

		/// <summary>
		/// Same rules as Domain: a nil result reads as null, and assigning null throws.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string? InformativeText {
			[Export ("informativeText")]
			get {
				if (IsDirectBinding) {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selInformativeText));
				} else {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selInformativeText));
				}
			}
			[Export ("setInformativeText:")]
			set { 
				if (value is null)
					ThrowHelper.ThrowArgumentNullException(nameof (value));
				var nativevalue = CFString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetInformativeText_, nativevalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetInformativeText_, nativevalue);
				}
				CFString.ReleaseNative (nativevalue);
			}
		}

		/// <summary>
		/// Exposed as a single string both ways, converted through CFString like the other text
		/// properties.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string? Policies {
			[Export ("policies")]
			get {
				if (IsDirectBinding) {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selPolicies));
				} else {
					return CFString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPolicies));
				}
			}
			[Export ("setPolicies:")]
			set { 
				if (value is null)
					ThrowHelper.ThrowArgumentNullException(nameof (value));
				var nativevalue = CFString.CreateNative (value);
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetPolicies_, nativevalue);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetPolicies_, nativevalue);
				}
				CFString.ReleaseNative (nativevalue);
			}
		}

		/// <summary>
		/// Static, so the message goes to the class object and not to an instance, and there is no
		/// direct or super branch. Runtime.GetNSObject returns null for nil, and otherwise returns
		/// the existing managed wrapper for the handle or creates one through the handle
		/// constructor.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static public ChooseIdentityPanel? SharedChooseIdentityPanel {
			[Export ("sharedChooseIdentityPanel")]
			get {
				return Runtime.GetNSObject<ChooseIdentityPanel> (Messaging.IntPtr_objc_msgSend (class_ptr, selSharedChooseIdentityPanel));
			}
		}

		/// <summary>
		/// The bool is passed straight to the native call with no conversion, and the getter reads
		/// it back the same way.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool ShowsHelp {
			[Export ("showsHelp")]
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selShowsHelp);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selShowsHelp);
				}
			}
			[Export ("setShowsHelp:")]
			set { 
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetShowsHelp_, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetShowsHelp_, value);
				}
			}
		}
	}
}
