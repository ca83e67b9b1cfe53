/*
 * Builds the settings editor for a service-principal connection. LoadView lets the base class
 * create the view, then BuildUIGrid lays out three label-and-field rows for client ID, client
 * secret and tenant ID. Each field is bound by key-value binding to the connection model's
 * Credentials object with continuous updates, so each keystroke reaches the model and no save code
 * is needed. The finished grid is embedded in View, and its minimum size becomes the view's
 * preferred size.
 */
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    [EditorForTypeDescriptor(typeof(AzureServicePrincipalConnectionTypeDescriptor))]
    public class AzureServicePrincipalSettingsViewController : Daldevel.RemoteDesktopManager.BaseSettingsViewController
    {
        public AzureServicePrincipalSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public AzureServicePrincipalSettingsViewController(NSCoder coder) : base(coder) { }

        public AzureServicePrincipalSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
			
        }

        public override void LoadView()
        {
            base.LoadView();
            // BuildUIGrid embeds its grid in View, so it must run after base.LoadView has created
            // that view.
            BuildUIGrid();
        }

        void BuildUIGrid()
        {
		
            BindingOptions opt = new BindingOptions { ContinuouslyUpdatesValue = true };

            UIGrid grid = new UIGrid(this.Class.Name);
            UIBox box = grid.CreateBox(false);

			UILabelCell lbl1 = new UILabelCell(UIResources.lblClientId, 200, true);
			UITextFieldCell clientId = new UITextFieldCell(250);
            clientId.NativeTextField.Bind("value", this.ConnectionModel.Credentials, "clientID", opt);
			
			box.CreateStandardRow(lbl1, clientId);

			UILabelCell lbl2 = new UILabelCell(UIResources.lblClientSecret, 200, true);
			UIPasswordViewCell clientSecret = new UIPasswordViewCell(this.Engine, 250);
            // The toggle lets the user reveal the secret while the option button stays hidden.
            clientSecret.NativePasswordView.ShowToggleButton = true;
            clientSecret.NativePasswordView.ShowOptionButton = false;
            // The binding goes on the password view's inner TextField, not on the wrapper cell.
            clientSecret.NativePasswordView.TextField.Bind("value", this.ConnectionModel.Credentials, "clientSecret", opt);
            
			box.CreateStandardRow(lbl2, clientSecret);

			UILabelCell lbl3 = new UILabelCell(UIResources.lblTenantID, 200, true);
			UITextFieldCell tenantId = new UITextFieldCell(250);
            tenantId.NativeTextField.Bind("value", this.ConnectionModel.Credentials, "tenantID", opt);
			
			box.CreateStandardRow(lbl3, tenantId);

			grid.EmbedUnder(View, null, null);
            View.PreferredSize = grid.GetMinimumSize(false, false);
        }
      
    }
}
