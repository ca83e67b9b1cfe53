/*
 * Content view registered with the Objective-C runtime so the folder-selection nib can instantiate
 * it from a handle or a coder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectFavoriteFolderView")]
    public class SelectFavoriteFolderView : BaseView
    {
        public SelectFavoriteFolderView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectFavoriteFolderView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
