/*
 * Edits credential data entry settings. AwakeFromNib binds the password field and the quality
 * meter to converter keys on this controller, and the password to ConnectionModel. The advanced
 * settings and equivalent URL sheets take copies of the current model values and write them back
 * only when they return OK. The navigate button hands the entry URL to the web browser service.
 * When the connection lacks Simple type info, OK clears the credential fields instead of running
 * the base check.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Queue;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CredentialDataEntrySettingsViewController")]
    [EditorForTypeDescriptor(typeof(DataEntryCredentialConnectionTypeDescriptor))]
    public class CredentialDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        public CredentialDataEntrySettingsViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public CredentialDataEntrySettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public CredentialDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "CredentialDataEntrySettingsView", NSBundle.MainBundle)
        {
        }

        public new CredentialDataEntrySettingsView View
        {
            get { return (CredentialDataEntrySettingsView)base.View; }
        }

        /// <summary>
        /// Bindings are set before base.AwakeFromNib runs, the reverse of the bank editor's order.
        /// </summary>
        public override void AwakeFromNib()
        {
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            // The continuous-update option set to 1 pushes Value2 on each keystroke.
            pvPassword.TextField.Bind(new NSString("Value2"), this, "PasswordQualityConverter", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.TextField.Bind(new NSString("Value"), this, "PasswordViewConvertingNSString", ObjectHelper.NSDictionaryEmpty);
            // The meter reads the same PasswordQualityConverter key that the field's Value2
            // writes, so it follows typing live.
            pqvPasswordQuality.Bind(new NSString("Value"), this, "PasswordQualityConverter", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("Password"), ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);

            base.AwakeFromNib();
        }

        public override bool OnBeforeOKClick()
        {
            // Without Simple type info, six fields are reset and the extension flag is forced to
            // true. DomainHtmlElementName, SubmitHtmlElementName and the URL items are left as
            // they are.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.Simple) == null)
            {
                ConnectionModel.DataEntry.UserName = string.Empty;
                ConnectionModel.DataEntry.Domain = string.Empty;
                ConnectionModel.DataEntry.Password = string.Empty;
                ConnectionModel.DataEntry.EnableWebBrowserExtension = true;
                ConnectionModel.DataEntry.PasswordHtmlElementName = string.Empty;
                ConnectionModel.DataEntry.UsernameHtmlElementName = string.Empty;
                return true;
            }

            return base.OnBeforeOKClick();
        }

        #region Outlet

        [Outlet]
        Client.Controls.PasswordQualityView pqvPasswordQuality { get; set; }


        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        #endregion

        #region Action

        [Action("butAdvancedSettingsClick:")]
        void butAdvancedSettingsClick(NSObject obj)
        {
            // The sheet gets copies of the browser application and the four HTML element names.
            var view = new AdvancedSettingsViewController()
            {
                WebBrowser = ConnectionModel.DataEntry.DataEntryConnection.BrowserApplication,
                UserName = ConnectionModel.DataEntry.UsernameHtmlElementName,
                Domain = ConnectionModel.DataEntry.DomainHtmlElementName,
                Password = ConnectionModel.DataEntry.PasswordHtmlElementName,
                Submit = ConnectionModel.DataEntry.SubmitHtmlElementName
            };

            // Values are copied back only on OK, so cancelling leaves the model unchanged.
            if(DialogHelper.RunSheetForController(view) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.DataEntry.DataEntryConnection.BrowserApplication = view.WebBrowser;
                ConnectionModel.DataEntry.UsernameHtmlElementName = view.UserName;
                ConnectionModel.DataEntry.DomainHtmlElementName = view.Domain;
                ConnectionModel.DataEntry.PasswordHtmlElementName = view.Password;
                ConnectionModel.DataEntry.SubmitHtmlElementName = view.Submit;
            }
        }

        [Action("butEquivalentUrlsClick:")]
        void butEquivalentUrlsClick(NSObject obj)
        {
            // Receives the current URL items and the extension flag. Editing is allowed only when
            // this controller is editable.
            var view = new EquivalentUrlsViewController(ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems, ConnectionModel.DataEntry.EnableWebBrowserExtension)
            {
                Editable = IsEditable
            };

            if (DialogHelper.RunSheetForController(view) == System.Windows.Forms.DialogResult.OK)
            {
                // The whole list is replaced by the sheet's items.
                ConnectionModel.DataEntry.DataEntryConnection.EquivalentUrlItems = view.Items;
            }
        }

        [Action("butNavigateUrlClick:")]
        void butNavigateUrlClick(NSObject obj)
        {
            // Opens DataEntry.Url through the kernel's web browser service.
            ConnectionResult result = Kernel.WebBrowserService.OpenBrowser(ConnectionModel.DataEntry.Url);
        }
        #endregion

        // Makes sure we are cleaning up our managed references.
        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and then set to null.
            if (pqvPasswordQuality != null)
            {
                pqvPasswordQuality.Dispose();
                pqvPasswordQuality = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }
    }
}
