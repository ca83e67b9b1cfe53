/*
 * Backs the macOS editor for SFTP connection settings, binding nib controls for the FTP and proxy
 * password, ports, private key and paths to ConnectionModel.FTP through Cocoa bindings.
 * AwakeFromNib wires the bindings, seeds LoginEnabled from the credential source mode and starts
 * observing CredentialSourceModeValue. ObserveValue keeps LoginEnabled in step with that mode.
 * OnBeforeOKClick validates before saving, and Release removes the observer that AwakeFromNib
 * added.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{   
    /// <summary>
    /// The attribute ties this controller to NativeSftpConnectionTypeDescriptor.
    /// </summary>
    [Client.EditorForTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor))]
	[Register ("SftpConnectionSettingsViewController")]
	public class SftpConnectionSettingsViewController : BaseSettingsViewController
    {        
        /// <summary>
        /// Backing field for LoginEnabled; it is true only while the credential source mode is
        /// Manual.
        /// </summary>
        private bool loginEnabled;

        [Export ("loginEnabled")]
        public bool LoginEnabled
        {
            get { return this.loginEnabled; }
            // The manual WillChangeValue and DidChangeValue calls raise KVO notifications for
            // "loginEnabled", so the password views bound to that key refresh whenever this setter
            // runs.
            set
            {
                this.WillChangeValue("loginEnabled");
                this.loginEnabled = value;
                this.DidChangeValue("loginEnabled");
            }
        }

		#region Outlets
        [Outlet]
		private PrivateKeyView pkSSHPrivateKey { get; set; }

        [Outlet]
        private PortSelectorView psFTPPort { get; set; }

        [Outlet]
        private PortSelectorView psProxyPort { get; set; }

		[Outlet]
		private RDMPasswordView pvFTPPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvProxyPassword { get; set; }
        [Outlet]
        private NSTextField txtPath { get; set; }
		#endregion

        /// <summary>
        /// The cast throws InvalidCastException if the nib's root view is not a
        /// SftpConnectionSettingsView.
        /// </summary>
        public new SftpConnectionSettingsView View
        {
            get { return (SftpConnectionSettingsView)base.View; }
        }

		public SftpConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
        }

        [Export("initWithCoder:")]
        public SftpConnectionSettingsViewController (NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// The nib is the SFTP settings view's, whatever descriptor is passed in.
        /// </summary>
        public SftpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) 
            : base(descriptor, @"SftpConnectionSettingsView", NSBundle.MainBundle)
        {
        }
        
        [Action ("butBrowseLogFileClick:")]
		private void butBrowseLogFileClick (Foundation.NSObject sender)
		{
            // The save panel's callback passes the chosen path to OnLogFilePathCompleted, which
            // stores it in the model.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, (filePath) =>
            {
                OnLogFilePathCompleted(filePath);
            }, false);
		}

        private void OnLogFilePathCompleted(string filePath)
        {
            this.ConnectionModel.FTP.LogPath = filePath;
        }
      
        /// <summary>
        /// A null or empty array changes nothing; otherwise only the first path is kept, so ["a",
        /// "b"] sets LocalPath to "a".
        /// </summary>
        private void OnLocalPathFileCompleted(string[] paths)
        {
            if (paths == null || paths.Length < 1)
                return;

            this.ConnectionModel.FTP.LocalPath = paths[0];
        }

        [Action("butFTPBrowseClick:")]
        private void butFTPBrowseClick(Foundation.NSObject sender)
        {
            string filePath = Kernel.UIService.SelectHost(null);
            // A null result leaves the current Host unchanged.
            if (filePath != null)
                this.ConnectionModel.FTP.Host  = filePath;
        }

		[Action("butProxyBrowseClick:")]
		private void butProxyBrowseClick(Foundation.NSObject sender)
		{
            string filePath = Kernel.UIService.SelectHost(null);
			// A null result leaves ProxyUrl unchanged.
			if (filePath != null)
				this.ConnectionModel.FTP.ProxyUrl = filePath;
		}

        public override void AwakeFromNib()
        {           
            base.AwakeFromNib();


            //Authentication
			this.pvFTPPassword.ShowToggleButton = true;
			this.pvFTPPassword.ShowOptionButton = true;
            // The continuous-update option pushes each keystroke into the model's password, not
            // only when editing ends.
            this.pvFTPPassword.TextField.Bind(new NSString("Value"), this.ConnectionModel.FTP, "password", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromBoolean(true)));
            this.pvFTPPassword.Bind("enabled", this, "loginEnabled", null);
            // The negate transformer makes this binding the inverse of alwaysAskForPassword.
            this.pvFTPPassword.Bind(new NSString("loginEnabled"), this.ConnectionModel.FTP, "alwaysAskForPassword", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));
            this.pvFTPPassword.Bind("LoginEnabled", this, "loginEnabled", null);

            //FTP
            this.psFTPPort.DefaultPort = 22;

            // DefaultPort is set before the port binding is made.
            this.psFTPPort.Bind("port", this.ConnectionModel.FTP, "port", null);

            //This dummy value prevents Apple from displaying default port for the new Authentication type used.
            if (this.IsNew)
                this.ConnectionModel.FTP.Port = 22;


            this.pkSSHPrivateKey.Initialize(this, "azufarPrivateKeyData", "azufarPrivateKeyPath", "azufarPrivateKeyPassphrase");

			//Proxy
			this.pvProxyPassword.ShowToggleButton = true;
			this.pvProxyPassword.ShowOptionButton = true;
            // The proxy password and port controls are enabled only while the model's ProxyEnabled
            // is true.
            this.pvProxyPassword.Bind("enabled", this.ConnectionModel.FTP, "ProxyEnabled", null);
            this.pvProxyPassword.Bind("LoginEnabled", this, "loginEnabled", null);

			this.psProxyPort.DefaultPort = 3128;
            this.psProxyPort.Bind("enabled", this.ConnectionModel.FTP, "ProxyEnabled", null);
            this.psProxyPort.Bind("port", this.ConnectionModel.FTP, "proxyPort", null);
            
            // A null CredentialSourceModeValue counts as not Manual, so login starts disabled.
            this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Manual;
            // NSKeyValueObservingOptions.New makes the change dictionary carry the new value that
            // ObserveValue reads; Release removes this observer.
            this.ConnectionModel.AddObserver(this, "CredentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }        

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Only CredentialSourceModeValue changes on ConnectionModel are handled here, and all
            // other notifications go to the base class.
            if (observed == this.ConnectionModel)
            {
                if ((string)keyPath == "CredentialSourceModeValue")
                {                    
                    // If the new value is not an EnumValueModel, the "as" cast gives null and
                    // LoginEnabled becomes false.
                    EnumValueModel value = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = value != null &&  value.Value == (int)CredentialSourceMode.Manual;
                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }


        public override bool OnBeforeOKClick()
		{
            // The checks run in order: base validation, then the private key view, then the host.
            // Any failure stops OK.
            if (!base.OnBeforeOKClick())
                return false;

            if (!this.pkSSHPrivateKey.OnBeforeOKClick())
                return false;

            // Clearing the password runs before the host check, so a failed host check still
            // leaves Password empty.
            if (this.ConnectionModel.FTP.AlwaysAskForPassword)
                this.ConnectionModel.FTP.Password = string.Empty;

            // A host that is empty or only whitespace, such as "   ", shows the required-host
            // message and returns false.
            if (string.IsNullOrWhiteSpace(this.ConnectionModel.FTP.Host))
            {
                Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired);
                return false;
            }

			return true;
		}
        
        public override bool Release()
        {
            // If the base release fails, the method returns before the observer is removed.
            if (!base.Release())
                return false;

            this.ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// Each outlet is disposed only if it is non-null, then set to null, so a second call skips
        /// it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.pkSSHPrivateKey != null)
            {
                this.pkSSHPrivateKey.Dispose();
                this.pkSSHPrivateKey = null;
            }

            if (this.psFTPPort != null)
            {
                this.psFTPPort.Dispose();
                this.psFTPPort = null;
            }

            if (this.psProxyPort != null)
            {
                this.psProxyPort.Dispose();
                this.psProxyPort = null;
            }

            if (this.pvFTPPassword != null)
            {
                this.pvFTPPassword.Dispose();
                this.pvFTPPassword = null;
            }

            if (this.pvProxyPassword != null)
            {
                this.pvProxyPassword.Dispose();
                this.pvProxyPassword = null;
            }

            if (this.txtPath != null)
            {
                this.txtPath.Dispose();
                this.txtPath = null;
            }
        }
	}
    
    /// <summary>
    /// This is the root view class registered for the nib, and the controller's View property casts
    /// to it.
    /// </summary>
    [Register ("SftpConnectionSettingsView")]
    public class SftpConnectionSettingsView : BaseView
    {
        public SftpConnectionSettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SftpConnectionSettingsView (NSCoder coder) : base(coder)
        {

		}

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
