/*
 * A view subclass registered for the Objective-C runtime that adds nothing beyond its base view's
 * constructors.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SQLiteDataSourceInfoView")]
    public class SQLiteDataSourceInfoView : Client.BaseView
    {
        public SQLiteDataSourceInfoView (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Needed so the view can load from an archived interface file.
        /// </summary>
        [Export ("initWithCoder:")]
        public SQLiteDataSourceInfoView (NSCoder coder) : base (coder)
        {
        }
    }
}
