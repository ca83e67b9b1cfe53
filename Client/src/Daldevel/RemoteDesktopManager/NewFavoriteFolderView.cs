/*
 * Content view registered with the Objective-C runtime so the nib can create it from a native
 * handle or by decoding.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("NewFavoriteFolderView")]
    public class NewFavoriteFolderView : BaseView
    {
        public NewFavoriteFolderView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NewFavoriteFolderView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
