using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under its C# class name for XIB lookup; it carries no logic and backs the tab bar
    /// preferences page.
    /// </summary>
    [Register(nameof(TabBarUserInterfacePreferencesView))]
    public class TabBarUserInterfacePreferencesView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public TabBarUserInterfacePreferencesView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public TabBarUserInterfacePreferencesView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
