/*
 * Registers the custom-variables tab's view class with the Objective-C runtime so a nib can create
 * it; it adds no behaviour to Client.BaseView.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsCustomVariablesTabView")]
    public class DataSourceSettingsCustomVariablesTabView : Client.BaseView
    {
        public DataSourceSettingsCustomVariablesTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsCustomVariablesTabView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
