/*
 * Declares an otherwise empty BaseView subclass registered as TransferToRepositoryView, with only
 * the handle and NSCoder constructors needed to create it from a native handle or an archived nib.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Path = System.IO.Path;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TransferToRepositoryView")]
    public class TransferToRepositoryView : BaseView
    {
        public TransferToRepositoryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TransferToRepositoryView(NSCoder coder) : base(coder)
        {
        }
    }
}
