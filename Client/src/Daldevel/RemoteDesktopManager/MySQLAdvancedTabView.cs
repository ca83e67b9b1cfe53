/*
 * Registers a view class for Objective-C with no behavior of its own, only constructors passing
 * through to Client.BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("MySQLAdvancedTabView")]
    public class MySQLAdvancedTabView : Client.BaseView
    {
        #region Constructors

        public MySQLAdvancedTabView (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Exported so that archived interface files can create this view.
        /// </summary>
        [Export ("initWithCoder:")]
        public MySQLAdvancedTabView (NSCoder coder) : base (coder)
        {
        }
        #endregion
    }
}
