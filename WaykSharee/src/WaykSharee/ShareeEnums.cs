/*
 * The sharee lifecycle states, a flags set of mouse buttons, and the authentication type codes.
 */
using System;

namespace WaykSharee
{
	public enum ShareeState
	{
		Initial,
		Initializing,
		Initialized,
		Connecting,
		Connected,
		Starting,
		Started,
		Stopping,
		Stopped,
		Disconnecting,
		Disconnected,
		Uninitializing,
		Uninitialized,
		InitializationFailed,
		ConnectionFailed,
		StartFailed,
		StopFailed,
		DisconnectionFailed,
		UninitializationFailed,
	}

	/// <summary>
	/// Flags lets buttons combine: Left | Right gives 3.
	/// </summary>
	[Flags]
	public enum MouseButtons
	{
		None = 0,
		Left = 1,
		Right = 2,
		Middle = 4,
	}

	public enum WaykAuthType
	{
		None = 0x00000000,
		Pfp = 0x00000001,
		Srp = 0x00000002,
		Ntlm = 0x00000003,
		Srd = 0x00000008,
	};
}
