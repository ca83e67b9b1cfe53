/*
 * Declares the S3 login view class, registered under its runtime name so a nib can create it from
 * a native handle or a coder; it adds no behavior of its own.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("S3LoginView")]
	public class S3LoginView: Client.BaseView
	{
        
        public S3LoginView (IntPtr handle) : base (handle)
        {
			
		}

        [Export("initWithCoder:")]
		public S3LoginView(NSCoder coder) : base(coder)
        {
		}

        void ReleaseDesignerOutlets()
        {
        }
    }
}
