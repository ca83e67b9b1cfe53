/*
 * Registered Cocoa view for the passphrase dialog's nib; both constructors only forward the native
 * handle or archive to the base view.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OnePasswordPassphraseView")]
	public class OnePasswordPassphraseView : BaseView
	{
		public OnePasswordPassphraseView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public OnePasswordPassphraseView (NSCoder coder) : base (coder)
		{
		}
		
	}

}
