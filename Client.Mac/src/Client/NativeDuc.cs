using System;
using System.Runtime.InteropServices;

namespace Client
{
	/// <summary>
	/// Recording bindings. The C# names differ from the exported DaldevelRec_* symbols, so each
	/// EntryPoint must match the library.
	/// </summary>
	public static class NativeDuc
	{
		private const string LIBRARY_NAME = "DaldevelDuc";

		/// <summary>
		/// The returned handle is what Encode and Uninitialize take.
		/// </summary>
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DaldevelRec_Initialize")]
		public static extern IntPtr Duc_Initialize(string outputFilename, int recorderType, ushort width, ushort height, uint frameRate);

		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DaldevelRec_Uninitialize")]
		public static extern void Duc_Uninitialize(IntPtr context);

		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DaldevelRec_Encode")]
		public static extern int Duc_Encode(IntPtr context, IntPtr srcData, ushort x, ushort y, ushort w, ushort h, uint frameTime);
	}
}
