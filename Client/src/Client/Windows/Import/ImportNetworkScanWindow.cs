/*
 * Imports connections found by a network scan into the current engine. An embedded scan view does
 * the scanning and selection, while this dialog adds the select, edit, group-rename and import
 * actions. The "edit imported session" checkbox is loaded from the options at construction and
 * written back on close, which also stops the scanner. On Ok, each selected connection takes the
 * engine's repository ID and privacy flag before it is added.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;
using Client.Views.Embedded;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Import
{
    public class ImportNetworkScanWindow : BaseModalDialog
    {
        /// <summary>
        /// Created in the constructor and placed in boxNetworkScanView; the selection, editing and
        /// group changes all go through it.
        /// </summary>
        private EmbeddedNetworkScanView networkScanView;

        #pragma warning disable 649
        [UI] private readonly Box boxNetworkScanView;
        [UI] private readonly Button butCancel;
        [UI] private readonly Button butEdit;
        [UI] private readonly Button butEditSelectedGroups;
        [UI] private readonly Button butOk;
        [UI] private readonly Button butSelectAll;
        [UI] private readonly Button butSelectNew;
        [UI] private readonly Button butUnselectAll;
        [UI] private readonly CheckButton chkEditImportedSession;
        #pragma warning restore 649

        public Connection[] SelectedConnections => networkScanView.SelectedConnections;

        public ImportNetworkScanWindow() : this(BuilderHelper.CreateBuilder())
        {

        }

        private ImportNetworkScanWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(ImportNetworkScanWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            networkScanView = new EmbeddedNetworkScanView(false);
            boxNetworkScanView.Add(networkScanView);
            networkScanView.Visible = true;
            // Edit is enabled only when exactly one connection is selected.
            networkScanView.SelectedValueChangedAction += (connections) => butEdit.Sensitive = connections.Length == 1;
            chkEditImportedSession.Active = OptionManager.Options.NetworkScanEditImported;
        }

        private void OnEditSelectedGroup(object sender, EventArgs e)
        {
            // The new folder name is applied to the selected connections only on Ok, and the name
            // dialog is disposed either way.
            using (NewNameWindow newNameWindow = new NewNameWindow())
            {
                newNameWindow.HeaderTitle = UIResources.lblFolder;
                newNameWindow.HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.NewFolder).ToPixbuf();
                ResponseType response = (ResponseType)newNameWindow.Run();
                if (response == ResponseType.Ok)
                {
                    networkScanView.EditSelectedGroups(newNameWindow.NewName);
                }
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Respond makes Run return Cancel, and Hide removes the window without destroying it.
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnClose(object sender, EventArgs args)
        {
            OptionManager.Options.NetworkScanEditImported = chkEditImportedSession.Active;
            // The null-conditional stops the scanner only when the view has one.
            networkScanView.Scanner?.Stop();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            if (networkScanView.SelectedConnections.Length != 1) return;

            Connection currentCon = networkScanView.SelectedConnections[0];
            if (currentCon is null) return;
            
            // The editor works on a clone that includes credentials, so cancelling leaves the
            // scanned connection unchanged; on OK, both the original and the edited clone are
            // passed to the view.
            Connection clone = currentCon.Clone(includeCredentials:true);
            ConnectionEditorParameters parameterEditor = new ConnectionEditorParameters()
            {
                ConnectionEditMode = ConnectionEditMode.ConnectionEditModeEdit,
                ConnectionEditMethod = ConnectionEditMethod.ConnectionEditMethodNetworkScan,
                Connection = clone
            };

            // ActionManager returns a Windows Forms DialogResult, so the result is compared with
            // DialogResult.OK.
            if (ActionManager.ShowConnectionEditor(Engine, parameterEditor) == System.Windows.Forms.DialogResult.OK)
            {
                networkScanView.EditItem(currentCon, clone);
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
            // Without an engine there is no repository to import into, so the dialog reports an
            // error and closes as cancelled.
            if (Engine is null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnknownError);
                Respond(ResponseType.Cancel);
                Hide();
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Importing);

            foreach (Connection connection in this.SelectedConnections)
            {
                connection.RepositoryID = Engine.RepositoryID;
                connection.IsPrivate = Engine.IsPrivate;
                // The last argument passes the checkbox state, so each imported connection is
                // added with or without opening it for editing, as the user chose.
                ActionManager.AddConnection(Engine, connection, true, chkEditImportedSession.Active);
            }

            UIManager.HideWaitProgress();
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
