/*
 * Drives a login dialog whose state lives in KVO-exported properties that AppKit bindings read and
 * write. AwakeFromNib wires the password field, an extra Go Offline button and the host's OK
 * button to those properties, then picks the header image and title. IsOfflinePrompt and
 * UnlockMode are read once there, so callers must set them before the view loads. The Go Offline
 * button closes the host with Abort rather than OK.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMSLoginViewController")]
	public class RDMSLoginViewController : BasePasswordViewController
	{
		[Outlet]
		HeaderView hvHeaderView
		{
			get;
			set;
		}

		/// <summary>
		/// Created in code rather than in the nib; it is configured in AwakeFromNib and handed to
		/// the host through AdditionalDialogControls.
		/// </summary>
		readonly NSButton _btGoOffline = new NSButton();
		string _password;
		bool _showGoOffline;
		bool _unlockMode;
		string _userName;
		bool _isOfflinePrompt;
		bool _canChangeUser = true;

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword
		{
			get;
			set;
		}

		#region constructors

		/// <summary>
		/// Disposes each nib outlet and nulls it, so a second call finds nothing left to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if(pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
			if(hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		public RDMSLoginViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMSLoginViewController(NSCoder coder) : base(coder)
		{
		}

		public RDMSLoginViewController() : base(RDMFreeLocalization._Mac_RemoteDesktopManager_Free_RDMSLogin_RDMSLoginView_nib)
		{
		}
		#endregion constructors

		/// <summary>
		/// A new array is built on each read, but it always holds the same button instance.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new[] { _btGoOffline };
			}
		}

		[Export("canChangeUser")]
		public bool CanChangeUser
		{
			get
			{
				return _canChangeUser;
			}
			set
			{
				// The WillChangeValue/DidChangeValue pair notifies KVO observers, which is how
				// bound controls pick up values assigned from code.
				WillChangeValue("canChangeUser");
				_canChangeUser = value;
				DidChangeValue("canChangeUser");
			}
		}

		/// <summary>
		/// The setter raises no KVO notification, and the value is read only in AwakeFromNib, so
		/// later changes do not update the header.
		/// </summary>
		[Export("isOfflinePrompt")]
		public bool IsOfflinePrompt
		{
			get
			{
				return _isOfflinePrompt;
			}
			set
			{
				_isOfflinePrompt = value;
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				WillChangeValue("password");
				_password = value;
				DidChangeValue("password");
			}
		}

		[Export("showGoOffline")]
		public bool ShowGoOffline
		{
			// Returns true only when the flag is set and OfflineManager reports offline mode
			// available. For example, a set flag with offline mode unavailable yields false, which
			// hides the button.
			get
			{
				if (!_showGoOffline)
				{
					return false;
				}

				return OfflineManager.OfflineModeAvailable(DataSourceManager.DataSource, true, null);
			}
			set
			{
				WillChangeValue("showGoOffline");
				_showGoOffline = value;
				DidChangeValue("showGoOffline");
			}
		}

		[Export("unlockMode")]
		public bool UnlockMode
		{
			get
			{
				return _unlockMode;
			}
			set
			{
				WillChangeValue("unlockMode");
				_unlockMode = value;
				DidChangeValue("unlockMode");
			}
		}

		[Export("userName")]
		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				WillChangeValue("userName");
				_userName = value;
				DidChangeValue("userName");
			}
		}

		public new RDMSLoginView View
		{
			get
			{
				return (RDMSLoginView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_btGoOffline.Title = UIResources.butGoOffline;
			_btGoOffline.SetButtonType(NSButtonType.MomentaryPushIn);
			_btGoOffline.BezelStyle = NSBezelStyle.Rounded;
			_btGoOffline.Activated += btGoOffline_Activated;

			// The negate transformer shows the button exactly when ShowGoOffline is true.
			_btGoOffline.Bind(new NSString("hidden"), this, "showGoOffline", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));
			// Go Offline is clickable only while UnlockMode is true.
			_btGoOffline.Bind("enabled", this, "unlockMode");

			pvPassword.ShowOptionButton = false;
			pvPassword.ShowToggleButton = true;
			// Continuous updates push each keystroke into Password, so the OK button's enabled
			// state follows typing instead of waiting for editing to end.
			pvPassword.TextField.Bind(new NSString("value"), this, "password", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromBoolean(true)));

			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UnlockMode ? UIResources.butUnlock : UIResources.butOk;
				// AppKit ANDs the enabled and enabled2 bindings, so OK is enabled only while both
				// userName and password pass the transformer.
				DialogHost.OKButton.Bind(new NSString("enabled"), this, "userName", new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, new IsNotNullNorEmptyTransformer()));
				DialogHost.OKButton.Bind(new NSString("enabled2"), this, "password", new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, new IsNotNullNorEmptyTransformer()));
			}

			hvHeaderView.Image = IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceDPSLarge;
			hvHeaderView.Title = IsOfflinePrompt ? UIResources.FrmOfflineSecurity_WizardTitle : UIResources.FrmRDMSLogin_WizardTitle;
		}

		/// <summary>
		/// Abort lets the caller tell Go Offline apart from an OK close. Nothing happens when there
		/// is no host.
		/// </summary>
		void btGoOffline_Activated(object sender, System.EventArgs e)
		{
			if (DialogHost != null)
			{
				DialogHost.Close(System.Windows.Forms.DialogResult.Abort);
			}
		}
	}
}
