/*
 * Registers the role-information view under the Objective-C name RoleInfoView so a nib can create
 * it; both constructors only pass the native handle or decoder to Client.BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Client.Extensions;
using Foundation;
using Client.Core;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RoleInfoView")]
    public class RoleInfoView : Client.BaseView
    {
        #region Constructors

        public RoleInfoView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RoleInfoView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
