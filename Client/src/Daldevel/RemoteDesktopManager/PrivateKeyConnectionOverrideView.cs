/*
 * Designer-backed native view for the private key override controller, with only runtime
 * constructors.
 */
using System;
using CrossUI.iOS.Dialog;
using CrossUI.macOS.Dialog;
using CrossUI.macOS.Dialog.Elements;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PrivateKeyConnectionOverrideView")]
    public class PrivateKeyConnectionOverrideView : Client.BaseView
    {
        public PrivateKeyConnectionOverrideView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PrivateKeyConnectionOverrideView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Nothing to release; the outlet lives on the controller.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
