/*
 * Ticketing service settings page: the user picks a service type, enters a server URI, username
 * and password, and can fetch the service's filters to choose one. LoadSettings fills the controls
 * from the stored settings and shows only the saved filter until a refresh queries the service.
 * The ticketID field carries the selected filter's ID between the combo's change handler, the
 * refresh, the clear button and Save. Save validates the credentials, then either clears every
 * ticketing setting when the type is None or writes the entered values.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Shared.Ticketing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.SystemSettings.AdvancedSystemSettings
{
    public partial class TicketingServiceSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Column of the type and enforcement stores that holds the enum value; column 0 is not
        /// read here.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Filter store columns: display name at 0 and filter ID at 1, matching the order used in
        /// AppendValues.
        /// </summary>
        private const int COMBOBOX_FILTER_NAME = 0;
        private const int COMBOBOX_FILTER_ID = 1;

        [Builder.Object] private readonly ComboBox cbTicketingType;
        [Builder.Object] private readonly ListStore storeTicketingType;
        [Builder.Object] private readonly Entry txtTicketingServerUri;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly ComboBox cbFilter;
        [Builder.Object] private readonly ListStore storeFilter;
        [Builder.Object] private readonly Button butClear;
        [Builder.Object] private readonly ComboBox cbTicketingEnforcement;
        [Builder.Object] private readonly ListStore storeTicketingEnforcement;
        [Builder.Object] private readonly SizeGroup sgTicketing;
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Kept in step with the filter combo by OnFilterChange and OnClear, and read by Save and
        /// RefreshFilters.
        /// </summary>
        private string ticketID = string.Empty;

        public TicketingServiceSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private TicketingServiceSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(TicketingServiceSystemSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The password field and its visibility toggle are wrapped by hand from their builder
            // objects rather than bound as fields.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));

            // Settings are loaded before the Changed handlers are attached, so filling the combos
            // does not run them; SetControlStates is then called once by hand.
            this.LoadSettings(this.Engine.DataSource);
            this.cbTicketingType.Changed += (_, _) =>
            {
                this.SetControlStates();
            };
            this.cbFilter.Changed += this.OnFilterChange;
            this.SetControlStates();
        }

        private TicketingServiceType CurrentTicketingServiceType
        {
            get
            {
                // With no active row the type reads as None, which Save treats as turning the
                // service off.
                if (!this.cbTicketingType.GetActiveIter(out var iter))
                {
                    return TicketingServiceType.None;
                }
                return (TicketingServiceType)this.storeTicketingType.GetValue(iter, COMBOBOX_COLUMN_VALUE);

            }
        }

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            if (!this.ValidateControls())
                return false;

            // Type None wipes every ticketing setting, whatever the text fields hold.
            if (this.CurrentTicketingServiceType == TicketingServiceType.None)
            {
                dataSourceSettings.TicketingServiceServerUri = string.Empty;
                dataSourceSettings.TicketingServiceUsername = string.Empty;
                dataSourceSettings.TicketingServicePassword = string.Empty;
                dataSourceSettings.TicketingServiceFilterID = string.Empty;
                dataSourceSettings.TicketingServiceFilterName = string.Empty;
                dataSourceSettings.TicketingServiceEnforcement = TicketingServiceEnforcement.None;
                dataSourceSettings.TicketingServiceType = TicketingServiceType.None;
                return true;
            }

            dataSourceSettings.TicketingServiceType = this.CurrentTicketingServiceType;
            dataSourceSettings.TicketingServiceServerUri = this.txtTicketingServerUri.Text;
            dataSourceSettings.TicketingServiceUsername = this.txtUsername.Text;
            dataSourceSettings.TicketingServicePassword = this.txtPassword.Password;

            // If no enforcement row is active, the stored enforcement is left unchanged.
            if (this.cbTicketingEnforcement.GetActiveIter(out var iter))
            {
                dataSourceSettings.TicketingServiceEnforcement = (TicketingServiceEnforcement)this.storeTicketingEnforcement.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            // With no filter selected, the filter ID and name are cleared. A selected entry lacking
            // a name or ID leaves them as they were.
            if (!this.cbFilter.GetActiveIter(out var filterIter))
            {
                dataSourceSettings.TicketingServiceFilterID = string.Empty;
                dataSourceSettings.TicketingServiceFilterName = string.Empty;
                return true;
            }

            var filterName = this.storeFilter.GetValue(filterIter, COMBOBOX_FILTER_NAME) as string;

            if (string.IsNullOrEmpty(filterName) || string.IsNullOrEmpty(this.ticketID))
            {
                return true;
            }

            dataSourceSettings.TicketingServiceFilterID = this.ticketID;
            dataSourceSettings.TicketingServiceFilterName = filterName;

            return true;
        }

        private bool ValidateControls()
        {
            // All three fields empty is accepted. Otherwise each field is required, checked in the
            // order username, password, URI, and only the first missing one is reported.
            if (string.IsNullOrEmpty(this.txtUsername.Text) && string.IsNullOrEmpty(this.txtPassword.Password) && string.IsNullOrEmpty(this.txtTicketingServerUri.Text))
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtTicketingServerUri.Text))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheTicketingServiceURIIsRequired);
                return false;
            }

            return true;
        }

        private void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            this.cbTicketingType.PopulateLocalized<TicketingServiceType>(x => x == settings.TicketingServiceType, null);

            // The text fields and the filter are filled only for a configured type; for None they
            // are left as they are.
            if (settings.TicketingServiceType != TicketingServiceType.None)
            {
                this.txtTicketingServerUri.Text = settings.TicketingServiceServerUri;
                this.txtUsername.Text = settings.TicketingServiceUsername;
                this.txtPassword.Password = settings.TicketingServicePassword;

                this.ticketID = settings.TicketingServiceFilterID;
                // The saved filter is added as the only row so it shows without contacting the
                // service; RefreshFilters replaces it with the live list.
                var iter = this.storeFilter.AppendValues(settings.TicketingServiceFilterName, this.ticketID);
                this.cbFilter.SetActiveIter(iter);
            }

            this.cbTicketingEnforcement.PopulateLocalized<TicketingServiceEnforcement>(
                x => x == settings.TicketingServiceEnforcement,
                null);
        }

        private void RefreshFilters()
        {
            // Clearing the store can drop the active row and run OnFilterChange, which blanks
            // ticketID, so the ID is saved first and restored after the fetch.
            var selectedID = this.ticketID;
            this.storeFilter.Clear();

            // The store is already empty here, so missing credentials leave no filters listed.
            if (string.IsNullOrEmpty(this.txtUsername.Text) || string.IsNullOrEmpty(this.txtPassword.Password) || string.IsNullOrEmpty(this.txtTicketingServerUri.Text))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.YouMustFillAllFieldsBeforeContinuing, false, false);
                return;
            }

            // A null service or a null filter list ends the refresh with an empty list.
            var filters = TicketingServiceManager.GetTicketingServiceSystem(this.txtTicketingServerUri.Text, this.txtUsername.Text, this.txtPassword.Password, this.CurrentTicketingServiceType)?.GetFilters();

            if (filters == null)
                return;

            this.ticketID = selectedID;
            foreach (var filter in filters)
            {
                var filterIter = this.storeFilter.AppendValues(filter.Name, filter.Id);
                // IDs match case-insensitively, so a saved "ABC" selects a returned "abc".
                // Selecting a row runs OnFilterChange, which sets ticketID to that row's ID.
                if (filter.Id != null && filter.Id.ToLowerInvariant() == selectedID.ToLowerInvariant())
                {
                    this.cbFilter.SetActiveIter(filterIter);
                }
            }

            // If no returned filter has the kept ID, the clear button is clicked as a user would
            // click it, which drops the selection and the ID.
            if (filters.FirstOrDefault(f => f.Id.ToLowerInvariant() == this.ticketID.ToLowerInvariant()) == null)
            {
                this.butClear.Click();
            }
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            this.RefreshFilters();
        }

        private void OnClear(object sender, EventArgs e)
        {
            // Setting Active to -1 deselects the row; ticketID is also blanked explicitly.
            this.cbFilter.Active = -1;
            this.ticketID = string.Empty;
        }

        private void OnFilterChange(object sender, EventArgs e)
        {
            // ticketID follows the selected row's ID column; no selection or a null ID gives an
            // empty string.
            string filterID = string.Empty;
            if (this.cbFilter.GetActiveIter(out var filterIter))
            {
                filterID = this.storeFilter.GetValue(filterIter, COMBOBOX_FILTER_ID) as string;
            }
            this.ticketID = filterID ?? string.Empty;
            this.SetControlStates();
        }

        /// <summary>
        /// Shows the given widget only while a ticketing type other than None is selected.
        /// </summary>
        private void bhs(Widget w)
        {
            w.Visible = this.CurrentTicketingServiceType != TicketingServiceType.None;
        }
    }
}
