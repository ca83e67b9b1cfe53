/*
 * Runs the dialog that asks for the password of an SQLite data source. It loads the
 * "SQLiteLoginView" nib and binds its password field to Password. It also retitles the host's OK
 * button to Open. Initialize starts Password as an empty string, and the binding fills it as the
 * user types.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Components;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SQLiteLoginViewController")]
	public class SQLiteLoginViewController : BasePasswordViewController
	{
		#region Constructors
		
		public SQLiteLoginViewController (nint handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public SQLiteLoginViewController (NSCoder coder) : base (coder) { }

		public SQLiteLoginViewController() : base("SQLiteLoginView")
		{
		}
		#endregion
		
		#region Properties

		[Export ("password")]
		public string Password { get; set; }
		
		public new SQLiteLoginView View { get { return (SQLiteLoginView)base.View; } }

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmSQLitePassword_WizardTitle;
			headerView.Image = ImageResources.DataSourceSQLiteLarge;

			pvPassword.ShowOptionButton = false;
			pvPassword.ShowToggleButton = false;
			// Uses NSNumber 1 as the true value for the continuous-update option, so every
			// keystroke updates Password.
			pvPassword.TextField.Bind("value".ToNSString(), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// The host may not exist yet when the nib awakes; in that case the OK button keeps its
			// default title.
			if (DialogHost != null)
				DialogHost.OKButton.Title = UIResources.butOpen;
		}

		protected override void Initialize()
		{
			base.Initialize();

			Password = string.Empty;
		}

		#endregion

		#region Outlets

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}

		#endregion
	}
}
