/*
 * An AppKit view registered under its class name for the import override confirmation dialog; both
 * constructors only hand the native handle or archive to Client.BaseView.
 */
using Foundation;
using System;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportOverrideConfirmationMessageView")]
	public class ImportOverrideConfirmationMessageView : Client.BaseView
	{
		public ImportOverrideConfirmationMessageView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public ImportOverrideConfirmationMessageView (NSCoder coder) : base (coder)
		{
		}

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
