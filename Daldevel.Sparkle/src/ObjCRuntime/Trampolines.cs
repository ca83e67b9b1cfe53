using System;
using System.Runtime.InteropServices;
using Foundation;
using Daldevel.Sparkle;

namespace ObjCRuntime {
	/// <summary>
	/// The block trampolines of this binding: a native block calls Handler, which finds the managed
	/// delegate the block was set up with and invokes it.
	/// </summary>
	static class Trampolines {
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		internal delegate void DNSFetchAppcastCompleted (IntPtr block, IntPtr error);

		static internal class SDNSFetchAppcastCompleted {
			static internal readonly DNSFetchAppcastCompleted Handler = Invoke;

			static unsafe void Invoke (IntPtr block, IntPtr error)
			{
				var del = (NSFetchAppcastCompleted) ((BlockLiteral *) block)->Target;
				del?.Invoke (Runtime.GetNSObject<NSError> (error));
			}
		}

		/// <summary>
		/// Names the native invoker of NSFetchAppcastCompleted for the BlockProxy attribute.
		/// </summary>
		internal sealed class NIDNSFetchAppcastCompleted {
		}
	}
}
