using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaykCustomRemoteExecutionView")]
    public class WaykCustomRemoteExecutionView : BaseView
    {
        #region Constructors

        public WaykCustomRemoteExecutionView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WaykCustomRemoteExecutionView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        private void Dispose_UserCode()
        {
        }
    }
}
