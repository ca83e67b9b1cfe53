using System;
using System.Linq;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Holds no state or behaviour of its own; the controller exposes it through its View property.
	/// </summary>
	[Register ("SecurityManagementLicensesTabView")]
	public class SecurityManagementLicensesTabView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SecurityManagementLicensesTabView (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SecurityManagementLicensesTabView (NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
