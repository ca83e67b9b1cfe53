/*
 * Supplies the native view class for the PMPro entry selection nib. Its constructors only forward
 * the native handle or coder to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectPMProEntryView")]
    public class SelectPMProEntryView : BaseView
    {
        public SelectPMProEntryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPMProEntryView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
