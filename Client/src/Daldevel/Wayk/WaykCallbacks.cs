/*
 * Cdecl callback delegates that native code calls for authentication, close status and challenge
 * prompts, plus a marshalled surface description.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk
{
	/// <summary>
	/// Every output buffer pointer in these callbacks is paired with an int maximum length.
	/// Implementations should write no more than that limit into the buffer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool AuthenticateCallback(IntPtr context, IntPtr username, int maxUsername, IntPtr password, int maxPassword);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void CloseCallback(IntPtr context, int status);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool PfpAnswerChallengeCallback(IntPtr context, string question, IntPtr answer, int maxAnswer);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool PfpChallengeCallback(IntPtr context, IntPtr friendlyName, int maxFriendlyName, IntPtr friendlyText, int maxFriendlyText);

	/// <summary>
	/// No StructLayout attribute is given, so C# uses the default sequential layout for this
	/// struct. The rect array is marshalled inline as exactly four ushort values.
	/// </summary>
	public struct UnmanagedStruct
	{
		public ushort size;
		public ushort flags;
		public ushort surfaceId;
		public ushort orientation;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public ushort[] rect;
	}
}
