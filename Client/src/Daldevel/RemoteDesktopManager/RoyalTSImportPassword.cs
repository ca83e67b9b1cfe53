/*
 * Runs a password page for an import dialog: an empty view class and a controller that fills a
 * header and ties the host's OK button to a Password property. AwakeFromNib sets the header image
 * and title from resources. If a dialog host is present, it renames the OK button. It then binds
 * the button's enabled state to "password" through an IsNotNullNorEmptyTransformer. Because the
 * Password setter raises key-value notifications, that binding is re-evaluated on each change.
 */
using System;
using RestSharp;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Utils;
using System.Security.Policy;
using Daldevel.Wayk.Net.macOS;
using System.Drawing;
using Daldevel.RemoteDesktopManager.Business.Settings.Wayk;
using Daldevel.Wayk.Graphics;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager.Classes;
using Daldevel.Wayk.Resource.Messages;
using Color = System.Drawing.Color;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RoyalTSImportPasswordView")]
	public class RoyalTSImportPasswordView : BaseView
	{
		#region Constructors

		public RoyalTSImportPasswordView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RoyalTSImportPasswordView(NSCoder coder) : base (coder)
		{
		}
		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("RoyalTSImportPasswordViewController")]
	public class RoyalTSImportPasswordViewController : BaseViewController
	{

		#region Private Members
		/// <summary>
		/// Backing field for the hvHeaderView outlet, which is assigned when the nib is loaded.
		/// </summary>
		private HeaderView _hvHeaderView;
		#endregion
		#region Constructors

		public RoyalTSImportPasswordViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RoyalTSImportPasswordViewController (NSCoder coder) : base (coder)
		{
		}

		public RoyalTSImportPasswordViewController () : base ("RoyalTSImportPasswordViewController", NSBundle.MainBundle) {
		
		}
		#endregion

		//strongly typed view accessor
		public new RoyalTSImportPasswordView View {
			get {
				return (RoyalTSImportPasswordView)base.View;
			}
		}

		[Outlet]
		private HeaderView hvHeaderView
		{
			get { return this._hvHeaderView; }
			set { this._hvHeaderView = value; }
		}

		/// <summary>
		/// The null check lets this run more than once without disposing the header twice.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		private string _password;
		[Export("password")]
		public string Password
		{
			get { return this._password; }
			// Only code inside this class can assign the password, while the getter stays public
			// for the "password" binding.
			private set
			{
				WillChangeValue("password");
				this._password = value;
				DidChangeValue("password");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Outlets are connected by the time AwakeFromNib runs, so hvHeaderView can be used
			// here.
			hvHeaderView.Image = Managers.ImageResources.RibbonRoyalTSLarge;
			hvHeaderView.Title = Properties.UIResources.FrmRoyalTSImportPassword_WizardTitle;

			// Without a dialog host there is no OK button, so the button title and binding are
			// skipped.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = Properties.UIResources.butOpen;

				// The button's "enabled" follows this controller's "password" key, passed through
				// the transformer in the options dictionary; the key must match the Export name on
				// Password.
				DialogHost.OKButton.Bind(
					"enabled".ToNSString(),
					this,
					"password",
					new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, new IsNotNullNorEmptyTransformer()));
			}
		}
	}
}
