/*
 * Objective-C-registered view for the password policy tab, created from a native handle or nib
 * coder and adding nothing to its base view.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsPasswordPolicyTabView")]
    public class DataSourceSettingsPasswordPolicyTabView : BaseView
    {
        public DataSourceSettingsPasswordPolicyTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsPasswordPolicyTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
