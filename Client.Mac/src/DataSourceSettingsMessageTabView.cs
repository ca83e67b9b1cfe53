/*
 * An empty view class registered with Objective-C as DataSourceSettingsMessageTabView, so the nib
 * of that name can create it from a native handle or an archive.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsMessageTabView")]
    public partial class DataSourceSettingsMessageTabView : BaseView
    {
        #region Constructors

        public DataSourceSettingsMessageTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsMessageTabView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        #region Methods
        #endregion
    }
}
