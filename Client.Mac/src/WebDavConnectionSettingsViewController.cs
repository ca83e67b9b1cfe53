/*
 * Edits a WebDAV connection's settings on macOS by binding the outlets of a nib-loaded view to the
 * connection model's WebDav object through Cocoa bindings, so most edits flow straight into the
 * model. AwakeFromNib sets up those bindings and starts observing CredentialSourceModeValue on the
 * connection model. ObserveValue turns changes of that value into LoginEnabled, and Release
 * removes the observer added in AwakeFromNib. The button actions fill hosts and paths into the
 * model, and OnBeforeOKClick adjusts the password and port before the dialog accepts.
 */
using System;
using Foundation;
using AppKit;
using Client.Controls;
using Client;
using Client.Scaffolds;
using Client.ViewController;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helper;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(WebDavConnectionTypeDescriptor))]
    [Register("WebDavConnectionSettingsViewController")]
    public class WebDavConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Backing store for LoginEnabled; set only through that property so bound controls are
        /// notified.
        /// </summary>
        private bool _LoginEnabled;

		[Outlet]
		AppKit.NSView cvMessage { get; set; }

		[Outlet]
		Client.Controls.PrivateKeyView pkSSHPrivateKey { get; set; }

		[Outlet]
		Client.Controls.PortSelectorView psProxyPort { get; set; }

		[Outlet]
		Client.Controls.PortSelectorView psSSHPort { get; set; }

		[Outlet]
		Client.Controls.PortSelectorView psWebDavPort { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvProxyPassword { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvSSHPassword { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvWebDavPassword { get; set; }

		[Outlet]
		AppKit.NSTextField txtPath { get; set; }

		/// <summary>
		/// KVO-compliant flag bound to the WebDAV password view's loginEnabled. It is true only
		/// when the credential source mode's value is 0; a null mode gives false.
		/// </summary>
		[Export("loginEnabled")]
        public bool LoginEnabled
        {
            get
            {
                return this._LoginEnabled;
            }
            set
            {
				WillChangeValue("loginEnabled");
                this._LoginEnabled = value;
				DidChangeValue("loginEnabled");
            }
        }
		/// <summary>
		/// Passes through to WebDav.LocalPath and wraps the write in change notifications, so
		/// controls bound to localPath refresh when code sets it.
		/// </summary>
		[Export("localPath")]
        public string LocalPath
        {
            get
            {
				return this.ConnectionModel.WebDav.LocalPath;
            }
            set
            {
				WillChangeValue("localPath");
				this.ConnectionModel.WebDav.LocalPath = value;
				DidChangeValue("localPath");
            }
        }
		
		/// <summary>
		/// Hides the base View with the concrete view type; the cast throws if the loaded view is
		/// of another class.
		/// </summary>
		public new WebDavConnectionSettingsView View { get { return ((WebDavConnectionSettingsView)base.View);} }
		
        #region Constructors
        
        // Called when created from unmanaged code
        public WebDavConnectionSettingsViewController(IntPtr handle) : base(handle)
        {

        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public WebDavConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "WebDavConnectionSettingsView" nib from the main bundle for the given
        /// descriptor.
        /// </summary>
        public WebDavConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "WebDavConnectionSettingsView", NSBundle.MainBundle)
        {
            
        }
        #endregion

		
		public override void AwakeFromNib()
        {
			base.AwakeFromNib();

			this.pvWebDavPassword.ShowToggleButton = true;
			this.pvWebDavPassword.ShowOptionButton = true;

			// The message view starts in step with the SSH agent flag; chkUseSSH_Click keeps it in
			// step afterwards.
			this.cvMessage.Hidden = !this.ConnectionModel.WebDav.UseSshAuthenticationAgent;

			// Continuous updates push each keystroke into the model rather than waiting for
			// editing to end.
			this.pvWebDavPassword.TextField.Bind("value", this.ConnectionModel.WebDav, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvWebDavPassword.Bind("loginEnabled", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // The negate transformer makes the password view hidden whenever
            // useSshAuthenticationAgent is false.
            this.pvWebDavPassword.Bind("hidden", this.ConnectionModel.WebDav, "useSshAuthenticationAgent", NSDictionary.FromObjectAndKey((NSString)AppkitConstants.NSNegateBooleanTransformerName, (NSString)AppkitConstants.NSValueTransformerNameBindingOption));
            this.pvWebDavPassword.Bind("CredentialEntry", this.ConnectionModel, "CredentialConnection", ObjectHelper.NSDictionaryEmpty);

            // The default port label differs per control: 80 for WebDAV and proxy, 22 for SSH.
            this.psWebDavPort.DefaultPortLabel = 80;
			this.psWebDavPort.Bind("Port", this.ConnectionModel.WebDav, "port", ObjectHelper.NSDictionaryEmpty);

            this.pvSSHPassword.ShowToggleButton = true;
			this.pvSSHPassword.ShowOptionButton = true;
			//Bind UI KVO
			this.pvSSHPassword.TextField.Bind("value", this.ConnectionModel.WebDav, "sshPassword", ObjectHelper.NSDictionaryEmpty);
            // The SSH password, SSH port and private key controls are enabled by the
            // useSshAuthenticationAgent flag, so they follow the checkbox without code.
            this.pvSSHPassword.Bind("loginEnabled", this.ConnectionModel.WebDav, "useSshAuthenticationAgent", ObjectHelper.NSDictionaryEmpty);
            this.pvSSHPassword.Bind("CredentialEntry", this.ConnectionModel, "CredentialConnection", ObjectHelper.NSDictionaryEmpty);
            this.psSSHPort.DefaultPortLabel = 22;
			this.psSSHPort.Bind("loginEnabled", this.ConnectionModel.WebDav, "useSshAuthenticationAgent", ObjectHelper.NSDictionaryEmpty);
			this.psSSHPort.Bind("Port", this.ConnectionModel.WebDav, "sshPort", ObjectHelper.NSDictionaryEmpty);

            this.pkSSHPrivateKey.Bind("loginEnabled", this.ConnectionModel.WebDav, "useSshAuthenticationAgent", ObjectHelper.NSDictionaryEmpty);
            // The private key view reads and writes the key settings through the three named keys
            // on this controller.
            this.pkSSHPrivateKey.Initialize(this, "SshUsePrivateKey", "SshPrivateKey", "SshPrivateKeyPassword");

            this.pvProxyPassword.ShowToggleButton = true;
			this.pvProxyPassword.ShowOptionButton = true;

			//Bind UI KVO
			this.pvProxyPassword.TextField.Bind("value", this.ConnectionModel.WebDav, "proxyPassword", ObjectHelper.NSDictionaryEmpty);
			// The proxy password and port are enabled only while useProxy is set.
			this.pvProxyPassword.Bind("loginEnabled", this.ConnectionModel.WebDav, "useProxy", ObjectHelper.NSDictionaryEmpty);
			
            this.psProxyPort.DefaultPortLabel = 80;
			this.psProxyPort.Bind("loginEnabled", this.ConnectionModel.WebDav, "useProxy", ObjectHelper.NSDictionaryEmpty);
			this.psProxyPort.Bind("Port", this.ConnectionModel.WebDav, "proxyPort", ObjectHelper.NSDictionaryEmpty);

            this.pvProxyPassword.Bind("CredentialEntry", this.ConnectionModel, "CredentialConnection", ObjectHelper.NSDictionaryEmpty);
            // Sets the initial value before observing, because the observer reports only later
            // changes.
            LoginEnabled = this.ConnectionModel.CredentialSourceModeValue != null && (int)this.ConnectionModel.CredentialSourceModeValue.Value == 0;
			// Observes with the New option so ObserveValue can read the new value from the change
			// dictionary; Release removes this observer.
			this.ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, System.IntPtr.Zero);
        }
		
		[Action("butBrowseLogFileClick:")]
		void butBrowseLogFileClick(NSObject sender)
        {
            // The chosen file name is written to WebDav.LogPath only when the save panel's
            // callback runs.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, String.Empty, true, true, delegate (string fileName)
            {
                this.ConnectionModel.WebDav.LogPath = fileName;
            }, false);
        }
		
		[Action("btnBrowse_Click:")]
		void btnBrowse_Click(NSObject sender)
        {
            // The panel allows directories only, so LocalPath always receives a folder.
            NSOpenPanel panel = new NSOpenPanel();
            panel.CanChooseFiles = false;
            panel.CanChooseDirectories = true;

            panel.BeginSheet(View.Window, delegate (nint result)
            {
                // A null URL means nothing was chosen, and the current path is kept.
                if (panel.Url == null)
                {
                    return;
                }

                // Assigns through LocalPath, not the model, so the localPath change notifications
                // fire.
                LocalPath = panel.Url.RelativePath;
            });
        }

		[Action("butProxyBrowseClick:")]
		void butProxyBrowseClick(NSObject sender)
        {
            // SelectHost returns null when no host is chosen; the existing host is then kept.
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
		void chkUseSSH_Click (Foundation.NSObject sender)
		{
			var button = (sender as NSButton);
			// Writes the flag to the model, which re-evaluates every control bound to
			// useSshAuthenticationAgent.
			this.ConnectionModel.WebDav.UseSshAuthenticationAgent = button.State == NSCellStateValue.On;
			this.cvMessage.Hidden = !(button.State == NSCellStateValue.On);
		}
		
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
            // Only the connection model's CredentialSourceModeValue is handled here; every other
            // notification goes to the base class.
            if (ofObject == this.ConnectionModel) {
				if (keyPath == "CredentialSourceModeValue") {
					// A missing or non-EnumValueModel new value gives null, which disables login.
					var newValue = (change [AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel);
                    LoginEnabled = newValue != null && (int)newValue.Value == 0;
					return;
				}
            }

			base.ObserveValue (keyPath, ofObject, change, context);
		}

        public override bool OnBeforeOKClick()
        {
			// Base validation runs first; if it fails, nothing below changes the model.
			if (!base.OnBeforeOKClick()) {
				return false;
			}

			// When the password is to be asked for each time, the stored password is cleared so it
			// is not saved.
			if (this.ConnectionModel.WebDav.AlwaysAskForPassword) {
				this.ConnectionModel.WebDav.Password = string.Empty;
			}
			
			// SSL with the port left at 0 gets 443; for example, port 0 becomes 443, while 8443
			// stays as it is.
			if (this.ConnectionModel.WebDav.UseSsl) {
				if (this.ConnectionModel.WebDav.Port == 0) {
					this.ConnectionModel.WebDav.Port = 443;
				}
			}

            // The private key view has the final say on whether OK proceeds.
            return pkSSHPrivateKey.OnBeforeOKClick();
        }

		public override bool Release ()
		{
			// If the base release fails, the observer is left in place and false is returned.
			if (!base.Release()) {
				return false;
			}

			this.ConnectionModel.RemoveObserver (this, "CredentialSourceModeValue", IntPtr.Zero);
			return true;
		}

		/// <summary>
		/// Disposes each outlet and sets it to null; the null checks allow the method to run more
		/// than once.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (cvMessage != null) {
				cvMessage.Dispose ();
				cvMessage = null;
			}

			if (pkSSHPrivateKey != null) {
				pkSSHPrivateKey.Dispose ();
				pkSSHPrivateKey = null;
			}

			if (psProxyPort != null) {
				psProxyPort.Dispose ();
				psProxyPort = null;
			}

			if (psSSHPort != null) {
				psSSHPort.Dispose ();
				psSSHPort = null;
			}

			if (psWebDavPort != null) {
				psWebDavPort.Dispose ();
				psWebDavPort = null;
			}

			if (pvProxyPassword != null) {
				pvProxyPassword.Dispose ();
				pvProxyPassword = null;
			}

			if (pvSSHPassword != null) {
				pvSSHPassword.Dispose ();
				pvSSHPassword = null;
			}

			if (pvWebDavPassword != null) {
				pvWebDavPassword.Dispose ();
				pvWebDavPassword = null;
			}

			if (txtPath != null) {
				txtPath.Dispose ();
				txtPath = null;
			}
		}
    }
}
