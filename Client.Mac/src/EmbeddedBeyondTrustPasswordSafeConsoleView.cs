/*
 * Managed wrapper for a view loaded from a nib; the handle constructor wraps an existing native
 * object and the coder constructor runs when the view is decoded from an archive.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedBeyondTrustPasswordSafeConsoleView")]
    public partial class EmbeddedBeyondTrustPasswordSafeConsoleView : BaseView
    {
        #region Constructors
        public EmbeddedBeyondTrustPasswordSafeConsoleView (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// Called when created from UnmanagedCode
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
		public EmbeddedBeyondTrustPasswordSafeConsoleView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
