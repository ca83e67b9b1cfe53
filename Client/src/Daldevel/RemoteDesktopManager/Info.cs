/*
 * An empty view subclass made available to the Objective-C runtime under a registered name.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SQLServerDataSourceInfoView")]
    public class SQLServerDataSourceInfoView : Client.BaseView
    {
        public SQLServerDataSourceInfoView (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Called when the view is unarchived from an interface file.
        /// </summary>
        [Export ("initWithCoder:")]
        public SQLServerDataSourceInfoView (NSCoder coder) : base (coder)
        {
        }
    }
}
