/*
 * Declares a view type registered with the Objective-C runtime under its own name; its
 * native-handle and coder constructors only pass through to BaseView, and it adds no behaviour.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DoorCodeDataEntrySettingsView")]
    public class DoorCodeDataEntrySettingsView : BaseView
    {
        #region Constructors

        public DoorCodeDataEntrySettingsView(IntPtr handle) : base(handle)
        {
        }


        [Export("initWithCoder:")]
        public DoorCodeDataEntrySettingsView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
