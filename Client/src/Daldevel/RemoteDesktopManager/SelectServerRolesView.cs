using System;
using AppKit;
using CoreGraphics;
using Foundation;
namespace Daldevel.RemoteDesktopManager
{
	using Client;

	[Register("SelectServerRolesView")]
	public partial class SelectServerRolesView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SelectServerRolesView(IntPtr handle)
			: base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SelectServerRolesView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		#region Override methods

		/// <summary>
		/// This view keeps no outlets or subscriptions of its own, so there is nothing to release.
		/// </summary>
		void UnsubscribeAll()
		{
		}

		#endregion
	}
}
