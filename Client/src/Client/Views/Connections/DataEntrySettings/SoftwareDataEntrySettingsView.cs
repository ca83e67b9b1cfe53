/*
 * Edits the software-license fields of a connection's data entry in a GTK view. The constructor
 * wraps the license text view and the two date selectors. LoadSettings then copies the stored
 * values into the widgets, and SetControlStates enables controls from the checkboxes, the
 * sensitive-information permission and the contact selection. The contacts ListStore keeps each
 * assigned contact object in column 3, with a display name, a masked license and a description in
 * columns 0 to 2. The add, edit and delete handlers change that store, and SaveInConnection reads
 * it back row by row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Gtk;
using Client.Utils;
using Client.Views.Connections;
using Client.Views.Controls;
using Ctrl = Client.Views.Controls;
using Enum = System.Enum;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Connections.DataEntrySettings;

[EditorForTypeDescriptor(typeof(DataEntrySoftwareConnectionTypeDescriptor))]
public class SoftwareDataEntrySettingsView : BaseConnectionSettingsView
{
	/// <summary>
	/// Heading over the contacts list; UpdateLicenseRemainingLabel appends the number of licenses
	/// not yet assigned.
	/// </summary>
	[UI] private readonly Label lblAssignTo;

	[UI] private readonly Entry txtSoftware;
	[UI] private readonly Entry txtVersion;
	[UI] private readonly Entry txtBuild;
	[UI] private readonly Entry txtLicensedTo;
	[UI] private readonly SpinButton sbLicenseCount;

	[UI] private readonly ComboBox cbHidden;
	/// <summary>
	/// Holds the DefaultBoolean choices; column 1 is the value read back in SaveInConnection.
	/// </summary>
	[UI] private readonly ListStore storeHidden;

	[UI] private readonly Button butCopy;
	/// <summary>
	/// Built in the constructor from the raw builder object rather than injected, and tied to the
	/// reveal button.
	/// </summary>
	private readonly Ctrl.PasswordTextView txtVwLicenses;

	[UI] private readonly TreeView tvContacts;
	/// <summary>
	/// Columns: 0 formatted name, 1 masked license, 2 description, 3 the SoftwareContactItem
	/// itself, which is what gets saved.
	/// </summary>
	[UI] private readonly ListStore storeContacts;
	[UI] private readonly Button butAddContact;
	[UI] private readonly Button butEditContact;
	[UI] private readonly Button butDeleteContact;

	[UI] private readonly Entry txtEmail;

	[UI] private readonly CheckButton chkPurchaseDate;
	private readonly DateTimeSelector dtsPurchaseDate;

	[UI] private readonly CheckButton chkRenewalDate;
	private readonly DateTimeSelector dtsRenewalDate;

	[UI] private readonly ComboBox cbLanguage;
	[UI] private readonly ListStore storeLanguage;

	[UI] private readonly Entry txtManufacturer;
	[UI] private readonly Entry txtSupplier;

	[UI] private readonly CheckButton chkSubscription;
	[UI] private readonly CheckButton chkAutomaticRenewal;

	[UI] private readonly Entry txtDownloadUrl;
	[UI] private readonly Entry txtLicensePortal;

	/// <summary>
	/// Set at the end of LoadSettings from the current engine role; it gates saving serials and the
	/// hidden setting, the copy button and the hidden combo.
	/// </summary>
	private bool canViewSensitive;

	/// <summary>
	/// A custom contact (no ContactID) or a linked one that resolves to a name shows that name; a
	/// ContactID whose formatted name comes back empty shows the missing-contact placeholder in
	/// angle brackets.
	/// </summary>
	private static string NameFormattedForTree(ConnectionEngine engine, SoftwareContactItem contact)
	{
		return string.IsNullOrEmpty(contact.ContactID) || !string.IsNullOrEmpty(contact.GetFormattedName(engine))
			? contact.GetFormattedName(engine)
			: "<" + UIResources.lblMissing + ">";
	}

	/// <summary>
	/// Any non-empty license becomes eight asterisks, so the tree never shows the value; an empty
	/// license stays empty.
	/// </summary>
	private static string LicenseFormattedForTree(SoftwareContactItem contact)
	{
		return string.IsNullOrEmpty(contact.License) ? string.Empty : "********";
	}

	public SoftwareDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
		: base(engine, connection, connectionEditMode)
	{
		// The reveal-button wrapper is created without keeping a reference; the text view below is
		// given the same button.
		new Ctrl.PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPassword"));

		txtVwLicenses = new Ctrl.PasswordTextView(
			this.Builder.GetRawOwnedObject(nameof(txtVwLicenses)),
			this.Builder.GetObject("butRevealPassword") as Button)
		{
			TouchConnection = connection,
			IsSensitiveOnly = true
		};

		dtsPurchaseDate = new DateTimeSelector(this.Builder.GetRawOwnedObject(nameof(dtsPurchaseDate)));
		dtsRenewalDate = new DateTimeSelector(this.Builder.GetRawOwnedObject(nameof(dtsRenewalDate)));

		// LoadSettings must run first, because SetControlStates reads canViewSensitive and the
		// loaded checkbox values.
		LoadSettings();
		SetControlStates();
	}

	public override bool SaveInConnection(Connection connectionToSave)
	{
		// When the data entry has no Software type info, nothing is written and the save still
		// reports success.
		if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.Software) == null)
		{
			return true;
		}

		connectionToSave.DataEntry.Software = txtSoftware.Text;
		connectionToSave.DataEntry.SoftwareVersion = txtVersion.Text;
		connectionToSave.DataEntry.SoftwareBuild = txtBuild.Text;
		connectionToSave.DataEntry.SoftwareUserName = txtLicensedTo.Text;
		connectionToSave.DataEntry.SoftwareLicenseCount = sbLicenseCount.ValueAsInt;
		// Without permission the serials and hidden setting on connectionToSave are left
		// untouched, so widget contents never overwrite them.
		if (canViewSensitive)
		{
			connectionToSave.DataEntry.SoftwareSerials = txtVwLicenses.Password;
			// If no hidden option is active, SoftwareHidden keeps its previous value.
			if (cbHidden.GetActiveIter(out var iter))
			{
				connectionToSave.DataEntry.SoftwareHidden = (DefaultBoolean)storeHidden.GetValue(iter, 1);
			}
		}

		connectionToSave.DataEntry.SoftwareEmail = txtEmail.Text;
		// An unchecked date is saved as null whatever the selector shows.
		connectionToSave.DataEntry.SoftwarePurchase = chkPurchaseDate.Active ? dtsPurchaseDate.Date : null;
		connectionToSave.DataEntry.SoftwareExpiration = chkRenewalDate.Active ? dtsRenewalDate.Date : null;
		// Read from the combo's entry, so a language typed by hand is saved as typed.
		connectionToSave.DataEntry.SoftwareLanguage = cbLanguage.Entry.Text;
		connectionToSave.DataEntry.SoftwareManufacturer = txtManufacturer.Text;
		connectionToSave.DataEntry.SoftwareSupplier = txtSupplier.Text;
		connectionToSave.DataEntry.SoftwareIsSubscription = chkSubscription.Active;
		connectionToSave.DataEntry.SoftwareIsAutomaticRenewal = chkAutomaticRenewal.Active;

		connectionToSave.DataEntry.DownloadUrl = txtDownloadUrl.Text;
		connectionToSave.DataEntry.SoftwareLicensePortal = txtLicensePortal.Text;

		var contactList = new List<SoftwareContactItem>();
		// Visits every row in order; returning false keeps the walk going, and rows whose column 3
		// is not a SoftwareContactItem are skipped.
		storeContacts.Foreach((model, _, iter) =>
		{
			if (model.GetValue(iter, 3) is SoftwareContactItem contact)
			{
				contactList.Add(contact);
			}
			return false;
		});
		connectionToSave.DataEntry.SoftwareContactsList = contactList;

		return true;
	}

	public override void SetViewOnly()
	{
		base.SetViewOnly();

		// Applied after the base handling so the copy button follows canViewSensitive even in
		// view-only mode.
		butCopy.Sensitive = canViewSensitive;
	}

	private void LoadSettings()
	{
		var dataSource = DataSourceManager.CurrentUIDataSource;
		// Sensitive properties are resolved on the connection before any field is read, but only
		// when the data source both forces secure fields and requires resolution.
		if (dataSource.ForceSecureFieldsWhenAvailable && dataSource.MustResolveSensitiveProperties)
		{
			ActionManager.ResolveSensitives(Connection);
		}

		txtSoftware.Text = Connection.DataEntry.Software;
		txtVersion.Text = Connection.DataEntry.SoftwareVersion;
		txtBuild.Text = Connection.DataEntry.SoftwareBuild;
		txtLicensedTo.Text = Connection.DataEntry.SoftwareUserName;
		sbLicenseCount.Value = Connection.DataEntry.SoftwareLicenseCount;
		txtVwLicenses.Password = Connection.DataEntry.SoftwareSerials;
		txtEmail.Text = Connection.DataEntry.SoftwareEmail;
		chkPurchaseDate.Active = Connection.DataEntry.SoftwarePurchase.HasValue;
		// A missing date leaves the checkbox off and puts today in the selector, so turning the
		// checkbox on starts from today.
		dtsPurchaseDate.Date = Connection.DataEntry.SoftwarePurchase ?? DateTime.Today;
		chkRenewalDate.Active = Connection.DataEntry.SoftwareExpiration.HasValue;
		dtsRenewalDate.Date = Connection.DataEntry.SoftwareExpiration ?? DateTime.Today;
		// The combo is first filled by LoadLanguages, then the names already in it are passed to
		// GetAllSoftwareLanguages and each returned language is appended with the same string in
		// both columns.
		LocalizationManager.LoadLanguages(cbLanguage, Connection.DataEntry.SoftwareLanguage);
		foreach (var language in SoftwareManager.GetAllSoftwareLanguages(this.Engine.ConnectionWithSubConnections, this.cbLanguage.GetValues<LocalizationManager.LanguageInfo>().Select(languageInfo => languageInfo.ToString()).ToArray()))
		{
			storeLanguage.AppendValues(language, language);
		}

		// Set after the store is filled, so the stored language shows even when it is not one of
		// the listed entries.
		cbLanguage.Entry.Text = Connection.DataEntry.SoftwareLanguage;
		txtManufacturer.Text = Connection.DataEntry.SoftwareManufacturer;
		txtSupplier.Text = Connection.DataEntry.SoftwareSupplier;
		chkSubscription.Active = Connection.DataEntry.SoftwareIsSubscription;
		chkAutomaticRenewal.Active = Connection.DataEntry.SoftwareIsAutomaticRenewal;
		txtDownloadUrl.Text = Connection.DataEntry.DownloadUrl;
		txtLicensePortal.Text = Connection.DataEntry.SoftwareLicensePortal;

		// Cleared first so the rows match the stored contacts exactly, in their stored order.
		storeContacts.Clear();
		foreach (var item in Connection.DataEntry.SoftwareContacts)
		{
			storeContacts.AppendValues(NameFormattedForTree(this.Engine, item), LicenseFormattedForTree(item), item.Description, item);
		}

		// The row matching the stored SoftwareHidden is selected, and the Default label spells out
		// that default means true.
		cbHidden.PopulateLocalized(
			value => value == Connection.DataEntry.SoftwareHidden,
			null,
			new Dictionary<DefaultBoolean, string>
			{
				{ DefaultBoolean.Default, $"{BusinessResources.DefaultBoolean_Default} ({BusinessResources.DefaultBoolean_True})" }
			});

		// Forcing secure fields overrides the stored choice with True; SetControlStates then locks
		// the combo.
		if (dataSource.ForceSecureFieldsWhenAvailable)
		{
			cbHidden.SelectValue(DefaultBoolean.True);
		}

		this.canViewSensitive = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(Connection);
	}

	private void SetControlStates()
	{
		dtsPurchaseDate.Sensitive = chkPurchaseDate.Active;
		dtsRenewalDate.Sensitive = chkRenewalDate.Active;

		// The hidden combo is locked when the user lacks permission or the data source forces
		// secure fields.
		this.cbHidden.Sensitive = canViewSensitive && !DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable;
		this.butCopy.Sensitive = canViewSensitive;

		// Edit needs exactly one selected row; delete works on any number.
		int selectedRowCount = this.tvContacts.Selection.CountSelectedRows();
		this.butEditContact.Sensitive = selectedRowCount == 1;
		this.butDeleteContact.Sensitive = selectedRowCount > 0;

		UpdateLicenseRemainingLabel();
	}

	/// <summary>
	/// Used licenses are one for a non-empty licensed-to name plus one per contact row. With a
	/// count of 5, a name and 2 contacts, 2 remain and the label reads "heading (2 unassigned)";
	/// over-assignment clamps to 0 and shows the plain heading.
	/// </summary>
	private void UpdateLicenseRemainingLabel()
	{
		int usedLicenses = 0;
		if (!string.IsNullOrEmpty(this.txtLicensedTo.Text))
		{
			usedLicenses++;
		}

		usedLicenses += this.storeContacts.IterNChildren();

		int remainingLicenses = Math.Max(this.sbLicenseCount.ValueAsInt - usedLicenses, 0);
		this.lblAssignTo.Text = remainingLicenses == 0 ? UIResources.gbAssignTo : $"{UIResources.gbAssignTo} ({remainingLicenses} {UIResources.lblUnassigned.ToLower()})";
	}

	private void OnAddContact(object sender, EventArgs args)
	{
		SoftwareContactItem softwareContact;
		// Yes picks an existing contact, No creates a custom one, and any other answer aborts.
		var dialogResult = UIService.ShowYesNoCancelMessage(null, MsgResources.WhatKindOfResourceDoYouWantToAdd, UIResources.lblExisting, UIResources.lblCustom);
		switch (dialogResult)
		{
			case DialogResult.Yes:
				// Candidates are this engine's contacts plus the global contacts; no selection
				// aborts without adding.
				var selectedContact = UIService.SelectCredential(this.Engine, this.Engine.FindConnections(ConnectionContent.IsContact).Concat(EngineCurrencyManager.GlobalEngine.GlobalContacts).ToArray());
				if (selectedContact == null)
				{
					return;
				}

				softwareContact = new SoftwareContactItem { ContactID = selectedContact.ID.ToString() };
				break;

			case DialogResult.No:
				(DialogResult result, SoftwareContactItem info) dialogResults = UIService.ShowAssignLicense(StringUtils.SplitLines(this.txtVwLicenses.Password));
				if (dialogResults.result != DialogResult.OK)
				{
					return;
				}

				softwareContact = dialogResults.info;
				break;

			default:
				return;
		}

		storeContacts.AppendValues(NameFormattedForTree(this.Engine, softwareContact), LicenseFormattedForTree(softwareContact), softwareContact.Description, softwareContact);

		// Refreshes button states and the remaining-license label for the new row.
		SetControlStates();
	}

	private void OnEditContact(object sender, EventArgs args)
	{
		var selectedRows = tvContacts.Selection.GetSelectedRows();
		// Editing acts only when exactly one row is selected.
		if (selectedRows.IsNullOrEmpty() || selectedRows.Length > 1)
		{
			return;
		}

		if (!storeContacts.GetIter(out var item, selectedRows[0]) ||
		    storeContacts.GetValue(item, 3) is not SoftwareContactItem curSoftwareContact)
		{
			return;
		}
		(DialogResult result, SoftwareContactItem info) dialogResults = UIService.ShowAssignLicense(StringUtils.SplitLines(txtVwLicenses.Password), curSoftwareContact.ContactID, ContactTypeManager.GetSoftwareContactName(this.Engine, curSoftwareContact), curSoftwareContact.License, curSoftwareContact.Description);

		if (dialogResults.result != DialogResult.OK)
		{
			return;
		}

		SoftwareContactItem softwareContact = dialogResults.info;

		// The fields are copied into the existing object, so column 3 keeps the same reference;
		// only the display columns are rewritten below.
		curSoftwareContact.ContactID = softwareContact.ContactID;
		curSoftwareContact.Name = softwareContact.Name;
		curSoftwareContact.License = softwareContact.License;
		curSoftwareContact.Description = softwareContact.Description;

		this.storeContacts.SetValues(item, NameFormattedForTree(this.Engine, curSoftwareContact), LicenseFormattedForTree(curSoftwareContact), curSoftwareContact.Description, curSoftwareContact);
	}

	private void OnDeleteContact(object sender, EventArgs args)
	{
		// Only an explicit No cancels; any other answer goes on to delete.
		if (UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem) == DialogResult.No)
		{
			return;
		}

		// A null selection is treated as empty.
		// Rows are removed from the last one up, so the remaining paths stay valid.
		foreach (var path in Enumerable.Reverse(tvContacts.Selection.GetSelectedRows() ?? []))
		{
			// A path that no longer resolves to a row is skipped.
			if (!storeContacts.GetIter(out var iter, path))
			{
				continue;
			}

			storeContacts.Remove(ref iter);
		}

		SetControlStates();
	}

	private void OnNavigateDownloadUrl(object sender, EventArgs args)
	{
		WebBrowserService.OpenBrowser(txtDownloadUrl.Text);
	}

	private void OnNavigateLicensePortal(object sender, EventArgs args)
	{
		WebBrowserService.OpenBrowser(txtLicensePortal.Text);
	}

	private void OnCopy(object sender, EventArgs args)
	{
		if (canViewSensitive)
		{
			// Copies to the primary selection, and only for users allowed to view sensitive data.
			ClipboardManager.SetText(txtVwLicenses.Password, ClipboardManager.Selection.Primary);
		}
	}

	private void OnCopyLicensedTo(object sender, EventArgs args)
	{
		ClipboardManager.SetText(txtLicensedTo.Text, ClipboardManager.Selection.Primary);
	}

	private void OnPurchaseDateToggle(object sender, EventArgs args)
	{
		SetControlStates();
	}

	private void OnRenewalDateToggle(object sender, EventArgs args)
	{
		SetControlStates();
	}

	/// <summary>
	/// The licensed-to name counts as one used license, so editing it must refresh the
	/// remaining-license label.
	/// </summary>
	private void OnRegistrationNameChange(object sender, EventArgs args)
	{
		SetControlStates();
	}

	/// <summary>
	/// The license count feeds the remaining-license calculation.
	/// </summary>
	private void OnLicenseCountChange(object sender, EventArgs args)
	{
		SetControlStates();
	}

	private void OnContactSelectionChange(object sender, EventArgs args)
	{
		SetControlStates();
	}
}
