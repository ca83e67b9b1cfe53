/*
 * Registers a view class with the Objective-C runtime and defines the two constructors that native
 * code uses to create instances.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SshTerminalTunnelConnectionSettingsView")]
	public class SshTerminalTunnelConnectionSettingsView : BaseView
	{
		/// <summary>
		/// Wraps an existing native object from its handle.
		/// </summary>
		public SshTerminalTunnelConnectionSettingsView (nint handle) : base (handle)
		{
		}
		/// <summary>
		/// Called when the view is decoded from an archived interface file.
		/// </summary>
		[Export ("initWithCoder:")]
		public SshTerminalTunnelConnectionSettingsView (NSCoder coder) : base (coder)
		{
		}
	}
}
