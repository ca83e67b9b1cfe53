/*
 * Native view for the password box pass-phrase prompt, registered with the Objective-C runtime so
 * the nib can create it. It has no outlets to release.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordBoxPassPhraseView")]
	public class PasswordBoxPassPhraseView :  BaseView
	{
		public PasswordBoxPassPhraseView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PasswordBoxPassPhraseView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
