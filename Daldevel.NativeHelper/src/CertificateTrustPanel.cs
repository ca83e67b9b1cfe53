using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;
using CoreFoundation;
using API;
#nullable enable
namespace Daldevel.NativeHelper {
	/// <summary>
	/// Binds the Objective-C class "CertificateTrustPanel", the panel that shows a server certificate the system
	/// doesn't trust and asks whether to go on; written from its callers (the VNC view's certificate check), in the
	/// form of ChooseIdentityPanel beside it.
	/// </summary>
	[Register ("CertificateTrustPanel", true)]
	public class CertificateTrustPanel : NSObject
	{
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selRunModalForTrust_Message_ = Selector.GetHandle ("runModalForTrust:message:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSetAlternateButtonTitle_ = Selector.GetHandle ("setAlternateButtonTitle:");
		[BindingImpl(BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selSharedCertificateTrustPanel = Selector.GetHandle ("sharedCertificateTrustPanel");

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint class_ptr = Class.GetHandle ("CertificateTrustPanel");

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public CertificateTrustPanel (IntPtr handle) : base (handle)
		{
			IsDirectBinding = true;
		}

		/// <summary>
		/// Blocks until the user dismisses the panel and returns the native result code unchanged (1 to go on).
		/// </summary>
		[Export ("runModalForTrust:message:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual int RunModal (IntPtr trust, string message)
		{
			if (message is null)
				ThrowHelper.ThrowArgumentNullException (nameof (message));
			var native_message = CFString.CreateNative (message);
			int ret = Messaging.int_objc_msgSend_IntPtr_IntPtr (this.Handle, selRunModalForTrust_Message_, trust, native_message);
			CFString.ReleaseNative (native_message);
			return ret;
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string? AlternateButtonTitle {
			[Export ("setAlternateButtonTitle:")]
			set {
				if (value is null)
					ThrowHelper.ThrowArgumentNullException(nameof (value));
				var nativevalue = CFString.CreateNative (value);
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetAlternateButtonTitle_, nativevalue);
				CFString.ReleaseNative (nativevalue);
			}
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static public CertificateTrustPanel? SharedCertificateTrustPanel {
			[Export ("sharedCertificateTrustPanel")]
			get {
				return Runtime.GetNSObject<CertificateTrustPanel> (Messaging.IntPtr_objc_msgSend (class_ptr, selSharedCertificateTrustPanel));
			}
		}
	}
}
