/*
 * Declares the native view class registered as PuttyConnectionSettingsView, with the handle and
 * NSCoder constructors used by the runtime and the nib loader, and no outlets to release.
 */
#region

using Client;

using Foundation;

using System;

#endregion

namespace Daldevel.RemoteDesktopManager
{
    [Register("PuttyConnectionSettingsView")]
    public class PuttyConnectionSettingsView : BaseView
    {
        public PuttyConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }



        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PuttyConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
