using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Plain view for the offline password dialog; it has no outlets of its own to release.
	/// </summary>
	[Register ("OfflinePasswordView")]
    /// <summary>
    /// Represents the view for enabling offline mode.
    /// </summary>
	public class OfflinePasswordView : Client.BaseView
	{
        #region Constructors

        // Called when created from unmanaged code
        public OfflinePasswordView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public OfflinePasswordView (NSCoder coder) : base (coder)
		{
		}
		
		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
