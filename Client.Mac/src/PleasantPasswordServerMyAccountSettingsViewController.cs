/*
 * Defines a dialog page for the "my account" settings of a Pleasant Password Server credentials
 * connection. The constructor wraps the given connection, or a new one, in a
 * CredentialsConnectionModel and copies the stored user settings into it. AwakeFromNib binds the
 * password field, sets up a Clear button that the dialog host shows through
 * AdditionalDialogControls, and registers key-value observers on four model keys. Each change to
 * those keys re-evaluates whether OK is enabled. On OK, the model values are written back to the
 * user settings and saved. Release removes the observers that AwakeFromNib added.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PleasantPasswordServerMyAccountSettingsView")]
    public class PleasantPasswordServerMyAccountSettingsView : BaseView
    {
        #region Constructors

        public PleasantPasswordServerMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }


        [Export("initWithCoder:")]
        public PleasantPasswordServerMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
    
    [Register("PleasantPasswordServerMyAccountSettingsViewController")]
    public class PleasantPasswordServerMyAccountSettingsViewController : BasePasswordViewController
    {
        #region Constructors

        public PleasantPasswordServerMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// A null connection marks the page as new and edits a fresh CredentialsConnection;
        /// otherwise the given connection is edited through the model.
        /// </summary>
        public PleasantPasswordServerMyAccountSettingsViewController(CredentialsConnection connection) : base("PleasantPasswordServerMyAccountSettingsView")
        {
            if (connection == null)
            {
                this._isNew = true;
                _credentialsConnectionModel = new CredentialsConnectionModel(new CredentialsConnection());
            }
            else
            {
                _credentialsConnectionModel = new CredentialsConnectionModel(connection);
            }

            // Runs before AwakeFromNib registers the observers, so copying settings here does not
            // call SetControlsState.
            SetControlsValue();
        }

        [Export("initWithCoder:")]
        private PleasantPasswordServerMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes each outlet and nulls it, so repeated calls skip the ones already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #endregion
        
        #region Actions

        /// <summary>
        /// Shows an error and stops when the model has no web URL. Otherwise it builds a reader
        /// from the connection to get the server Uri, opens it in the browser, and disposes the
        /// reader on leaving the using block.
        /// </summary>
        [Action("butOpenWebsiteClick:")]
        private void OpenWebsite(NSObject sender)
        {
            if (string.IsNullOrEmpty(this.CredentialsConnectionModel.PleasantPasswordServerWebUrl))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
                return;
            }

            using (var pleasantPasswordServerReader = new PleasantPasswordServerReader(this.CredentialsConnectionModel.CredentialsConnection))
            {
                var uri = pleasantPasswordServerReader.Uri;

                // A null or empty Uri ends the action silently, with no message shown.
                if (uri == null || string.IsNullOrEmpty(uri.ToString()))
                {
                    return;
                }

                var connectionResult = Kernel.WebBrowserService.OpenBrowser(uri.ToString());

                return;
            }
        }
        
        #endregion

        #region Member

        /// <summary>
        /// This button is created in code, not loaded from the nib; the dialog host receives it
        /// through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton _btnClear = new NSButton();
        private readonly CredentialsConnectionModel _credentialsConnectionModel;
        private readonly bool _isNew;

        #endregion

        #region Properties

        /// <summary>
        /// Yields exactly one extra control, the Clear button.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
        {
            get { yield return _btnClear; }
        }
        
        /// <summary>
        /// Exported so that Cocoa bindings can reach the model and its key paths by name.
        /// </summary>
        [Export("credentialsConnectionModel")]
        public CredentialsConnectionModel CredentialsConnectionModel
        {
            get { return this._credentialsConnectionModel; }
        }

        [Export("isNew")]
        public bool IsNew
        {
            get { return this._isNew; }
        }

        /// <summary>
        /// New connections always use the account settings. This value drives the enabled binding
        /// of the password field.
        /// </summary>
        [Export("shouldUseMyAccountSettings")]
        public bool ShouldUseMyAccountSettings
        {
            get { return this.IsNew ? true : this.CredentialsConnectionModel.UseMyAccountSettings; }
        }

        /// <summary>
        /// True for new connections; otherwise it mirrors the model's flag for host settings.
        /// </summary>
        [Export("shouldUseMyAccountSettingsForHost")]
        public bool ShouldUseMyAccountSettingsForHost
        {
            get { return this.IsNew ? true : this.CredentialsConnectionModel.UseMyAccountSettingsForHost; }
        }

        public new PleasantPasswordServerMyAccountSettingsView View
        {
            get { return (PleasantPasswordServerMyAccountSettingsView)base.View; }
        }

        #endregion

        #region NSViewController events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmPleasantPasswordServerMyAccountSettings_WizardTitle;
            this.headerView.Image = Managers.ImageResources.CredentialPleasantPasswordServerLarge;

            this.pvPassword.ShowToggleButton = true;
            this.pvPassword.ShowOptionButton = false;
            // The continuous-update option writes every keystroke into the model's
            // pleasantPasswordServerPassword, so the observers fire while typing, not only when
            // editing ends.
            this.pvPassword.TextField.Bind(Extensions.ToNSString("value"), CredentialsConnectionModel, "pleasantPasswordServerPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // The password field is enabled only while shouldUseMyAccountSettings is true, which
            // is always the case for a new connection.
            this.pvPassword.Bind(Extensions.ToNSString("enabled"), this, "shouldUseMyAccountSettings", ObjectHelper.NSDictionaryEmpty);

            _btnClear.Title = UIResources.butClear;
            _btnClear.BezelStyle = NSBezelStyle.Rounded;
            // Clear is usable only on a new connection.
            _btnClear.Enabled = this.IsNew;
            // Resets the URL, user name and password to empty and the port to 10001.
            _btnClear.Activated += (sender, e) =>
            {
                this.CredentialsConnectionModel.PleasantPasswordServerWebUrl = string.Empty;
                this.CredentialsConnectionModel.PleasantPasswordServerPort = 10001;

                this.CredentialsConnectionModel.PleasantPasswordServerUserName = string.Empty;
                this.CredentialsConnectionModel.PleasantPasswordServerPassword = string.Empty;
            };

            // The same four key names must appear in ObserveValue and in Release, or notifications
            // are ignored or observers are left registered.
            this.CredentialsConnectionModel.AddObserver(this, Extensions.ToNSString("pleasantPasswordServerPort"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.CredentialsConnectionModel.AddObserver(this, Extensions.ToNSString("pleasantPasswordServerUserName"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.CredentialsConnectionModel.AddObserver(this, Extensions.ToNSString("pleasantPasswordServerPassword"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.CredentialsConnectionModel.AddObserver(this, Extensions.ToNSString("pleasantPasswordServerWebUrl"), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Sets the initial OK state before any value changes arrive.
            this.SetControlsState();
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Only the four observed keys coming from this page's model refresh the controls;
            // every other notification goes to the base implementation.
            if (keyPath == "pleasantPasswordServerPort" || keyPath == "pleasantPasswordServerUserName" || keyPath == "pleasantPasswordServerPassword" ||  keyPath == "pleasantPasswordServerWebUrl")
            {
                if (ofObject == CredentialsConnectionModel)
                {
                    this.SetControlsState();
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        #endregion
        
        /// <summary>
        /// Writes nothing when the base check fails. Host URL and port are copied for a new
        /// connection or when UseMyAccountSettingsForHost is set; user name and password are copied
        /// for a new connection or when UseMyAccountSettings is set. Settings are saved only if one
        /// of those applied. Example: an existing connection with UseMyAccountSettings true and
        /// UseMyAccountSettingsForHost false stores the credentials, leaves URL and port unchanged,
        /// and saves.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (this.IsNew || this.CredentialsConnectionModel.UseMyAccountSettingsForHost)
            {
                Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl = this.CredentialsConnectionModel.PleasantPasswordServerWebUrl;
                Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort = this.CredentialsConnectionModel.PleasantPasswordServerPort;
            }

            if (this.IsNew || this.CredentialsConnectionModel.UseMyAccountSettings)
            {
                Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName = this.CredentialsConnectionModel.PleasantPasswordServerUserName;
                Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword = this.CredentialsConnectionModel.PleasantPasswordServerPassword;
            }

            if (this.IsNew || this.CredentialsConnectionModel.UseMyAccountSettings ||  this.CredentialsConnectionModel.UseMyAccountSettingsForHost)
                Kernel.DataSourceService.SaveUserSettings();

            return true;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a new connection enables OK when user name and
        /// password are both filled, both empty, or a URL is present. Example: user "a", empty
        /// password and empty URL disables OK. An existing connection needs all three fields
        /// filled.
        /// </summary>
        public void SetControlsState()
        {
            if (this._isNew)
            {
                this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerUserName) &&
                                                   !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerPassword) ||
                                                   string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerUserName) &&
                                                   string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerPassword) ||
                                                   !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerWebUrl);
            }
            else
            {
                this.DialogHost.OKButton.Enabled =  !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerUserName) && !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerPassword) &&
                                                 !string.IsNullOrEmpty(CredentialsConnectionModel.PleasantPasswordServerWebUrl);
            }
        }
        
        /// <summary>
        /// Returns false without touching the observers when the base refuses to release; otherwise
        /// it removes the four observers added in AwakeFromNib.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            this.CredentialsConnectionModel.RemoveObserver(this, "pleasantPasswordServerPort", IntPtr.Zero);
            this.CredentialsConnectionModel.RemoveObserver(this, "pleasantPasswordServerUserName", IntPtr.Zero);
            this.CredentialsConnectionModel.RemoveObserver(this, "pleasantPasswordServerPassword", IntPtr.Zero);
            this.CredentialsConnectionModel.RemoveObserver(this, "pleasantPasswordServerWebUrl", IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// Mirrors the conditions in OnBeforeOKClick, loading host and credential values from the
        /// user settings into the model; the stored port is cast to int.
        /// </summary>
        private void SetControlsValue()
        {
            if (IsNew || this.CredentialsConnectionModel.UseMyAccountSettingsForHost)
            {
                this.CredentialsConnectionModel.PleasantPasswordServerWebUrl = Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                this.CredentialsConnectionModel.PleasantPasswordServerPort = (int)Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
            }
                
            if (this.IsNew || this.CredentialsConnectionModel.UseMyAccountSettings)
            {
                this.CredentialsConnectionModel.PleasantPasswordServerUserName = Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                this.CredentialsConnectionModel.PleasantPasswordServerPassword = Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
            }
        }
    }
}
