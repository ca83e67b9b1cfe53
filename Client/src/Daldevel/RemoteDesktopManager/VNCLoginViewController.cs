/*
 * Drives a login prompt for VNC or ARD sessions, chosen by the isARD flag passed to the bool
 * constructor. Host, domain, user and password are key-value properties that notify bindings on
 * each set. When the view enters a window, focus goes to the user field only if the user may be
 * set and none is filled in; otherwise it goes to the password field.
 */
using System;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.ReturnValues;
using Daldevel.RemoteDesktopManager.ViewModel;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("VNCLoginViewController")]
	public class VNCLoginViewController : BasePasswordViewController
	{
		/// <summary>
		/// Both flags are set only by the bool constructor; the handle and coder constructors leave
		/// them false, which gives the VNC header and password-only focus.
		/// </summary>
		readonly bool allowSetUser;
		readonly bool isARD;

		private string domain;
		private string host;
		private string password;
		private string user;

		[Foundation.Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Foundation.Outlet]
		private AppKit.NSSecureTextField txtPassword { get; set; }

		[Foundation.Outlet]
		private AppKit.NSTextField txtUser { get; set; }

		/// <summary>
		/// Exported read-only with no change notification, since the value is fixed once the
		/// controller is constructed.
		/// </summary>
		[Foundation.Export("allowSetUser")]
		public bool AllowSetUser
		{
			get { return allowSetUser; }
		}

		[Foundation.Export("domain")]
		public string Domain
		{
			get { return domain; }
			// Each setter raises change notifications under its Export key so bound fields
			// refresh.
			set
			{
				WillChangeValue("domain");
				domain = value;
				DidChangeValue("domain");
			}
		}

		[Foundation.Export("host")]
		public string Host
		{
			get { return host; }
			set
			{
				WillChangeValue("host");
				host = value;
				DidChangeValue("host");
			}
		}

		[Foundation.Export("password")]
		public string Password
		{
			get { return password; }
			set
			{
				WillChangeValue("password");
				password = value;
				DidChangeValue("password");
			}
		}

		[Foundation.Export("user")]
		public string User
		{
			get { return user; }
			set
			{
				WillChangeValue("user");
				user = value;
				DidChangeValue("user");
			}
		}

		public VNCLoginViewController(IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public VNCLoginViewController(Foundation.NSCoder coder) : base(coder)
		{
		}

		public VNCLoginViewController(bool allowSetUser, bool isARD) : base("VNCLoginViewController")
		{
			this.allowSetUser = allowSetUser;
			this.isARD = isARD;
		}

		public VNCLoginView View
		{
			get { return (VNCLoginView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Title = this.isARD ? UIResources.FrmARDLogin_WizardTitle : UIResources.FrmVNCLogin_WizardTitle;
			
			hvHeaderView.Image = isARD ? ImageResources.SessionAppleRemoteDesktopLarge : ImageResources.SessionVNCLarge;

			// Runs each time the view moves to a window, so focus is chosen again from the current
			// User value.
			View.DidMoveToWindow += () => {
				if (AllowSetUser)
				{
					if (string.IsNullOrWhiteSpace(User))
	                    txtUser.BecomeFirstResponder();
				    else
                        txtPassword.BecomeFirstResponder();
				}else{
					txtPassword.BecomeFirstResponder();

				}
			};
		}

		/// <summary>
		/// Release all resources and memory used from the object
		/// </summary>
		private void UnglueOutlet()
		{
			if (txtPassword != null)
			{
				txtPassword.Dispose();
				txtPassword = null;
			}

			if (txtUser != null)
			{
				txtUser.Dispose();
				txtUser = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}
	}
}
