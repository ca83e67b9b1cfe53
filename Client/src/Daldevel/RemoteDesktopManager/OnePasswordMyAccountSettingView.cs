/*
 * View class registered as OnePasswordMyAccountSettingView for its nib. It only passes the native
 * handle or archive coder through to Client.BaseView.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OnePasswordMyAccountSettingView")]
    public class OnePasswordMyAccountSettingView : Client.BaseView
    {
        public OnePasswordMyAccountSettingView(IntPtr handle)
            : base(handle)
        { }

        #region Constructors

        [Export("initWithCoder:")]
        public OnePasswordMyAccountSettingView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion Constructors


    }
}
