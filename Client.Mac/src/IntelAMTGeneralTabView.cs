/*
 * Native view for the general Intel AMT tab, registered under its class name for nib loading; both
 * constructors only pass through to BaseView.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTGeneralTabView")]
    public class IntelAMTGeneralTabView : BaseView
    {
        public IntelAMTGeneralTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTGeneralTabView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
