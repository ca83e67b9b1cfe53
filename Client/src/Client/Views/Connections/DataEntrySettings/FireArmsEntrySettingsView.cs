/*
 * Copies a firearm record's text fields and purchase date from Connection.DataEntry into Gtk
 * widgets and back again. The base constructor runs first and sets up Builder. The constructor
 * then wraps the date selector and fills each entry from the connection it was given.
 * SaveInConnection later reads the widgets back into whichever connection it receives. Each
 * DataEntry property appears once in the constructor and once in SaveInConnection. A field added
 * to only one of the two lists is either never shown or never saved.
 */
using System;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;


namespace Client.Views.Connections.DataEntrySettings
{
	/// <summary>
	/// Editor panel for firearm records; fields are loaded in the constructor, not in a separate
	/// load method.
	/// </summary>
	[EditorForTypeDescriptor(typeof(DataEntryFireArmConnectionTypeDescriptor))]
	public class FireArmsEntrySettingsView : BaseConnectionSettingsView
	{
		#region UI Variables

		/// <summary>
		/// The constructor body sets Text on each of these fields, so each one must already be
		/// bound to its builder object of the same name when that body runs. If one is not bound,
		/// the constructor fails with a null reference.
		/// </summary>
		[UI] private readonly Gtk.Entry txtManufacturer = null;
		[UI] private readonly Gtk.Entry txtDescription = null;
		[UI] private readonly Gtk.Entry txtFinish = null;
		[UI] private readonly Gtk.Entry txtModelNumber = null;
		[UI] private readonly Gtk.Entry txtSerialNumber = null;
		/// <summary>
		/// No UI attribute: the date selector is built in the constructor from the raw builder
		/// object.
		/// </summary>
		private readonly DateTimeSelector dtsPurchaseDate = null;
		[UI] private readonly Gtk.Entry txtCost = null;
		[UI] private readonly Gtk.Entry txtCaliber = null;
		[UI] private readonly Gtk.Entry txtMagazineCapacity = null;
		[UI] private readonly Gtk.Entry txtAmmoHomeDefense = null;
		[UI] private readonly Gtk.Entry txtAmmoRange = null;
		/// <summary>
		/// These three contact entries and the four FFL entries below hold separate values. Each
		/// entry maps to its own DataEntry property, even where the labels look alike.
		/// </summary>
		[UI] private readonly Gtk.Entry txtPhoneNumber = null;
		[UI] private readonly Gtk.Entry txtEmail = null;
		[UI] private readonly Gtk.Entry txtWebsite = null;
		[UI] private readonly Gtk.Entry txtFFLDealer = null;
		[UI] private readonly Gtk.Entry txtFFLPhoneNumber = null;
		[UI] private readonly Gtk.Entry txtFFLEmail = null;
		[UI] private readonly Gtk.Entry txtFFLWebsite = null;

		#endregion

		#region constructor
		/// <summary>
		/// Fields are read from the connection parameter rather than this.Connection. Both refer to
		/// what was passed to the base constructor, so they match at this point.
		/// </summary>
		public FireArmsEntrySettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
		{
			// ClearSupported lets the user clear the date field.
			this.dtsPurchaseDate = new DateTimeSelector(this.Builder.GetRawOwnedObject("dtsPurchaseDate")) { ClearSupported = true };

			// The entries are independent, so the order of these assignments has no effect. Text
			// is shown exactly as stored, with no formatting or parsing.
			this.txtManufacturer.Text = connection.DataEntry.FireArmManufacturerName;
			this.txtDescription.Text = connection.DataEntry.FireArmDescription;
			this.txtFinish.Text = connection.DataEntry.FireArmFinish;
			this.txtModelNumber.Text = connection.DataEntry.FireArmModelNumber;
			this.txtSerialNumber.Text = connection.DataEntry.FireArmSerialNumber;
			this.txtCost.Text = connection.DataEntry.FireArmCost;
			this.txtCaliber.Text = connection.DataEntry.FireArmCaliber;
			this.txtMagazineCapacity.Text = connection.DataEntry.FireArmMagazineCapacity;
			this.txtAmmoHomeDefense.Text = connection.DataEntry.FireArmAmmoHomeDefense;
			this.txtAmmoRange.Text = connection.DataEntry.FireArmAmmoRange;
			this.txtPhoneNumber.Text = connection.DataEntry.FireArmPhoneNumber;
			this.txtEmail.Text = connection.DataEntry.FireArmEmail;
			this.txtWebsite.Text = connection.DataEntry.FireArmWebsite;
			this.txtFFLDealer.Text = connection.DataEntry.FireArmFFLDealer;
			this.txtFFLPhoneNumber.Text = connection.DataEntry.FireArmFFLPhoneNumber;
			this.txtFFLEmail.Text = connection.DataEntry.FireArmFFLEmail;
			this.txtFFLWebsite.Text = connection.DataEntry.FireArmFFLWebsite;
			// A record with no purchase date opens showing the current time; saving without a
			// change then stores that time rather than null.
			this.dtsPurchaseDate.Date = connection.DataEntry.FireArmPurchaseDate ?? DateTime.Now;
		}

		#endregion

		/// <summary>
		/// Always returns true; every field is copied as entered, with no checks, and cost and
		/// magazine capacity stay text.
		/// </summary>
		public override bool SaveInConnection(Connection connection)
		{
			// The widgets are the only source here, and the target may be a different connection
			// object from the one loaded. Any field the user never touched is still written back
			// with its loaded value.
			connection.DataEntry.FireArmManufacturerName = this.txtManufacturer.Text;
			connection.DataEntry.FireArmDescription = this.txtDescription.Text;
			connection.DataEntry.FireArmFinish = this.txtFinish.Text;
			// Stores whatever the selector holds. An untouched date from a record that had none is
			// now the time the panel was opened.
			connection.DataEntry.FireArmPurchaseDate = this.dtsPurchaseDate.Date;
			connection.DataEntry.FireArmModelNumber = this.txtModelNumber.Text;
			connection.DataEntry.FireArmSerialNumber = this.txtSerialNumber.Text;
			connection.DataEntry.FireArmCost = this.txtCost.Text;
			connection.DataEntry.FireArmCaliber = this.txtCaliber.Text;
			connection.DataEntry.FireArmMagazineCapacity = this.txtMagazineCapacity.Text;
			connection.DataEntry.FireArmAmmoHomeDefense = this.txtAmmoHomeDefense.Text;
			connection.DataEntry.FireArmAmmoRange = this.txtAmmoRange.Text;
			connection.DataEntry.FireArmPhoneNumber = this.txtPhoneNumber.Text;
			connection.DataEntry.FireArmEmail = this.txtEmail.Text;
			connection.DataEntry.FireArmWebsite = this.txtWebsite.Text;
			connection.DataEntry.FireArmFFLDealer = this.txtFFLDealer.Text;
			connection.DataEntry.FireArmFFLPhoneNumber = this.txtFFLPhoneNumber.Text;
			connection.DataEntry.FireArmFFLEmail = this.txtFFLEmail.Text;
			connection.DataEntry.FireArmFFLWebsite = this.txtFFLWebsite.Text;
			return true;
		}
	}
}
