/*
 * The AppKit view behind the port generator dialog; its constructors only forward the native
 * handle or NSCoder archive to Client.BaseView.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PortGeneratorView")]
	public class PortGeneratorView : Client.BaseView
	{
		public PortGeneratorView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public PortGeneratorView (NSCoder coder) : base (coder)
		{
		}

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
