using System;
using System.Runtime.InteropServices;
using CoreGraphics;

namespace Daldevel.Messaging
{
	/// <summary>
	/// Each extern binds objc_msgSend or objc_msgSendSuper under a name that spells its C signature:
	/// return type, then the types of the arguments after receiver and selector.
	/// </summary>
	public class Messaging
	{
		const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";
		internal static System.Reflection.Assembly this_assembly = typeof(Messaging).Assembly;

		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend_stret")]
		public static extern void CGRect_objc_msgSend_stret(out CGRect retval, IntPtr receiver, IntPtr selector);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend(IntPtr receiver, IntPtr selector);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr_int_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern bool bool_objc_msgSend(IntPtr receiver, IntPtr selector);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern bool bool_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend(IntPtr receiver, IntPtr selector);
	}
}
