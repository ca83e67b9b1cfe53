/*
 * Registers the IMAP tab view so the nib can create it; its outlet release method is empty.
 */
using System;
using AppKit;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
	
	[Register ("IMAPTabView")]
	public class IMAPTabView : Client.BaseView
	{
		public IMAPTabView (IntPtr handle) : base (handle) {}
		
		[Export ("initWithCoder:")]
		public IMAPTabView (NSCoder coder) : base (coder) {}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
