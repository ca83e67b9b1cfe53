/*
 * Registers a BaseView subclass under the Objective-C name ConnectionGroupView, with the handle
 * and NSCoder constructors the runtime uses to create it; it has no outlets to release.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Messaging;

namespace Daldevel.RemoteDesktopManager
{
    #region ConnectionGroupView

    [Register("ConnectionGroupView")]
    public class ConnectionGroupView : Client.BaseView
    {
        public ConnectionGroupView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionGroupView (NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion
    
}
