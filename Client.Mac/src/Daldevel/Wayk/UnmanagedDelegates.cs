/*
 * Cdecl delegate types that native code calls through function pointers, so a delegate handed out
 * must stay referenced while native code may still call it.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool AuthenticateCallback(IntPtr context, IntPtr username, int maxUsername, IntPtr password, int maxPassword);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool PfpChallengeCallback(IntPtr context, IntPtr friendlyName, int maxFriendlyName, IntPtr friendlyText, int maxFriendlyText);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void CloseCallback(IntPtr context, int status);

	/// <summary>
	/// The question arrives already marshalled as a string, while the answer goes into a buffer
	/// limited by maxAnswer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool PfpAnswerChallengeCallback(IntPtr context, string question, IntPtr answer, int maxAnswer);
}
