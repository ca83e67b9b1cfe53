/*
 * Declares the native view for SSH command-line connection settings, registered with the
 * Objective-C runtime and built by AppKit through the handle or archive constructor.
 */
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Foundation;

using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SSHCommandLineConnectionSettingsView")]
	public class SSHCommandLineConnectionSettingsView : BaseView
	{
		public SSHCommandLineConnectionSettingsView(System.IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SSHCommandLineConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
