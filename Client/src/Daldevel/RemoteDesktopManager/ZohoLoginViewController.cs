/*
 * Login step that holds a Zoho password. The password sits in a key-value-observable property that
 * nib controls can bind to as "password". AwakeFromNib sets the header's icon and title.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ZohoLoginViewController : BaseViewController
	{
		public ZohoLoginViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ZohoLoginViewController (NSCoder coder) : base(coder)
		{
		}

		public ZohoLoginViewController () : base ("ZohoLoginViewController", NSBundle.MainBundle)
		{
		}

		#region Properties

		public new ZohoLoginView View
		{
			get { return (ZohoLoginView)base.View; }
		}

		[Export ("password")]
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				// The Will/DidChangeValue pair lets bound controls and other observers see changes
				// made in code.
				this.WillChangeValue ("password");
				_password = value;
				this.DidChangeValue ("password");
			}
		}

		#endregion

		#region Members

		private string _password;

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeader.Image = ImageResources.RibbonCredentialsLarge;
			hvHeader.Title = UIResources.FrmZohoLogin_WizardTitle;
		}
	}
}
