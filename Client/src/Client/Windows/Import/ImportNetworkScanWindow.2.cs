/*
 * A modal dialog that hosts an EmbeddedNetworkScanView for choosing scanned hosts to import as
 * connections. The buttons forward to the view to change the selection, rename groups or edit a
 * single item. On OK, each selected connection takes the repository and privacy setting of the UI
 * engine captured in the constructor and is added through ActionManager. The "edit imported"
 * checkbox is loaded from options at start and written back on close, and closing also stops the
 * scanner.
 */
using System;
using Client.Helpers;
using Client.Views.Embedded;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Import
{
    public class ImportNetworkScanWindow : BaseModalDialog
    {
        #region Fields

        [Builder.Object] readonly Button butCancel;
        [Builder.Object] readonly Button butEdit;
        [Builder.Object] readonly Button butEditSelectedGroups;
        [Builder.Object] readonly Button butOk;
        [Builder.Object] readonly Button butSelectAll;
        [Builder.Object] readonly Button butSelectNew;
        [Builder.Object] readonly Button butUnselectAll;
        [Builder.Object] readonly Box boxNetworkScanView;
        [Builder.Object] readonly CheckButton chkEditImportedSession;

        /// <summary>
        /// Captured once in the constructor, so OnOk uses this engine even if the current UI engine
        /// changes later.
        /// </summary>
        private ConnectionEngine engine;

        private EmbeddedNetworkScanView networkScanView;
        #endregion

        #region Init

        public ImportNetworkScanWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ImportNetworkScanWindow(Builder builder) : base(builder.GetRawOwnedObject("ImportNetworkScanWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.networkScanView = new EmbeddedNetworkScanView(false);

            this.boxNetworkScanView.Add(networkScanView);

            this.networkScanView.Visible = true;

            // Edit is enabled only when exactly one connection is selected; OnEdit checks this
            // again before acting.
            this.networkScanView.SelectedValueChangedAction += (connections) =>
            {
                this.butEdit.Sensitive = connections.Length == 1;
            };

            this.engine = EngineCurrencyManager.CurrentUIEngine;

            this.chkEditImportedSession.Active = OptionManager.Options.NetworkScanEditImported;
        }

        public Connection[] SelectedConnections => networkScanView.SelectedConnections;

        #endregion

        #region Events Methods

        private void OnEditSelectedGroup(object sender, EventArgs e)
        {
            // Asks for a folder name and, on Ok, applies it to the groups of the current
            // selection.
            using (NewNameWindow window = new NewNameWindow())
            {
                window.HeaderTitle = UIResources.lblFolder;
                window.HeaderImage = ImageResources.RibbonNewFolderLarge;

                if ((ResponseType)window.Run() == ResponseType.Ok)
                {
                    this.networkScanView.EditSelectedGroups(window.NewName);
                }
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnClose(object sender, EventArgs args)
        {
            // The checkbox value is saved on close whether the dialog ended with OK or Cancel. The
            // null-conditional skips Stop when the view has no scanner.
            OptionManager.Options.NetworkScanEditImported = this.chkEditImportedSession.Active;
            networkScanView.Scanner?.Stop();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            if (this.networkScanView.SelectedConnections.Length != 1)
                return;

            var item = this.networkScanView.SelectedConnections[0];

            if (item == null)
                return;

            // The editor works on a clone, so the listed item stays unchanged unless the editor
            // returns OK; then EditItem swaps the edited copy in.
            Connection copy = item.Clone(true, false);

            ConnectionEditorParameters parameters = new ConnectionEditorParameters
            {
                ConnectionEditMode = ConnectionEditMode.Update,
                ConnectionEditMethod = ConnectionEditMethod.ModalDialog,
                Connection = copy
            };

            // The editor result is compared against the Windows Forms DialogResult type.
            if (ActionManager.ShowConnectionEditor(parameters) == System.Windows.Forms.DialogResult.OK)
            {
                this.networkScanView.EditItem(item, copy);
            }
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            networkScanView.SelectAll();
        }

        private void OnSelectNew(object sender, EventArgs args)
        {
            networkScanView.SelectNew();
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            networkScanView.UnselectAll();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The wait progress covers the whole import loop.
            UIManager.ShowWaitProgress(MsgResources.Importing);

            foreach (var connection in this.SelectedConnections)
            {
                // Each imported connection takes the repository ID and private flag of the
                // captured engine.
                connection.RepositoryID = this.engine.RepositoryID;
                connection.IsPrivate = this.engine.IsPrivate;

                // The third argument comes from the checkbox and controls whether each connection
                // is opened for editing as it is added.
                ActionManager.AddConnection(connection, true, this.chkEditImportedSession.Active);
            }

            UIManager.HideWaitProgress();

            // The dialog responds Ok only after every selected connection has been added.
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
