/*
 * Registers a Cocoa view class under this name so nib loading can create it, either from a native
 * handle or through initWithCoder:. It adds nothing beyond BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaykCustomRemoteExecutionCellView")]
    public class WaykCustomRemoteExecutionCellView : BaseView
    {
        #region Constructors

        public WaykCustomRemoteExecutionCellView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WaykCustomRemoteExecutionCellView(NSCoder coder) : base(coder)
        {
        }

        #endregion


        private void Dispose_UserCode()
        {

        }
    }
}
