/*
 * Edits credential data-entry settings on macOS through a nib-loaded controller. Its password
 * field and quality meter are bound to the connection model's data-entry password. Button actions
 * open sheets for advanced web-form settings and for equivalent URLs, and another opens the
 * entry's URL in a browser. Sheet results are copied back into the model only when the sheet
 * returns OK. Before OK is accepted, an entry with no website connection type has its credential
 * and HTML-element fields reset, and the base check is skipped.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.Linq;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the nib can instantiate it, and marked as the editor for the
    /// data-entry credential descriptor.
    /// </summary>
    [Register("CredentialDataEntrySettingsViewController")]
    [EditorForTypeDescriptor(typeof(DataEntryCredentialConnectionTypeDescriptor))]
    public class CredentialDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        #region Constructors

        /// <summary>
        /// Used by the runtime to wrap an existing native instance.
        /// </summary>
        public CredentialDataEntrySettingsViewController(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Used when the controller is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public CredentialDataEntrySettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the CredentialDataEntrySettingsView nib from the main bundle.
        /// </summary>
        public CredentialDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "CredentialDataEntrySettingsView", NSBundle.MainBundle) { }

        #endregion

        #region Properties

        [Outlet]
        private PasswordQualityView pqvPasswordQuality { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Casts the base view, so it throws InvalidCastException if the nib's root view is another
        /// type.
        /// </summary>
        public CredentialDataEntrySettingsView View
        {
            get
            {
                return (CredentialDataEntrySettingsView)base.View;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Outlets are connected by the time this runs, so the bindings below can use them before
        /// the base setup runs.
        /// </summary>
        public override void AwakeFromNib()
        {
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            // The continuous-update option pushes every keystroke into the data entry's password,
            // instead of waiting for the field to end editing.
            this.pvPassword.TextField.Bind(new NSString("value"), this, "connectionModel.dataEntry.password", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, 1));
            this.pvPassword.TextField.Bind(new NSString("value"), this, "connectionModel.dataEntry.password", new NSDictionary());
            // The quality meter follows the same key path, so its rating tracks the text bound to
            // the password field.
            this.pqvPasswordQuality.Bind(new NSString("password"), this, "connectionModel.dataEntry.password", new NSDictionary());
            // Binds the password view's own Password property straight to the connection model,
            // not through this controller's key path.
            this.pvPassword.Bind(new NSString("Password"), this.ConnectionModel, "dataEntry.password", new NSDictionary());

            base.AwakeFromNib();
        }

        [Export("butAdvancedSettingsClick:")]
        private void ButAdvancedSettingsClick(NSObject obj)
        {
            // The sheet starts from the current values, and the model is not touched until the
            // sheet returns OK.
            AdvancedSettingsViewController controller = new AdvancedSettingsViewController()
            {
                WebBrowser = this.ConnectionModel.DataEntry.DataEntryConnection.BrowserApplication,
                UserName = this.ConnectionModel.DataEntry.UsernameHtmlElementName,
                Domain = this.ConnectionModel.DataEntry.DomainHtmlElementName,
                Password = this.ConnectionModel.DataEntry.PasswordHtmlElementName,
                Submit = this.ConnectionModel.DataEntry.SubmitHtmlElementName
            };

            // Any result other than OK, such as Cancel, discards every edit made in the sheet.
            System.Windows.Forms.DialogResult result = DialogHelper.RunSheetForController(controller);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.ConnectionModel.DataEntry.DataEntryConnection.BrowserApplication = controller.WebBrowser;
                this.ConnectionModel.DataEntry.UsernameHtmlElementName = controller.UserName;
                this.ConnectionModel.DataEntry.DomainHtmlElementName = controller.Domain;
                this.ConnectionModel.DataEntry.PasswordHtmlElementName = controller.Password;
                this.ConnectionModel.DataEntry.SubmitHtmlElementName = controller.Submit;
            }
        }

        [Export("butEquivalentUrlsClick:")]
        private void ButEquivalentUrlsClick(NSObject obj)
        {
            // The current URL list and the browser-extension flag go to the constructor, and
            // editing is allowed only when this controller is editable.
            EquivalentUrlsViewController controller = new EquivalentUrlsViewController(this.ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems, this.ConnectionModel.DataEntry.EnableWebBrowserExtension)
            {
                Editable = this.IsEditable
            };

            System.Windows.Forms.DialogResult result = DialogHelper.RunSheetForController(controller);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Replaces the whole list with the sheet's items instead of merging them.
                this.ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems = controller.Items;
            }
        }

        [Export("butNavigateUrlClick:")]
        private void ButNavigateUrlClick(NSObject obj)
        {
            // Opens the data entry's Url through the kernel's web browser service.
            var result = Kernel.WebBrowserService.OpenBrowser(this.ConnectionModel.DataEntry.Url);
        }

        public override bool OnBeforeOKClick()
        {
            // FirstOrDefault yields null when no connection type info is WebSite, which selects
            // the reset branch.
            var result = this.ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(x => x.DataEntryConnectionType == DataEntryConnectionType.WebSite);

            if (result == null)
            {
                this.ConnectionModel.DataEntry.UserName = String.Empty;
                this.ConnectionModel.DataEntry.Domain = String.Empty;
                this.ConnectionModel.DataEntry.Password = String.Empty;
                // The extension flag is set to true here, while the text fields are cleared.
                this.ConnectionModel.DataEntry.EnableWebBrowserExtension = true;
                this.ConnectionModel.DataEntry.PasswordHtmlElementName = String.Empty;
                this.ConnectionModel.DataEntry.UsernameHtmlElementName = String.Empty;

                // Returns true without calling the base check, so OK proceeds.
                return true;
            }

            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call skips both.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.pqvPasswordQuality != null)
            {
                this.pqvPasswordQuality.Dispose();
                this.pqvPasswordQuality = null;
            }

            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
        }

        #endregion
    }
}
