/*
 * Builds the edit form for a vehicle data-entry connection in code, as a UIGrid box. Its cells are
 * bound by key path to connectionModel.dataEntry and are enabled through isEditable. Two
 * observable properties of the controller back the purchase-date row: hasPurchaseDate drives the
 * checkbox and the date picker, and vehicleAge feeds a label that UpdateVehicleAge computes.
 * Observers registered at the end of LoadView recompute the age when the purchase date changes and
 * clear the linked owner ID when the owner text changes. BrowseOwner fills both owner fields from
 * a chosen contact.
 */
using System;

using AppKit;
using Foundation;
using ObjCRuntime;

using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(DataEntryVehicleConnectionTypeDescriptor))]
    public partial class VehicleDataEntryViewController : BaseSettingsViewController
    {
		#region Members

		/// <summary>
		/// Backing fields for the two observable properties below. The bindings in LoadView reach
		/// them only through the exported key names.
		/// </summary>
		private bool hasPurchaseDate;
		private string vehicleAge;

		#endregion

		#region Constructor

		public VehicleDataEntryViewController (IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
		{

		}

		#endregion

		#region Properties

		[Export("hasPurchaseDate")]
		private bool HasPurchaseDate
		{
			get
			{
				return hasPurchaseDate;
			}

			set
			{
				WillChangeValue("hasPurchaseDate");
				hasPurchaseDate = value;
				DidChangeValue("hasPurchaseDate");
                // Runs after the change notification, so toggling the checkbox shows or clears the
                // age at once without touching the stored purchase date.
                UpdateVehicleAge();
            }
		}

		[Export("vehicleAge")]
		private string VehicleAge
		{
			get
			{
				return vehicleAge;
			}

			set
			{
				WillChangeValue("vehicleAge");
				vehicleAge = value;
				DidChangeValue("vehicleAge");
			}
		}

		#endregion

		public override void LoadView()
		{
			// With continuous updates, each keystroke is pushed into the model instead of waiting
			// until editing ends.
			var bindOption = new BindingOptions
			{
				ContinuouslyUpdatesValue = true,
			};

			// This is only the first frame; the preferred size is set again further down from the
			// grid's measured height.
			base.LoadView(new CoreGraphics.CGRect(0, 0, 700, 600));

			var grid = new UIGrid.UIGrid(Class.Name);

			var box = grid.CreateBox(UIResources.lblGeneral);
			var brandCell = new UITextFieldCell(320);
			brandCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleBrand", bindOption);
			brandCell.NativeTextField.Bind("editable", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblBrand, 200, true), brandCell);

			var modelCell = new UITextFieldCell(320);
			modelCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleModel", bindOption);
			modelCell.NativeTextField.Bind("editable", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblModel, 200, true), modelCell);

			// Raises any stored year below 1950, for example 0, to 1950, so the text field and the
			// stepper start inside their shared 1950–2500 range.
			if (ConnectionModel.DataEntry.VehicleYear < 1950)
				ConnectionModel.DataEntry.VehicleYear = 1950;
			var yearCell = new UINumFieldCell(80, 1950, 2500)
			{
				RightPadding = 1
			};
			yearCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleYear", new BindingOptions
			{
				ContinuouslyUpdatesValue = true,
				ValueTransformer = new NullToZeroTransformer()
			});
			yearCell.NativeTextField.Bind("editable", this, "self.isEditable");
			var yearCellStepper = new UIStepperCell(1950, 2500);
			// The stepper binds the same key path as the text field, so stepping updates the field
			// and a typed year moves the stepper.
			yearCellStepper.NativeStepper.Bind("value", this, "self.connectionModel.dataEntry.vehicleYear");
			yearCellStepper.NativeStepper.Bind("enabled", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblYear, 200, true), yearCell, yearCellStepper);

			var colorCell = new UITextFieldCell(320);
			colorCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleColor", bindOption);
			colorCell.NativeTextField.Bind("editable", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblColor, 200, true), colorCell);

			var typeCell = new UIPopUpButtonCell(320);
			// The content binding supplies the type objects, contentValues supplies their text as
			// item titles, and selectedObject writes the chosen object back to vehicleType.
			typeCell.NativeButton.Bind("content", this, "self.connectionModel.dataEntry.availableVehicleTypes");
			typeCell.NativeButton.Bind("contentValues", this, "self.connectionModel.dataEntry.availableVehicleTypes.text");
			typeCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.dataEntry.vehicleType");
			typeCell.NativeButton.Bind("enabled", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblVehicleType, 200, true), typeCell);

			var laplateCell = new UITextFieldCell(320);
			laplateCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleLicensePlateNumber", bindOption);
			laplateCell.NativeTextField.Bind("editable", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblLicensePlate, 200, true), laplateCell);

			var vinCell = new UITextFieldCell(320);
			vinCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleVINNumber", bindOption);
			vinCell.NativeTextField.Bind("editable", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblVIN, 200, true), vinCell);

			var insCell = new UITextFieldCell(320);
			insCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleInsuranceNumber", bindOption);
			insCell.NativeTextField.Bind("editable", this, "self.isEditable");
			box.CreateStandardRow(new UILabelCell(UIResources.lblInsuranceNumber, 200, true), insCell);

            var ownerCell = new UITextFieldCell(320)
            {
                RightPadding = 1
            };
            ownerCell.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.vehicleOwnerCustom", bindOption);
            ownerCell.NativeTextField.Bind("editable", this, "self.isEditable");

            var selectOwnerButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            selectOwnerButtonCell.NativeButton.Bind("enabled", this, "self.isEditable");

            // Registered through the handler with both a subscribe and an unsubscribe lambda, so
            // the Activated subscription can be removed again.
            EventSubscriptionHandler.RegisterEventHandler(
                                   BrowseOwner,
                                   handler => selectOwnerButtonCell.Activated += handler,
                                   handler => selectOwnerButtonCell.Activated -= handler);

            box.CreateStandardRow(new UILabelCell(UIResources.lblOwner, 200, true), ownerCell, selectOwnerButtonCell);

            // Set before the checkbox is bound, so the checkbox opens checked exactly when a
            // purchase date is stored; the setter also runs UpdateVehicleAge.
            HasPurchaseDate = ConnectionModel.DataEntry.DataEntryConnection.VehiclePurchaseDate != null;

			var checkBoxCell = new UICheckBoxCell(string.Empty, 16)
			{
				TopPadding = 10
			};
			checkBoxCell.NativeButton.Bind("value", this, "self.hasPurchaseDate");
			checkBoxCell.NativeButton.Bind("enabled", this, "self.isEditable");

			var dateCell = new UIDatePickerCell(200, NSDatePickerElementFlags.YearMonthDay);
			dateCell.NativePicker.Bind("value", this, "self.connectionModel.dataEntry.vehiclePurchaseDate");
			// Cocoa bindings combine enabled and enabled2 with AND, so the picker can be used only
			// when the checkbox is on and the form is editable.
			dateCell.NativePicker.Bind("enabled", this, "self.hasPurchaseDate");
			dateCell.NativePicker.Bind("enabled2", this, "self.isEditable");

			var ageCell = new UILabelCell(string.Empty, true);
			ageCell.NativeLabel.Alignment = NSTextAlignment.Left;
			ageCell.NativeLabel.TextColor = NSColor.SystemBlue;
			// The label shows only the age string; it stays empty while no purchase date applies.
			ageCell.NativeLabel.Bind("value", this, "self.vehicleAge");
			box.CreateStandardRow(new UILabelCell(UIResources.lblPurchaseDate, 200, true), checkBoxCell, dateCell, ageCell);

			var minimumSize = grid.GetMinimumSize();
			// The width stays at 700 and the height follows the grid's minimum, so the view is as
			// tall as its rows need.
			View.PreferredSize = new CoreGraphics.CGSize(700, minimumSize.Height);

			grid.EmbedUnder(View, null, null);

			// Any change to the free-text owner, including typing, drops the linked contact ID, so
			// a stale link never survives a hand-edited name. It does not run at load, so the
			// stored link is kept.
			ObservingHandler.StartObserving(this, "self.connectionModel.dataEntry.vehicleOwnerCustom", NSKeyValueObservingOptions.New, SelectedOwnerChanged);
			// The Initial option fills the age label once at load, and each later date change
			// recomputes it.
			ObservingHandler.StartObserving(this, "self.connectionModel.dataEntry.vehiclePurchaseDate", NSKeyValueObservingOptions.Initial, UpdateVehicleAge);
		}

        private void BrowseOwner(object sender, EventArgs args)
        {
            var selectedContact = ActionManager.BrowseContacts();
            if (selectedContact is not null)
            {
                // The name is written before the link ID. Changing the name can fire
                // SelectedOwnerChanged, which empties the link ID, so the other order could lose
                // the new link.
                ConnectionModel.DataEntry.VehicleOwnerCustom = selectedContact.Name;
                ConnectionModel.DataEntry.VehicleOwnerLinkID = selectedContact.ID.ToString();
            }
        }

        /// <summary>
        /// The age label shows the whole years since the purchase date, and nothing while no purchase date is set.
        /// </summary>
        private void UpdateVehicleAge()
        {
            // A missing ConnectionModel yields null here, which leads to an empty label.
            var purchaseDate = ConnectionModel?.DataEntry.DataEntryConnection.VehiclePurchaseDate;
            if (!HasPurchaseDate || purchaseDate == null)
            {
                VehicleAge = string.Empty;
                return;
            }

            // Subtracts calendar years, then takes one off if this year's anniversary is still
            // ahead. For example, a purchase five calendar years back on a later month and day
            // than today gives today.AddYears(-5) earlier than the purchase, so the age shown is
            // 4.
            var today = DateTime.Today;
            var years = today.Year - purchaseDate.Value.Year;
            if (purchaseDate.Value.Date > today.AddYears(-years))
            {
                years--;
            }

            VehicleAge = years.ToString();
        }

        private void SelectedOwnerChanged()
        {
            // This runs on every owner-text change, so a link survives only when it is set after
            // the name, as BrowseOwner does.
            ConnectionModel.DataEntry.VehicleOwnerLinkID = string.Empty;
        }
    }
}
