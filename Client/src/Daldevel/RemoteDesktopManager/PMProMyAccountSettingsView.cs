using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PMProMyAccountSettingsView")]
	public partial class PMProMyAccountSettingsView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public PMProMyAccountSettingsView(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PMProMyAccountSettingsView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		/// <summary>
		/// No outlets to release in this view.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
		}
	}
}
