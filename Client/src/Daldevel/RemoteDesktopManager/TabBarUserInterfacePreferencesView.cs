/*
 * Registers the Objective-C view class for the tab bar preferences pane; its constructors only
 * forward the native handle or coder to BaseView.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TabBarUserInterfacePreferencesView")]
    public class TabBarUserInterfacePreferencesView : BaseView
    {
        public TabBarUserInterfacePreferencesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TabBarUserInterfacePreferencesView(NSCoder coder) : base(coder)
        {
        }
    }
}
