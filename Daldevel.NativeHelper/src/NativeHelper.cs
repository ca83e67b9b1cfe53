using System;
using CoreFoundation;
using Foundation;
using ObjCRuntime;
using API;
#nullable enable
namespace Daldevel.NativeHelper {
	/// <summary>
	/// Binds this managed type to the existing Objective-C class "NativeHelper"; its members are
	/// class messages, sent to the class handle.
	/// </summary>
	[Register ("NativeHelper", true)]
	public class NativeHelper : NSObject
	{
		static readonly nint class_ptr = Class.GetHandle ("NativeHelper");
		static readonly nint selThrowNativeException = Selector.GetHandle ("throwNativeException");
		static readonly nint selGetServerHostFromMountedVolume_ = Selector.GetHandle ("getServerHostFromMountedVolume:");
		static readonly nint selSyntaxHighlightScript_ErrorInfo_ = Selector.GetHandle ("syntaxHighlightScript:errorInfo:");

		protected NativeHelper (IntPtr handle) : base (handle)
		{
		}

		[Export ("throwNativeException")]
		public static void ThrowNativeException ()
		{
			Messaging.void_objc_msgSend (class_ptr, selThrowNativeException);
		}

		[Export ("getServerHostFromMountedVolume:")]
		public static string? GetServerHostFromMountedVolume (string path)
		{
			var nspath = CFString.CreateNative (path);
			var ret = CFString.FromHandle (Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selGetServerHostFromMountedVolume_, nspath));
			CFString.ReleaseNative (nspath);
			return ret;
		}

		/// <summary>
		/// errorInfo is set when the script does not compile, and the result is then null.
		/// </summary>
		[Export ("syntaxHighlightScript:errorInfo:")]
		public static NSAttributedString? SyntaxHighlightScript (string source, ref NSDictionary? errorInfo)
		{
			var nssource = CFString.CreateNative (source);
			IntPtr errorHandle = IntPtr.Zero;
			var ret = Runtime.GetNSObject<NSAttributedString> (Messaging.IntPtr_objc_msgSend_IntPtr_ref_IntPtr (class_ptr, selSyntaxHighlightScript_ErrorInfo_, nssource, ref errorHandle));
			CFString.ReleaseNative (nssource);
			errorInfo = Runtime.GetNSObject<NSDictionary> (errorHandle);
			return ret;
		}
	}
}
