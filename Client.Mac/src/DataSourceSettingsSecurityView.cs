/*
 * Registers DataSourceSettingsSecurityView under that Objective-C name so archives can create it;
 * it adds only the two native constructors to Client.BaseView.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsSecurityView")]
    public class DataSourceSettingsSecurityView : Client.BaseView
    {
        #region Constructors

        public DataSourceSettingsSecurityView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsSecurityView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
