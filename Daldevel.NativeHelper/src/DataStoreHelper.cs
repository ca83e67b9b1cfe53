/*
 * Gives .NET access to the native class DataStoreHelper, whose one shown method maps an NSUuid to
 * a WKWebsiteDataStore by sending a class message. The constructors set the binding mode that
 * decides whether init goes to the object or to its superclass.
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
	[Register ("DataStoreHelper", true)]
	public class DataStoreHelper : NSObject {
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint class_ptr = Class.GetHandle ("DataStoreHelper");

		public override IntPtr ClassHandle { get { return class_ptr; } }
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly nint selDataStoreForIdentifier_ = Selector.GetHandle ("dataStoreForIdentifier:");

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public DataStoreHelper () : base (NSObjectFlag.Empty)
		{
			// Direct binding holds only when the runtime type is declared in the assembly that
			// Messaging.this_assembly refers to. Subclasses from other assemblies send init
			// through objc_msgSendSuper instead.
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;


			if (IsDirectBinding) {
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected DataStoreHelper (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal DataStoreHelper (IntPtr handle) : base (handle)
		{
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// A null identifier throws ArgumentNullException through GetNonNullHandle. The returned
		/// pointer is wrapped by Runtime.GetNSObject, which reuses any existing managed wrapper for
		/// the same handle.
		/// </summary>
		[Export ("dataStoreForIdentifier:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public static WKWebsiteDataStore dataStoreForIdentifier (NSUuid identifier)
		{
			NativeHandle arg0 = identifier.GetNonNullHandle (nameof(identifier));
			return Runtime.GetNSObject<WKWebsiteDataStore> (Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selDataStoreForIdentifier_, arg0))!;
		}
	}
}
