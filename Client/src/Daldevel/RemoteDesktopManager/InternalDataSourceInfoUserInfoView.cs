/*
 * An empty view subclass that native code and interface archives can create by its registered
 * name.
 */
using System;

using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("InternalDataSourceInfoUserInfoView")]
    public class InternalDataSourceInfoUserInfoView : Client.BaseView
    {
        /// <summary>
        /// Wraps an existing native object from its handle rather than creating a new one.
        /// </summary>
        public InternalDataSourceInfoUserInfoView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public InternalDataSourceInfoUserInfoView (NSCoder coder) : base (coder)
        {
        }
    }
}
