/*
 * Edits the WebDAV, SSH and proxy settings of a connection. AwakeFromNib wires password, port and
 * key controls to ConnectionModel.WebDav through Cocoa bindings, so most edits go straight into
 * the model. LoginEnabled follows the model's credential source mode. It is computed once in
 * AwakeFromNib and then updated by a KVO observer that AwakeFromNib registers and Release removes.
 * OnBeforeOKClick normalizes the password and port before the dialog accepts. The browse actions
 * write the picked host, folder or log path into the model.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WebDavConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(WebDavConnectionTypeDescriptor))]
	public class WebDavConnectionSettingsViewController : BaseSettingsViewController
	{
		public WebDavConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WebDavConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public WebDavConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "WebDavConnectionSettingsViewController", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Drives the WebDAV password field's "enabled" binding, and is true only when credentials
		/// come from the connection settings.
		/// </summary>
		bool loginEnabled;

		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get
			{
				return loginEnabled;
			}

			set
			{
				WillChangeValue("loginEnabled");
				loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		[Export("localPath")]
		public string LocalPath
		{
			get
			{
				return ConnectionModel.WebDav.LocalPath;
			}

			// The setter writes straight to the model but raises KVO notifications on this
			// controller, so controls bound to "localPath" update when the folder browser sets it.
			set
			{
				WillChangeValue("localPath");
				ConnectionModel.WebDav.LocalPath = value;
				DidChangeValue("localPath");
			}
		}

		public WebDavConnectionSettingsView View
		{
			get { return (WebDavConnectionSettingsView)base.View; }
		}

		[Outlet]
		NSView cvMessage { get; set; }

		[Outlet]
		PrivateKeyView pkSSHPrivateKey { get; set; }

		[Outlet]
		PortSelectorView psProxyPort { get; set; }

		[Outlet]
		PortSelectorView psSSHPort { get; set; }

		[Outlet]
		PortSelectorView psWebDavPort { get; set; }

		[Outlet]
		RDMPasswordView pvProxyPassword { get; set; }

		[Outlet]
		RDMPasswordView pvSSHPassword { get; set; }

		[Outlet]
		RDMPasswordView pvWebDavPassword { get; set; }

		[Outlet]
		NSTextField txtPath { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvWebDavPassword.ShowToggleButton = true;
			pvWebDavPassword.ShowOptionButton = true;
			// The message view is visible only while the SSH authentication agent is used, and
			// chkUseSSH_Click keeps it in step afterwards.
			cvMessage.Hidden = !ConnectionModel.WebDav.UseSshAuthenticationAgent;
			// Continuous updates push each keystroke into the model instead of waiting for the
			// field to end editing.
			pvWebDavPassword.TextField.Bind("value", ConnectionModel.WebDav, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvWebDavPassword.Bind("enabled", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			// A second enabled binding takes the negated agent flag, so the password field is
			// disabled while the authentication agent is in use.
			pvWebDavPassword.Bind("enabled2", ConnectionModel.WebDav, "useSshAuthenticationAgent", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvWebDavPassword.Bind("privateKeyId", ConnectionModel, "privateKeyId", ObjectHelper.NSDictionaryEmpty);
			// The default-port label shows 80 here, 22 for SSH and 80 for the proxy.
			psWebDavPort.DefaultPortLabel = 80;
			psWebDavPort.Bind("port", ConnectionModel.WebDav, "port", ObjectHelper.NSDictionaryEmpty);
			pvSSHPassword.ShowToggleButton = true;
			pvSSHPassword.ShowOptionButton = true;
			pvSSHPassword.TextField.Bind("value", ConnectionModel.WebDav, "sshPassword", ObjectHelper.NSDictionaryEmpty);
			pvSSHPassword.Bind("enabled", ConnectionModel.WebDav, "sshUseSshAuthentificationAgent", ObjectHelper.NSDictionaryEmpty);
			pvSSHPassword.Bind("privateKeyId", ConnectionModel, "privateKeyId", ObjectHelper.NSDictionaryEmpty);
			psSSHPort.DefaultPortLabel = 22;
			psSSHPort.Bind("enabled", ConnectionModel.WebDav, "sshUseSshAuthentificationAgent", ObjectHelper.NSDictionaryEmpty);
			psSSHPort.Bind("port", ConnectionModel.WebDav, "sshPort", ObjectHelper.NSDictionaryEmpty);
			pkSSHPrivateKey.Bind("enabled", ConnectionModel.WebDav, "sshUseSshAuthentificationAgent", ObjectHelper.NSDictionaryEmpty);
			// The key paths and command names are passed as strings and resolved against this
			// controller by the private key view.
			pkSSHPrivateKey.Initialize(this, "privateKeyPath", "privateKey", "verifyPrivateKeyPasswordCommand", "generatePrivateKeyCommand");
			pvProxyPassword.ShowToggleButton = true;
			pvProxyPassword.ShowOptionButton = true;
			pvProxyPassword.TextField.Bind("value", ConnectionModel.WebDav, "proxyPassword", ObjectHelper.NSDictionaryEmpty);
			// The proxy password and port are enabled directly from the proxyType value rather
			// than a dedicated flag.
			pvProxyPassword.Bind("enabled", ConnectionModel.WebDav, "proxyType", ObjectHelper.NSDictionaryEmpty);
			psProxyPort.DefaultPortLabel = 80;
			psProxyPort.Bind("enabled", ConnectionModel.WebDav, "proxyType", ObjectHelper.NSDictionaryEmpty);
			psProxyPort.Bind("port", ConnectionModel.WebDav, "proxyPort", ObjectHelper.NSDictionaryEmpty);
			pvProxyPassword.Bind("privateKeyId", ConnectionModel, "privateKeyId", ObjectHelper.NSDictionaryEmpty);
			// A null mode counts as not ConnectionSettings, so the password field starts disabled
			// when no source is set.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.CredentialSourceEnum.ConnectionSettings;
			// Only new values are requested, which ObserveValue reads from the change dictionary,
			// and Release must remove this registration.
			ConnectionModel.AddObserver(this, "credentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			// Only credential source changes on the model are handled here, and every other
			// notification goes to the base class.
			if ((NSObject)ConnectionModel == ofObject)
			{
				if ((string)keyPath == "credentialSourceModeValue")
				{
					// A missing or non-EnumValueModel new value gives null, which disables login
					// just like any other mode.
					var enumValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
					LoginEnabled = enumValue != null && enumValue.Value == CredentialSourceMode.CredentialSourceEnum.ConnectionSettings;
					return;
				}
			}

			base.ObserveValue(keyPath, ofObject, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// With "always ask" set, the stored password is cleared so none is kept with the
			// connection.
			if (ConnectionModel.WebDav.AlwaysAskForPassword)
			{
				ConnectionModel.WebDav.Password = string.Empty;
			}

			// Only an unset port is changed: with SSL, port 0 becomes 443, while 8443 stays 8443.
			// Without SSL, 0 is left as is.
			if (ConnectionModel.WebDav.UseSsl)
			{
				if (ConnectionModel.WebDav.Port == 0)
				{
					ConnectionModel.WebDav.Port = 443;
				}
			}

			// The private key view has the final say, so a failed key check blocks the OK even
			// after the changes above.
			return pkSSHPrivateKey.OnBeforeOKClick();
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.RemoveObserver(this, "credentialSourceModeValue", IntPtr.Zero);
			return true;
		}

		[Action("btnBrowse_Click:")]
		void btnBrowse_Click(NSObject sender)
		{
			NSOpenPanel panel = new NSOpenPanel()
			{
				CanChooseFiles = false,
				CanChooseDirectories = true,
			};
			// The panel result is not checked, and a missing URL leaves LocalPath unchanged.
			// Otherwise the chosen folder goes through the LocalPath setter so bound controls
			// refresh.
			panel.BeginSheet(View.Window, (result) =>
			{
				if (panel.Url == null)
				{
					return;
				}

				LocalPath = panel.Url.RelativePath;
			});
		}

		[Action("butBrowseLogFileClick:")]
		void butBrowseLogFileClick(NSObject sender)
		{
			DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, x =>
			{
				// The callback stores whatever path the save panel returns as the log file.
				ConnectionModel.WebDav.LogPath = x;
			}, false);
		}

		[Action("butProxyBrowseClick:")]
		void butProxyBrowseClick(NSObject sender)
		{
			// A null result from the host picker leaves the current proxy host as it is, as in the
			// SSH and WebDAV browse actions below.
			string host = Kernel.UIService.SelectHost(null);
			if (host != null)
			{
				ConnectionModel.WebDav.ProxyHost = host;
			}
		}

		[Action("butSSHBrowseClick:")]
		void butSSHBrowseClick(NSObject sender)
		{
			string host = Kernel.UIService.SelectHost(null);
			if (host != null)
			{
				ConnectionModel.WebDav.SshHost = host;
			}
		}

		[Action("butWebDavBrowseClick:")]
		void butWebDavBrowseClick(NSObject sender)
		{
			string host = Kernel.UIService.SelectHost(null);
			if (host != null)
			{
				ConnectionModel.WebDav.Host = host;
			}
		}

		[Action("chkUseSSH_Click:")]
		void chkUseSSH_Click(NSObject sender)
		{
			var button = (NSButton)sender;
			// The checkbox state sets the model flag and the message visibility together,
			// mirroring the initial setup in AwakeFromNib.
			ConnectionModel.WebDav.UseSshAuthenticationAgent = button.State == NSCellStateValue.On;
			cvMessage.Hidden = !(button.State == NSCellStateValue.On);
		}

		void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and nulled, so outlets already released are skipped on a
			// later call.
			if (cvMessage != null)
			{
				cvMessage.Dispose();
				cvMessage = null;
			}

			if (pkSSHPrivateKey != null)
			{
				pkSSHPrivateKey.Dispose();
				pkSSHPrivateKey = null;
			}

			if (psProxyPort != null)
			{
				psProxyPort.Dispose();
				psProxyPort = null;
			}

			if (psSSHPort != null)
			{
				psSSHPort.Dispose();
				psSSHPort = null;
			}

			if (psWebDavPort != null)
			{
				psWebDavPort.Dispose();
				psWebDavPort = null;
			}

			if (pvProxyPassword != null)
			{
				pvProxyPassword.Dispose();
				pvProxyPassword = null;
			}

			if (pvSSHPassword != null)
			{
				pvSSHPassword.Dispose();
				pvSSHPassword = null;
			}

			if (pvWebDavPassword != null)
			{
				pvWebDavPassword.Dispose();
				pvWebDavPassword = null;
			}

			if (txtPath != null)
			{
				txtPath.Dispose();
				txtPath = null;
			}
		}
	}
}
