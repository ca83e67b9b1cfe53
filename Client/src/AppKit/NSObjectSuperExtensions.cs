using System;
using System.Runtime.InteropServices;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	/// <summary>
	/// Sends a message to the superclass's implementation of an object, for setters whose
	/// managed base property can't take the value (a null object value).
	/// </summary>
	public static class NSObjectSuperExtensions
	{
		[DllImport("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSendSuper")]
		static extern void void_objc_msgSendSuper_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

		/// <summary>
		/// Sends selector with one object argument (null is passed as nil) to the superclass.
		/// </summary>
		public static void PerformSelectorSuper(this NSObject target, Selector selector, NSObject argument)
		{
			void_objc_msgSendSuper_IntPtr(target.SuperHandle, selector.Handle, argument?.Handle ?? IntPtr.Zero);
		}
	}
}
