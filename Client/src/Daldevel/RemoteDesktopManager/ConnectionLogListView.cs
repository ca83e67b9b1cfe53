/*
 * Registers a native view class named ConnectionLogListView that can be created from a handle or a
 * nib coder and adds nothing to BaseView.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogListView")]
    public class ConnectionLogListView : BaseView
    {
        public ConnectionLogListView(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionLogListView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Empty because the view declares no outlets.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
