/*
 * Builds a settings tab with two rows, a tenant ID field and a password view, inside a grid laid
 * out in code. Both controls are tied by Cocoa bindings to the data source's scripting tenant ID
 * and application password keys. Their enabled state is bound to this controller's readOnly key
 * through a negating transformer.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.WebDrivers;
using Daldevel.Cloud;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.Cloud.ApiWrapper.Business;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Cryptography;
using Daldevel.UIGrid;
using Client;
using Daldevel.Hub.Clients;
using Core = Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourcePowerShellTabViewController : BgalvoTecSourceViewController
	{
		public DataSourcePowerShellTabViewController(NativeHandle handle)
			: base(handle)
		{
		}

		public DataSourcePowerShellTabViewController(NSCoder coder)
			: base(coder)
		{
		}

        public DataSourcePowerShellTabViewController(BaseConnectionDataSource dataSource)
            : base(dataSource.Engine, dataSource)
        {

        }

        public override void LoadView()
        {
            UIGrid.UIGrid innerGrid = new UIGrid.UIGrid(this.Class.Name);
            UIBox box = innerGrid.CreateBox();
            // ContinuouslyUpdatesValue pushes each keystroke into the data source instead of
            // waiting until editing ends.
            BindingOptions bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };
            // NSNegateBoolean turns readOnly true into enabled false, so the bound controls lock
            // together whenever the controller is read-only.
            BindingOptions negateBindingOptions = new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            UILabelCell lblTenantID = new UILabelCell(UIResources.lblTenantID, 200, true);
            UITextFieldCell txtTenantID = new UITextFieldCell(250);
            txtTenantID.NativeTextField.Bind("value", ConnectionDataSource, "scriptingTenantID", bindingOptions);
            txtTenantID.NativeTextField.Bind("enabled", this, "readOnly", negateBindingOptions);
            box.CreateStandardRow(lblTenantID, txtTenantID);

            UILabelCell lblPassword = new UILabelCell(UIResources.lblPassword, 200, true);
            UIPasswordViewCell txtPassword = new UIPasswordViewCell(Engine, 250);
            // The toggle button lets the user reveal the typed password; the option button is
            // hidden.
            txtPassword.NativePasswordView.ShowToggleButton = true;
            txtPassword.NativePasswordView.ShowOptionButton = false;

            // The value binding goes on the inner text field, while the enabled binding below
            // covers the whole password view, toggle button included.
            txtPassword.NativePasswordView.TextField.Bind("value", ConnectionDataSource, "scriptingApplicationPassword", bindingOptions);
            txtPassword.NativePasswordView.Bind("enabled", this, "readOnly", negateBindingOptions);
            box.CreateStandardRow(lblPassword, txtPassword);

            // The 700 by 300 root view is set up here, before EmbedUnder attaches the grid to
            // this.View.
            this.LoadView(new CGRect(0, 0, 700, 300));
            innerGrid.EmbedUnder(this.View);
        }
    }
}
