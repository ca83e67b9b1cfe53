/*
 * Native-backed view registered with the Objective-C runtime as ImportItemsView; it adds nothing
 * beyond its base view and the two constructors Cocoa needs to create it.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager {

    [Register("ImportItemsView")]
    public class ImportItemsView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public ImportItemsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportItemsView(NSCoder coder) : base(coder)
        {
        }
        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
