/*
 * General tab for SSH connections: host, port, password and the local and remote tunnel ports. A
 * flag mirrors whether the credential source mode is 0. It is set in AwakeFromNib and kept current
 * through a key-value observer on ConnectionModel, which Release removes again. The password
 * field's bindings read this flag. On OK the controller clears credentials that will not be
 * stored, runs the base validation, then requires a host for new connections and a user name
 * whenever a password is kept.
 */
using System;

using Foundation;
using AppKit;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Putty;
using Daldevel.RemoteDesktopManager.Business.Screening;
using Daldevel.RemoteDesktopManager.Business.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SshTunnelGeneralTabViewController")]
    public class SshTunnelGeneralTabViewController : BaseSettingsViewController
    {
		/// <summary>
		/// Backs UseDefaultCredentials. It starts as true until AwakeFromNib reads the credential
		/// source mode.
		/// </summary>
		private bool _alwaysAskForPassword = true;

        public SshTunnelGeneralTabViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SshTunnelGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

		public SshTunnelGeneralTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(SshTunnelGeneralTabViewController), NSBundle.MainBundle)
		{
		}

        [Export("disabledSharedPassword")]
        public bool DisabledSharedPassword => Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;

		[Export("sshLocalPort")]
		public NSNumber SshLocalPort
		{
			get => ConnectionModel.Putty.SshLocalPort;
			// A null value leaves the stored port unchanged, but the change notifications still
			// fire so bound controls re-read the value.
			set
			{
				this.WillChangeValue(nameof(SshLocalPort));
				if (value != null)
				{
					ConnectionModel.Putty.SshLocalPort = value.Int32Value;
				}
				this.DidChangeValue(nameof(SshLocalPort));
			}
		}

		[Export("sshRemotePort")]
		public NSNumber SshRemotePort
		{
			get => ConnectionModel.Putty.SshRemotePort;
			set
			{
				this.WillChangeValue(nameof(SshRemotePort));
				if (value != null)
				{
					ConnectionModel.Putty.SshRemotePort = value.Int32Value;
				}
				this.DidChangeValue(nameof(SshRemotePort));
			}
		}

		[Export("useDefaultCredentials")]
		public bool UseDefaultCredentials
		{
			get => _alwaysAskForPassword;
			// Wrapped in Will/DidChangeValue so the password field's bindings update on every
			// assignment.
			set
			{
				this.WillChangeValue(nameof(UseDefaultCredentials));
				_alwaysAskForPassword = value;
				this.DidChangeValue(nameof(UseDefaultCredentials));
			}
		}

		public new SshTunnelGeneralTabView View => (SshTunnelGeneralTabView)base.View;

		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			// Must be paired with the RemoveObserver in Release. ObserveValue handles the
			// resulting notifications.
			ConnectionModel.AddObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), NSKeyValueObservingOptions.New, IntPtr.Zero);

			// Mode 0 means default credentials. Any other mode sets the flag to false.
			UseDefaultCredentials = ConnectionModel.CredentialSourceModeValue.Value == 0;

			psPort.Bind(nameof(psPort.PortString), ConnectionModel.Putty, nameof(ConnectionModel.Putty.Port), ObjectHelper.NSDictionaryEmpty);
			// Port 22 is shown when no port is set.
			psPort.DefaultPort = 22;

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			pvPassword.TextField.Bind(nameof(pvPassword.TextField.StringValue), ConnectionModel.Putty, nameof(ConnectionModel.Putty.Password), ObjectHelper.NSDictionaryEmpty);
			pvPassword.TextField.Bind(nameof(pvPassword.TextField.Editable), this, nameof(UseDefaultCredentials), ObjectHelper.NSDictionaryEmpty);
			// The negating transformer makes the field hidden when UseDefaultCredentials is false.
			pvPassword.TextField.Bind(nameof(pvPassword.TextField.Hidden), this, nameof(UseDefaultCredentials), NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));

			pvPassword.TextField.Bind(nameof(pvPassword.TextField.Hidden), ConnectionModel.Putty, nameof(ConnectionModel.Putty.AlwaysAskForPassword), NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.Bind(nameof(pvPassword.ShowOptionButton),ConnectionModel, nameof(ConnectionModel.UseGlobalVaultPasswordFlag), ObjectHelper.NSDictionaryEmpty);
		}

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
			if (ofObject == ConnectionModel)
			{
                if ((string)keyPath == nameof(ConnectionModel.CredentialSourceModeValue))
				{
                    // A null or non-EnumValueModel entry counts as non-default, so the flag
                    // becomes false.
                    var value = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;
					UseDefaultCredentials = value != null && value.Value == 0;
					return;
				}
			}

			// Every other key path or object goes to the base handler.
			base.ObserveValue(keyPath, ofObject, change, context);
		}

		[Action("butBrowseClick:")]
		void ButBrowseClick(NSObject sender)
		{
			// A null result means no host was picked, and the current host is kept.
			var host = Kernel.UIService.SelectHost(null);
			if (host != null)
			{
				ConnectionModel.Putty.Host = host;
			}
		}

		public override bool OnBeforeOKClick()
        {
            // SessionName is always cleared when OK is pressed.
            ConnectionModel.Putty.SessionName = null;

			// When credentials are not default, both the login and the password are wiped. With
			// default credentials, only the password is wiped, and only if shared passwords are
			// disabled or the password is always asked for.
			if (!UseDefaultCredentials)
			{
				ConnectionModel.Putty.LoginName = string.Empty;
				ConnectionModel.Putty.Password = string.Empty;
			}
			else if (DisabledSharedPassword || ConnectionModel.Putty.AlwaysAskForPassword)
			{
				ConnectionModel.Putty.Password = string.Empty;
			}

			if (!base.OnBeforeOKClick())
			{
				return false;
			}
            // Only new connections need a host, and only when no host repository is used. An empty
            // host with a repository is accepted.
            if (this.ConnectionEditMode == ConnectionEditMode.New)
			{
				// Never put before base.OnBeforeOKClick() since it can update the connection host when using a host repository.
				if (string.IsNullOrEmpty(ConnectionModel.Putty.Host))
				{
					if (!ConnectionModel.UseHostRepository)
					{
						var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
						return false;
					}
				}
			}

			// Check for invalid credentials error on save
			if (!string.IsNullOrEmpty(ConnectionModel.Putty.Password))
			{
				if (string.IsNullOrEmpty(ConnectionModel.Putty.LoginName) && UseDefaultCredentials)
				{
					Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
					return false;
				}
			}

			return true;
		}

		public override bool Release()
		{
			// The observer is removed only after a successful base release, matching its
			// registration in AwakeFromNib.
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), IntPtr.Zero);
			return true;
		}

		[Outlet]
		private Client.Controls.PortSelectorView psPort { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword { get; set; }

		private void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and set to null, so calling this twice is harmless.
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}
		}
	}
}
