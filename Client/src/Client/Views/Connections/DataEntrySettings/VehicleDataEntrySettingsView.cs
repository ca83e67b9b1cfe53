/*
 * Edits the vehicle fields of a connection's data entry. The constructor wraps the purchase-date
 * selector, copies the stored values into the widgets, and fills the owner combo before the owner
 * properties select the stored link. SaveInConnection writes the widgets back. SetControlStates
 * ties the date selector and the age label to the purchase checkbox, and runs on load, on each
 * date pick and from the signal-handler overload.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using Gtk;
using Ctrl = Client.Views.Controls;
using Enum = System.Enum;

namespace Client.Views.Connections.DataEntrySettings;

[EditorForTypeDescriptor(typeof(DataEntryVehicleConnectionTypeDescriptor))]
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
	/// <summary>
	/// Not bound by attribute; built in the constructor from the raw builder object.
	/// </summary>
	private readonly Ctrl.DateTimeSelector tgPurchaseDate;

	public VehicleDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
		: base(engine, connection, connectionEditMode)
	{
		this.tgPurchaseDate = new Ctrl.DateTimeSelector(this.Builder.GetRawOwnedObject("tgPurchaseDate"));

		txtBrand.Text = connection.DataEntry.VehicleBrand;
		txtModel.Text = connection.DataEntry.VehicleModel;
		// Years below 1950 are shown as 1950, so a stored 0 appears as 1950 and is saved as 1950.
		sbYear.Value = connection.DataEntry.VehicleYear < 1950 ? 1950 : (double)connection.DataEntry.VehicleYear;
		txtColor.Text = connection.DataEntry.VehicleColor;
		cbVehicleType.PopulateLocalized(value => value == connection.DataEntry.VehicleType);
		txtInsuranceNumber.Text = connection.DataEntry.VehicleInsuranceNumber;
		txtLicensePlateNumber.Text = connection.DataEntry.VehicleLicensePlateNumber;
		txtVIN.Text = connection.DataEntry.VehicleVINNumber;
		chkPurchaseDate.Active = connection.DataEntry.VehiclePurchaseDate.HasValue;
		tgPurchaseDate.Date = connection.DataEntry.VehiclePurchaseDate ?? DateTime.Today;

		// Must come before OwnerLinkID is assigned, because the setter searches this combo's
		// store.
		UIHelper.LoadContactSessions(cbOwner, Engine);

		// The custom text is set first and the linked row is selected afterwards.
		OwnerLinkCustom = connection.DataEntry.VehicleOwnerCustom;
		OwnerLinkID = connection.DataEntry.VehicleOwnerLinkID;

		this.tgPurchaseDate.OnDateSelected += (_, _) => SetControlStates();

		SetControlStates();
	}

	private string OwnerLinkCustom
	{
		get { return cbOwner.Entry.Text; }
		set { cbOwner.Entry.Text = value; }
	}

	/// <summary>
	/// Getter returns the ID of the Connection in column 1 of the active row; it returns empty when
	/// the model is not a ListStore, no row is active or the value is not a Connection.
	/// </summary>
	private string OwnerLinkID
	{
		get
		{
			var store = cbOwner.Model as ListStore;
			return store != null && cbOwner.GetActiveIter(out var iter) && store.GetValue(iter, 1) is Connection contact ? contact.ID.ToString() : string.Empty;
		}
		set
		{
			var store = cbOwner.Model as ListStore;
			if (store == null)
			{
				return;
			}

			// Activates the first row whose Connection has this ID; returning true stops the walk,
			// and no match leaves the selection unchanged.
			var id = value.ToGuid();
			store.Foreach((model, _, iter) =>
			{
				if (model.GetValue(iter, 1) is not Connection contact)
				{
					return false;
				}

				if (contact.ID != id)
				{
					return false;
				}

				cbOwner.SetActiveIter(iter);

				return true;
			});
		}
	}

	private void OnBrowseContact(object sender, EventArgs args)
	{
		ActionManager.BrowseContacts(Engine, cbOwner);
	}

	private void SetControlStates()
	{
		tgPurchaseDate.Sensitive = chkPurchaseDate.Active;
		// The age is shown only while the purchase checkbox is on, and is computed from the
		// selected date.
		lblHardwareAge.Text = chkPurchaseDate.Active ? FormatManager.GetAge(tgPurchaseDate.DateValue) : string.Empty;
	}

	/// <summary>
	/// Overload with the signal-handler signature, so widget events can refresh the states.
	/// </summary>
	private void SetControlStates(object sender, EventArgs args)
	{
		SetControlStates();
	}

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
		// An unchecked purchase date is saved as null.
		connectionToSave.DataEntry.VehiclePurchaseDate = chkPurchaseDate.Active ? tgPurchaseDate.DateValue : null;
		connectionToSave.DataEntry.VehicleOwnerCustom = OwnerLinkCustom;
		// Empty when no contact row is active; the typed owner text is saved separately above.
		connectionToSave.DataEntry.VehicleOwnerLinkID = OwnerLinkID;

		return true;
	}
}
