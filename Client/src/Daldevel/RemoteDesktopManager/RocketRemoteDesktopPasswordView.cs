/*
 * Registered AppKit view for the password prompt, created from a native handle or decoded from a
 * nib; it has no outlets, so ReleaseDesignerOutlets has nothing to release.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RocketRemoteDesktopPasswordView")]
    public class RocketRemoteDesktopPasswordView : Client.BaseView
    {
        public RocketRemoteDesktopPasswordView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RocketRemoteDesktopPasswordView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
