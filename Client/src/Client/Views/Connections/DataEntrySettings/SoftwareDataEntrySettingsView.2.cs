/*
 * Edits the software license part of a connection's data entry: name, version, serials, licensing
 * dates, language, vendor, links and the contacts each license is assigned to. The constructor
 * wraps the builder widgets for serials and dates before LoadSettings fills every control from the
 * connection. SetControlStates then sets which controls are enabled and the remaining-license
 * label. Every toggle, change and selection handler calls SetControlStates again, so enabled
 * states stay in step with the data. Contacts live in storeContacts, whose fourth column holds the
 * SoftwareContactItem itself. SaveInConnection rebuilds the contact list from that column and
 * writes each field back, but writes serials and the hidden flag only for users allowed to view
 * sensitive data.
 */
using System;
using System.Linq;
using Client.Controls;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntrySoftwareConnectionTypeDescriptor))]
    public class SoftwareDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Uses the formatted name, except when a contact ID is set but its name resolves to empty.
        /// In that case it shows the lblMissing text in angle brackets, so a contact whose name
        /// cannot be resolved is still visible as a row.
        /// </summary>
        private static string NameFormattedForTree(SoftwareContactItem contact)
        {
            return string.IsNullOrEmpty(contact.ContactID) || !string.IsNullOrEmpty(contact.GetFormattedName()) ? contact.GetFormattedName() : $"<{UIResources.lblMissing}>";
        }

        /// <summary>
        /// Any non-empty license becomes the same fixed run of asterisks, so the tree shows neither
        /// the license nor its length.
        /// </summary>
        private static string LicenseFormattedForTree(SoftwareContactItem contact)
        {
            return string.IsNullOrEmpty(contact.License) ? string.Empty : "********";
        }

        [UI] private readonly Label lblAssignTo = null;
        [UI] private readonly Entry txtSoftware = null;
        [UI] private readonly Entry txtVersion = null;
        [UI] private readonly Entry txtBuild = null;
        [UI] private readonly Entry txtLicensedTo = null;
        [UI] private readonly SpinButton sbLicenseCount = null;
        [UI] private readonly ComboBox cbHidden = null;
        [UI] private readonly ListStore storeHidden = null;
        [UI] private readonly Button butCopy = null;
        /// <summary>
        /// Wrapper that holds the serials text and hides it until its reveal button is used.
        /// </summary>
        private readonly PasswordTextView txtVwLicenses;

        [UI] private readonly TreeView tvContacts = null;
        [UI] private readonly ListStore storeContacts = null;
        [UI] private readonly Button butAddContact = null;
        [UI] private readonly Button butEditContact = null;
        [UI] private readonly Button butDeleteContact = null;

        [UI] private readonly Entry txtEmail = null;
        [UI] private readonly CheckButton chkPurchaseDate = null;
        private readonly DateTimeSelector dtsPurchaseDate;
        
        [UI] private readonly CheckButton chkRenewalDate = null;
        private readonly DateTimeSelector dtsRenewalDate;
        
        [UI] private readonly ComboBox cbLanguage = null;
        [UI] private readonly ListStore storeLanguage = null;
        [UI] private readonly Entry txtManufacturer = null;
        [UI] private readonly Entry txtSupplier = null;
        
        [UI] private readonly CheckButton chkSubscription = null;
        [UI] private readonly CheckButton chkAutomaticRenewal = null;
        [UI] private readonly Entry txtDownloadUrl = null;
        [UI] private readonly Entry txtLicensePortal = null;
        
        /// <summary>
        /// Set at the end of LoadSettings. It decides whether serials and the hidden flag are
        /// saved, and whether copying is enabled.
        /// </summary>
        private bool canViewSensitive;


        public SoftwareDataEntrySettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // The reveal button is wired up before the serials view that is handed the same
            // button.
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPassword"));
            this.txtVwLicenses = new PasswordTextView(this.Builder.GetRawOwnedObject("txtVwLicenses"), (Builder.GetObject("butRevealPassword") as Button))
            {
                TouchConnection = connection,
                IsSensitiveOnly = true
            };
            this.dtsPurchaseDate = new DateTimeSelector(this.Builder.GetRawOwnedObject("dtsPurchaseDate"));
            this.dtsRenewalDate = new DateTimeSelector(this.Builder.GetRawOwnedObject("dtsRenewalDate"));
            // LoadSettings must run before SetControlStates, because it fills the date checkboxes
            // and the contact store and sets canViewSensitive, all of which SetControlStates
            // reads.
            this.LoadSettings();
            SetControlStates();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // An entry without a Software type info gets none of these fields written, and the
            // save still reports success.
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.Software) == null)
            {
                return true;
            }

            connectionToSave.DataEntry.Software = this.txtSoftware.Text;
            connectionToSave.DataEntry.SoftwareVersion = this.txtVersion.Text;
            connectionToSave.DataEntry.SoftwareBuild = this.txtBuild.Text;
            connectionToSave.DataEntry.SoftwareUserName = this.txtLicensedTo.Text;
            connectionToSave.DataEntry.SoftwareLicenseCount = this.sbLicenseCount.ValueAsInt;
            // Without view permission, the stored serials and hidden flag are left as they were.
            if (canViewSensitive)
            {
                connectionToSave.DataEntry.SoftwareSerials = this.txtVwLicenses.Password;

                if (this.cbHidden.GetActiveIter(out var iterHidden))
                {
                    // Column 1 of storeHidden holds the DefaultBoolean value; column 0 holds its
                    // label.
                    connectionToSave.DataEntry.SoftwareHidden =
                        (DefaultBoolean) this.storeHidden.GetValue(iterHidden, 1);
                }
            }

            connectionToSave.DataEntry.SoftwareEmail = this.txtEmail.Text;
            // An unchecked date box clears the date, even though the selector still holds a value.
            connectionToSave.DataEntry.SoftwarePurchase = this.chkPurchaseDate.Active ? this.dtsPurchaseDate.Date : null;
            connectionToSave.DataEntry.SoftwareExpiration = this.chkRenewalDate.Active ? this.dtsRenewalDate.Date : null;
            connectionToSave.DataEntry.SoftwareLanguage = this.cbLanguage.Entry.Text;
            connectionToSave.DataEntry.SoftwareManufacturer = this.txtManufacturer.Text;
            connectionToSave.DataEntry.SoftwareSupplier = this.txtSupplier.Text;
            connectionToSave.DataEntry.SoftwareIsSubscription = this.chkSubscription.Active;
            connectionToSave.DataEntry.SoftwareIsAutomaticRenewal = this.chkAutomaticRenewal.Active;
            connectionToSave.DataEntry.DownloadUrl = this.txtDownloadUrl.Text;
            connectionToSave.DataEntry.SoftwareLicensePortal = this.txtLicensePortal.Text;

            var contactList = new System.Collections.Generic.List<SoftwareContactItem>();
            // Returning false from the callback lets Foreach continue to the next row, so every
            // row is collected in store order.
            this.storeContacts.Foreach((model, _, iter) =>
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
            // Copying serials follows view permission even in view-only mode.
            this.butCopy.Sensitive = this.canViewSensitive;
        }

        private void LoadSettings()
        {
            BaseConnectionDataSource dataSource = DataSourceManager.CurrentUIDataSource;
            if (dataSource.ForceSecureFieldsWhenAvailable && dataSource.MustResolveSensitiveProperties)
            {
                // Runs before any sensitive field below is read from the entry.
                ActionManager.ResolveSensitives(Connection);
            }

            this.txtSoftware.Text = Connection.DataEntry.Software;
            this.txtVersion.Text = Connection.DataEntry.SoftwareVersion;
            this.txtBuild.Text = Connection.DataEntry.SoftwareBuild;
            this.txtLicensedTo.Text = Connection.DataEntry.SoftwareUserName;
            this.sbLicenseCount.Value = Connection.DataEntry.SoftwareLicenseCount;
            this.txtVwLicenses.Password = Connection.DataEntry.SoftwareSerials;
            this.txtEmail.Text = Connection.DataEntry.SoftwareEmail;
            this.chkPurchaseDate.Active = Connection.DataEntry.SoftwarePurchase != null;
            // With no stored date, the box is unchecked and the selector shows today as a starting
            // value.
            this.dtsPurchaseDate.Date = Connection.DataEntry.SoftwarePurchase ?? DateTime.Today;
            this.chkRenewalDate.Active = Connection.DataEntry.SoftwareExpiration != null;
            this.dtsRenewalDate.Date = Connection.DataEntry.SoftwareExpiration ?? DateTime.Today;
            
            LocalizationManager.LoadLanguages(this.cbLanguage, Connection.DataEntry.SoftwareLanguage);
            // The combo first gets its built-in languages. Then it appends the values returned for
            // all connections of the current engine, which are passed the names already in the
            // combo. Each value is added as both label and value.
            foreach (string language in SoftwareManager.GetAllSoftwareLanguages(EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections, this.cbLanguage.GetValues<LocalizationManager.LanguageInfo>().Select(languageInfo => languageInfo.ToString()).ToArray()))
            {
                this.storeLanguage.AppendValues(language, language);
            }

            // The stored language is written to the combo's entry after the list is filled, so a
            // value that appears in no list entry is still shown.
            this.cbLanguage.Entry.Text = Connection.DataEntry.SoftwareLanguage;
            this.txtManufacturer.Text = Connection.DataEntry.SoftwareManufacturer;
            this.txtSupplier.Text = Connection.DataEntry.SoftwareSupplier;
            
            this.chkSubscription.Active = Connection.DataEntry.SoftwareIsSubscription;
            this.chkAutomaticRenewal.Active = Connection.DataEntry.SoftwareIsAutomaticRenewal;
            this.txtDownloadUrl.Text = Connection.DataEntry.DownloadUrl;
            this.txtLicensePortal.Text = Connection.DataEntry.SoftwareLicensePortal;
            
            this.storeContacts.Clear();
            foreach (SoftwareContactItem contact in this.Connection.DataEntry.SoftwareContacts)
            {
                // Row layout: display name, masked license, description, and the contact object
                // that SaveInConnection and the edit handler read back.
                storeContacts.AppendValues(NameFormattedForTree(contact), LicenseFormattedForTree(contact), contact.Description, contact);
            }
            
            // The None value is labelled as the default that acts as true.
            this.cbHidden.PopulateLocalized(value => value == Connection.DataEntry.SoftwareHidden, null, new System.Collections.Generic.Dictionary<DefaultBoolean, string>
            {
                { DefaultBoolean.None, BusinessResources.DefaultBoolean_Default + " (" + BusinessResources.DefaultBoolean_True + ")" }
            });
            if (dataSource.ForceSecureFieldsWhenAvailable)
            {
                // Forced secure fields override the stored hidden setting with True;
                // SetControlStates then locks the combo.
                this.cbHidden.SetValue(DefaultBoolean.True);
            }

            this.canViewSensitive = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(Connection);
        }

        private void SetControlStates()
        {
            this.dtsPurchaseDate.Sensitive = this.chkPurchaseDate.Active;
            this.dtsRenewalDate.Sensitive = this.chkRenewalDate.Active;
            this.cbHidden.Sensitive = this.canViewSensitive && !DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable;
            this.butCopy.Sensitive = this.canViewSensitive;
            var numOfSelections = this.tvContacts.Selection.CountSelectedRows();
            // Editing needs exactly one selected contact, while deleting works for one or more.
            this.butEditContact.Sensitive = numOfSelections == 1;
            this.butDeleteContact.Sensitive = numOfSelections > 0;
            this.UpdateLicenseRemainingLabel();
        }

        /// <summary>
        /// Counts one license for a non-empty Licensed To name plus one per contact row, and
        /// subtracts them from the license count, never going below zero. For example, a count of 5
        /// with a name and 2 contacts leaves 2, shown in brackets with the unassigned text after
        /// the Assign To heading. A count of 1 with the same data gives -2, which becomes 0, and
        /// only the heading is shown.
        /// </summary>
        private void UpdateLicenseRemainingLabel()  
        {
            var numOfAssignedLicense = 0;
            if (!string.IsNullOrEmpty(this.txtLicensedTo.Text)) numOfAssignedLicense += 1;
            numOfAssignedLicense += this.storeContacts.IterNChildren();
            var availableLicenseCount = Math.Max(this.sbLicenseCount.ValueAsInt - numOfAssignedLicense, 0);
            this.lblAssignTo.Text = availableLicenseCount == 0 ? UIResources.gbAssignTo : $"{UIResources.gbAssignTo} ({availableLicenseCount} {UIResources.lblUnassigned.ToLower()})";
        }

        private void OnAddContact(object sender, EventArgs args)
        {
            SoftwareContactItem contactItem;
            // Yes picks an existing contact, No opens a custom license assignment, and any other
            // result cancels.
            switch (UIService.ShowYesNoCancelMessage(null, MsgResources.WhatKindOfResourceDoYouWantToAdd, UIResources.lblExisting, UIResources.lblCustom))
            {
                case System.Windows.Forms.DialogResult.Yes:

                    // Offers the current engine's contacts together with the global contacts. Only
                    // the chosen contact's ID is kept.
                    var contact = UIService.SelectCredential(EngineCurrencyManager.CurrentUIEngine.FindConnections(ConnectionContent.Contact).Concat(EngineCurrencyManager.GlobalEngine.GlobalContacts).ToArray());
                    if (contact == null)
                    {
                        return;
                    }

                    contactItem = new SoftwareContactItem
                    {
                        ContactID = contact.ID.ToString()
                    };
                    break;

                case System.Windows.Forms.DialogResult.No:
                    // The serials are split into lines so that the dialog can offer them as the
                    // licenses to assign.
                    var (dialogResult, contactCustom) = UIService.ShowAssignLicense(StringUtils.SplitLines(this.txtVwLicenses.Password), "", "", "", "");
                    if (dialogResult != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }

                    contactItem = contactCustom;
                    break;

                default:
                    return;
            }
            
            storeContacts.AppendValues(NameFormattedForTree(contactItem), LicenseFormattedForTree(contactItem), contactItem.Description, contactItem);
            this.SetControlStates();
        }

        private void OnEditContact(object sender, EventArgs args)
        {
            var selections = tvContacts.Selection.GetSelectedRows();
            // Does nothing unless exactly one row is selected.
            if (selections.IsNullOrEmpty() || selections.Length > 1)
            {
                return;
            }

            if (!storeContacts.GetIter(out var iter, selections[0]) || !(storeContacts.GetValue(iter, 3) is SoftwareContactItem contact))
            {
                return;
            }

            var (dialogResult, contactCustom) = UIService.ShowAssignLicense(StringUtils.SplitLines(this.txtVwLicenses.Password), contact.ContactID, ContactTypeManager.GetSoftwareContactName(contact), contact.License, contact.Description);
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The object stored in the row is changed in place, so SaveInConnection later picks up
            // these values from the store.
            contact.ContactID = contactCustom.ContactID;
            contact.Name = contactCustom.Name;
            contact.License = contactCustom.License;
            contact.Description = contactCustom.Description;
            
            // Rewrites the row's display columns so that the tree shows the edited name, license
            // mask and description.
            storeContacts.SetValues(iter, NameFormattedForTree(contact), LicenseFormattedForTree(contact), contact.Description, contact);
        }

        private void OnDeleteContact(object sender, EventArgs args)
        {
            // Only an explicit No cancels; any other answer goes on to delete.
            if (UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            // A null selection is treated as empty.
            foreach (var selectedPath in (this.tvContacts.Selection.GetSelectedRows() ?? System.Array.Empty<TreePath>()).Reverse())
            {
                if (storeContacts.GetIter(out var iter, selectedPath))
                {
                    // Removing a row shifts the rows after it, so paths are walked from last to
                    // first to keep the remaining ones valid.
                    storeContacts.Remove(ref iter);
                }
            }

            // Refreshes the button states and the remaining-license count after rows are removed.
            SetControlStates();
        }

        private void OnNavigateDownloadUrl(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(this.txtDownloadUrl.Text);
        }

        private void OnNavigateLicensePortal(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(this.txtLicensePortal.Text);
        }

        private void OnCopy(object sender, EventArgs args)
        {
            // Checks permission again, since the handler can run whatever state the button is in.
            if (canViewSensitive)
            {
                ClipboardManager.SetText(this.txtVwLicenses.Password);
            }
        }

        private void OnCopyLicensedTo(object sender, EventArgs args)
        {
            ClipboardManager.SetText(this.txtLicensedTo.Text);
        }

        private void OnPurchaseDateToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        
        private void OnRenewalDateToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// The Licensed To name counts as one assigned license, so the remaining-license label must
        /// be updated.
        /// </summary>
        private void OnRegistrationNameChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        
        /// <summary>
        /// The remaining-license label depends on this count.
        /// </summary>
        private void OnLicenseCountChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        /// <summary>
        /// Edit and delete availability depend on how many contacts are selected.
        /// </summary>
        private void OnContactSelectionChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
