using System;
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The registered name must match the class name used in the nib, or the view cannot be
	/// instantiated from it.
	/// </summary>
	[RegisterAttribute("DownloadProgressView")]
    public class DownloadProgressView : BaseView
    {
        #region Constructors

        /// <summary>
        /// Called when created from unmanaged code
        /// </summary>
		public DownloadProgressView(IntPtr handle) : base(handle)
        {
        }
        /// <summary>
        /// Called when created directly from a XIB file
        /// </summary>
        [Export("initWithCoder:")]
        public DownloadProgressView(NSCoder coder) : base(coder)
        {
        }
        #endregion


		/// <summary>
		/// Empty because this view declares no outlets, so there is nothing to dispose when
		/// releasing.
		/// </summary>
		void ReleaseDesignerOutlets()
        {
        }
    }
}
