/*
 * A Cocoa view that Interface Builder can create by name, built from a native handle or from a
 * coder, with no behavior of its own.
 */
using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OnePasswordCredentialSettingsView")]
	public class OnePasswordCredentialSettingsView : Client.BaseView
	{
		public OnePasswordCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public OnePasswordCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		void RemoveViewElements()
		{
		}
	}
}
