/*
 * Fills a sortable, searchable tree view with computers found by a network scan and exposes the
 * selected rows as Connection objects. The constructor wires the builder widgets, translates the
 * UI, installs an IP-aware sort on the host column and installs the search filter. LoadData and
 * the refresh button clear the store, stop any running scan and start a new one. Each service the
 * scanner reports becomes a Connection and is appended as a row through ThreadManager.Invoke. The
 * select buttons work through the filter and sort models, and row activation and selection changes
 * are passed on through the DoubleClick and SelectionChanged callbacks.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Logs;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace Client.Views
{
    public class ComputersView : Gtk.Container
    {
        [UI] private readonly Gtk.Button butStop;
        [UI] private readonly Gtk.TreeView tvSessions;
        [UI] private readonly Gtk.ListStore storeSessions;
        [UI] private readonly Gtk.TreeModelSort sortSessions;
        [UI] private readonly Gtk.TreeModelFilter filterSessions;
        [UI] private readonly Gtk.SearchEntry txtSearch;
        [UI] private readonly Gtk.Button butSelectAll;
        [UI] private readonly Gtk.Button butSelectAllEmptySession;
        [UI] private readonly Gtk.Button butUnselectAll;

        private const int MODEL_COLUMN_IMAGE = 0;
        private const int MODEL_COLUMN_NAME = 1;
        private const int MODEL_COLUMN_HOST = 2;
        private const int MODEL_COLUMN_TYPE = 3;
        private const int MODEL_COLUMN_EXISTINGSESSIONS = 4;
        private const int MODEL_COLUMN_CONNECTION = 5;

        /// <summary>
        /// Created on the first scan and reused by later refreshes; its FoundService handler is
        /// attached only once, so a refresh does not add each found service twice.
        /// </summary>
        private Daldevel.NetworkManagement.NetworkScan.NetworkScanner scanner;

        public ComputersView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ComputersView(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(ComputersView)))
        {
            builder.Autoconnect(this);

            this.Translate();


            // Column 2 holds the IP text, so it is ordered with IPManager.Compare rather than by
            // plain string order.
            sortSessions.SetSortFunc(2, (model, iter1, iter2) =>
            {
                return IPManager.Compare(model.GetValue(iter1, 2) as string, model.GetValue(iter2, 2) as string);
            });

            // A row shows when the search text appears, case-insensitively, in the connection's
            // name, IP or type name, or else in its existing-sessions text. With an empty search,
            // every row that has a connection shows, because Contains of an empty string is true.
            filterSessions.VisibleFunc = ((model, iter) =>
            {
                Daldevel.RemoteDesktopManager.Business.Connection connection =
                    model.GetValue(iter, MODEL_COLUMN_CONNECTION) as Daldevel.RemoteDesktopManager.Business.Connection;

                if (connection == null ||
                    (connection.Name.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase) == false &&
                     connection.MetaInformation.IP.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase) == false &&
                    connection.ConnectionTypeName.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase) == false))
                {
                    string sessions = model.GetValue(iter, MODEL_COLUMN_EXISTINGSESSIONS) as string;

                    // A row with no sessions text is hidden whenever its connection fields did not
                    // match.
                    return sessions is not null && sessions.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase);
                }

                return true;
            });
        }

        public Action DoubleClick { get; set; }
        public Action SelectionChanged { get; set; }

        /// <summary>
        /// Returns the first selected connection, or null when nothing usable is selected.
        /// </summary>
        public Connection SelectedComputer => SelectedComputers is Connection[] { Length: > 0 } connections ? connections[0] : null;

        public Connection[] SelectedComputers
        {
            get
            {
                Gtk.TreePath[] selection = tvSessions.Selection.GetSelectedRows();

                // The array is sized for every selected row, and size counts the slots actually
                // filled. A row without a Connection undoes its increment, so the next valid row
                // takes its slot.
                Connection[] connections = new Connection[selection.Length];

                int index = 0;
                int size = 0;

                for (; index < selection.Length; index++, size++)
                {
                    if (!tvSessions.Model.GetIter(out Gtk.TreeIter iter, selection[index]) ||
                        tvSessions.Model.GetValue(iter, MODEL_COLUMN_CONNECTION) is not Connection connection)
                    {
                        size--;
                        continue;
                    }

                    connections[size] = connection;
                }

                // Example: three rows are selected and the middle one has no Connection. The loop
                // ends with index 3 and size 2, so only the first two slots are returned.
                if (index > size)
                {
                    connections = connections[..size];
                }

                return connections;
            }
        }

        /// <summary>
        /// Yields the same connections as SelectedComputers, but lazily, reading the selection as
        /// it is enumerated.
        /// </summary>
        private IEnumerable<Connection> Computers
        {
            get
            {
                foreach (Gtk.TreePath path in tvSessions.Selection.GetSelectedRows())
                {
                    if (tvSessions.Model.GetIter(out Gtk.TreeIter iter, path) &&
                        tvSessions.Model.GetValue(iter, MODEL_COLUMN_CONNECTION) is Connection connection)
                    {
                        yield return connection;
                    }
                }
            }
        }

        public bool MultiSelect
        {
            get => tvSessions.Selection.Mode == Gtk.SelectionMode.Multiple;
            set => tvSessions.Selection.Mode = value ? Gtk.SelectionMode.Multiple : Gtk.SelectionMode.Single;
        }

        public void LoadData(bool silent)
        {
            ThreadManager.Invoke(SetControlStates);

            RefreshData();
        }

        private void AddListItem(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            storeSessions.AppendValues(ImageManager.GetSmallImage(connection).ToPixbuf(),
                                        connection.Name,
                                        connection.MetaInformation.IP,
                                        connection.ConnectionTypeName,
                                        ImportExportManager.ExistList(connection.Host, connection.MetaInformation.IP),
                                        connection);
        }

        private void LoadNetworkScanList()
        {
            if (scanner == null)
            {
                scanner = new Daldevel.NetworkManagement.NetworkScan.NetworkScanner();
                scanner.FoundService += Scanner_OnFoundService;
            }

            // Only the first reported interface is scanned; an empty array throws
            // IndexOutOfRangeException here.
            UnicastIPAddressInformation[] interfaces = scanner.getNetworkInterfaces();
            UnicastIPAddressInformation address = interfaces[0];

            // Only the first four bytes are kept, so the scan range is built as IPv4 addresses.
            scanner.StartAddress = new IPAddress(scanner.getStartAddress(address).GetAddressBytes()[0..4]);
            scanner.EndAddress = new IPAddress(scanner.getEndAddress(address).GetAddressBytes()[0..4]);
            // Name resolution and zero-configuration discovery follow the user's options, which
            // are read again on every refresh.
            scanner.ResolveIP = OptionManager.OptionExtension.NetworkScanResolveIP;
            scanner.UseZeroConf = OptionManager.OptionExtension.NetworkScanZeroConf;
            scanner.Start();
        }

        private void RefreshData()
        {
            // The old scan is stopped after the clear is queued, so it does not keep adding rows
            // to the fresh list.
            ThreadManager.Invoke(storeSessions.Clear);

            scanner?.Stop();
            LoadNetworkScanList();

            ThreadManager.Invoke(SetControlStates);
        }

        private void SetControlStates()
        {
            // The three selection buttons only make sense with multiple selection, so they are
            // shown only then.
            butSelectAll.Visible = butSelectAllEmptySession.Visible = butUnselectAll.Visible = MultiSelect;
        }

        private void Scanner_OnFoundService(Daldevel.NetworkManagement.NetworkScan.DetectedService service)
        {
            Connection connection = EmbeddedNetworkScanView.CreateConnectionFromNetworkScan(EngineCurrencyManager.CurrentUIEngine, service);

            // Like the other store updates, the row is appended through ThreadManager.Invoke
            // instead of directly from the scanner's event.
            ThreadManager.Invoke(() => AddListItem(connection));
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshData();
        }

        private void OnStop(object sender, EventArgs args)
        {
            scanner?.Stop();
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            filterSessions.Refilter();
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            tvSessions.Selection.SelectAll();
        }

        private void OnSelectAllEmptySessions(object sender, EventArgs args)
        {
            // The row is on the base store, so its path goes through the filter and then the sort
            // model to reach the view's model. Rows hidden by the filter are skipped. Returning
            // false keeps the walk going over every row.
            storeSessions.Foreach((model, path, iter) =>
            {
                string sessions = model.GetValue(iter, MODEL_COLUMN_EXISTINGSESSIONS) as string;

                // A null or empty sessions value marks a computer with no existing session.
                if (sessions is null || string.IsNullOrEmpty(sessions))
                {
                    Gtk.TreePath filterPath = filterSessions.ConvertChildPathToPath(path);
                    if (filterPath != null)
                    {
                        tvSessions.Selection.SelectPath(sortSessions.ConvertChildPathToPath(filterPath));
                    }
                }
                return false;
            });
        }

        private void UnselectAll(object sender, EventArgs args)
        {
            tvSessions.Selection.UnselectAll();
        }

        /// <summary>
        /// Row activation, such as a double-click or Enter, is passed on to the DoubleClick
        /// callback.
        /// </summary>
        private void OnRowActivated(object sender, Gtk.RowActivatedArgs args)
        {
            DoubleClick?.Invoke();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SelectionChanged?.Invoke();
        }
    }
}
