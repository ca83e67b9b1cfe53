/*
 * Declares P/Invoke entry points into the Objective-C runtime's objc_msgSend and
 * objc_msgSendSuper, one for each argument and return shape, and uses them to bind the Objective-C
 * class SUAppcast to managed code. Every SUAppcast member picks its entry by IsDirectBinding.
 * Instances whose type comes from this binding assembly use a plain send to Handle. Any other
 * instance uses a super send to SuperHandle, so the call reaches the native superclass
 * implementation rather than a managed override. Selectors are resolved once into static fields
 * and reused on every call. Native arguments built for a call are released right after the send
 * returns.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Foundation;
using ObjCRuntime;

#nullable enable

namespace API {
	/// <summary>
	/// Every extern here binds one of the same two C symbols under a different managed signature.
	/// The prefix names the return type and the suffix names the argument types. A caller must pick
	/// the overload whose shape matches the selector's native signature, because the runtime
	/// function is called exactly as declared.
	/// </summary>
	internal static class Messaging {
		/// <summary>
		/// Absolute path of the Objective-C runtime library, shared by every DllImport in this
		/// class.
		/// </summary>
		internal const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";

		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		/// <summary>
		/// The bool argument is marshalled as a single byte (I1) instead of the default four-byte
		/// Win32 BOOL, so it lines up with a one-byte native parameter.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, [MarshalAs (UnmanagedType.I1)] bool arg2, IntPtr arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_bool_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, [MarshalAs (UnmanagedType.I1)] bool arg2, IntPtr arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static ulong UInt64_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static ulong UInt64_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		/// <summary>
		/// The return value is read back as a single byte for the same reason as the bool
		/// arguments.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		[return: MarshalAs (UnmanagedType.I1)]
		public extern static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		[return: MarshalAs (UnmanagedType.I1)]
		public extern static bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static double Double_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static double Double_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_Double (IntPtr receiver, IntPtr selector, double arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_Double (IntPtr receiver, IntPtr selector, double arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		/// <summary>
		/// Compared with GetType().Assembly in every SUAppcast constructor to decide
		/// IsDirectBinding.
		/// </summary>
		internal static Assembly this_assembly = typeof (Messaging).Assembly;
	}
} /* class Messaging */
namespace Daldevel.Sparkle {
	/// <summary>
	/// Maps this managed type onto the Objective-C class named SUAppcast.
	/// </summary>
	[Register ("SUAppcast", true)]
	public class SUAppcast : NSObject {

		/// <summary>
		/// The base constructor is given NSObjectFlag.Empty and does not send init itself. This
		/// constructor sends init and hands the returned pointer to InitializeHandle, since an
		/// Objective-C init may return a different object than its receiver.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public SUAppcast () : base (NSObjectFlag.Empty)
		{
			// Set before the branch; types from this binding assembly take the objc_msgSend path,
			// while managed subclasses from other assemblies take the SuperHandle branch.
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;

			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Sends no init; it only records IsDirectBinding.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUAppcast (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps an existing native object handle without sending any message.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUAppcast (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// Resolved once, when the type's static fields are initialized, so each call skips the
		/// name lookup.
		/// </summary>
		static readonly IntPtr selFetchAppcastFromURL_InBackground_CompletionBlock_Handle = Selector.GetHandle ("fetchAppcastFromURL:inBackground:completionBlock:");
		[Export ("fetchAppcastFromURL:inBackground:completionBlock:")]
		public virtual unsafe void FetchAppcastFromURL (NSUrl url, bool inBackground, [BlockProxy (typeof (ObjCRuntime.Trampolines.NIDNSFetchAppcastCompleted))] NSFetchAppcastCompleted completionHandler)
		{
			// GetNonNullHandle throws for a null url, so both required arguments are checked
			// before any block is set up.
			IntPtr native_url = url.GetNonNullHandle (nameof (url));
			if (completionHandler is null)
				ObjCRuntime.ThrowHelper.ThrowArgumentNullException(nameof (completionHandler));
			// The block literal is a local struct and lives only in this method's frame.
			// SetupBlockUnsafe pairs the static trampoline handler with the managed delegate,
			// which is what native code invokes.
			BlockLiteral block_handler;
			block_handler = new BlockLiteral ();
			block_handler.SetupBlockUnsafe (ObjCRuntime.Trampolines.SDNSFetchAppcastCompleted.Handler, completionHandler);

			if (IsDirectBinding) {
				// The address of the stack block is passed as the third argument, and it stays
				// valid only until this method returns.
				API.Messaging.void_objc_msgSend_IntPtr_bool_IntPtr (this.Handle, selFetchAppcastFromURL_InBackground_CompletionBlock_Handle, native_url, inBackground, (IntPtr) (&block_handler));
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr_bool_IntPtr (this.SuperHandle, selFetchAppcastFromURL_InBackground_CompletionBlock_Handle, native_url, inBackground, (IntPtr) (&block_handler));
			}
			// Runs after the send returns. Native code that keeps the block beyond the call must
			// copy it, following the usual Objective-C block rule.
			block_handler.CleanupBlock ();
		}

		static readonly IntPtr selItemsHandle = Selector.GetHandle ("items");
		/// <summary>
		/// NSArray.ArrayFromHandle turns the returned NSArray handle into a managed array of
		/// SUAppcastItem wrappers.
		/// </summary>
		public virtual SUAppcastItem []? Items {
			[Export ("items")]
			get {
				SUAppcastItem []? ret;
				if (IsDirectBinding) {
					ret = NSArray.ArrayFromHandle<SUAppcastItem> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selItemsHandle));
				} else {
					ret = NSArray.ArrayFromHandle<SUAppcastItem> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selItemsHandle));
				}
				return ret;
			}
		}

		static readonly IntPtr selSetUserAgentString_Handle = Selector.GetHandle ("setUserAgentString:");
		static readonly IntPtr selUserAgentStringHandle = Selector.GetHandle ("userAgentString");
		public virtual string UserAgentString {
			[Export ("userAgentString")]
			get {
				if (IsDirectBinding) {
					// The trailing ! only silences the nullable warning; nothing checks the value
					// at runtime.
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selUserAgentStringHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selUserAgentStringHandle))!;
				}
			}
			[Export ("setUserAgentString:")]
			set {
				// Unlike SUAppcastItem.FileURL, this setter rejects null instead of sending nil.
				if (value is null)
					ObjCRuntime.ThrowHelper.ThrowArgumentNullException(nameof (value));
				// CreateNative builds a native string owned by this setter. ReleaseNative balances
				// it after the send, so the receiver has to retain or copy the string to keep it.
				IntPtr arg1 = NSString.CreateNative (value);
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetUserAgentString_Handle, arg1);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetUserAgentString_Handle, arg1);
				}
				NSString.ReleaseNative (arg1);
			}
		}

		/// <summary>
		/// Native class handle, looked up by the name SUAppcast.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("SUAppcast");
	} /* class SUAppcast */
}
