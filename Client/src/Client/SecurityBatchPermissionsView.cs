/*
 * Cocoa view registered as SecurityBatchPermissionsView, offering only the native-handle and coder
 * constructors so it can be created from a nib; its behaviour comes from BaseView.
 */
#region

using System;
using AppKit;
using Foundation;

#endregion

namespace Client
{
    [Register ("SecurityBatchPermissionsView")]
    public class SecurityBatchPermissionsView : BaseView
    {
        #region Constructors

        public SecurityBatchPermissionsView (IntPtr handle)
        : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public SecurityBatchPermissionsView (NSCoder coder)
        : base (coder)
        {
        }
        #endregion
    }
}
