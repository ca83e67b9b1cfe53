/*
 * Edits a data source's ticketing service connection and filter choice in a GTK panel.
 * LoadSettings fills the combos and fields from the edit settings, and the combo Changed handlers
 * keep ticketID and widget visibility in step. RefreshFilters queries the service with the entered
 * server, user name and password to rebuild the filter list. Save validates the credentials, then
 * writes either an all-empty configuration when the type is None or the entered values plus the
 * selected filter. ticketID carries the chosen filter's ID between all of these.
 */
namespace Client.Views.DataSourceSettings.AdvancedDataSourceSettings
{
    using System;
    using System.Linq;
    using Client.Helpers;
    using Client.Views.Controls;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.DataSources;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Gtk;
    using global::RemoteDesktopManager.Business.Shared.Ticketing;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Properties;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public partial class TicketingServiceDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        /// <summary>
        /// Column indexes into the list stores: enum stores keep the value in column 1, and the
        /// filter store keeps the name in column 0 and the ID in column 1, matching the
        /// AppendValues calls.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        private const int COMBOBOX_FILTER_NAME = 0;
        private const int COMBOBOX_FILTER_ID = 1;

        [Builder.Object("cbTicketingType")]
        private readonly ComboBox cbTicketingType;
        [Builder.Object("storeTicketingType")]
        private readonly ListStore storeTicketingType;
        [Builder.Object("txtTicketingServerUri")]
        private readonly Entry txtTicketingServerUri;
        [Builder.Object("txtUsername")]
        private readonly Entry txtUsername;
        [Builder.Object("cbFilter")]
        private readonly ComboBox cbFilter;
        [Builder.Object("storeFilter")]
        private readonly ListStore storeFilter;
        [Builder.Object("butClear")]
        private readonly Button butClear;
        [Builder.Object("cbTicketingEnforcement")]
        private readonly ComboBox cbTicketingEnforcement;
        [Builder.Object("storeTicketingEnforcement")]
        private readonly ListStore storeTicketingEnforcement;
        [Builder.Object("sgTicketing")]
        private readonly SizeGroup sgTicketing;
        /// <summary>
        /// Built by hand rather than by Autoconnect because it wraps two builder objects, the entry
        /// and its visibility toggle.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        /// <summary>
        /// ID of the chosen filter, empty when none is chosen; it drives the clear button's
        /// sensitivity and what Save stores.
        /// </summary>
        private string ticketID = string.Empty;

        public TicketingServiceDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/DataSourceSettings/AdvancedDataSourceSettings/TicketingServiceDataSourceSettingsView.cs"))
        { }

        private TicketingServiceDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));

            // Loading runs before the Changed handlers are attached, so selecting the initial
            // combo rows does not run SetControlStates or OnFilterChange; the explicit call below
            // sets the first visibility state.
            this.LoadSettings(dataSource);

            this.cbTicketingType.Changed += (_, _) => this.SetControlStates();
            this.cbFilter.Changed += this.OnFilterChange;

            this.SetControlStates();
        }

        /// <summary>
        /// Reads the enum from the selected row's value column; with no selection it counts as
        /// None.
        /// </summary>
        private TicketingServiceType CurrentTicketingServiceType =>
            this.cbTicketingType.GetActiveIter(out var iter)
            ? (TicketingServiceType)this.storeTicketingType.GetValue(iter, COMBOBOX_COLUMN_VALUE)
            : TicketingServiceType.None;

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            if (!this.ValidateControls())
            {
                return false;
            }

            if (this.CurrentTicketingServiceType == TicketingServiceType.None)
            {
                // Clear everything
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
            // Enforcement is written only when a row is selected; otherwise the object's existing
            // value stays.
            if (this.cbTicketingEnforcement.GetActiveIter(out var iter))
            {
                dataSourceSettings.TicketingServiceEnforcement = (TicketingServiceEnforcement)this.storeTicketingEnforcement.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
    
            // With no filter chosen, the stored filter id and name are cleared.
            if (!this.cbFilter.GetActiveIter(out var filterIter))
            {
                dataSourceSettings.TicketingServiceFilterID = string.Empty;
                dataSourceSettings.TicketingServiceFilterName = string.Empty;
                return true;
            }

            string filterName = this.storeFilter.GetValue(filterIter, COMBOBOX_FILTER_NAME) as string;
            // A selected row with no name, or an empty ticketID, returns without touching the
            // stored filter fields, so they keep what the settings object already held.
            if (string.IsNullOrEmpty(filterName) || string.IsNullOrEmpty(this.ticketID))
            {
                return true;
            }

            dataSourceSettings.TicketingServiceFilterID = this.ticketID;
            dataSourceSettings.TicketingServiceFilterName = filterName;

            return true;
        }

        /// <summary>
        /// All three fields empty counts as valid, allowing a save with no credentials; once any is
        /// filled, each must be, checked in the order user name, password, URI and stopping with a
        /// message at the first one missing.
        /// </summary>
        private bool ValidateControls()
        {
            if (string.IsNullOrEmpty(this.txtUsername.Text) && string.IsNullOrEmpty(this.txtPassword.Password) && string.IsNullOrEmpty(this.txtTicketingServerUri.Text))
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtTicketingServerUri.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheTicketingServiceURIIsRequired);
                return false;
            }

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings setting = dataSource.GetEditDataSourceSettings();

            // Fills the type combo with localized enum entries and selects the one equal to the
            // stored type.
            EnumHelper.PopulateLocalized<TicketingServiceType>(this.cbTicketingType, value => value == setting.TicketingServiceType);

            // Only set values if the type of Ticket is not set to None
            if (setting.TicketingServiceType != TicketingServiceType.None)
            {
                this.txtTicketingServerUri.Text = setting.TicketingServiceServerUri;
                this.txtUsername.Text = setting.TicketingServiceUsername;
                this.txtPassword.Password = setting.TicketingServicePassword;
                this.ticketID = setting.TicketingServiceFilterID;

                // Without a fetched list, the saved filter is put back as the only row, with its
                // name and ID, so it shows as selected until a refresh.
                var iter = this.storeFilter.AppendValues(setting.TicketingServiceFilterName, this.ticketID);
                this.cbFilter.SetActiveIter(iter);
            }

            // The enforcement combo is filled whatever the type, unlike the fields above.
            EnumHelper.PopulateLocalized<TicketingServiceEnforcement>(this.cbTicketingEnforcement, value => value == setting.TicketingServiceEnforcement);
        }

        /// <summary>
        /// Rebuilds the filter list from the service, reselecting the previous ID without regard to
        /// case and clearing the choice when that ID is no longer offered.
        /// </summary>
        private void RefreshFilters()
        {
            // Kept aside because clearing the store and selecting rows can fire OnFilterChange,
            // which overwrites ticketID.
            var selectedID = this.ticketID;
            this.storeFilter.Clear();

            // The store is already cleared here, so a missing field leaves the list empty after
            // the error message.
            if (string.IsNullOrEmpty(this.txtUsername.Text) || string.IsNullOrEmpty(this.txtPassword.Password) || string.IsNullOrEmpty(this.txtTicketingServerUri.Text))
            {
                UIService.ShowErrorMessage(MsgResources.YouMustFillAllFieldsBeforeContinuing, false);
                return;
            }

            // Get the list of filters and add them to the store
            TicketingServiceFilter[] filters = TicketingServiceManager.GetTicketingServiceSystem(this.txtTicketingServerUri.Text, this.txtUsername.Text, this.txtPassword.Password, this.CurrentTicketingServiceType)?.GetFilters();
            // A null result, from either no service system or no filters, leaves the list empty.
            if (filters == null)
            {
                return;
            }

            // Restores the remembered ID before matching, since the handler may have reset it to
            // empty.
            this.ticketID = selectedID;
            foreach (TicketingServiceFilter filter in filters)
            {
                var filterIter = this.storeFilter.AppendValues(filter.Name, filter.ID);
                // Case is ignored: a returned ID "AbC" selects a saved "abc". Selecting the row
                // runs OnFilterChange, which sets ticketID to this row's ID.
                if (filter.ID != null && filter.ID.ToLowerInvariant() == selectedID.ToLowerInvariant())
                {
                    this.cbFilter.SetActiveIter(filterIter);
                }
            }

            // Click() emits the clear button's clicked signal, the same path as a user press.
            if (filters.FirstOrDefault(f => f.ID.ToLowerInvariant() == this.ticketID.ToLowerInvariant()) == null)
            {
                // Reset filter since it doesn't exist
                this.butClear.Click();
            }
        }

        /// <summary>
        /// Keeps the current password when the generator returns null or empty.
        /// </summary>
        private void OnGeneratePassword(object sender, EventArgs e)
        {
            string pass = UIManager.ShowPasswordGenerator(true, null);
            if (string.IsNullOrEmpty(pass))
            {
                return;
            }

            this.txtPassword.Password = pass;
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            this.RefreshFilters();
        }

        private void OnClear(object sender, EventArgs e)
        {
            // Setting Active to -1 deselects the combo, which fires OnFilterChange; ticketID is
            // then emptied explicitly as well.
            this.cbFilter.Active = -1;
            this.ticketID = string.Empty;
        }

        private void OnFilterChange(object sender, EventArgs e)
        {
            string filterName = string.Empty;
            if (this.cbFilter.GetActiveIter(out var iter))
            {
                // This reads the ID column, so ticketID receives the filter's ID, not its name; a
                // null value becomes empty below.
                filterName = this.storeFilter.GetValue(iter, COMBOBOX_FILTER_ID) as string;
            }

            this.ticketID = filterName ?? string.Empty;

            this.SetControlStates();
        }

        /// <summary>
        /// The ticketing rows show only for a chosen service type; the filter can be cleared only
        /// while one is set.
        /// </summary>
        private void SetControlStates()
        {
            foreach (var widget in this.sgTicketing.Widgets)
            {
                this.UpdateWidgetVisibility(widget);
            }
            this.butClear.Sensitive = !string.IsNullOrEmpty(this.ticketID);
        }

        /// <summary>
        /// Each widget in the size group is shown for any type other than None and hidden for None.
        /// </summary>
        private void UpdateWidgetVisibility(Widget w)
        {
            w.Visible = this.CurrentTicketingServiceType != TicketingServiceType.None;
        }
    }
}
