/*
 * Provides the view and controller for entering OneDrive credentials. The controller exposes
 * LiveID and Password as exported, key-value compliant properties so nib controls can bind to
 * them, and sets the header title and image once the nib has loaded.
 */
namespace Daldevel.RemoteDesktopManager
{
	#region Using Directives

	using System;
	using System.CodeDom.Compiler;
	using Client;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.RemoteDesktopManager.Services;
	using Foundation;
	using AppKit;

	#endregion
		
	[Register ("OneDriveLoginView")]
	public class OneDriveLoginView : BaseView
	{
		#region Constructors

		public OneDriveLoginView (IntPtr handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public OneDriveLoginView (NSCoder coder) : base (coder)
		{
			
		}

		
		#endregion
	}

	[Register ("OneDriveLoginViewController")]
	public class OneDriveLoginViewController: BaseViewController
	{
		#region Variables

		private string _liveID;

		private string _password;
		
		#endregion
		
		#region Constructors

		public OneDriveLoginViewController (IntPtr handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public OneDriveLoginViewController (NSCoder coder) : base (coder)
		{
			
		}
		
		public OneDriveLoginViewController () : base("OneDriveLoginView", NSBundle.MainBundle)
		{
		}
		
		#endregion
		
		#region Properties

		[Export("liveID")]
		public string LiveID
		{
			get { return _liveID; }
			set
			{
				// Wrapping the assignment in change notifications lets controls bound to liveID,
				// and likewise to password, update when the value is set from code.
				WillChangeValue("liveID");
				_liveID = value;
				DidChangeValue("liveID");
			}
		}
		
		[Export("password")]
		public string Password
		{
			get { return _password; }
			set
			{
				WillChangeValue("password");
				_password = value;
				DidChangeValue("password");
			}
		}
		
		public new OneDriveLoginView View
		{
			get { return (OneDriveLoginView)base.View; }
		}
		#endregion
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// hvHeaderView is a nib outlet, so it is only set once AwakeFromNib runs, after
			// base.AwakeFromNib.
			hvHeaderView.Title = BusinessResources.ConnectionType_SkyDrive;
			hvHeaderView.Image = ImageResources.SessionOneDriveLarge;
		}
		
		#region UI

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		/// <summary>
		/// Disposes the header view outlet and clears the reference so it is not used afterwards.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		#endregion
	}
}
