/*
 * Declares an empty view for template connection settings, exposing only the handle and coder
 * constructors the Objective-C runtime uses to create it.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TemplateConnectionSettingsView")]
    public class TemplateConnectionSettingsView : BaseView
    {
        public TemplateConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TemplateConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
