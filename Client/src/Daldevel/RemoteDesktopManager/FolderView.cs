/*
 * An AppKit view, registered under the name FolderView, that shows a folder label. Its Text
 * property gives access to the labelFolder outlet, and the view can be created from a native
 * handle, unarchived from a nib, or constructed directly.
 */
using AppKit;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FolderView")]
    public partial class FolderView : NSView
    {
        public FolderView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public FolderView(NSCoder coder) : base(coder)
        {

        }

        public FolderView()
        {
            Text = new NSTextField();
            Text = labelFolder;
        }

        /// <summary>
        /// The getter returns the labelFolder outlet itself, so it is null until nib loading has
        /// connected that outlet.
        /// </summary>
        public NSTextField Text
        {
            get
            {
                return labelFolder;
            }
            set
            {
                
            }
        }
 
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            Text = labelFolder;
        }
    }
}
