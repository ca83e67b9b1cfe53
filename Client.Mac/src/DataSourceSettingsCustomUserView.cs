using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under its C# class name for XIB lookup; it carries no logic and backs the custom
    /// user password settings view.
    /// </summary>
    [Register(nameof(DataSourceSettingsCustomUserView))]
    public class DataSourceSettingsCustomUserView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public DataSourceSettingsCustomUserView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DataSourceSettingsCustomUserView(NSCoder coder) : base(coder)
        {
        }
    }

    #endregion
}
