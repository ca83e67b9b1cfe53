/*
 * Nib-backed root view of the SFTP connection settings pane; it provides only the native-handle
 * and coder constructors.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SftpConnectionSettingsView")]
    public class SftpConnectionSettingsView : Client.BaseView
	{
		public SftpConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SftpConnectionSettingsView(NSCoder coder)
		   : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
