/*
 * Provides the view and controller for an advanced settings tab. The controller forwards a
 * connection type descriptor to `BaseSettingsViewController` and loads its layout from the
 * matching nib.
 */
using Client;
using System;
using AppKit;
using Core.Graphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PuttyAdvancedTabView")]
    public class PuttyAdvancedTabView : BaseView
    {
        public PuttyAdvancedTabView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public PuttyAdvancedTabView(NSCoder coder) : base(coder)
        {

        }
    }

    [Register("PuttyAdvancedTabViewController")]
    public class PuttyAdvancedTabViewController : BaseSettingsViewController
    {
        public PuttyAdvancedTabViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public PuttyAdvancedTabViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// The descriptor goes to the base settings controller together with this controller's nib
        /// name and the main bundle.
        /// </summary>
        public PuttyAdvancedTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PuttyAdvancedTabViewController", NSBundle.MainBundle)
        { }

        public new PuttyAdvancedTabView View => (PuttyAdvancedTabView)base.View;
    }
}
