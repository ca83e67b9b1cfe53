/*
 * Loads a connection's passport fields into entries, calendars and two combo boxes, and writes
 * them back on save. The constructor reads from the connection it is given, while SaveInConnection
 * writes into whichever connection is passed to it. Both combo boxes keep the value object itself
 * in column 1; saving casts it back to CountryInfo or Gender and stores the code or enum value,
 * not the shown text. The passport number goes through a PasswordEntry paired with a visibility
 * button, unlike the plain name entries.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
    /// <summary>
    /// Editor page for passport details: names, number, three dates, country and gender.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DataEntryPassportConnectionTypeDescriptor))]
    public class PassportDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Both combo stores keep their value object in column 1.
        /// </summary>
        private const int COUNTRY_VALUE_COLUMN = 1;
        private const int GENDER_VALUE_COLUMN = 1;

        #pragma warning disable 0649

        [Builder.Object] private readonly Calendar calExpiration;
        [Builder.Object] private readonly Calendar calDOB;
        [Builder.Object] private readonly Calendar calIssue;
        [Builder.Object] private readonly ComboBox cbCountry;
        [Builder.Object] private readonly ComboBox cbGender;
        [Builder.Object] private readonly Entry txtLastName;
        [Builder.Object] private readonly Entry txtFirstName;
        [Builder.Object] private readonly Entry txtMiddleName;
        [Builder.Object] private readonly ListStore storeCountries;
        private readonly PasswordEntry txtPassportNumber;

        #pragma warning restore 0649

        public PassportDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"));
            // The entry is given the same butVisibility button that was wrapped just above, so
            // that button controls whether the number is shown.
            this.txtPassportNumber = new PasswordEntry(Builder.GetRawOwnedObject("txtPassportNumber"), Builder.GetObject("butVisibility") as Button)
            {
                TouchConnection = this.Connection,
            };

            this.txtFirstName.Text = connection.DataEntry.PassportFirstName;
            this.txtMiddleName.Text = connection.DataEntry.PassportMiddleName;
            this.txtLastName.Text = connection.DataEntry.PassportLastName;
            this.txtPassportNumber.Password = connection.DataEntry.PassportNumber;

            // A date of DateTime.MinValue counts as unset and the calendar shows today; saving
            // then stores today's date.
            this.calExpiration.Date = connection.DataEntry.PassportExpiration == DateTime.MinValue ? DateTime.Today : connection.DataEntry.PassportExpiration;
            this.calIssue.Date = connection.DataEntry.PassportDateOfIssue == DateTime.MinValue ? DateTime.Today : connection.DataEntry.PassportDateOfIssue;
            this.calDOB.Date = connection.DataEntry.PassportDateOfBirth == DateTime.MinValue ? DateTime.Today : connection.DataEntry.PassportDateOfBirth;

            // The predicate picks the gender row equal to the saved value. Save reads column 1 of
            // this combo's model, so the Gender value must sit there.
            WidgetUtils.PopulateLocalized<Gender>(
                this.cbGender,
                value => value == connection.DataEntry.PassportGender);

            // Fills the country list and selects the entry whose code matches the saved one; when
            // none matches no country is selected.
            foreach (CountryInfo info in CountryManager.Countries)
            {
                TreeIter iter = this.storeCountries.AppendValues(info.CountryName, info);

                // Codes are compared with plain equality. If more than one country matched, the
                // last one appended would stay active.
                if (this.Connection.DataEntry.PassportCountryCode == info.CountryCode)
                {
                    this.cbCountry.SetActiveIter(iter);
                }
            }
        }

        /// <summary>
        /// Text fields and dates are written first; saving then fails if no country or gender is
        /// selected, leaving the earlier fields already written.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.DataEntry.PassportFirstName = this.txtFirstName.Text;
            connectionToSave.DataEntry.PassportMiddleName = this.txtMiddleName.Text;
            connectionToSave.DataEntry.PassportLastName = this.txtLastName.Text;
            connectionToSave.DataEntry.PassportNumber = this.txtPassportNumber.Password;
            connectionToSave.DataEntry.PassportExpiration = this.calExpiration.Date;
            connectionToSave.DataEntry.PassportDateOfBirth = this.calDOB.Date;
            connectionToSave.DataEntry.PassportDateOfIssue = this.calIssue.Date;

            // GetActiveIter is false when no row is active, for example when the saved code
            // matched no country in the list.
            if (!this.cbCountry.GetActiveIter(out TreeIter iter))
            {
                return false;
            }

            // Only the country code is stored; the name in column 0 is for display only.
            connectionToSave.DataEntry.PassportCountryCode = ((CountryInfo)this.storeCountries.GetValue(iter, COUNTRY_VALUE_COLUMN)).CountryCode;

            // The same iter variable is reused for the gender combo, which is safe because the
            // country value has already been read.
            if (!this.cbGender.GetActiveIter(out iter))
            {
                return false;
            }

            // Reads through cbGender.Model, since this view holds no field for the gender store.
            connectionToSave.DataEntry.PassportGender = (Gender)this.cbGender.Model.GetValue(iter, GENDER_VALUE_COLUMN);

            return true;
        }
    }
}
