/*
 * Declares cdecl P/Invoke entry points into the native DaldevelRec library. Rec_Initialize returns
 * a context handle, which Rec_Encode takes for each frame region and Rec_Uninitialize takes once
 * recording ends.
 */
using System;
using System.Runtime.InteropServices;

namespace Client
{
	public static class NativeRec
	{
		const string DllName = "DaldevelRec";

		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DaldevelRec_Encode")]
		public static extern int Rec_Encode(nint context, nint srcData, ushort x, ushort y, ushort w, ushort h, uint frameTime);

		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DaldevelRec_Initialize")]
		public static extern nint Rec_Initialize(string outputFilename, int recorderType, ushort width, ushort height, uint frameRate);

		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DaldevelRec_Uninitialize")]
		public static extern void Rec_Uninitialize(nint context);

	}
}
