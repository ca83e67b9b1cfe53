/*
 * Declares typed entry points into the Objective-C runtime's message dispatch functions, so
 * managed code can call methods on native objects by selector. Each external method binds through
 * DllImport to objc_msgSend or objc_msgSendSuper in the runtime library, and gives that one native
 * function a fixed C# signature of return type and argument types. Callers pick the declaration
 * whose types match the target method, pass the receiver and a selector handle, and get back the
 * raw result. The class keeps no state beyond the library path and an assembly reference, so the
 * calls need no set-up or order.
 */
using System;
using System.Runtime.InteropServices;

namespace API
{
	/// <summary>
	/// Every declaration follows one naming pattern: the return type, then the native entry point,
	/// then the argument types after the selector, in order. For example,
	/// void_objc_msgSend_IntPtr_int sends a pointer and then an int, and discards any result. The
	/// dispatch functions do not know a method's signature. The declared C# types alone decide
	/// which registers and stack slots the marshaller fills and which register the result is read
	/// from, so the chosen overload must match the target method exactly.
	/// </summary>
	internal class Messaging
	{
		/// <summary>
		/// Absolute path of the Objective-C runtime dynamic library on macOS. Every import names
		/// it, so the library is resolved once, on the first call to any of them, and that first
		/// call throws DllNotFoundException if the library cannot be loaded.
		/// </summary>
		const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";
		/// <summary>
		/// Set once during type initialization to the assembly that defines Messaging. It is static
		/// and not readonly, so code in the same assembly can reassign it.
		/// </summary>
		internal static System.Reflection.Assembly this_assembly = typeof (Messaging).Assembly;
		/// <summary>
		/// Plain send with no arguments beyond receiver and selector, returning a pointer. The
		/// runtime treats a message to a receiver of IntPtr.Zero as a no-op and returns zero, so a
		/// zero result alone does not show that the method ran.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);
		/// <summary>
		/// The Super variants share their neighbour's signature but call objc_msgSendSuper. Its
		/// first argument is read as a pointer to an objc_super record, which holds the receiver
		/// and the class where method lookup starts; it is not an object pointer. The caller must
		/// build that record in unmanaged or pinned memory and keep it alive for the whole call.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);
		/// <summary>
		/// The IntPtr arguments are passed as raw machine-word values. They neither keep a managed
		/// object alive nor pin it, so whatever they point to must stay valid until the call
		/// returns.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		/// <summary>
		/// Many signatures from here on end in a ref IntPtr. The marshaller passes the address of
		/// the caller's IntPtr variable, and anything the native method stores through that address
		/// is in the variable after return. The address is valid only during the call, so native
		/// code must not keep it. Initialize the variable first, because a by-reference argument
		/// can be read as well as written.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern uint UInt32_objc_msgSend_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern uint UInt32_objc_msgSendSuper_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		/// <summary>
		/// Same call, but the result is read as 64 bits. Using the 32-bit form above for a method
		/// that returns 64 bits keeps only the low half: a native result of 0x100000002 arrives
		/// here whole, but as 2 through the UInt32 variant.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern ulong UInt64_objc_msgSend_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern ulong UInt64_objc_msgSendSuper_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		/// <summary>
		/// Value arguments come before the ref pointer in the order the name lists them. Swapping
		/// the uint and the address would hand the method a number as a pointer and a pointer as a
		/// truncated number.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, uint arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, uint arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_UInt64_ref_IntPtr (IntPtr receiver, IntPtr selector, ulong arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt64_ref_IntPtr (IntPtr receiver, IntPtr selector, ulong arg1, ref IntPtr arg2);
		/// <summary>
		/// Pointer result with a by-reference pointer argument, for methods that return an object
		/// and also write through the passed address.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, ref IntPtr arg2);
		/// <summary>
		/// bool returns and arguments carry no MarshalAs attribute, so they follow the default
		/// P/Invoke rule for bool. That rule marshals a bool as a 4-byte integer, and any nonzero
		/// value read back counts as true.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern bool bool_objc_msgSend_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern bool bool_objc_msgSendSuper_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		/// <summary>
		/// A bool value argument is placed before the by-reference pointer; false goes as 0 and
		/// true as a nonzero value under the same default bool marshalling.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_bool_ref_IntPtr (IntPtr receiver, IntPtr selector, bool arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_bool_ref_IntPtr (IntPtr receiver, IntPtr selector, bool arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		/// <summary>
		/// A ushort argument is an unsigned 16-bit value in the range 0 to 65535, passed ahead of
		/// the by-reference pointer.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_UInt16_ref_IntPtr (IntPtr receiver, IntPtr selector, ushort arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt16_ref_IntPtr (IntPtr receiver, IntPtr selector, ushort arg1, ref IntPtr arg2);
		/// <summary>
		/// Two ushort values in the listed order, then the by-reference pointer.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_UInt16_UInt16_ref_IntPtr (IntPtr receiver, IntPtr selector, ushort arg1, ushort arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt16_UInt16_ref_IntPtr (IntPtr receiver, IntPtr selector, ushort arg1, ushort arg2, ref IntPtr arg3);
		/// <summary>
		/// An int argument with a bool result, read under the default bool marshalling.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern bool bool_objc_msgSend_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern bool bool_objc_msgSendSuper_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		/// <summary>
		/// Mixed value arguments, int then bool, followed by the by-reference pointer, with an int
		/// result.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_int_bool_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, bool arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_int_bool_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, bool arg2, ref IntPtr arg3);
		/// <summary>
		/// A single int argument with an int result. The Super twin below again needs an objc_super
		/// address as its receiver.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		/// <summary>
		/// Two ints, then the by-reference pointer. The order must match the method's parameters,
		/// because both ints travel in interchangeable registers.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, ref IntPtr arg3);
		/// <summary>
		/// An unsigned 32-bit result with an int argument. Use the UInt64 form further down when
		/// the method returns 64 bits.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern uint UInt32_objc_msgSend_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern uint UInt32_objc_msgSendSuper_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		/// <summary>
		/// int then uint. Both are 4 bytes, so the declared signedness only changes how C# sees a
		/// value, not what bits are sent.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_int_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, uint arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_int_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, uint arg2, ref IntPtr arg3);
		/// <summary>
		/// A 64-bit unsigned result with one int argument and a by-reference pointer.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern ulong UInt64_objc_msgSend_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern ulong UInt64_objc_msgSendSuper_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		/// <summary>
		/// A 64-bit unsigned argument after an int. The ulong takes a full register or 8-byte slot.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_int_UInt64_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ulong arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_int_UInt64_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ulong arg2, ref IntPtr arg3);
		/// <summary>
		/// A pointer result with an int argument, for methods that take an index or count and
		/// return an object.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		/// <summary>
		/// An int and a pointer value, then the by-reference pointer, with an int result.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_int_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_int_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2, ref IntPtr arg3);
		/// <summary>
		/// Three pointer arguments before the ref pointer make six native arguments once receiver
		/// and selector are counted. That still fits the six integer argument registers of x86-64
		/// and the eight of arm64.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, ref IntPtr arg4);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, ref IntPtr arg4);
		/// <summary>
		/// An int result from a method whose only argument is the by-reference pointer.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_ref_IntPtr (IntPtr receiver, IntPtr selector, ref IntPtr arg1);
		/// <summary>
		/// An int value argument, then the by-reference pointer, with no result read.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, ref IntPtr arg2);
		/// <summary>
		/// Two pointer values, then the by-reference pointer, with the result discarded.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, ref IntPtr arg3);
		/// <summary>
		/// A pointer value, then an int, then the by-reference pointer.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr_int_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_int_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, ref IntPtr arg3);
		/// <summary>
		/// int then uint before the by-reference pointer, with no result read.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, uint arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, uint arg2, ref IntPtr arg3);
		/// <summary>
		/// Three ints and the by-reference pointer make six native arguments, all still in
		/// registers on both architectures.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, ref IntPtr arg4);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, ref IntPtr arg4);
		/// <summary>
		/// C# char is a UTF-16 code unit. No CharSet is given, so its native width comes from the
		/// DllImport character-set defaults.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_Char_ref_IntPtr (IntPtr receiver, IntPtr selector, char arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_Char_ref_IntPtr (IntPtr receiver, IntPtr selector, char arg1, ref IntPtr arg2);
		/// <summary>
		/// The declarations from here on have no by-reference argument. They cover call shapes
		/// whose arguments are all passed by value.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		/// <summary>
		/// An int result with no arguments, read from the low 32 bits of the return register.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		/// <summary>
		/// One int argument, with the result discarded.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1);
		/// <summary>
		/// A bool result with no arguments, under the default 4-byte bool marshalling.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern bool bool_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		/// <summary>
		/// One bool argument, with the result discarded.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1);
		/// <summary>
		/// An unsigned 32-bit result with no arguments.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern uint UInt32_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern uint UInt32_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		/// <summary>
		/// One uint argument, with the result discarded.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);
		/// <summary>
		/// Two pointer arguments in order, with no result read.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);
		/// <summary>
		/// Neither arguments nor a result. Use it when only the method's side effect matters; the
		/// return register is left unread.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		/// <summary>
		/// A pointer result from a method that takes one int.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1);
		/// <summary>
		/// A pointer then an int, with the result discarded.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2);
		/// <summary>
		/// int then uint, passed by value.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_UInt32 (IntPtr receiver, IntPtr selector, int arg1, uint arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_UInt32 (IntPtr receiver, IntPtr selector, int arg1, uint arg2);
		/// <summary>
		/// Three ints, five native arguments in all, held in registers.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3);
		/// <summary>
		/// A single char argument with the same character-set marshalling as the by-reference char
		/// form above.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_Char (IntPtr receiver, IntPtr selector, char arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_Char (IntPtr receiver, IntPtr selector, char arg1);
		/// <summary>
		/// Three pointers plus the by-reference pointer, returning a pointer. This is the widest
		/// IntPtr-returning shape here.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, ref IntPtr arg4);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, ref IntPtr arg4);
		/// <summary>
		/// Four ints plus the by-reference pointer make seven native arguments. On x86-64 the
		/// seventh goes on the stack; on arm64 all seven fit in registers.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_int_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4, ref IntPtr arg5);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_int_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4, ref IntPtr arg5);
		/// <summary>
		/// Two ints, then the by-reference pointer, with no result read.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, ref IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, int arg1, int arg2, ref IntPtr arg3);
		/// <summary>
		/// The same argument shape as the void form above, but it reads a bool result under the
		/// default bool marshalling.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern bool bool_objc_msgSend_IntPtr_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, ref IntPtr arg4);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern bool bool_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, ref IntPtr arg4);
		/// <summary>
		/// Pointer, pointer, int, uint, then the by-reference pointer: seven native arguments with
		/// an int result.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_IntPtr_IntPtr_int_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, int arg3, uint arg4, ref IntPtr arg5);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_IntPtr_IntPtr_int_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, int arg3, uint arg4, ref IntPtr arg5);
		/// <summary>
		/// Eleven native arguments once receiver and selector are counted. x86-64 passes six in
		/// registers and five on the stack; arm64 passes eight in registers and three on the stack.
		/// Stack layout follows the declared types, so the long must stay 8 bytes and each int 4
		/// bytes, or every later argument shifts.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_UInt32_Int64_int_int_int_int_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, uint arg1, long arg2, int arg3, int arg4, int arg5, int arg6, int arg7, int arg8, ref IntPtr arg9);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt32_Int64_int_int_int_int_int_int_ref_IntPtr (IntPtr receiver, IntPtr selector, uint arg1, long arg2, int arg3, int arg4, int arg5, int arg6, int arg7, int arg8, ref IntPtr arg9);
		/// <summary>
		/// A signed 64-bit result from a method taking a uint and the by-reference pointer.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern long Int64_objc_msgSend_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, uint arg1, ref IntPtr arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern long Int64_objc_msgSendSuper_UInt32_ref_IntPtr (IntPtr receiver, IntPtr selector, uint arg1, ref IntPtr arg2);
		/// <summary>
		/// Three pointer arguments, five native arguments in all, returning a pointer.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);
		/// <summary>
		/// Four ints, six native arguments, still all in registers on both architectures.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4);
		/// <summary>
		/// Two ints by value, with the result discarded.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2);
		/// <summary>
		/// Three pointers with a bool result under the default bool marshalling.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern bool bool_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern bool bool_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);
		/// <summary>
		/// Pointer, pointer, int, uint by value: six native arguments, with an int result.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend_IntPtr_IntPtr_int_UInt32 (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, int arg3, uint arg4);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern int int_objc_msgSendSuper_IntPtr_IntPtr_int_UInt32 (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, int arg3, uint arg4);
		/// <summary>
		/// The eight-value shape without the by-reference pointer: ten native arguments. Four go on
		/// the stack on x86-64 and two on arm64, laid out by their declared widths.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_UInt32_Int64_int_int_int_int_int_int (IntPtr receiver, IntPtr selector, uint arg1, long arg2, int arg3, int arg4, int arg5, int arg6, int arg7, int arg8);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt32_Int64_int_int_int_int_int_int (IntPtr receiver, IntPtr selector, uint arg1, long arg2, int arg3, int arg4, int arg5, int arg6, int arg7, int arg8);
		/// <summary>
		/// A signed 64-bit result. If the method returns an unsigned 64-bit value, values of 2^63
		/// or more appear negative: 0x8000000000000000 arrives as -9223372036854775808.
		/// </summary>
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern long Int64_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);
		[DllImport(LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public static extern long Int64_objc_msgSendSuper_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);
	}
}
