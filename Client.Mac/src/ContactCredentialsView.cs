/*
 * Native-backed view registered for the contact credentials nib, with the two constructors the
 * Objective-C runtime uses.
 */
using System;

using Foundation;
using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("ContactCredentialsView")]
	public partial class ContactCredentialsView : BaseView
	{
		public ContactCredentialsView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ContactCredentialsView(NSCoder coder) : base(coder)
		{
		}
	}
}
