/*
 * Registers the Objective-C window class TrpPlayerWindow; both constructors only forward the
 * native handle or coder to BaseWindow.
 */
using System;
using AppKit;
using Foundation;

using Client;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Rde;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TrpPlayerWindow")]
    public class TrpPlayerWindow : BaseWindow
    {
        public TrpPlayerWindow(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TrpPlayerWindow(NSCoder coder) : base(coder)
        {
        }
    }
}
