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
    [Register("ILOWebConnectionSettingsView")]
    public class ILOWebConnectionSettingsView : BaseView
    {
        public ILOWebConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ILOWebConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
