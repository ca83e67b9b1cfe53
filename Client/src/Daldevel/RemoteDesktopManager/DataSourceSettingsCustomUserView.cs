/*
 * Declares the Objective-C-registered view class for the custom-user data source settings panel;
 * both constructors only pass the native handle or coder on to BaseView.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsCustomUserView")]
    public class DataSourceSettingsCustomUserView : BaseView
    {
        public DataSourceSettingsCustomUserView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsCustomUserView(NSCoder coder) : base(coder)
        {
        }
    }
}
