/*
 * Exposes CoreFoundation C functions and one number-type constant as static P/Invoke members, so
 * managed code can read CFNumber and CFSet contents and release CoreFoundation objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteConnections
{
	public class CoreFoundation
	{
		public static readonly int kCFNumberSInt32Type = 3;

		[DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFNumberGetValue")]
		public static extern byte CFNumberGetValue (IntPtr number, int type, out int val);

		[DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRelease")]
		public static extern int CFRelease (IntPtr obj);

		[DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFSetGetCount")]
		public static extern int CFSetGetCount (IntPtr setRef);

		/// <summary>
		/// The values buffer must have room for CFSetGetCount pointers, because the function writes
		/// one pointer for each element of the set into it.
		/// </summary>
		[DllImport ("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFSetGetValues")]
		public static extern int CFSetGetValues (IntPtr setRef, IntPtr values);
	}
}
