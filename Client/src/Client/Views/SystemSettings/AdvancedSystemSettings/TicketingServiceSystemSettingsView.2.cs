/*
 * Edits the ticketing service part of a data source's settings: service type, server URI,
 * credentials, enforcement mode and an optional filter. LoadSettings fills the widgets from the
 * data source, the refresh action fetches the filter list from the chosen service, and Save
 * validates the fields and writes everything into a DataSourceSettings. The ticketID field is the
 * shared filter state: LoadSettings, OnFilterChange, OnClear and RefreshFilters keep it equal to
 * the selected filter's ID, and Save reads it instead of the combo's ID column. Choosing None
 * discards all ticketing values on save.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using RemoteDesktopManager.Business.Shared.Ticketing;
using UI = Gtk.Builder.ObjectAttribute;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.SystemSettings.AdvancedSystemSettings
{
    public partial class TicketingServiceSystemSettingsView : BaseSystemSettingsView
    {
        // ComboBox enums
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Columns of storeFilter: the name at 0 and the ID at 1, matching the order used by both
        /// AppendValues calls.
        /// </summary>
        private const int COMBOBOX_FILTER_NAME = 0;
        private const int COMBOBOX_FILTER_ID = 1;

        #region Widgets
#pragma warning disable CS0649, IDE0044
        [UI] private readonly ComboBox cbTicketingType;
        [UI] private readonly ListStore storeTicketingType;
        [UI] private readonly Entry txtTicketingServerUri;
        [UI] private readonly Entry txtUsername;
        [UI] private readonly ComboBox cbFilter;
        [UI] private readonly ListStore storeFilter;
        [UI] private readonly Button butClear;
        [UI] private readonly ComboBox cbTicketingEnforcement;
        [UI] private readonly ListStore storeTicketingEnforcement;
        [UI] private readonly SizeGroup sgTicketing;
        /// <summary>
        /// This field is not bound by the builder attribute; the constructor builds it from the
        /// password entry and the visibility button objects.
        /// </summary>
        private readonly PasswordEntry txtPassword;
#pragma warning restore CS0649
        #endregion

        public TicketingServiceSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// ID of the selected filter, or empty when none is selected.
        /// </summary>
        string ticketID = string.Empty;

        private TicketingServiceSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(TicketingServiceSystemSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));
            
            // Settings are loaded before the Changed handlers are attached, so selecting the saved
            // filter here does not go through OnFilterChange; LoadSettings sets ticketID itself.
            LoadSettings(dataSource);

            cbTicketingType.Changed += (_, _) => { SetControlStates(); };
            cbFilter.Changed += OnFilterChange;

            // Run once explicitly, because no Changed handler was attached while the settings were
            // loaded.
            SetControlStates();
        }

        TicketingServiceType CurrentTicketingServiceType
        {
            get
            {
                // No active row reads as None, so an unselected type behaves like having no
                // ticketing service.
                if (!cbTicketingType.GetActiveIter(out var iter))
                {
                    return TicketingServiceType.None;
                }

                return (TicketingServiceType)storeTicketingType.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            if (!ValidateControls())
            {
                return false;
            }

            // Returning here skips the filter code entirely and resets enforcement to IfConfigured
            // rather than keeping the chosen value.
            if (CurrentTicketingServiceType == TicketingServiceType.None)
            {
                dataSourceSettings.TicketingServiceServerUri = string.Empty;
                dataSourceSettings.TicketingServiceUsername = string.Empty;
                dataSourceSettings.TicketingServicePassword = string.Empty;
                dataSourceSettings.TicketingServiceFilterID = string.Empty;
                dataSourceSettings.TicketingServiceFilterName = string.Empty;
                dataSourceSettings.TicketingServiceEnforcement = TicketingServiceEnforcement.IfConfigured;
                dataSourceSettings.TicketingServiceType = TicketingServiceType.None;
                return true;
            }

            dataSourceSettings.TicketingServiceType = CurrentTicketingServiceType;

            dataSourceSettings.TicketingServiceServerUri = txtTicketingServerUri.Text;
            dataSourceSettings.TicketingServiceUsername = txtUsername.Text;
            dataSourceSettings.TicketingServicePassword = txtPassword.Password;

            // With no enforcement row active, the previous enforcement value is kept.
            if (cbTicketingEnforcement.GetActiveIter(out var iter2))
            {
                dataSourceSettings.TicketingServiceEnforcement = (TicketingServiceEnforcement)storeTicketingEnforcement.GetValue(iter2, COMBOBOX_COLUMN_VALUE);
            }

            // With no row selected the filter fields are cleared. A selected row is written only
            // when both its name and ticketID are non-empty; otherwise the fields keep whatever
            // dataSourceSettings already held.
            if (!cbFilter.GetActiveIter(out var iter))
            {
                dataSourceSettings.TicketingServiceFilterID = string.Empty;
                dataSourceSettings.TicketingServiceFilterName = string.Empty;
                return true;
            }

            if (storeFilter.GetValue(iter, COMBOBOX_FILTER_NAME) is not string filterName)
            {
                return true;
            }

            if (string.IsNullOrEmpty(filterName) || string.IsNullOrEmpty(ticketID))
            {
                return true;
            }

            dataSourceSettings.TicketingServiceFilterID = ticketID;
            dataSourceSettings.TicketingServiceFilterName = filterName;

            return true;
        }

        private bool ValidateControls()
        {
            // All three fields empty is accepted, so a type can be saved with no server or
            // credentials; otherwise every field is required. For example, with only the URI
            // filled, only the user name message appears, because the checks stop at the first
            // gap.
            if (string.IsNullOrEmpty(txtUsername.Text) && string.IsNullOrEmpty(txtPassword.Password) && string.IsNullOrEmpty(txtTicketingServerUri.Text))
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtPassword.Password))
            {
                UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtTicketingServerUri.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheTicketingServiceURIIsRequired);
                return false;
            }

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            // The ticketing fields and the filter are filled only for a configured type, while
            // enforcement is populated either way.
            var setting = dataSource.GetEditDataSourceSettings();

            WidgetUtils.PopulateLocalized<TicketingServiceType>(cbTicketingType, value => value == setting.TicketingServiceType);

            if (setting.TicketingServiceType != TicketingServiceType.None)
            {
                txtTicketingServerUri.Text = setting.TicketingServiceServerUri;
                txtUsername.Text = setting.TicketingServiceUsername;
                txtPassword.Password = setting.TicketingServicePassword;
                ticketID = setting.TicketingServiceFilterID;

                // The saved filter becomes the only row, so its name shows without contacting the
                // service; a refresh replaces it with the real list.
                var res = storeFilter.AppendValues(setting.TicketingServiceFilterName, ticketID);
                cbFilter.SetActiveIter(res);
            }

            WidgetUtils.PopulateLocalized<TicketingServiceEnforcement>(cbTicketingEnforcement, value => value == setting.TicketingServiceEnforcement);
        }

        /// <summary>
        /// The store is cleared before the credential check. A refresh with missing fields
        /// therefore still empties the list, and with it the selection and ticketID.
        /// </summary>
        private void RefreshFilters()
        {
            // Saved first because clearing the store drops the selection, which raises Changed and
            // lets OnFilterChange set ticketID to empty.
            var selectedID = ticketID;
            storeFilter.Clear();

            if (string.IsNullOrEmpty(txtUsername.Text) || string.IsNullOrEmpty(txtPassword.Password) || string.IsNullOrEmpty(txtTicketingServerUri.Text))
            {
                UIService.ShowErrorMessage(MsgResources.YouMustFillAllFieldsBeforeContinuing, false);
                return;
            }

            var ticketingSystem = TicketingServiceManager.GetTicketingServiceSystem(txtTicketingServerUri.Text, txtUsername.Text, txtPassword.Password, CurrentTicketingServiceType);
            // A null system or a null filter list leaves the store empty, with no message shown.
            var filters = ticketingSystem?.GetFilters();

            if (filters == null)
            {
                return;
            }

            // Restored only when filters came back; on the early returns, ticketID stays as the
            // clear left it.
            ticketID = selectedID;
            foreach (var filter in filters)
            {
                var filterIter = storeFilter.AppendValues(filter.Name, filter.ID);
                // Matching ignores case, so a saved ID "ABC" selects the row whose ID is "abc".
                // Selecting it runs OnFilterChange, which sets ticketID to the row's own spelling.
                // Rows with a null ID are never selected.
                if (filter.ID != null && filter.ID.ToLowerInvariant() == selectedID.ToLowerInvariant())
                {
                    cbFilter.SetActiveIter(filterIter);
                }
            }

            // When the remembered ID is not in the new list, clicking the Clear button drops the
            // selection and ticketID, so a stale ID does not carry into Save.
            if (filters.FirstOrDefault(f => f.ID.ToLowerInvariant() == ticketID.ToLowerInvariant()) == null)
            {
                butClear.Click();
            }
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            RefreshFilters();
        }

        private void OnClear(object sender, EventArgs e)
        {
            // -1 removes the combo's selection, and ticketID is emptied here as well rather than
            // left to the Changed handler.
            cbFilter.Active = -1;
            ticketID = string.Empty;
        }

        private void OnFilterChange(object sender, EventArgs e)
        {
            string filterID = string.Empty;

            if (cbFilter.GetActiveIter(out var iter))
            {
                // A non-string ID cell gives null, which becomes empty below.
                filterID = storeFilter.GetValue(iter, COMBOBOX_FILTER_ID) as string;
            }

            ticketID = filterID ?? string.Empty;

            SetControlStates();
        }

        private void UpdateWidgetVisibility(Widget w)
        {
            // The widget is visible only when a service type other than None is selected.
            w.Visible = CurrentTicketingServiceType != TicketingServiceType.None;
        }
    }
}
