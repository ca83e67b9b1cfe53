/*
 * Builds the admin session credential form for the BeyondTrust connection type with UIGrid. It has
 * three rows, for username, domain and password. Each row is bound through Cocoa bindings to a key
 * path under connectionModel.beyondTrust on this controller, so edits are written into the model
 * as the fields change, with no OnBeforeOKClick override here.
 */
using Client;
using Daldevel.UIGrid;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(BeyondTrustAdminSessionConnectionTypeDescriptor))]
    public class BeyondTrustAdminSessionConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        public BeyondTrustAdminSessionConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {

        }
        
        #endregion
        
        public override void LoadView()
        {
            base.LoadView();

            // ContinuouslyUpdatesValue pushes each keystroke into the bound property instead of
            // waiting for editing to end.
            var bindingOptions = new BindingOptions
            {
                ContinuouslyUpdatesValue = true
            };
            
            var uiGrid = new UIGrid.UIGrid(Class.Name);

            var standardBox = uiGrid.CreateBox();
            
            var ipField = new UITextFieldCell();
            // Despite its name, ipField edits the admin session username.
            ipField.NativeTextField.Bind("value", this, "connectionModel.beyondTrust.adminSessionUsername", bindingOptions);
            
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblUserName, prefWidth: FormStandardLabelWidth), ipField);

            var portField = new UITextFieldCell();
            // portField likewise holds the admin session domain.
            portField.NativeTextField.Bind("value", this, "connectionModel.beyondTrust.adminSessionDomain", bindingOptions);
            
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblDomain, prefWidth: FormStandardLabelWidth), portField);

            var passwordField = new UIPasswordViewCell(Engine);
            // The password text field uses the same binding options, so the password is also
            // written on every keystroke.
            passwordField.NativePasswordView.TextField.Bind("value", this, "connectionModel.beyondTrust.adminSessionPassword", bindingOptions);
            passwordField.NativePasswordView.ShowToggleButton = true;
            passwordField.NativePasswordView.ShowOptionButton = false;
            
            standardBox.CreateStandardRow(new UILabelCell(UIResources.lblPassword, prefWidth: FormStandardLabelWidth), passwordField);
            
            uiGrid.EmbedUnder(View);
        }
    }
}
