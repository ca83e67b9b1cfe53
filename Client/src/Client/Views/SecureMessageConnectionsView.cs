/*
 * Lists the connections attached to a data source message. Each row has a remove button and a save
 * button, and there are also save-all and delete-all actions. Rows are built only when the data
 * source is a hub. The view is visible only when it is a hub and the list is non-empty. After
 * every state change the AfterChanged callback runs. Saving asks the user for a repository and
 * passes CurrentMessage together with the chosen connections.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;

namespace Client.Views
{
    public class SecureMessageConnectionsView : BaseView
    {
        [UI] private readonly Box SecureConnectionsView;

        [UI] private readonly Button butSaveAll;
        [UI] private readonly Box boxConnections;

        /// <summary>
        /// LoadConnections replaces this list with a new copy; Connections exposes the live list,
        /// so outside edits skip the row rebuild.
        /// </summary>
        private List<Connection> messageConnections = new List<Connection>();
        /// <summary>
        /// Read once when the view is constructed; later changes to the data source type are not
        /// seen here.
        /// </summary>
        private bool isHub = DataSourceManager.IsHub;

        public SecureMessageConnectionsView(ConnectionEngine engine) : base(engine)
        {

        }

        public Action AfterChanged { get; set; }

        public List<Connection> Connections => this.messageConnections;

        public DataSourceMessage CurrentMessage { get; set; }

        public void AddConnection(Connection connection)
        {
            this.messageConnections.Add(connection);
            this.RefreshConnections();
        }

        public void RefreshConnections()
        {
            // Clearing first keeps repeated refreshes from stacking duplicate rows.
            this.boxConnections.ClearWidgets();

            if (!this.isHub)
            {
                // Returning here skips SetControlStates, so visibility and AfterChanged are not
                // updated on non-hub sources.
                return;
            }

            foreach (var connection in this.messageConnections)
            {
                var label = Label.New(connection.Name);
                var image = new Image(ImageManager.GetSmallImage(this.Engine, connection));
                var buttonRemove = new Button()
                {
                    Label = string.Empty,
                    Image = new Image(ImageResources.GetSvgSmallImage(SvgNames.Delete, ImagePaletteType.DefaultColor).ToPixbuf()),
                    Relief = ReliefStyle.None,
                    AlwaysShowImage = true
                };

                var boxControl = new Box(Orientation.Horizontal, 5);
                var boxRemove = new Box(Orientation.Horizontal, 5)
                {
                    Hexpand = true,
                    Halign = Align.End
                };

                var boxConnection = new Box(Orientation.Horizontal, 5);

                boxControl.Add(image);
                boxControl.Add(label);

                boxRemove.Add(buttonRemove);

                var buttonSave = new Button()
                {
                    Label = string.Empty,
                    Image = new Image(ImageResources.GetSvgSmallImage(SvgNames.Save, ImagePaletteType.DefaultColor).ToPixbuf()),
                    Relief = ReliefStyle.None,
                    AlwaysShowImage = true
                };

                buttonSave.Clicked += (sender, args) =>
                {
                    // Each lambda captures its own loop connection, so a row saves only its own
                    // entry.
                    this.SaveConnections(new Connection[] { connection });
                };

                boxRemove.Add(buttonSave);
                boxConnection.Add(boxControl);
                boxConnection.Add(boxRemove);

                buttonRemove.Clicked += (sender, args) =>
                {
                    // Only this row is removed and disposed; the other rows are not rebuilt, and
                    // SetControlStates hides the view once the list is empty.
                    this.messageConnections.Remove(connection);
                    boxConnection.Hide();
                    boxConnection.Dispose();
                    this.SetControlStates();
                };

                this.boxConnections.Add(boxConnection);
                boxConnection.ShowAll();
            }

            this.SetControlStates();
        }

        public void LoadConnections(ConnectionEngine engine, IEnumerable<Connection> connections, DataSourceMessage message)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            this.LoadEngine(engine);

            this.CurrentMessage = message;
            // Copying the sequence keeps later add and remove calls from changing the caller's
            // collection.
            this.messageConnections = connections.ToList();
            this.RefreshConnections();
        }

        public void SetControlStates()
        {
            this.Visible = this.messageConnections.Count > 0 && this.isHub;

            this.AfterChanged?.Invoke();
        }

        private void SaveConnections(Connection[] connections)
        {
            // Cancelling the repository choice returns before anything is saved or shown.
            var result = Kernel.UIService.ShowSelectRepository(RepositoryManager.GetRepositoriesUserCanSaveConnectionsTo());
            if (result.Canceled)
            {
                return;
            }

            bool successfully;
            try
            {
                UIManager.ShowWaitProgress(MsgResources.Saving);
                successfully = this.Engine.DataSource.SaveConnectionsFromMessage(this.Engine, connections, result.Repository.ID, this.CurrentMessage);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

            // Saved connections stay in the list and on screen afterwards.
            UIManager.ShowMessage(successfully ? MsgResources.EntryHasBeenAdded : MsgResources.AnErrorOccured);
            UIManager.RefreshView();
        }

        private void OnDeleteAllConnections(object sender, EventArgs args)
        {
            // Reloading with an empty array clears both the list and the rows.
            this.LoadConnections(this.Engine, Array.Empty<Connection>(), this.CurrentMessage);
            // Needed for non-hub sources, where RefreshConnections returns early; on hubs
            // AfterChanged therefore fires twice.
            this.SetControlStates();
        }

        private void OnSaveAllConnections(object sender, EventArgs args)
        {
            // Saves a snapshot array, so changes to the list during the save don't affect which
            // entries are saved.
            this.SaveConnections(this.messageConnections.ToArray());
        }
    }
}
