/*
 * Modal dialog that loads tickets from the ticketing system configured for the current data source
 * and lets the user pick one. When the dialog is shown it fills a filter combo, adds the
 * configured default filter if the system's list lacks it, and makes that default active. Each
 * filter change or refresh clears the search text and reloads the ticket store for the active
 * filter. The store is wrapped by a filter model and a sort model, so the search entry only
 * refilters existing rows, and Ticket reads the ticket object stored in the selected row.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.Business.Shared.Ticketing;
using Daldevel.RemoteDesktopManager.Business.TicketingSystems;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using StringUtils = Daldevel.Utils.StringUtils;
using UIBuild = Gtk.Builder;

namespace Client.Windows.Select
{
	public class SelectTicketingServiceTicketWindow : BaseModalDialog
	{
		private const int TICKET_CODE_COLUMN = 0;
		private const int TICKET_SUMMARY_COLUMN = 0;
		private const int TICKET_PROJECTS_COLUMN = 0;
		private const int TICKET_DESCRIPTION_COLUMN = 0;
		/// <summary>
		/// Column 4 holds the ticket object itself, which is the fifth value appended in
		/// LoadItemsInTreeView.
		/// </summary>
		private const int TICKET_VALUE_COLUMN = 4;

		/// <summary>
		/// Filter rows hold a display name and, in column 1, the TicketingServiceFilter object.
		/// </summary>
		private const int FILTER_VALUE_COLUMN = 1;

		[UIBuild.Object] private readonly TreeView tvTickets = null;
		[UIBuild.Object] private readonly ListStore storeTickets = null;
		[UIBuild.Object] private readonly TreeModelSort sortTickets = null;
		[UIBuild.Object] private readonly TreeModelFilter filterTickets = null;
		[UIBuild.Object] private readonly SearchEntry txtSearch = null;
		[UIBuild.Object] private readonly ComboBox cbFilter = null;
		[UIBuild.Object] private readonly ListStore storeFilter = null;
		[UIBuild.Object] private readonly Button butRefresh = null;
		[UIBuild.Object] private readonly Button butOk = null;

		private readonly DataSourceSettings dataSourceSettings;
		private readonly ITicketingSystem ticketingSystem;
		private readonly string defaultFilterID;

		public TicketingServiceTicket Ticket
		{
			get
			{
				if (!tvTickets.Selection.GetSelected(out TreeIter treeIter)) { return null; }

				ITreeModel treeModel = tvTickets.Model;

				// The iter belongs to the view's own model, so the value is read through
				// tvTickets.Model rather than through storeTickets.
				return treeModel.GetValue(treeIter, TICKET_VALUE_COLUMN) as TicketingServiceTicket;
			}
		}

		private TicketingServiceFilter CurrentFilter
		{
			get
			{
				if (!cbFilter.GetActiveIter(out var activeIter)) { return null; }

				return storeFilter.GetValue(activeIter, FILTER_VALUE_COLUMN) as TicketingServiceFilter;
			}
		}

		public SelectTicketingServiceTicketWindow() : this(Helpers.BuilderHelper.CreateBuilder()) { }
		private SelectTicketingServiceTicketWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectTicketingServiceTicketWindow"))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);
			dataSourceSettings = ConnectionManager.DataSourceSettings;
			defaultFilterID = dataSourceSettings.TicketingServiceFilterID;
			ticketingSystem = TicketingServiceManager.GetTicketingServiceSystem(dataSourceSettings);
			
			// Rows without a ticket object are hidden; any other row shows when its summary or
			// code contains the search text, ignoring case, so an empty search shows every ticket.
			filterTickets.VisibleFunc = (model, iter) =>
			{
				var ticket = model.GetValue(iter, TICKET_VALUE_COLUMN) as TicketingServiceTicket;
				if (ticket == null) { return false; }

				return ticket.Summary.ToLower().Contains(txtSearch.Text.ToLower()) || ticket.Code.ToLower().Contains(txtSearch.Text.ToLower());
			};
			
			sortTickets.SetSortColumnId(TICKET_CODE_COLUMN, SortType.Ascending);
		}

		private void LoadItemsInTreeView()
		{
			var filter = CurrentFilter?.Id;
			// With no active filter, or one whose id is empty, the current rows are kept and
			// nothing is fetched.
			if (string.IsNullOrEmpty(filter)) return;
			storeTickets.Clear();
			var tickets = ticketingSystem.GetTickets(filter)?.ToList();

			// A null or empty result shows an error and leaves the store empty, since it was just
			// cleared.
			if (tickets == null || tickets.Count == 0)
			{
				UIManager.ShowErrorMessage(MsgResources.NoTicketsFound);
				return;
			}

			foreach(var ticket in tickets)
			{
				storeTickets.AppendValues(ticket.Code, ticket.Summary, ticket.Project, ticket.Description, ticket);
			}
		}

		private void OnShown(object sender, EventArgs args)
		{
			// Without a configured ticketing system the combo stays empty, so no tickets can be
			// loaded.
			if (ticketingSystem == null) { return; }
			var filters = ticketingSystem.GetFilters().ToList();

			// GetFilter is asked for the default id only when the listed filters lack it, and a
			// null answer adds nothing.
			var filter = filters.Exists(f => f.Id == defaultFilterID);
			if (!filter)
			{
				var union = ticketingSystem.GetFilter(defaultFilterID);
				if (union != null) filters.Add(union);
			}

			if (filters.IsEmpty())
			{
				UIManager.ShowErrorMessage(MsgResources.NoFiltersFound);
				Respond(ResponseType.Cancel);
				Hide();
			}

			filters.ForEach(f =>
			{
				var iter = storeFilter.AppendValues(f.Name, f);
				// The default filter is made active as soon as it is appended.
				if (f.Id == defaultFilterID) cbFilter.SetActiveIter(iter);
			});
		}

		private void OnFilterChange(object sender, EventArgs args)
		{
			txtSearch.Text = string.Empty;
			LoadItemsInTreeView();
		}

		private void OnSearchChange(object sender, EventArgs args)
		{
			filterTickets.Refilter();
		}

		private void OnSelectionChanged(object sender, EventArgs args)
		{
			butOk.Sensitive = Ticket != null;
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			txtSearch.Text = string.Empty;
			LoadItemsInTreeView();
		}

		private void OnSelect(object sender, RowActivatedArgs args)
		{
			if (butOk.Sensitive) butOk.Click();
		}

		private void OnOk(object sender, EventArgs args)
		{
			if (Ticket == null) { return; }

			Respond(ResponseType.Ok);
			Hide();
		}
	}
}
