/*
 * A native-backed view for the parameters tab of a command-line connection. Its two constructors
 * serve creation from a native handle and unarchiving from an interface file.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.CodeDom.Compiler;

    using AppKit;
    using Client;
    using Foundation;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;

    [Register("CmdPrametersTabView")]
    public class CmdPrametersTabView : BaseView
    {
        public CmdPrametersTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CmdPrametersTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
