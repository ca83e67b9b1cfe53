using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public partial class AzureBlobStorageConnectionSettingsView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public AzureBlobStorageConnectionSettingsView(IntPtr handle) : base(handle) { }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public AzureBlobStorageConnectionSettingsView(NSCoder coder) : base(coder) { }

        #endregion
    }
}
