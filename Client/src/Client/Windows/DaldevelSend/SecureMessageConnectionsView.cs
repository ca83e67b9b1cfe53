/*
 * Shows the connections attached to a secure message as rows with an icon, a name, a save button
 * and a delete button, but only when the data source is a hub. LoadConnections or AddConnection
 * set the list and rebuild every row. Deleting a row removes it from the list in place. Saving
 * asks for a repository and saves through CurrentEngine's data source, along with CurrentMessage.
 * SetControlStates hides the view when there are no connections or no hub, then calls AfterChanged
 * so the owner can react.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.DaldevelSend
{
    public class SecureMessageConnectionsView : CustomBox
    {
        [UI] private readonly Gtk.Box SecureConnectionsView;
        [UI] private readonly Gtk.Button butSaveAll;
        [UI] private readonly Gtk.Box boxConnections;

        /// <summary>
        /// Read once at construction; later changes to the data source are not picked up.
        /// </summary>
        private bool isHub;

        /// <summary>
        /// LoadConnections replaces this list with a new one instead of clearing it.
        /// </summary>
        private List<Connection> messageConnections = new List<Connection>();

        public SecureMessageConnectionsView() : base()
        {
            isHub = DataSourceManager.IsHub;
        }

        /// <summary>
        /// The view for entries of that engine (LoadConnections may name another).
        /// </summary>
        public SecureMessageConnectionsView(ConnectionEngine engine) : this()
        {
            CurrentEngine = engine;
        }

        /// <summary>
        /// Called by SetControlStates after every change in visibility or row count.
        /// </summary>
        public Action AfterChanged { get; set; }

        /// <summary>
        /// Returns the live list, so a reference taken before LoadConnections stops tracking the
        /// view once the list is replaced.
        /// </summary>
        public List<Connection> Connections => messageConnections;

        public DataSourceMessage CurrentMessage { get; set; }

        private ConnectionEngine CurrentEngine { get; set; }

        public void AddConnection(Connection connection)
        {
            messageConnections.Add(connection);
            // Adding a single connection rebuilds every row, not just the new one.
            RefreshConnections();
        }

        public void RefreshConnections()
        {
            // Outside a hub, the rows are only cleared; Visible and AfterChanged are not updated
            // on this path.
            boxConnections.ClearWidgets();

            if (isHub == false)
            {
                return;
            }

            foreach (var connection in messageConnections)
            {
                var label = Gtk.Label.New(connection.Name);

                var image = new Gtk.Image(ImageManager.GetSmallImage(connection));
                var butDelete = new Gtk.Button
                {
                    Label = string.Empty,
                    Image = new Gtk.Image(ImageResources.RibbonDeleteSmall.ToPixbuf()),
                    Relief = Gtk.ReliefStyle.None,
                    AlwaysShowImage = true,
                };

                var boxConnectionLeft = new Gtk.Box(Gtk.Orientation.Horizontal, 5);
                var boxConnectionRight = new Gtk.Box(Gtk.Orientation.Horizontal, 5)
                {
                    Hexpand = true,
                    Halign = Gtk.Align.End
                };

                var boxConnection = new Gtk.Box(Gtk.Orientation.Horizontal, 5);

                boxConnectionLeft.Add(image);
                boxConnectionLeft.Add(label);
                boxConnectionRight.Add(butDelete);

                var butSave = new Gtk.Button
                {
                    Label = string.Empty,
                    Image = new Gtk.Image(ImageResources.RibbonSaveSmall.ToPixbuf()),
                    Relief = Gtk.ReliefStyle.None,
                    AlwaysShowImage = true,
                };

                butSave.Clicked += (sender, args) =>
                {
                    // Each row's save button saves only the connection captured for that row.
                    SaveConnections(new[] { connection });
                };

                boxConnectionRight.Add(butSave);

                boxConnection.Add(boxConnectionLeft);
                boxConnection.Add(boxConnectionRight);

                butDelete.Clicked += (sender, args) =>
                {
                    // Removes only this row instead of rebuilding them all, then updates
                    // visibility so the view hides after the last row is deleted.
                    messageConnections.Remove(connection);
                    boxConnection.Hide();
                    boxConnection.Dispose();
                    SetControlStates();
                };

                boxConnections.Add(boxConnection);

                boxConnection.ShowAll();
            }

            SetControlStates();
        }

        public void LoadConnections(IEnumerable<Connection> connections, DataSourceMessage message, ConnectionEngine engine = null)
        {
            // Also sets CurrentEngine to null when no engine is given, replacing the one passed to
            // the constructor.
            CurrentEngine = engine;
            CurrentMessage = message;

            // Copies the input, so later changes to the caller's collection do not reach the view.
            messageConnections = new List<Connection>(connections);

            RefreshConnections();
        }

        public void SetControlStates()
        {
            Visible = messageConnections.Count > 0 && isHub;
            AfterChanged?.Invoke();
        }

        private void SaveConnections(Connection[] connections)
        {
            // Only repositories the user can save connections to are offered; cancelling saves
            // nothing.
            var info = Kernel.UIService.ShowSelectRepository(RepositoryManager.GetRepositoriesUserCanSaveConnectionsTo());

            if (info.Canceled)
            {
                return;
            }

            // Counts as a failure when CurrentEngine is null, because the null comparison with
            // true gives false.
            var success = CurrentEngine?.DataSource.SaveConnectionsFromMessage(connections, info.Repository.ID, CurrentMessage, string.Empty, null) == true;

            UIManager.HideWaitProgress();
            UIManager.ShowMessage(success ? MsgResources.EntryHasBeenAdded : MsgResources.AnErrorOccured);
            UIManager.RefreshView();
        }

        private void OnDeleteAllConnections(object sender, EventArgs args)
        {
            // Reloads an empty list with the same message and engine, which clears every row and
            // hides the view.
            LoadConnections(Array.Empty<Connection>(), CurrentMessage, CurrentEngine);
            SetControlStates();
        }

        private void OnSaveAllConnections(object sender, EventArgs args)
        {
            SaveConnections(messageConnections.ToArray());
        }
    }
}
