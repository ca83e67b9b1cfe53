/*
 * Registers the user-roles view as UserInfoRolesView for nib loading; both constructors only hand
 * the native handle or decoder on to Client.BaseView.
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
    [Register("UserInfoRolesView")]
    public class UserInfoRolesView : Client.BaseView
    {
        #region Constructors

        public UserInfoRolesView(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public UserInfoRolesView(NSCoder coder) : base(coder)
        {
            
        }
        #endregion

    }
}
