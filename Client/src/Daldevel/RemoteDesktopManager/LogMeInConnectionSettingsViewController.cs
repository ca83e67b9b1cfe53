/*
 * Edits the LogMeIn settings of a connection model. After the nib loads, it registers key-value
 * observers on the model and its LogMeIn part and derives LoginEnabled from the credential source.
 * It then binds two password views: the portal view to the username, LogMeIn login and passwords,
 * and the host view to the username and host login, with the host view enabled only while
 * LoginEnabled is true. Release removes the same four observers, and a button picks a saved
 * credential entry for the dashboard.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.PropertyEditors;
using Client.Scaffolds;
using Client.Utils;
using Daldevel.Hub.Clients.OAuth2;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Dialogs;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("LogMeInConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(LogMeInConnectionTypeDescriptor))]
	public class LogMeInConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Fields

		/// <summary>
		/// Starts as true until AwakeFromNib computes it from the model.
		/// </summary>
		private bool _loginEnabled = true;

		#endregion Fields

		#region Constructors

		public LogMeInConnectionSettingsViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public LogMeInConnectionSettingsViewController(NSCoder coder) : base(coder) { }

		public LogMeInConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "LogMeInConnectionSettingsView", NSBundle.MainBundle) { }

		#endregion Constructors

		#region Properties

		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get
			{
				return _loginEnabled;
			}

			set
			{
				// Wrapping the assignment in Will/DidChangeValue makes the property key-value
				// compliant, so anything bound to loginEnabled sees each new value.
				WillChangeValue("loginEnabled");
				_loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		public LogMeInConnectionSettingsView View
		{
			get
			{
				return (LogMeInConnectionSettingsView)base.View;
			}
		}

		#endregion Properties

		#region Actions

		#endregion Actions

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The Initial option makes KVO send a notification for the current value right away,
			// as well as for later changes.
			this.ConnectionModel.LogMeIn.AddObserver(this, "OpenMode", NSKeyValueObservingOptions.Initial, IntPtr.Zero);

			this.ConnectionModel.LogMeIn.AddObserver(this, "Mode", NSKeyValueObservingOptions.Initial, IntPtr.Zero);

			this.ConnectionModel.AddObserver(this, "Username", NSKeyValueObservingOptions.Initial, IntPtr.Zero);

			// True only when a credential source is set and equals 0; a null source disables host
			// login.
			this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == 0;

			// This observer uses New without Initial, so the line above supplies the starting
			// value that no immediate notification would.
			this.ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);

			// Portal
			this.pvPortalLoginPassword.Bind(new NSString("Username"), this.ConnectionModel, "Username", ObjectHelper.NSDictionaryEmpty);
			this.pvPortalLoginPassword.Bind(new NSString("Password"), this.ConnectionModel.LogMeIn, "LoginPassword", ObjectHelper.NSDictionaryEmpty);
			this.pvPortalLoginPassword.Bind(new NSString("SecurePassword"), this.ConnectionModel.LogMeIn, "SecureLoginPassword", ObjectHelper.NSDictionaryEmpty);

			this.pvPortalLoginPassword.ShowOptionButton = true;
			this.pvPortalLoginPassword.ShowToggleButton = true;
			// The text field's Password binding points at the LogMeIn Login value, not at
			// LoginPassword.
			this.pvPortalLoginPassword.TextField.Bind(new NSString("Password"), this.ConnectionModel.LogMeIn, "Login", ObjectHelper.NSDictionaryEmpty);

			this.pvPortalLoginPassword.Bind(new NSString("Domain"), this.ConnectionModel, "Domain", ObjectHelper.NSDictionaryEmpty);

			// Host
			this.pvHostLoginPassword.Bind(new NSString("Username"), this.ConnectionModel, "Username", ObjectHelper.NSDictionaryEmpty);
			// The host view's enabled binding points at loginEnabled, so it follows the
			// credential source.
			this.pvHostLoginPassword.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);

			this.pvHostLoginPassword.ShowOptionButton = true;
			this.pvHostLoginPassword.ShowToggleButton = true;
			this.pvHostLoginPassword.TextField.Bind(new NSString("Password"), this.ConnectionModel.LogMeIn, "HostLogin", ObjectHelper.NSDictionaryEmpty);
			this.pvHostLoginPassword.Bind(new NSString("Domain"), this.ConnectionModel, "Domain", ObjectHelper.NSDictionaryEmpty);
		}

		public override bool Release()
		{
			// If the base release refuses, the observers stay registered and false is passed on.
			if (!base.Release())
			{
				return false;
			}

			// Each removal matches one AddObserver in AwakeFromNib by object and key path, so the
			// two lists must stay paired.
			this.ConnectionModel.LogMeIn.RemoveObserver(this, "OpenMode", IntPtr.Zero);
			this.ConnectionModel.LogMeIn.RemoveObserver(this, "Mode", IntPtr.Zero);
			this.ConnectionModel.RemoveObserver(this, "Username", IntPtr.Zero);
			this.ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);

			return true;
		}

		[Action("butCredentialSessionClick:")]
		private void butCredentialSessionClick(NSObject sender)
		{
			// A null result leaves the current dashboard credential unchanged; otherwise the
			// chosen entry is wrapped in a new ConnectionModel.
			Connection connection = ActionManager.BrowseCredentials(null);
			if (connection != null)
			{
				this.ConnectionModel.LogMeIn.DashboardCredentialConnection = new ConnectionModel(connection);
			}
		}

		[Outlet]
		private RDMPasswordView pvHostLoginPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvPortalLoginPassword { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (pvHostLoginPassword != null)
			{
				pvHostLoginPassword.Dispose();
				pvHostLoginPassword = null;
			}

			if (pvPortalLoginPassword != null)
			{
				pvPortalLoginPassword.Dispose();
				pvPortalLoginPassword = null;
			}
		}
	}
}
