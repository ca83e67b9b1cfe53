using System;

using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Base view for a connection editor; the Register name must match the XIB.
	/// </summary>
	[Register ("ConnectionView")]
	public class ConnectionView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ConnectionView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ConnectionView (NSCoder coder) : base (coder)
		{
		}		
		#endregion

		/// <summary>
		/// This view declares no outlets, so there is nothing to release.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
		}
	}
}
