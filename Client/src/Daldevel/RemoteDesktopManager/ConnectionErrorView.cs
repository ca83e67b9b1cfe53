using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Plain view with no outlets of its own to release.
	/// </summary>
	[Register ("ConnectionErrorView")]
	public class ConnectionErrorView : Client.BaseView
	{
        #region Constructors

        // Called when created from unmanaged code
        public ConnectionErrorView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ConnectionErrorView (NSCoder coder) : base (coder)
		{
		}
		
		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
