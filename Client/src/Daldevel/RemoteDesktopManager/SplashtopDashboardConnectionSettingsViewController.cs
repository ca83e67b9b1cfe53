/*
 * Builds the Splashtop dashboard settings form: an account field, an API key field and a region
 * pop-up, each in a labelled row bound to the connection model.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.UIGrid.Category;
using Daldevel.UIGrid.Misc;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(SplashtopDashboardConnectionTypeDescriptor))]
	public class SplashtopDashboardConnectionSettingsViewController : BaseSettingsViewController
	{
		public SplashtopDashboardConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
		{

		}
		
		/// <summary>
		/// Width of the label column in every row; the field and pop-up widths below size the input
		/// controls.
		/// </summary>
		private const int LABEL_WIDTH = 150;
		private const int TEXT_FIELD_WIDTH = 300;
		private const int POPUP_WIDTH = 320;

		public override void LoadView()
		{
			base.LoadView();

			// One options object is shared by both text bindings, so typing updates the model
			// continuously instead of waiting for editing to end.
			var bindingOption = new BindingOptions { ContinuouslyUpdatesValue = true };
			UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
			UIBox box = grid.CreateBox(false);

			var cellAccount = new UITextFieldCell(TEXT_FIELD_WIDTH);
			cellAccount.NativeTextField.Bind("value", this, "self.connectionModel.splashtopDashboardAccount", bindingOption);
			box.CreateStandardRow(new UILabelCell(UIResources.lblAccount, LABEL_WIDTH, true), cellAccount);

			var cellAPIKey = new UIPasswordViewCell(Engine, TEXT_FIELD_WIDTH);
			// The binding targets the password view's inner text field; the toggle button lets the
			// user reveal the key, and the option button is hidden.
			cellAPIKey.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.splashtopDashboardApiKey", bindingOption);
			cellAPIKey.NativePasswordView.ShowToggleButton = true;
			cellAPIKey.NativePasswordView.ShowOptionButton = false;
			box.CreateStandardRow(new UILabelCell(UIResources.lblApiKey, LABEL_WIDTH, true), cellAPIKey);

			var cellCountry = new UIPopUpButtonCell(POPUP_WIDTH);
			cellCountry.NativeButton.Bind("content", this, "self.connectionModel.availableSplashtopRegion");
			cellCountry.NativeButton.Bind("contentValues", this, "self.connectionModel.availableSplashtopRegion.text");
			// The pop-up lists availableSplashtopRegion items by their text, and the chosen item
			// is written back to selectedSplashtopDashboardRegion.
			cellCountry.NativeButton.Bind("selectedObject", this, "self.connectionModel.selectedSplashtopDashboardRegion");
			box.CreateStandardRow(new UILabelCell(UIResources.lblRegion, LABEL_WIDTH, true), cellCountry);

			grid.EmbedUnder(View, null, null);
		}
	}
}
