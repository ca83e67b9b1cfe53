/*
 * Security preferences view with no members of its own. It can be created from a native handle or
 * unarchived from a nib.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Security;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecurityPreferencesView")]
	public class SecurityPreferencesView : BaseView
	{
		public SecurityPreferencesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SecurityPreferencesView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
