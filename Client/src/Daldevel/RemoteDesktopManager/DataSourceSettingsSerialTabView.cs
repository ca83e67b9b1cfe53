using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsSerialTabView")]
    public partial class DataSourceSettingsSerialTabView : Client.BaseView
    {
        /// <summary>
        /// Native wrap constructor; leave it free of setup.
        /// </summary>
        public DataSourceSettingsSerialTabView(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <exclude />
        [Export("initWithCoder:")]
        public DataSourceSettingsSerialTabView(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }
    }
}
