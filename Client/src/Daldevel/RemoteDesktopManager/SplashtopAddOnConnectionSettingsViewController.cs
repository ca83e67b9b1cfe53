/*
 * Builds the settings form for a remote access add-on connection and lets the user pick the target
 * computer from a list fetched from the service. LoadView binds the account, API key and region
 * controls to connectionModel, and adds a read-only computer field beside a button that calls
 * SelectComputer. SelectComputer uses the current API key and selected region to list computers,
 * shows a selection sheet, and writes the chosen computer into both the model and the connection's
 * add-on fields.
 */
using System;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Model;
using Daldevel.UIGrid;
using Daldevel.UIGrid.CocoaObjC;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager;

[EditorForAddOn(typeof(SplashtopAddOnDescriptor))]
public class SplashtopAddOnConnectionSettingsViewController : BaseSettingsViewController
{
    /// <summary>
    /// Layout widths in points shared by the rows below.
    /// </summary>
    private const float BUTTON_WIDTH = 20;
    private const int LABEL_WIDTH = 150;
    private const int POPUP_WIDTH = 320;
    private const int TEXTFIELD_WIDTH = 300;

    public SplashtopAddOnConnectionSettingsViewController(ConnectionEngine engine, AddOnConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    public override void LoadView()
    {
        base.LoadView();

        BindingOptions bindingOption = new BindingOptions { ContinuouslyUpdatesValue = true };

        var grid = new UIGrid.UIGrid(this.Class.Name);

        UIBox resourcesBox = grid.CreateBox(false);

        #region Account

        // Account text is bound to the model and pushed on every keystroke.
        UITextFieldCell age = new UITextFieldCell(TEXTFIELD_WIDTH);
        age.NativeTextField.Bind("value", this, "connectionModel.splashtopAddOnAccount", bindingOption);
        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblAccount, LABEL_WIDTH, true), age);

        #endregion

        #region ApiKey

        UIPasswordViewCell cellPassword = new UIPasswordViewCell(Engine, POPUP_WIDTH);
        cellPassword.NativePasswordView.TextField.Bind("value", this, "connectionModel.splashtopAddOnApiKey", bindingOption);
        cellPassword.NativePasswordView.ShowToggleButton = true;
        // The API key field offers a show/hide toggle but no option button.
        cellPassword.NativePasswordView.ShowOptionButton = false;
        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblApiKey, LABEL_WIDTH, true), cellPassword);

        #endregion

        #region Login

        // Region choices come from the model's available list, and the selection sets the region
        // that SelectComputer passes to the computer lookup.
        var cellRegion = new UIPopUpButtonCell(POPUP_WIDTH);
        cellRegion.NativeButton.Bind("content", this, "self.connectionModel.availableSplashtopRegion");
        cellRegion.NativeButton.Bind("contentValues", this, "self.connectionModel.availableSplashtopRegion.text", null);
        cellRegion.NativeButton.Bind("selectedObject", this, "self.connectionModel.selectedSplashtopRegion");
        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblRegion, LABEL_WIDTH, true), cellRegion);

        var cellComputer = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
        cellComputer.NativeTextField.Bind("value", this, "connectionModel.splashtopAddOnComputer", bindingOption);
        // The computer field cannot be typed into; it changes only through the selection sheet
        // opened by the button beside it.
        cellComputer.Enabled = false;

        UIButtonCell loginAllButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.Network), true);

        EventSubscriptionHandler.RegisterEventHandler(this.SelectComputer,
            eventHandler => loginAllButton.NativeButton.Activated += eventHandler,
            eventHandler => loginAllButton.NativeButton.Activated -= eventHandler);

        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblComputer, LABEL_WIDTH, true), cellComputer, loginAllButton);

        #endregion

        grid.EmbedUnder(this.View);
    }
    private void SelectComputer(Object obj, EventArgs e)
    {
        // The computer list depends on both the API key and the selected region, so those must be
        // set before the button is used.
        var computers = global::RemoteDesktopManager.AddOn.SplashtopManager.GetComputers(this.ConnectionModel.SplashtopAddOnApiKey,
            (SplashtopRegion)this.ConnectionModel.SelectedSplashtopRegion.Value);

        // An empty or null list shows an error and opens no sheet.
        if (computers.IsNullOrEmpty())
        {
            UIManager.ShowErrorMessage(MsgResources.NoComputersFound);
        }
        else
        {
            // The using declaration disposes the selection controller when the else block ends,
            // after its selection has been read.
            using var selectComputerView = new SelectSplashtopComputerViewController(this.Engine, computers);

            if (DialogHelper.RunSheetForController(selectComputerView, true) != System.Windows.Forms.DialogResult.Cancel)
            {
                var result = selectComputerView.SelectedComputer;

                // Closing the sheet without a selected computer changes nothing.
                if (result is not { })
                {
                    return;
                }

                // Sets the model's computer value so the bound read-only field shows the chosen
                // name.
                this.ConnectionModel.splashtopAddOnComputer = result.Name;

                // The name and UUID are stored as add-on string fields, and the MAC address field
                // is cleared to an empty string.
                this.ConnectionModel.Connection.AddOn.SetStringField("ComputerName", result.Name, string.Empty);
                this.ConnectionModel.Connection.AddOn.SetStringField("ComputerUuid", result.Uuid, string.Empty);
                this.ConnectionModel.Connection.AddOn.SetStringField("MacAddress", string.Empty, string.Empty);
            }
        }
    }
}
