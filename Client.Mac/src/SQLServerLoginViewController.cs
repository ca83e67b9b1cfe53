/*
 * Drives a SQL Server login dialog whose password field writes into the Password property through
 * a binding. AwakeFromNib configures that field and the host's OK button, then picks the header
 * image and title. IsOfflinePrompt switches the button text, image and title to the offline
 * wording. It is read only in AwakeFromNib, so callers must set it before the view loads.
 */
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLServerLoginViewController")]
	public class SQLServerLoginViewController : BasePasswordViewController
	{
		[Outlet]
		HeaderView hvHeaderView
		{
			get;
			set;
		}

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword
		{
			get;
			set;
		}

		string _database;
		string _password;
		bool _isOfflinePrompt;
		string _userName;
		bool _userNameEditable;

		#region constructors

		/// <summary>
		/// Disposes each nib outlet and nulls it, so repeated calls are harmless.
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

		public SQLServerLoginViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SQLServerLoginViewController(NSCoder coder) : base(coder)
		{
		}

		public SQLServerLoginViewController() : base(RDMFreeLocalization._Mac_RemoteDesktopManager_Free_SQLServerLogin_SQLServerLoginView_nib)
		{
		}
		#endregion constructors

		/// <summary>
		/// None of the setters in this class raise KVO change notifications.
		/// </summary>
		[Export("database")]
		public string Database
		{
			get
			{
				return _database;
			}
			set
			{
				_database = value;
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
				_password = value;
			}
		}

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

		[Export("userName")]
		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}

		[Export("userNameEditable")]
		public bool UserNameEditable
		{
			get
			{
				return _userNameEditable;
			}
			set
			{
				_userNameEditable = value;
			}
		}

		public new SQLServerLoginView View
		{
			get
			{
				return (SQLServerLoginView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.ShowOptionButton = false;
			// Hides the reveal toggle that the RDMS login dialog shows.
			pvPassword.ShowToggleButton = false;
			// Continuous updates store each keystroke in Password, and the value 1 is read as
			// true.
			pvPassword.TextField.Bind(new NSString("value"), this, "password", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));

			if (DialogHost != null)
			{
				// The OK button reads Go Offline in offline mode and Login otherwise. The step is
				// skipped when there is no host.
				DialogHost.OKButton.Title = IsOfflinePrompt ? UIResources.butGoOffline : UIResources.butLogin;
			}

			hvHeaderView.Image = IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceSQLServerLarge;
			hvHeaderView.Title = IsOfflinePrompt ? UIResources.FrmOfflineSecurity_WizardTitle : UIResources.FrmSQLServerLogin_WizardTitle;
		}

		/// <summary>
		/// base.Initialize runs first, so Password and UserName end up as empty strings regardless
		/// of what the base initialization assigns.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			Password = string.Empty;
			UserName = string.Empty;
		}
	}
}
