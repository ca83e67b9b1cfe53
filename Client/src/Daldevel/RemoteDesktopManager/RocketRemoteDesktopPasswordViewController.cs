/*
 * Controller for a nib-based password prompt that exposes the text typed into txtPassword through
 * Password. The engine constructor loads the RocketRemoteDesktopPasswordView nib from the main
 * bundle; the other two constructors are for the native runtime.
 */
using AppKit;

using Foundation;

using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RocketRemoteDesktopPasswordViewController")]
    public class RocketRemoteDesktopPasswordViewController : Client.BaseViewController
    {
        [Outlet]
        private NSTextField txtPassword { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (txtPassword != null)
            {
                txtPassword.Dispose();
                txtPassword = null;
            }
        }

        public RocketRemoteDesktopPasswordViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RocketRemoteDesktopPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        public RocketRemoteDesktopPasswordViewController(Managers.ConnectionEngine engine) : base(engine, "RocketRemoteDesktopPasswordView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Reads the field at call time, so the view must already be loaded for the outlet to be
        /// set.
        /// </summary>
        public string Password => txtPassword.StringValue;

        public new RocketRemoteDesktopPasswordView View => (RocketRemoteDesktopPasswordView)base.View;
    }
}
