/*
 * Registers an empty view class under this name so a nib can create it through either the handle
 * or the coder constructor.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ContextMenuUserInterfacePreferencesView")]
    public class ContextMenuUserInterfacePreferencesView : Client.BaseView
    {
        public ContextMenuUserInterfacePreferencesView (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
		public ContextMenuUserInterfacePreferencesView (NSCoder coder) : base (coder)
		{
		}
    }
}
