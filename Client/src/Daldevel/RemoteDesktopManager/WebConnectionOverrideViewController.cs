/*
 * Supplies the override settings view for web browser connections. The attribute ties it to
 * WebBrowserConnectionTypeDescriptor, the parameterless constructor loads the
 * "WebConnectionOverrideView" nib through BaseOverrideController, and View gives typed access to
 * that view.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

#region Controller

namespace Daldevel.RemoteDesktopManager
{
	[Register("WebConnectionOverrideViewController")]
    [OverrideSettingsViewForTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor))]
    public class WebConnectionOverrideViewController : BaseOverrideController
    {
        public WebConnectionOverrideViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public WebConnectionOverrideViewController(NSCoder coder) : base(coder) { }

        public WebConnectionOverrideViewController() : base("WebConnectionOverrideView") { }

        // shortcut for getting at the view with proper type
        public WebConnectionOverrideView View
        {
            get
            {
                return (WebConnectionOverrideView)base.View;
            }
        }

    }
}

#endregion
