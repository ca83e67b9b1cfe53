/*
 * Edits the vehicle details of a data-entry connection in a GTK form. The constructor fills the
 * widgets from connection.DataEntry, loads contacts into the owner combo, and only then selects
 * the owner by ID. SaveInConnection copies the widget values back. The owner is kept in two forms:
 * free text in the combo's entry, and the ID of the Connection held in column 1 of the selected
 * row. SetControlStates keeps the purchase-date selector and the age label in step with the
 * checkbox, and runs once at construction and again whenever a date is picked.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(DataEntryVehicleConnectionTypeDescriptor))]
    public class VehicleDataEntrySettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Button butBrowseContact;

        [Builder.Object] private readonly CheckButton chkPurchaseDate;
        [Builder.Object] private readonly ComboBox cbOwner;
        [Builder.Object] private readonly ComboBox cbVehicleType;
        [Builder.Object] private readonly Entry txtBrand;
        [Builder.Object] private readonly Entry txtModel;
        [Builder.Object] private readonly Entry txtColor;
        [Builder.Object] private readonly Entry txtLicensePlateNumber;
        [Builder.Object] private readonly Entry txtVIN;
        [Builder.Object] private readonly Entry txtInsuranceNumber;
        [Builder.Object] private readonly Label lblHardwareAge;

        [Builder.Object] private readonly SpinButton sbYear;

        private readonly DateTimeSelector tgPurchaseDate;

        public VehicleDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(
            engine, connection, connectionEditMode)
        {
            tgPurchaseDate = new DateTimeSelector(Builder.GetRawOwnedObject("tgPurchaseDate"));
            
            txtBrand.Text = connection.DataEntry.VehicleBrand;
            txtModel.Text = connection.DataEntry.VehicleModel;
            // Years below 1950 are shown as 1950. For example, a stored year of 0 shows 1950, and
            // saving without touching the spin button then writes 1950 back.
            sbYear.Value = connection.DataEntry.VehicleYear < 1950 ? 1950 : connection.DataEntry.VehicleYear;
            txtColor.Text = connection.DataEntry.VehicleColor;
            // The predicate marks the enum value that equals the stored VehicleType, so that entry
            // is the one chosen in the combo.
            WidgetUtils.PopulateLocalized<VehicleType>(cbVehicleType, value => value == connection.DataEntry.VehicleType);
            txtInsuranceNumber.Text = connection.DataEntry.VehicleInsuranceNumber;
            txtLicensePlateNumber.Text = connection.DataEntry.VehicleLicensePlateNumber;
            txtVIN.Text = connection.DataEntry.VehicleVINNumber;
            // A missing purchase date leaves the checkbox off, while the selector still gets
            // today's date so it always has a value to show.
            chkPurchaseDate.Active = connection.DataEntry.VehiclePurchaseDate != null;
            tgPurchaseDate.Date = connection.DataEntry.VehiclePurchaseDate ?? DateTime.Today;

            // This must run before OwnerLinkID is set, because the setter can only select a row
            // that is already in the list store.
            UIHelper.LoadContactSessions(cbOwner);

            OwnerLinkCustom = connection.DataEntry.VehicleOwnerCustom;
            OwnerLinkID = connection.DataEntry.VehicleOwnerLinkID;

            //Add event
            tgPurchaseDate.OnDateSelected += (_, _) => SetControlStates();

            // This applies the initial enabled state and age text, since the date event has not
            // fired yet.
            SetControlStates();
        }

        private string OwnerLinkCustom
        {
            get => cbOwner.Entry.Text;
            set => cbOwner.Entry.Text = value;
        }

        /// <summary>
        /// The getter returns an empty string if the model is not a ListStore, if no row is active,
        /// or if column 1 of the active row is not a Connection.
        /// </summary>
        private string OwnerLinkID
        {
            get
            {
                if (cbOwner.Model is not ListStore store)
                    return string.Empty;

                if (!cbOwner.GetActiveIter(out var activeIter))
                    return string.Empty;

                if (store.GetValue(activeIter, 1) is not Connection connection)
                    return string.Empty;

                return connection.ID.ToString();
            }
            set
            {
                if (cbOwner.Model is not ListStore store)
                    return;
                
                // The setter walks the rows and selects the first one whose Connection ID matches;
                // returning true stops the Foreach. If no row matches, the selection is left
                // unchanged.
                var id = value.ToGuid();
                store.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, 1) is not Connection connection)
                        return false;

                    if (connection.ID != id)
                        return false;

                    cbOwner.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private void OnBrowseContact(object sender, EventArgs args)
        {
            ActionManager.BrowseContacts(cbOwner, true);
        }

        /// <summary>
        /// The selector is enabled only while the checkbox is on, and the age label is cleared when
        /// it is off.
        /// </summary>
        private void SetControlStates()
        {
            tgPurchaseDate.Sensitive = chkPurchaseDate.Active;
            lblHardwareAge.Text = chkPurchaseDate.Active ? FormatManager.GetAge(tgPurchaseDate.DateValue, false) : String.Empty;
        }

        /// <summary>
        /// This overload matches the EventArgs handler signature and delegates to the parameterless
        /// version.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// This always returns true. The owner text and owner ID are saved side by side, so the ID
        /// is empty whenever no contact row is selected.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.DataEntry.VehicleBrand = txtBrand.Text;
            connectionToSave.DataEntry.VehicleType = cbVehicleType.GetSelectedValue<VehicleType>();
            connectionToSave.DataEntry.VehicleColor = txtColor.Text;
            connectionToSave.DataEntry.VehicleInsuranceNumber = txtInsuranceNumber.Text;
            connectionToSave.DataEntry.VehicleLicensePlateNumber = txtLicensePlateNumber.Text;
            connectionToSave.DataEntry.VehicleModel = txtModel.Text;
            connectionToSave.DataEntry.VehicleVINNumber = txtVIN.Text;
            connectionToSave.DataEntry.VehicleYear = sbYear.ValueAsInt;

            // When the box is unchecked the stored date is cleared, even though the selector still
            // holds a date.
            if (chkPurchaseDate.Active == false)
            {
                connectionToSave.DataEntry.VehiclePurchaseDate = null;
            }
            else
            {
                connectionToSave.DataEntry.VehiclePurchaseDate = tgPurchaseDate.DateValue;
            }

            connectionToSave.DataEntry.VehicleOwnerCustom = OwnerLinkCustom;
            connectionToSave.DataEntry.VehicleOwnerLinkID = OwnerLinkID;

            return true;
        }
    }
}
