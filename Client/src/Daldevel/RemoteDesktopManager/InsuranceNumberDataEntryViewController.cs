/*
 * Builds the settings form for an insurance data-entry connection and keeps it in step with the
 * connection model through Cocoa bindings, so no code copies values in or out. LoadView lays out a
 * single grid box of labelled rows. Each control's value is bound to a key path under
 * connectionModel.dataEntry, and its enabled or editable state is bound to isEditable. Two rows
 * carry a folder button that opens a contact browser and writes the chosen contact's name and ID
 * into the model. Key-value observers on those two name fields clear the matching stored ID when
 * the name changes.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DataEntryInsuranceNumberConnectionTypeDescriptor))]
	public class InsuranceNumberDataEntryViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Widths are in points. Rows with a browse button take BUTTON_WIDTH off their text field
        /// so the row matches the full-width rows.
        /// </summary>
        const float BUTTON_WIDTH = 20f;
        const int LABEL_WIDTH = 200;
        const int TEXTFIELD_WIDTH = 320;

        public InsuranceNumberDataEntryViewController(IConnectionTypeDescriptor descriptor) 
            : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
		{

		}

		public override void LoadView()
		{
            // With ContinuouslyUpdatesValue, a bound control writes to the model on every change,
            // such as each keystroke, instead of only when editing ends. The date pickers bind
            // with null and keep the default behaviour.
            var bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

			// The frame here and the PreferredSize set later are both 700 by 600.
			base.LoadView(new CGRect(0, 0, 700, 600));

            UIGrid.UIGrid grid = new UIGrid.UIGrid(this.Class.Name);

            UIGrid.UIBox uiBox = grid.CreateBox(UIResources.lblGeneral);

            UIPopUpButtonCell cellKind = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
 
            // The content binding supplies the list of type objects, and contentValues supplies
            // their displayed titles through each object's text. The selectedObject binding writes
            // the chosen object back to the model.
            cellKind.NativeButton.Bind("content", this, "self.connectionModel.dataEntry.availableInsuranceType", null);
			cellKind.NativeButton.Bind("contentValues", this, "self.connectionModel.dataEntry.availableInsuranceType.text", null);
			cellKind.NativeButton.Bind("selectedObject", this, "self.connectionModel.dataEntry.selectedInsuranceType", bindingOptions);
            cellKind.NativeButton.Bind("enabled", this, "self.isEditable", null);

            uiBox.CreateStandardRow(new UILabelCell(UIResources.lblType, LABEL_WIDTH, true), cellKind);



            UITextFieldCell cellInsuranceNumberValue = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellInsuranceNumberValue.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.insuranceNumberValue", bindingOptions);
            // Text fields follow isEditable through editable, while the popup, buttons and date
            // pickers follow it through enabled.
            cellInsuranceNumberValue.NativeTextField.Bind("editable", this, "self.isEditable", null);

            uiBox.CreateStandardRow(new UILabelCell(UIResources.lblInsuranceNumber, LABEL_WIDTH, true), cellInsuranceNumberValue);

            
            
            UITextFieldCell cellInsurancePolicyHolderName = new UITextFieldCell(TEXTFIELD_WIDTH);
			cellInsurancePolicyHolderName.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.insurancePolicyHolderName", bindingOptions);
            cellInsurancePolicyHolderName.NativeTextField.Bind("editable", this, "self.isEditable", null);
                
            uiBox.CreateStandardRow(new UILabelCell(UIResources.lblPolicyHolderName, LABEL_WIDTH, true), cellInsurancePolicyHolderName);



            UITextFieldCell cellInsuranceNameValue = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellInsuranceNameValue.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.insuranceNameValue", bindingOptions);
            cellInsuranceNameValue.NativeTextField.Bind("editable", this, "self.isEditable", null);

            uiBox.CreateStandardRow(new UILabelCell(UIResources.lblInsuranceName, LABEL_WIDTH, true), cellInsuranceNameValue);


            // The field is 320 - 20 = 300 points wide, and RightPadding of 1 leaves a small gap
            // before the folder button.
            UITextFieldCell cellInsuranceCompanyOwner = new UITextFieldCell(TEXTFIELD_WIDTH - BUTTON_WIDTH) { RightPadding = 1 };
            cellInsuranceCompanyOwner.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.insuranceCompanyOwner", bindingOptions);
            cellInsuranceCompanyOwner.NativeTextField.Bind("editable", this, "self.isEditable", null);

            UIButtonCell btnSelectOwner = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
            btnSelectOwner.NativeButton.Bind("enabled", this, "self.isEditable", null);
            // The handler is passed together with lambdas that add it to and remove it from
            // Activated, instead of being attached directly.
            EventSubscriptionHandler.RegisterEventHandler(BrowseContactOwner, handler => btnSelectOwner.Activated += handler, handler => btnSelectOwner.Activated -= handler);

            uiBox.CreateStandardRow(new UILabelCell(UIResources.lblCompany, LABEL_WIDTH, true), cellInsuranceCompanyOwner, btnSelectOwner);



            UIDatePickerCell cellInsuranceDeliveryDate = new UIDatePickerCell(TEXTFIELD_WIDTH, NSDatePickerElementFlags.YearMonthDateDay);
            cellInsuranceDeliveryDate.NativePicker.Bind("value", this, "self.connectionModel.dataEntry.insuranceDeliveryDate", null);
            cellInsuranceDeliveryDate.NativePicker.Bind("enabled", this, "self.isEditable", null);

            uiBox.CreateStandardRow(new UILabelCell(UIResources.lblDeliveryDate, LABEL_WIDTH, true), cellInsuranceDeliveryDate);

            
            
            UIDatePickerCell cellInsuranceEndDate = new UIDatePickerCell(TEXTFIELD_WIDTH, NSDatePickerElementFlags.YearMonthDateDay);
			cellInsuranceEndDate.NativePicker.Bind("value", this, "self.connectionModel.dataEntry.insuranceEndDate", null);
			cellInsuranceEndDate.NativePicker.Bind("enabled", this, "self.isEditable", null);

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblEndDate, LABEL_WIDTH, true), cellInsuranceEndDate);


            

            UITextFieldCell cellInsuranceAgentName = new UITextFieldCell(TEXTFIELD_WIDTH - BUTTON_WIDTH) { RightPadding = 1 };
            // The agent row binds to insuranceAgentNameOwner, which is the name that
            // SelectedAgentChanged observes.
            cellInsuranceAgentName.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.insuranceAgentNameOwner", bindingOptions);
            cellInsuranceAgentName.NativeTextField.Bind("editable", this, "self.isEditable", null);

            UIButtonCell btnSelectAgent = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
			btnSelectAgent.NativeButton.Bind("enabled", this, "self.isEditable", null);
			EventSubscriptionHandler.RegisterEventHandler(BrowseContactAgent, handler => btnSelectAgent.Activated += handler, handler => btnSelectAgent.Activated -= handler);

			uiBox.CreateStandardRow(new UILabelCell(UIResources.lblInsuranceAgentName, LABEL_WIDTH, true), cellInsuranceAgentName, btnSelectAgent);




            UITextFieldCell cellInsuranceCoverageAmount = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellInsuranceCoverageAmount.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.insuranceCoverageAmount", bindingOptions);
            cellInsuranceCoverageAmount.NativeTextField.Bind("editable", this, "self.isEditable", null);

            uiBox.CreateStandardRow(new UILabelCell(UIResources.lblCoverageAmount, LABEL_WIDTH, true), cellInsuranceCoverageAmount);

            View.PreferredSize = new CGSize(700, 600);

			// The grid is embedded only after every row has been created, so it holds the complete
			// form.
			grid.EmbedUnder(View);

            // Any change to either name, including typing, clears its contact link, so a
            // hand-edited name is not left pointing at a contact. It does not run at load, so the
            // stored links are kept.
            ObservingHandler.StartObserving(this, "self.connectionModel.dataEntry.insuranceCompanyOwner", NSKeyValueObservingOptions.New, SelectedOwnerChanged);
            ObservingHandler.StartObserving(this, "self.connectionModel.dataEntry.insuranceAgentNameOwner", NSKeyValueObservingOptions.New, SelectedAgentChanged);
        }

        private void BrowseContactAgent(object sender, EventArgs e)
        {
            // If BrowseContacts returns null, the early return leaves both the name and its stored
            // ID unchanged.
            var contact = ActionManager.BrowseContacts(null);

            if (contact == null)
                return;


			// The name is written first because changing it runs SelectedAgentChanged, which
			// clears the ID. Writing the ID afterwards keeps it; the reverse order would leave it
			// empty.
			ConnectionModel.DataEntry.InsuranceAgentNameOwner = contact.Name;
            ConnectionModel.DataEntry.InsuranceAgentNameOwnerLinkID = contact.ID.ToString();

		}

        private void BrowseContactOwner(object sender, EventArgs e)
		{
			// Mirrors BrowseContactAgent for the company owner, including the rule that the name
			// is written before the ID.
			var contact = ActionManager.BrowseContacts(null);

			if (contact == null)
				return;


			ConnectionModel.DataEntry.InsuranceCompanyOwner = contact.Name;
			// Written after the name, so the clear triggered by SelectedOwnerChanged does not wipe
			// the new ID.
			ConnectionModel.DataEntry.InsuranceCompanyOwnerLinkID = contact.ID.ToString();
        }

        /// <summary>
        /// Runs on every new value of insuranceAgentNameOwner, including the write from
        /// BrowseContactAgent, just before that method stores the contact's ID.
        /// </summary>
        private void SelectedAgentChanged()
        {
			ConnectionModel.DataEntry.InsuranceAgentNameOwnerLinkID = string.Empty;
        }

        /// <summary>
        /// Runs on every new value of insuranceCompanyOwner, including the write from
        /// BrowseContactOwner, just before that method stores the contact's ID.
        /// </summary>
        private void SelectedOwnerChanged()
		{
			ConnectionModel.DataEntry.InsuranceCompanyOwnerLinkID = string.Empty;
		}
	}
}
