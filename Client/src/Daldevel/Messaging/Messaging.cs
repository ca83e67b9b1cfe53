using System;
using System.Runtime.InteropServices;
using CoreGraphics;

namespace Daldevel.Messaging
{
	/// <summary>
	/// objc_msgSend and objc_msgSendSuper under one fixed C signature each, for the messages the
	/// front end sends that its bindings don't wrap. A selector must be sent through the variant
	/// whose argument and return types match its native declaration.
	/// </summary>
	public static class Messaging
	{
		internal const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";

		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend(IntPtr receiver, IntPtr selector);

		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);

		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_IntPtr_int_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3);

		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

		/// <summary>
		/// BOOL is one byte.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		[return: MarshalAs(UnmanagedType.I1)]
		public extern static bool bool_objc_msgSend_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		[return: MarshalAs(UnmanagedType.I1)]
		public extern static bool bool_objc_msgSendSuper_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		[return: MarshalAs(UnmanagedType.I1)]
		public extern static bool bool_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

		/// <summary>
		/// A struct returned in memory comes back through the stret entry point.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend_stret")]
		public extern static void CGRect_objc_msgSend_stret(out CGRect retval, IntPtr receiver, IntPtr selector);
	}
}
