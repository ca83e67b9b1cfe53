/*
 * Registers an empty view class under this name so a nib can create it through either the handle
 * or the coder constructor.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SessionTypeSessionTypePreferencesView")]
    public class SessionTypeSessionTypePreferencesView : Client.BaseView
    {
        public SessionTypeSessionTypePreferencesView (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
		public SessionTypeSessionTypePreferencesView (NSCoder coder) : base (coder)
		{
		}
    }
}
