/*
 * Native view for the send-message dialog, registered under its class name so a nib can create it
 * by handle or decoder.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SendMessageView")]
	public class SendMessageView : BaseView
	{
		public SendMessageView(IntPtr handle)
			: base(handle)
		{

		}

		[Export("initWithCoder:")]
		public SendMessageView(NSCoder coder)
			: base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
