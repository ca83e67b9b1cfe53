using System;
using AppKit;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardCredentialView : RDMBaseView
    {
		#region Constructors

		// Called when created from unmanaged code
		public DashboardCredentialView (IntPtr handle) : base (handle)
		{

		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DashboardCredentialView (NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
