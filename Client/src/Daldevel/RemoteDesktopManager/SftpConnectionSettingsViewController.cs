/*
 * Backs a macOS editor for SFTP connection settings, tying nib controls to the connection model's
 * FTP sub-model through Cocoa bindings. AwakeFromNib wires the password, port and private-key
 * controls, gives new entries port 22, and seeds LoginEnabled from the credential source mode. It
 * then registers a key-value observer on that mode, which ObserveValue serves and Release removes.
 * OnBeforeOKClick validates before changes are accepted, and the button actions copy a chosen host
 * or log path into the model.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;

using Core.Models.Data;
using Core.Services;

using Client.Common;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The first attribute links this editor to the native SFTP type descriptor; Register exposes
	/// the class to the Objective-C runtime under that name so the nib can create it.
	/// </summary>
	[EditorForTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor))]
    [Register("SftpConnectionSettingsViewController")]
    public class SftpConnectionSettingsViewController : BaseSettingsViewController
	{
		public SftpConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SftpConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Used when the editor is built from code: it loads the SFTP settings nib from the main
		/// bundle for the given descriptor.
		/// </summary>
		public SftpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, NibType.GetNibName(NibType.ConnectionSettings.SftpConnectionSettingsView), NSBundle.MainBundle)
		{

		}

        /// <summary>
        /// Exported to Objective-C so the FTP password view can bind its credential-mode access to
        /// it; the setter brackets the write with change notifications.
        /// </summary>
        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get => _loginEnabled;

            set
            {
                WillChangeValue(nameof(LoginEnabled));
                _loginEnabled = value;
                DidChangeValue(nameof(LoginEnabled));
            }
        }

        bool _loginEnabled;

        /// <summary>
        /// Hides the base View with a typed cast, which throws if the nib's root view is some other
        /// class.
        /// </summary>
        public SftpConnectionSettingsView View => (SftpConnectionSettingsView)base.View;

        [Outlet]
        PrivateKeyView pkSSHPrivateKey { get; set; }

        [Outlet]
        PortSelectorView psFTPPort { get; set; }

        [Outlet]
        PortSelectorView psProxyPort { get; set; }

        [Outlet]
        RDMPasswordView pvFTPPassword { get; set; }

        [Outlet]
        RDMPasswordView pvProxyPassword { get; set; }

        [Outlet]
        NSTextField txtPath { get; set; }

        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            pvFTPPassword.ShowToggleButton = true;
            pvFTPPassword.ShowOptionButton = true;
            // Continuous updates push each keystroke into the FTP Password, not only the value
            // when editing ends.
            pvFTPPassword.TextField.Bind(new NSString(RdmBindingKeys.Value), ConnectionModel.FTP, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvFTPPassword.Bind(RdmBindingKeys.CredentialModeAccessValue, this, nameof(LoginEnabled));
            // The negate transformer sets hidden to the opposite of the model value, so the view
            // shows only while that value is true.
            pvFTPPassword.Bind(new NSString(RdmBindingKeys.Hidden), ConnectionModel.FTP, RdmBindingKeys.UseHostCredentialsValue, NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));

            pvFTPPassword.Bind(RdmBindingKeys.CredentialMode, ConnectionModel, RdmBindingKeys.CredentialMode);

            psFTPPort.DefaultPort = 22;

            psFTPPort.Bind(RdmBindingKeys.Value, ConnectionModel.FTP, RdmBindingKeys.Value);


            // Only new entries get port 22, so a saved port is not overwritten when an existing
            // entry is opened.
            if (IsNew)
            {
                ConnectionModel.FTP.Port = 22;
            }

            pkSSHPrivateKey.Initialize(this, new Text.PrivateKeyFilePickerMessage(), new Text.PrivateKeyPickerMessage(), new Text.PrivateKeyGeneratorMessage(), new Text.GetPublicKeyMessage());

            pvProxyPassword.ShowToggleButton = true;
            pvProxyPassword.ShowOptionButton = true;


            // Proxy password and port access follow the model's ProxyIsHost value rather than
            // LoginEnabled.
            pvProxyPassword.Bind(RdmBindingKeys.CredentialModeAccessValue, ConnectionModel.FTP, RdmBindingKeys.ProxyIsHostValue);
            pvProxyPassword.Bind(RdmBindingKeys.CredentialMode, ConnectionModel, RdmBindingKeys.CredentialMode);

            psProxyPort.DefaultPort = 3128;
            psProxyPort.Bind(RdmBindingKeys.CredentialModeAccessValue, ConnectionModel.FTP, RdmBindingKeys.ProxyIsHostValue);
            // The proxy port value is bound to the proxy port property.
            psProxyPort.Bind(RdmBindingKeys.Value, ConnectionModel.FTP, "proxyPort");

            // A null credential source value makes the comparison false, so login starts disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == (int)CredentialSourceMode.Inherited;

            // Must stay paired with the RemoveObserver call in Release.
            ConnectionModel.AddObserver(this, RdmBindingKeys.CredentialSourceMode.ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Changes from any other object or key go to the base class so its own observations
            // keep working.
            if (observed == ConnectionModel && (string)keyPath == RdmBindingKeys.CredentialSourceMode)
            {

                // The as-cast gives null when the new value is missing or of another type, which
                // disables login.
                EnumValueModel newVal = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

                LoginEnabled = (newVal != null && newVal.Value == (int)CredentialSourceMode.Inherited);
            }
            else
            {
                base.ObserveValue(keyPath, observed, change, context);
            }
        }

        /// <summary>
        /// Checks run in order: base validation, the private key view, then the host; any false
        /// return aborts the OK.
        /// </summary>
        public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!pkSSHPrivateKey.OnBeforeOKClick())
			{
				return false;
			}

            // With always-ask set, the stored password is cleared so none is saved.
            if(ConnectionModel.FTP.AlwaysAskForPassword)
                ConnectionModel.FTP.Password = string.Empty;

            // A blank or whitespace host passes only when the host repository is used; for
            // example, a host of "  " with UseHostRepository false shows the message and returns
            // false.
            if (string.IsNullOrWhiteSpace(ConnectionModel.FTP.Host))
			{
				if (!ConnectionModel.UseHostRepository)
				{
					Kernel.UIService.ShowValidationMessage(RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired);
					return false;
				}
			}
			return true;

		}

        public override bool Release()
        {
            // If the base refuses release, the observer stays registered and false is returned.
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, RdmBindingKeys.CredentialSourceMode, IntPtr.Zero);

            return true;
        }


        [Action("butBrowseLogFileClick:")]
        private void butBrowseLogFileClick(NSObject sender)
        {
            // The chosen path reaches the model through LogFilenameSelected.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, LogFilenameSelected, false);
        }

		private void LocalPathSelected(string[] fileNames)
		{

            // A null or empty selection leaves LocalPath unchanged; otherwise only the first name
            // is used.
            if (fileNames == null || fileNames.Length < 1)
			{
				return;
			}

			ConnectionModel.FTP.LocalPath = fileNames[0];
		}

		private void LogFilenameSelected(string logPath)
		{
            ConnectionModel.FTP.LogPath = logPath;
		}

		[Action("butFTPBrowseClick:")]
		private void butFTPBrowseClick(NSObject sender)
		{
			// A null result from SelectHost leaves Host unchanged.
			string selectHost = Kernel.UIService.SelectHost();
			if (selectHost != null && selectHost != null)
			{
				ConnectionModel.FTP.Host = selectHost;
			}
		}

		[Action("butProxyBrowseClick:")]
		private void butProxyBrowseClick(NSObject sender)
		{

			string selectHost = Kernel.UIService.SelectHost();
			if (selectHost != null && selectHost != null)
			{
				// The selected host is stored as the proxy URL.
				ConnectionModel.FTP.ProxyUrl = selectHost;
			}

		}

        /// <summary>
        /// Disposes each outlet that is set and clears its reference.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pkSSHPrivateKey != null)
            {
                pkSSHPrivateKey.Dispose();
                pkSSHPrivateKey = null;
            }

            if (psFTPPort != null)
            {
                psFTPPort.Dispose();
                psFTPPort = null;
            }

            if (psProxyPort != null)
            {
                psProxyPort.Dispose();
                psProxyPort = null;
            }

            if (pvFTPPassword != null)
            {
                pvFTPPassword.Dispose();
                pvFTPPassword = null;
            }

            if (pvProxyPassword != null)
            {
                pvProxyPassword.Dispose();
                pvProxyPassword = null;
            }

            if (txtPath != null)
            {
                txtPath.Dispose();
                txtPath = null;
            }
        }
    }

    /// <summary>
    /// A minimal view class with the two runtime constructors and an empty outlet release.
    /// </summary>
    [Register("ScpConnectionSettingsView")]
    public class ScpConnectionSettingsView : BaseView
    {
        public ScpConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ScpConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

}
