/*
 * A Mac view registered under the Objective-C name "ConnectionListView" so that nib files can
 * instantiate it. It adds only the two native constructors to Client.BaseView and has no outlets
 * to release.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionListView")]
    public class ConnectionListView : Client.BaseView
    {
        #region Constructor

        public ConnectionListView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionListView (NSCoder coder) : base(coder)
        {
        }

        #endregion

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
