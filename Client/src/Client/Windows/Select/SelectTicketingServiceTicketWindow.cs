/*
 * Modal dialog for choosing a ticket from the ticketing system configured in the current
 * data-source settings. When shown, it fills the filter combo with the system's filters, adding
 * the saved default filter if the list lacks it, and makes the default row active. Changing the
 * filter or pressing Refresh clears the search text and reloads the ticket store from the system
 * for the active filter. The store is displayed through a filter model, which matches the search
 * against summary or code, and a sort model ordered by the code column. Ticket reads the selected
 * row, and Ok responds only when a ticket is selected.
 */
using Client.Helpers;
using Client.Utils;

using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.Business.Shared.Ticketing;
using Daldevel.RemoteDesktopManager.Business.TicketingSystems;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows.Select
{
    public class SelectTicketingServiceTicketWindow : BaseModalDialog
    {

        /// <summary>
        /// TICKET_VALUE_COLUMN is the fifth value appended in LoadItemsInTreeView, the ticket
        /// object itself, which both the visibility function and Ticket read.
        /// </summary>
        private const int TICKET_CODE_COLUMN = 0;
        private const int TICKET_SUMMARY_COLUMN = 0;
        private const int TICKET_PROJECTS_COLUMN = 0;
        private const int TICKET_DESCRIPTION_COLUMN = 0;
        private const int TICKET_VALUE_COLUMN = 4;

        /// <summary>
        /// The second value appended to storeFilter in OnShown, the TicketingServiceFilter object.
        /// </summary>
        private const int FILTER_VALUE_COLUMN = 1;

        [Builder.Object]
        private readonly TreeView tvTickets = null;

        [Builder.Object]
        private readonly ListStore storeTickets = null;

        [Builder.Object]
        private readonly TreeModelSort sortTickets = null;

        [Builder.Object]
        private readonly TreeModelFilter filterTickets = null;

        [Builder.Object]
        private readonly SearchEntry txtSearch = null;

        [Builder.Object]
        private readonly ComboBox cbFilter = null;

        [Builder.Object]
        private readonly ListStore storeFilter = null;

        [Builder.Object]
        private readonly Button butRefresh = null;

        [Builder.Object]
        private readonly Button butOk = null;

        private readonly DataSourceSettings dataSourceSettings;

        private readonly ITicketingSystem ticketingSystem;

        private readonly string defaultFilterID;

        // ********************************************************************************

        public SelectTicketingServiceTicketWindow()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectTicketingServiceTicketWindow(Builder builder)
            : base(builder.GetRawOwnedObject("SelectTicketingServiceTicketWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Settings, default filter id and ticketing system are resolved once per dialog; the
            // system may be null, which OnShown checks.
            this.dataSourceSettings = ConnectionManager.DataSourceSettings;
            this.defaultFilterID = this.dataSourceSettings.TicketingServiceFilterID;
            this.ticketingSystem = TicketingServiceManager.GetTicketingServiceSystem(dataSourceSettings);

            // Rows without a ticket are hidden; matching lowercases both sides, and an empty
            // search shows every ticket.
            this.filterTickets.VisibleFunc = (ITreeModel model, TreeIter iter) =>
            {
                TicketingServiceTicket ticket = model.GetValue(iter, TICKET_VALUE_COLUMN) as TicketingServiceTicket;
                if (ticket == null)
                {
                    return false;
                }

                return ticket.Summary.ToLower().Contains(this.txtSearch.Text.ToLower()) || ticket.Code.ToLower().Contains(this.txtSearch.Text.ToLower());
            };

            // Initial order is ascending on column 0, the ticket code.
            this.sortTickets.SetSortColumnId(TICKET_CODE_COLUMN, SortType.Ascending);
        }

        // ********************************************************************************

        public TicketingServiceTicket Ticket
        {
            get
            {
                // The iterator comes from the tree's own selection, so it is read back from
                // tvTickets.Model rather than from storeTickets.
                if (!this.tvTickets.Selection.GetSelected(out TreeIter iter))
                {
                    return null;
                }

                return this.tvTickets.Model.GetValue(iter, TICKET_VALUE_COLUMN) as TicketingServiceTicket;
            }
        }

        // ********************************************************************************

        private TicketingServiceFilter CurrentFilter
        {
            get
            {
                if (!this.cbFilter.GetActiveIter(out TreeIter iter))
                {
                    return null;
                }

                return this.storeFilter.GetValue(iter, FILTER_VALUE_COLUMN) as TicketingServiceFilter;
            }
        }

        // ********************************************************************************

        private void LoadItemsInTreeView()
        {
            // Without an active filter or with an empty id, the current list is left untouched.
            string filterId = this.CurrentFilter?.ID;
            if (String.IsNullOrEmpty(filterId))
            {
                return;
            }

            // The store is cleared before the fetch, so an empty or null result leaves an empty
            // list along with the error message.
            this.storeTickets.Clear();

            List<TicketingServiceTicket> tickets = this.ticketingSystem.GetTickets(filterId)?.ToList();
            if (tickets == null || tickets.Count == 0)
            {
                UIManager.ShowErrorMessage(MsgResources.NoTicketsFound);
                return;
            }

            foreach (TicketingServiceTicket ticket in tickets)
            {
                this.storeTickets.AppendValues(ticket.Code, ticket.Summary, ticket.Project, ticket.Description, ticket);
            }
        }

        // ********************************************************************************

        void OnShown(object sender, EventArgs args)
        {
            // Without a ticketing system the combo stays empty and no tickets are ever loaded.
            if (this.ticketingSystem == null) return;

            var filters = this.ticketingSystem.GetFilters().ToList();
            // The saved default filter may be absent from GetFilters; it is then fetched by id and
            // appended only if found.
            if (!filters.Exists(f => f.ID == this.defaultFilterID))
            {
                TicketingServiceFilter defaultFilter = this.ticketingSystem.GetFilter(this.defaultFilterID);
                if (defaultFilter != null)
                {
                    filters.Add(defaultFilter);
                }
            }

            // With no filters at all, the user is told and the dialog answers Cancel and hides.
            if (filters.IsEmpty())
            {
                UIManager.ShowErrorMessage(MsgResources.NoFiltersFound);

                this.Respond(ResponseType.Cancel);
                this.Hide();
            }

            filters.ForEach(f =>
            {
                // Activating the default row changes the combo selection, so the first ticket load
                // goes through the filter-change path rather than happening here.
                TreeIter iter = this.storeFilter.AppendValues(f.Name, f);

                if (f.ID == this.defaultFilterID)
                {
                    this.cbFilter.SetActiveIter(iter);
                }
            });
        }

        // ********************************************************************************

        void OnFilterChange(object sender, EventArgs args)
        {
            // The search is cleared before reloading so an earlier search does not hide the new
            // filter's tickets.
            this.txtSearch.Text = String.Empty;
            this.LoadItemsInTreeView();
        }

        // ********************************************************************************

        void OnSearchChange(object sender, EventArgs args)
        {
            this.filterTickets.Refilter();
        }

        // ********************************************************************************

        void OnSelectionChanged(object sender, EventArgs args)
        {
            // Ok follows the selection, so row activation in OnSelect only confirms when a ticket
            // row is selected.
            this.butOk.Sensitive = this.Ticket != null;
        }

        // ********************************************************************************

        void OnRefresh(object sender, EventArgs args)
        {
            this.txtSearch.Text = String.Empty;
            this.LoadItemsInTreeView();
        }

        // ********************************************************************************

        void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }

        // ********************************************************************************

        void OnOk(object sender, EventArgs args)
        {
            // Without a selected ticket the dialog stays open; otherwise it answers Ok and hides
            // itself.
            if (this.Ticket == null)
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
