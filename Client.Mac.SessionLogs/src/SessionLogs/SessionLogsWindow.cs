/*
 * Exposes SessionLogsWindow to the Objective-C runtime; both constructors pass their argument
 * straight to the base class.
 */
using System;
using Foundation;

namespace SessionLogs
{
	[Register("SessionLogsWindow")]
	public sealed class SessionLogsWindow : NativeBackedObject
	{
		public SessionLogsWindow(IntPtr parameter) : base(parameter)
		{
		}
		
		/// <summary>
		/// Invoked by the native runtime when the window is unarchived from a coder.
		/// </summary>
		[Export("initWithCoder:")]
		public SessionLogsWindow(NSCoder code) : base(code)
		{
		}
	}
}
