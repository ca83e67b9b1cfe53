namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("QuickConnectView")]
	public partial class QuickConnectView : Client.BaseView
	{
		public QuickConnectView (System.IntPtr handle) : base (handle)
		{
		}
	[Foundation.Export("initWithCoder:")]
		public QuickConnectView (Foundation.NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}

	[Foundation.Register("QuickConnectViewController")]
	public partial class QuickConnectViewController : Client.BaseViewController
	{
		[Foundation.Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Foundation.Outlet]
		AppKit.NSTextField Username { get; set; }

		[Foundation.Outlet]
		AppKit.NSComboBox cmbHost { get; set; }

		[Foundation.Outlet]
		AppKit.NSPopUpButton pubConnecType { get; set; }

		[Foundation.Action("butBrowseClick:")]
		partial void butBrowseClick (Foundation.NSObject sender);

		public QuickConnectViewController(System.IntPtr handle) : base (handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public QuickConnectViewController(Foundation.NSCoder coder) : base (coder)
		{
		}

		public QuickConnectViewController() : base("QuickConnect", Foundation.NSBundle.MainBundle)
		{
		}

		void ReleaseDesignerOutlets ()
		{
			if (cmbHost != null)
			{
				cmbHost.Dispose ();
				cmbHost = null;
			}

			if (pubConnecType != null)
			{
				pubConnecType.Dispose ();
				pubConnecType = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (Username != null)
			{
				Username.Dispose ();
				Username = null;
			}
		}
	}
}
