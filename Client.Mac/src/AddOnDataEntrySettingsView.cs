/*
 * Declares a registered native view class for add-on data entry settings, created from a native
 * handle or decoded from an archive.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    [Foundation.Register("AddOnDataEntrySettingsView")]
    public class AddOnDataEntrySettingsView : Client.BaseView
    {
        public AddOnDataEntrySettingsView(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public AddOnDataEntrySettingsView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
}
