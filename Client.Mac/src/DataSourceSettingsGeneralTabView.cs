/*
 * Declares a registered native view class for the general tab of data source settings, created
 * from a native handle or decoded from an archive.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    [Foundation.Register("DataSourceSettingsGeneralTabView")]
    public class DataSourceSettingsGeneralTabView : Client.BaseView
    {
        public DataSourceSettingsGeneralTabView(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public DataSourceSettingsGeneralTabView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
}
