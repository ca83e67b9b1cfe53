/*
 * Registers the view class for the S3 login screen; it adds no behavior to BaseView and only
 * passes handle and coder construction on.
 */
namespace Daldevel.RemoteDesktopManager
{

    using System;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Foundation;
    using CoreGraphics;

    [Register("S3LoginView")]
    public class S3LoginView : BaseView
    {
        #region Constructors

        public S3LoginView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public S3LoginView(NSCoder coder) : base(coder)
        {
        }

		void ReleaseDesignerOutlets()
		{
		}

        #endregion
    }
}
