/*
 * Exposes a view to the Objective-C runtime, with constructors for wrapping a native handle or
 * loading from an archived interface.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionGeneralTabView")]
    public class RemoteDesktopConnectionGeneralTabView : Client.BaseView
    {
        public RemoteDesktopConnectionGeneralTabView (nint handle) : base (handle)
        {
        }

        /// <summary>
        /// Runs when the view is unarchived from a nib or storyboard.
        /// </summary>
        [Export ("initWithCoder:")]
        public RemoteDesktopConnectionGeneralTabView (NSCoder coder) : base (coder)
        {
        }

        private void ReleaseDesignerOutlets ()
        {
        }
    }
}
