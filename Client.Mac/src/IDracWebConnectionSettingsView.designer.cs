using System;
using Foundation;
using AppKit;
using Client;
using System.CodeDom.Compiler;
using Client.Scaffolds;
using Client.General;
using Core.General;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IDracWebConnectionSettingsView")]
    public class IDracWebConnectionSettingsView : BaseView
    {
        public IDracWebConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IDracWebConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
