/*
 * Runs a password-only login page: an empty view class plus a controller with a header, a secure
 * text field outlet and a Password property. AwakeFromNib fills the header title and image once
 * the nib's outlets are connected. ViewDidAppear then moves keyboard focus into the password
 * field. Password raises key-value notifications on every set, so anything bound to "password" in
 * the nib sees each change.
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
	[Register("UserLoginPasswordOnlyView")]
	public class UserLoginPasswordOnlyView : BaseView
	{
		#region Constructors

		public UserLoginPasswordOnlyView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public UserLoginPasswordOnlyView(NSCoder coder) : base (coder)
		{
		}
		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("UserLoginPasswordOnlyViewController")]
	public class UserLoginPasswordOnlyViewController : BaseViewController
	{

		#region Private Members
		private HeaderView _headerView;
		private NSSecureTextField txtPassword;
		/// <summary>
		/// Starts as an empty string, so reading Password before any assignment gives "" rather
		/// than null.
		/// </summary>
		private string _password = string.Empty;
		#endregion
		#region Constructors

		public UserLoginPasswordOnlyViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public UserLoginPasswordOnlyViewController (NSCoder coder) : base (coder)
		{
		}

		public UserLoginPasswordOnlyViewController () : base ("UserLoginPasswordOnlyViewController", NSBundle.MainBundle) {
		
		}
		#endregion

		//strongly typed view accessor
		public new UserLoginPasswordOnlyView View {
			get {
				return (UserLoginPasswordOnlyView)base.View;
			}
		}

		[Outlet]
		private HeaderView headerView
		{
			get { return this._headerView; }
			set { this._headerView = value; }
		}

		/// <summary>
		/// The nib connects an outlet named "txtPassword", which lands in the txtPassword field
		/// through this property.
		/// </summary>
		[Outlet("txtPassword")]
		private NSSecureTextField TextFieldPassword
		{
			get { return this.txtPassword; }
			set { this.txtPassword = value; }
		}

		/// <summary>
		/// Disposes and clears each connected outlet; the null checks skip outlets that were never
		/// connected or were already released.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (TextFieldPassword != null)
			{
				TextFieldPassword.Dispose();
				TextFieldPassword = null;
			}
		}


		[Export("password")]
		public string Password
		{
			get { return this._password; }
			// The setter is public, unlike some sibling pages, so callers and bindings can both
			// write the password; the notification key must match the Export name.
			set
			{
				WillChangeValue("password");
				this._password = value;
				DidChangeValue("password");
			}
		}


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Header values are set here rather than in a constructor because the outlet is only
			// connected once the nib has loaded.
			this.headerView.Title = Properties.UIResources.FrmUserLogin_WizardTitle;
			this.headerView.Image = Managers.ImageResources.RibbonCredentialsLarge;
		}

		public override void ViewDidAppear()
		{
			base.ViewDidAppear();

			// Puts keyboard focus in the password field so the user can type at once; this depends
			// on the view already being in its window when ViewDidAppear runs.
			this.TextFieldPassword.Window?.MakeFirstResponder(this.TextFieldPassword);
		}
	}

}
