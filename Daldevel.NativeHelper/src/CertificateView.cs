/*
 * Exposes a native Objective-C view class registered as "CertificateView" to managed code as an
 * AppKit.NSView subclass. Each property and method forwards to the native object by sending an
 * Objective-C message with a selector handle cached at type initialization. The IsDirectBinding
 * flag, which every constructor sets first, decides whether a message goes to this.Handle or
 * through SuperHandle to the native superclass. Disclosure, trust display and editability state is
 * read through boolean selectors, and the certificate and policies travel as raw native pointers.
 * Any constructor must set IsDirectBinding before a member sends a message, because every member
 * branches on it.
 */
#nullable enable
using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

#pragma warning disable CA1707

namespace Daldevel.NativeHelper
{
	/// <summary>
	/// Passing true to Register marks this type as a wrapper over an existing native class. The
	/// name must match the class that class_ptr looks up.
	/// </summary>
	[Register ("CertificateView", true)]
	public class CertificateView : AppKit.NSView {

		/// <summary>
		/// The handles below are built from their own string literals, not from these constants.
		/// Renaming a selector means changing both the constant and the matching GetHandle literal.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selCertificate = "certificate";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selDetailsDisclosed = "detailsDisclosed";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selDetailsDisplayed = "detailsDisplayed";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selIsEditable = "isEditable";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selIsTrustDisplayed = "isTrustDisplayed";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selPolicies = "policies";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selPoliciesDisclosed = "policiesDisclosed";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSaveTrustSettings = "saveTrustSettings";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSetCertificate_ = "setCertificate:";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSetDetailsDisclosed_ = "setDetailsDisclosed:";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSetDisplayDetails_ = "setDisplayDetails:";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSetDisplayTrust_ = "setDisplayTrust:";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSetEditableTrust_ = "setEditableTrust:";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSetPolicies_ = "setPolicies:";

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selSetPoliciesDisclosed_ = "setPoliciesDisclosed:";

		/// <summary>
		/// Each handle is resolved once when the type is initialized, so a call does not look the
		/// selector up by name. The two init constructors instead resolve "init" and
		/// "initWithCoder:" on every call.
		/// </summary>
		static readonly nint selCertificateHandle = Selector.GetHandle ("certificate");

		static readonly nint selDetailsDisclosedHandle = Selector.GetHandle ("detailsDisclosed");

		static readonly nint selDetailsDisplayedHandle = Selector.GetHandle ("detailsDisplayed");

		static readonly nint selIsEditableHandle = Selector.GetHandle ("isEditable");

		static readonly nint selIsTrustDisplayedHandle = Selector.GetHandle ("isTrustDisplayed");

		static readonly nint selPoliciesHandle = Selector.GetHandle ("policies");

		static readonly nint selPoliciesDisclosedHandle = Selector.GetHandle ("policiesDisclosed");

		static readonly nint selSaveTrustSettingsHandle = Selector.GetHandle ("saveTrustSettings");

		static readonly nint selSetCertificate_Handle = Selector.GetHandle ("setCertificate:");

		static readonly nint selSetDetailsDisclosed_Handle = Selector.GetHandle ("setDetailsDisclosed:");

		static readonly nint selSetDisplayDetails_Handle = Selector.GetHandle ("setDisplayDetails:");

		static readonly nint selSetDisplayTrust_Handle = Selector.GetHandle ("setDisplayTrust:");

		static readonly nint selSetEditableTrust_Handle = Selector.GetHandle ("setEditableTrust:");

		static readonly nint selSetPolicies_Handle = Selector.GetHandle ("setPolicies:");

		static readonly nint selSetPoliciesDisclosed_Handle = Selector.GetHandle ("setPoliciesDisclosed:");

		/// <summary>
		/// The native class handle is looked up by name once, at type initialization.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint class_ptr = Class.GetHandle ("CertificateView");

		/// <summary>
		/// The base constructor gets NSObjectFlag.Empty, so the branch below does the native
		/// initialization. Whichever branch runs sends init and passes the returned pointer, with
		/// the selector name, to InitializeHandle.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[Export ("init")]
		public CertificateView () : base (NSObjectFlag.Empty)
		{
			// Every constructor sets this, so messages go straight to this.Handle only for this
			// exact type; managed subclasses send to the native superclass instead.
			IsDirectBinding = GetType () == typeof (CertificateView);

			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Because coder.Handle is read without a check, a null coder throws NullReferenceException
		/// before any message is sent.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[DesignatedInitializer]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public CertificateView (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType () == typeof (CertificateView);
			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			}
		}

		/// <summary>
		/// Only sets the binding flag and sends no init message. Whoever calls this constructor is
		/// responsible for native initialization.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public CertificateView (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType () == typeof (CertificateView);
		}

		/// <summary>
		/// Wraps a native object pointer that already exists, without sending any init selector.
		/// The flag is still set so later messages pick the right path.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public CertificateView (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType () == typeof (CertificateView);
		}

		/// <summary>
		/// Sends saveTrustSettings with no arguments and returns nothing, so success or failure is
		/// not reported to the caller here.
		/// </summary>
		[Export ("saveTrustSettings")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void SaveTrustSettings ()
		{
			// The SuperHandle branch reaches the native superclass implementation. A managed
			// subclass that overrides this virtual method and calls base therefore reaches native
			// code without looping back into its own override. Every member below uses the same
			// branch.
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend (this.Handle, selSaveTrustSettingsHandle);
			} else {
				API.Messaging.void_objc_msgSendSuper (this.SuperHandle, selSaveTrustSettingsHandle);
			}
		}

		/// <summary>
		/// DetailsDisplayed, IsTrustDisplayed and IsEditable have no setters. This method and the
		/// next two are the only members here that send a write selector for displaying details,
		/// displaying trust and editing trust.
		/// </summary>
		[Export ("setDisplayDetails:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void SetDisplayDetails (bool displayed)
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_bool (this.Handle, selSetDisplayDetails_Handle, displayed);
			} else {
				API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDisplayDetails_Handle, displayed);
			}
		}

		[Export ("setDisplayTrust:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void SetDisplayTrust (bool displayed)
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_bool (this.Handle, selSetDisplayTrust_Handle, displayed);
			} else {
				API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDisplayTrust_Handle, displayed);
			}
		}

		/// <summary>
		/// The bool goes to setEditableTrust: unchanged. IsEditable reads through a different
		/// selector, isEditable.
		/// </summary>
		[Export ("setEditableTrust:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void SetEditableTrust (bool editable)
		{
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_bool (this.Handle, selSetEditableTrust_Handle, editable);
			} else {
				API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetEditableTrust_Handle, editable);
			}
		}

		/// <summary>
		/// The pointer passes through unchanged in both directions. No managed wrapper is created
		/// and no null check is made, so zero is sent or returned as it stands.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual IntPtr Certificate {
			[Export ("certificate")]
			get {
				// The getter and setter use separate selectors, certificate and setCertificate:,
				// so each accessor branches on IsDirectBinding on its own.
				if (IsDirectBinding) {
					return API.Messaging.IntPtr_objc_msgSend (this.Handle, selCertificateHandle);
				} else {
					return API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selCertificateHandle);
				}
			}
			[Export ("setCertificate:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetCertificate_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetCertificate_Handle, value);
				}
			}
		}

		/// <summary>
		/// A read/write pair over detailsDisclosed and setDetailsDisclosed:. Setting the property
		/// sends the bool directly, with no comparison to the current value.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool DetailsDisclosed {
			[Export ("detailsDisclosed")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selDetailsDisclosedHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selDetailsDisclosedHandle);
				}
			}
			[Export ("setDetailsDisclosed:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_bool (this.Handle, selSetDetailsDisclosed_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDetailsDisclosed_Handle, value);
				}
			}
		}

		/// <summary>
		/// Read-only. The matching write goes through SetDisplayDetails, whose selector name
		/// differs from this getter's.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool DetailsDisplayed {
			[Export ("detailsDisplayed")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selDetailsDisplayedHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selDetailsDisplayedHandle);
				}
			}
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool IsEditable {
			[Export ("isEditable")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selIsEditableHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsEditableHandle);
				}
			}
		}

		/// <summary>
		/// Read-only. The matching write goes through SetDisplayTrust, with the selector
		/// setDisplayTrust:.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool IsTrustDisplayed {
			[Export ("isTrustDisplayed")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selIsTrustDisplayedHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsTrustDisplayedHandle);
				}
			}
		}

		/// <summary>
		/// Like Certificate, this is a raw native pointer passed through without wrapping or
		/// checks. A caller that needs a managed object must wrap the returned value itself.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual IntPtr Policies {
			[Export ("policies")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.IntPtr_objc_msgSend (this.Handle, selPoliciesHandle);
				} else {
					return API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPoliciesHandle);
				}
			}
			[Export ("setPolicies:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetPolicies_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetPolicies_Handle, value);
				}
			}
		}

		/// <summary>
		/// A read/write pair over policiesDisclosed and setPoliciesDisclosed:, built the same way
		/// as DetailsDisclosed.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool PoliciesDisclosed {
			[Export ("policiesDisclosed")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selPoliciesDisclosedHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selPoliciesDisclosedHandle);
				}
			}
			[Export ("setPoliciesDisclosed:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_bool (this.Handle, selSetPoliciesDisclosed_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetPoliciesDisclosed_Handle, value);
				}
			}
		}
	}
}
