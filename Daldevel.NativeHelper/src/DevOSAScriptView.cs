#nullable enable
using System;
using System.ComponentModel;
using CoreFoundation;
using Foundation;
using ObjCRuntime;

#pragma warning disable CA1707

namespace Daldevel.NativeHelper
{
	/// <summary>
	/// Wraps the existing Objective-C class DevOSAScriptView, the native library's AppleScript
	/// editor view (an OSAKit script view, itself a text view); no new native class is registered.
	/// Only the script view's own members are bound here; the text view members come from the base.
	/// </summary>
	[Register ("DevOSAScriptView", true)]
	public class DevOSAScriptView : AppKit.NSTextView {

		static readonly nint selSourceHandle = Selector.GetHandle ("source");

		static readonly nint selSetSource_Handle = Selector.GetHandle ("setSource:");

		static readonly nint selUsesScriptAssistantHandle = Selector.GetHandle ("usesScriptAssistant");

		static readonly nint selSetUsesScriptAssistant_Handle = Selector.GetHandle ("setUsesScriptAssistant:");

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint class_ptr = Class.GetHandle ("DevOSAScriptView");

		/// <summary>
		/// The designated initializer used when the view is loaded from a nib.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[DesignatedInitializer]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public DevOSAScriptView (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			}
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected DevOSAScriptView (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native object that already exists (the nib's view); no init message is sent.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public DevOSAScriptView (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// The script's source text as the editor holds it.
		/// </summary>
		public virtual string? Source {
			[Export ("source")]
			get {
				if (IsDirectBinding)
					return CFString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selSourceHandle));
				return CFString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selSourceHandle));
			}
			[Export ("setSource:")]
			set {
				var nsvalue = CFString.CreateNative (value);
				if (IsDirectBinding)
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetSource_Handle, nsvalue);
				else
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetSource_Handle, nsvalue);
				CFString.ReleaseNative (nsvalue);
			}
		}

		/// <summary>
		/// Whether the script assistant offers completions while typing.
		/// </summary>
		public virtual bool UsesScriptAssistant {
			[Export ("usesScriptAssistant")]
			get {
				if (IsDirectBinding)
					return API.Messaging.bool_objc_msgSend (this.Handle, selUsesScriptAssistantHandle);
				return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selUsesScriptAssistantHandle);
			}
			[Export ("setUsesScriptAssistant:")]
			set {
				if (IsDirectBinding)
					API.Messaging.void_objc_msgSend_bool (this.Handle, selSetUsesScriptAssistant_Handle, value);
				else
					API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetUsesScriptAssistant_Handle, value);
			}
		}
	}
}
