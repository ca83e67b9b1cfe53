/*
 * Edits the FTP part of a connection model in a settings panel. The EditorForTypeDescriptor
 * attribute links it to the native FTP connection type. AwakeFromNib binds the password, port and
 * private key controls to ConnectionModel.FTP and gives each port selector its default port. It
 * also starts observing the credential source mode, and ObserveValue turns each change of that
 * mode into LoginEnabled, which enables or disables the FTP password field. Browse buttons write
 * the chosen paths and hosts into the model, and OnBeforeOKClick validates the model before it is
 * saved. Release removes the observer that AwakeFromNib added, so these two must stay paired.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.Credential;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("FtpNativeConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(NativeFtpConnectionTypeDescriptor))]
    public partial class FtpNativeConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Backs LoginEnabled. It is true only while the credential source mode is None, which is
        /// the case where the FTP password is typed into this panel.
        /// </summary>
        bool _loginEnabledField;

        public FtpNativeConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FtpNativeConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Builds the controller from the nib named after this class in the main bundle and hands
        /// the descriptor to the base settings controller.
        /// </summary>
        public FtpNativeConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(FtpNativeConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }

        [Export("localPath")]
        public string LocalPath
        {
            get
            {
                return ConnectionModel.FTP.LocalPath;
            }
            // The Will/DidChangeValue pair makes the setter KVO-compliant, so controls observing
            // localPath update when the browse dialog sets a value.
            set
            {
                WillChangeValue("localPath");
                ConnectionModel.FTP.LocalPath = value;
                DidChangeValue("localPath");
            }
        }

        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get
            {
                return _loginEnabledField;
            }
            // Notifies observers of the change, including the enabled binding on pvFTPPassword
            // made in AwakeFromNib.
            set
            {
                WillChangeValue(nameof(LoginEnabled));
                _loginEnabledField = value;
                DidChangeValue(nameof(LoginEnabled));
            }
        }


        [Action("btnBrowse_Click:")]
        private void btnBrowse_Click(NSObject sender)
        {            
            // A folder-only panel: files cannot be chosen, so any result is a directory.
            var openFolderDialog = new NSOpenPanel()
            {
                CanChooseFiles = false,
                CanChooseDirectories = true
            };
            // Runs as a sheet on the settings window. The callback ignores the result code and
            // uses only the panel's Url.
            openFolderDialog.BeginSheet(View.Window, result =>
            {
                if (openFolderDialog.Url == null)
                {
                    return; //cancel
                }
                // Assigning through the LocalPath property, rather than the model directly, makes
                // the KVO notifications fire.
                LocalPath = openFolderDialog.Url.RelativePath;
            });
        }

        [Action("butBrowseLogFileClick:")]
        private void butBrowseLogFileClick(NSObject sender)
        {
            // Stores the path chosen in a save panel, filtered to log files, as the FTP log path.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, s =>
            {
                logFile(s);
            });
        }

        private void logFile(string path)
        {
            ConnectionModel.FTP.LogPath = path;
        }

        [Action("butFTPBrowseClick:")]
        private void butFTPBrowseClick(NSObject sender)
        {
            // A null result from host selection counts as a cancel and leaves the model unchanged.
            // The same applies to the proxy and SSH host buttons.
            string host = Kernel.UIService.SelectHost(null);
            if (host != null)
            {
                ConnectionModel.FTP.Host = host;
            }
        }

        [Action("butProxyBrowseClick:")]
        private void butProxyBrowseClick(NSObject sender)
        {
            string host = Kernel.UIService.SelectHost(null);
            if (host != null)
            {
                // The picked host goes into ProxyUrl.
                ConnectionModel.FTP.ProxyUrl = host;
            }
        }

        [Action("butSSHBrowseClick:")]
        private void butSSHBrowseClick(NSObject sender)
        {
            string host = Kernel.UIService.SelectHost(null);
            if (host != null)
            {
                ConnectionModel.FTP.FtpSshHost = host;
            }
        }

        [Action("chkUseSSH_Click:")]
        private void chkUseSSH_Click(NSObject sender)
        {
            // The cast assumes the sender is the checkbox button. A sender of any other type
            // throws an InvalidCastException.
            var btn = (NSButton)sender;
            ConnectionModel.FTP.UseSshAuthenticationAgent = btn.State == NSCellStateValue.On;
            // The message view is visible exactly while the agent option is on.
            cvMessage.Hidden = btn.State != NSCellStateValue.On;
        }

        public FtpNativeConnectionSettingsView View
        {
            get
            {
                // This property casts the base view, so the nib's root view must be a
                // FtpNativeConnectionSettingsView.
                return (FtpNativeConnectionSettingsView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvFTPPassword.ShowToggleButton = true;
            pvFTPPassword.ShowOptionButton = true;
            // Sets the initial visibility to match what chkUseSSH_Click would set, because that
            // handler only runs when the box is clicked.
            cvMessage.Hidden = !ConnectionModel.FTP.UseSshAuthenticationAgent;

            // The continuous-update option pushes each keystroke into FTP.Password instead of
            // waiting until editing ends.
            pvFTPPassword.TextField.Bind(new NSString("value"), ConnectionModel.FTP, nameof(ConnectionModel.FTP.Password), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvFTPPassword.Bind("enabled", this, nameof(LoginEnabled), null);
            // Because of the negate transformer, hideCheckBox is the opposite of
            // AlwaysAskForPassword; for example, false gives hideCheckBox true.
            pvFTPPassword.Bind(new NSString("hideCheckBox"), ConnectionModel.FTP, nameof(ConnectionModel.FTP.AlwaysAskForPassword), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            pvFTPPassword.Bind(nameof(ConnectionModel.AskForPassword), ConnectionModel, nameof(ConnectionModel.AskForPassword), null);

            // Each port selector gets its default port before its Port is bound: 21 for FTP, 22
            // for SSH and 3128 for the proxy.
            psFTPPort.DefaultPort = 21;
            psFTPPort.Bind("Port", ConnectionModel.FTP, nameof(ConnectionModel.FTP.Port), null);

            pvSSHPassword.ShowToggleButton = true;
            pvSSHPassword.ShowOptionButton = true;
            pvSSHPassword.TextField.Bind("value", ConnectionModel.FTP, nameof(ConnectionModel.FTP.FtpSshPassword), null);
            // The SSH password, SSH port and private key controls are enabled only while
            // UseSshAuthenticationAgent is true, the same flag that the SSH checkbox writes.
            pvSSHPassword.Bind("enabled", ConnectionModel.FTP, nameof(ConnectionModel.FTP.UseSshAuthenticationAgent), null);
            pvSSHPassword.Bind(nameof(ConnectionModel.AskForPassword), ConnectionModel, nameof(ConnectionModel.AskForPassword), null);

            psSSHPort.DefaultPort = 22;
            psSSHPort.Bind("enabled", ConnectionModel.FTP, nameof(ConnectionModel.FTP.UseSshAuthenticationAgent), null);
            psSSHPort.Bind("Port", ConnectionModel.FTP, nameof(ConnectionModel.FTP.FtpSshPort), null);
            
            pkSSHPrivateKey.Bind("enabled", ConnectionModel.FTP, nameof(ConnectionModel.FTP.UseSshAuthenticationAgent), null);
            // Gives the private key view this controller and the names of the FTP key, passphrase
            // and label properties.
            pkSSHPrivateKey.Initialize(this, nameof(ConnectionModel.FTP.FtpSshPrivateKey), nameof(ConnectionModel.FTP.FtpSshPrivateKeyPassword), nameof(ConnectionModel.FTP.FtpSshPrivateKeyPathLabel), nameof(ConnectionModel.FTP.FtpSshPrivateKeyPasswordLabel));

            pvProxyPassword.ShowToggleButton = true;
            pvProxyPassword.ShowOptionButton = true;
            pvProxyPassword.TextField.Bind("value", ConnectionModel.FTP, nameof(ConnectionModel.FTP.ProxyPassword), null);
            // The proxy password and proxy port follow UseProxy in the same way.
            pvProxyPassword.Bind("enabled", ConnectionModel.FTP, nameof(ConnectionModel.FTP.UseProxy), null);
            pvProxyPassword.Bind(nameof(ConnectionModel.AskForPassword), ConnectionModel, nameof(ConnectionModel.AskForPassword), null);

            psProxyPort.DefaultPort = 3128;
            psProxyPort.Bind("enabled", ConnectionModel.FTP, nameof(ConnectionModel.FTP.UseProxy), null);
            psProxyPort.Bind("Port", ConnectionModel.FTP, nameof(ConnectionModel.FTP.ProxyPort), null);
            
            // Computes the initial value the same way ObserveValue does. A null mode counts as not
            // None, so the password field starts disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)RDMCredentialSourceMode.None;
            // The context is zero, so ObserveValue tells its notifications apart by object and key
            // path. Release must remove this observer.
            ConnectionModel.AddObserver(this, "CredentialSourceMode.SelectedString", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (ofObject == ConnectionModel)
            {
                if (keyPath == "CredentialSourceMode.SelectedString")
                {
                    // The new value is read as an EnumValueModel. A null value, or a value of
                    // another type, gives null after the cast and turns login off.
                    var credentialSourceModeValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = (null != credentialSourceModeValue && credentialSourceModeValue.Value == (int)RDMCredentialSourceMode.None);

                    return;
                }
            }
            // Notifications not handled here go to the base class.
            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // The checks run in order and stop at the first failure: base checks first, then the
            // private key view, then the host.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!pkSSHPrivateKey.OnBeforeOKClick())
            {
                return false;
            }

            // A host is required unless the connection draws its host from the repository. For
            // example, a Host of "  " with UseHostRepository false fails this check.
            if (string.IsNullOrWhiteSpace(ConnectionModel.FTP.Host) && !ConnectionModel.UseHostRepository)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // When the password is always asked for, any stored FTP password is cleared before the
            // model is saved.
            if (ConnectionModel.FTP.AlwaysAskForPassword)
                ConnectionModel.FTP.Password = string.Empty;

            return true;
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // The observer is removed only after the base release succeeds, which balances the
            // AddObserver call in AwakeFromNib.
            ConnectionModel.RemoveObserver(this, "CredentialSourceMode.SelectedString", IntPtr.Zero);

            return true;
        }
    }
}
