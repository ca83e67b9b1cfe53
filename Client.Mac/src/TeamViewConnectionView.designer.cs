namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("TeamViewConnectionView")]
	public partial class TeamViewConnectionView : Client.BaseView
	{
		public TeamViewConnectionView (System.IntPtr handle) : base (handle)
		{
		}
		[Foundation.Export("initWithCoder:")]
		public TeamViewConnectionView (Foundation.NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}

	[Foundation.Register("TeamViewConnectionViewController")]
	public partial class TeamViewConnectionViewController : Daldevel.RemoteDesktopManager.BaseSettingsViewController
	{
		[Foundation.Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Foundation.Outlet]
		AppKit.NSTextField tfId { get; set; }

		[Foundation.Outlet]
		AppKit.NSMatrix mConnectionTypes { get; set; }

		public TeamViewConnectionViewController(System.IntPtr handle) : base (handle)
		{
		}
		[Foundation.Export("initWithCoder:")]
		public TeamViewConnectionViewController(Foundation.NSCoder coder) : base (coder)
		{
		}
		
		public TeamViewConnectionViewController(Business.IConnectionTypeDescriptor descriptor) : base(descriptor, "TeamViewConnectionView", Foundation.NSBundle.MainBundle)
		{
		}

		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (tfId != null)
			{
				tfId.Dispose ();
				tfId = null;
			}

			if (mConnectionTypes != null)
			{
				mConnectionTypes.Dispose ();
				mConnectionTypes = null;
			}
		}
	}
}
