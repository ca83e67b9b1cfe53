/*
 * Empty view class registered for the Misc tab of the data source settings, so its nib can create
 * it by class name through either constructor.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsMiscTabView")]
    public class DataSourceSettingsMiscTabView : Client.BaseView
    {
        #region Constructors

        public DataSourceSettingsMiscTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsMiscTabView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion Constructors
    }
}
