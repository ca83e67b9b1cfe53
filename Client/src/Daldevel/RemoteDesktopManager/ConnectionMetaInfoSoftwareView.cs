using System;
using AppKit;
using CoreGraphics;
using Foundation;
namespace Daldevel.RemoteDesktopManager
{
	using Client;

	[Register ("ConnectionMetaInfoSoftwareView")]
	public class ConnectionMetaInfoSoftwareView : BaseView
	{
		#region Constructors
        
		// Called when created from unmanaged code
		public ConnectionMetaInfoSoftwareView(IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionMetaInfoSoftwareView(NSCoder coder) : base (coder)
		{
		}

		#endregion

		#region Override methods

		/// <summary>
		/// This view keeps no outlets or subscriptions of its own, so there is nothing to release
		/// here.
		/// </summary>
		void UnsubscribeAll()
		{
		}

		#endregion
	}
}
