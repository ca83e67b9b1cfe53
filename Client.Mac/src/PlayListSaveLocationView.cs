/*
 * Native view for the playlist save location screen, registered by name for nib creation; it adds
 * nothing beyond its base view's behavior.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Client;
    using CoreGraphics;
    using Foundation;
    using System;

    [Register("PlayListSaveLocationView")]
    public class PlayListSaveLocationView : BaseView
    {
        public PlayListSaveLocationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PlayListSaveLocationView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
