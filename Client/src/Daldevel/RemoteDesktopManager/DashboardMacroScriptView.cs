/*
 * Registers DashboardMacroScriptView as an AppKit view that adds nothing to RDMBaseView; it is
 * built from a native handle or decoded from a nib, with no frame constructor.
 */
using System;
using AppKit;
using Client.Controls;
using CoreGraphics;
using Foundation;
using static Daldevel.RemoteDesktopManager.ActionPanelViewController;


namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardMacroScriptView")]
    public class DashboardMacroScriptView : RDMBaseView
    {
        public DashboardMacroScriptView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardMacroScriptView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
