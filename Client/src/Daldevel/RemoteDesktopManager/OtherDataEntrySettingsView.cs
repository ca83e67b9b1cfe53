using System;

using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Settings view with no designer outlets; only the registration and the constructors used by
    /// native and XIB loading are defined.
    /// </summary>
    [Register("OtherDataEntrySettingsView")]
    public class OtherDataEntrySettingsView : BaseView
    {
        #region Constructors
        // Called when created from unmanaged code
        public OtherDataEntrySettingsView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public OtherDataEntrySettingsView(NSCoder coder) : base(coder)
        {
        }
        #endregion

        /// <summary>
        /// Nothing to release, as this view declares no outlets.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
