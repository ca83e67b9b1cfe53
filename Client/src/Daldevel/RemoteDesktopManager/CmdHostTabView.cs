/*
 * A native-backed view for the host tab of a command-line connection. Its constructors let the
 * runtime create it from a native handle or when it is unarchived from an interface file.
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

    [Register("CmdHostTabView")]
    public class CmdHostTabView : BaseView
    {
        public CmdHostTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CmdHostTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
