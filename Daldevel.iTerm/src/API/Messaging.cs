/*
 * Declares P/Invoke bindings to the Objective-C runtime's objc_msgSend and objc_msgSendSuper, so
 * managed code can send messages to native objects. The same native symbol is imported under
 * several managed signatures, one per argument and return shape, because each message send must be
 * called with the exact types it carries. The Super variants are chosen by iTermViewController
 * instead of the plain ones when an instance's type is outside this assembly, and this_assembly is
 * the value that test compares against.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ObjCRuntime;

namespace API {

	internal class Messaging {
        /// <summary>
        /// Every import below resolves its entry point from this Objective-C runtime library.
        /// </summary>
        const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";

        // IntPtr_objc_msgSend
        [DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
        public static extern IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);

		// IntPtr_objc_msgSendSuper
		[DllImport(LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper(IntPtr receiever, IntPtr selector);

		// IntPtr_objc_msgSend_IntPtr
		[DllImport(LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr(IntPtr receiever, IntPtr selector, IntPtr arg1);

		// IntPtr_objc_msgSendSuper_IntPtr
		[DllImport(LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr(IntPtr receiever, IntPtr selector, IntPtr arg1);

		/// <summary>
		/// Three-pointer form used by the initWithOwner:andSettings:andBroadcastingDelegate:
		/// initializer, whose three arguments are passed in order.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

		// IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);


	    // void_objc_msgSend_IntPtr
		[DllImport(LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

		// void_objc_msgSendSuper_IntPtr
		[DllImport(LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

		// reference to the assembly we belong to, used to decide on direct bindings
		internal static Assembly this_assembly = typeof (Messaging).Assembly;
	}
}
