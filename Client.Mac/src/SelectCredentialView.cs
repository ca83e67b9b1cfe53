/*
 * A Cocoa view registered as SelectCredentialView that adds nothing to Client.BaseView except the
 * two native constructors.
 */
using System.Windows;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectCredentialView")]
    public class SelectCredentialView : Client.BaseView
    {
        #region Ctor

        public SelectCredentialView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectCredentialView(NSCoder coder) : base(coder) { }

        #endregion Ctor

        /// <summary>
        /// The view has no outlets, so there is nothing to release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
