/*
 * Native-backed view class for the FTP application settings panel, created either from a native
 * handle or by decoding through an NSCoder.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Client;
	using CoreGraphics;
	using Foundation;

	[Register("FtpApplicationConnectionSettingsView")]
	public class FtpApplicationConnectionSettingsView : BaseView
	{
		public FtpApplicationConnectionSettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public FtpApplicationConnectionSettingsView(NSCoder coder) : base(coder) {}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
