/*
 * Lets the user choose a parent connection from a ConnectionTreeView, together with two
 * inheritance options, then closes with ResponseType.Ok. The tree view wraps the builder's
 * "tvParents" widget, is loaded with the given connections, and is filtered by txtSearch. Both
 * check boxes start from OptionManager.OptionExtension and write back to it on acceptance, so the
 * last choices carry over to the next time the dialog opens.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using Application = Gtk.Application;
using UI = Gtk.Builder.ObjectAttribute;
using Window = Gtk.Window;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows.Select
{
    public class SelectParentConnectionWindow : BaseModalDialog
    {
        /// <summary>
        /// This is set by a double-click or by OnOk, and reset to null when a group entry is
        /// chosen.
        /// </summary>
        public Connection SelectedConnection { get; private set; }
        public bool UseInheritedParentCredentials => chkUseInheritedParentCredentials.Active;
        public bool UseInheritedVPN => chkUseInheritedVPN.Active;

        #region private

        private readonly ConnectionTreeView tvParents;
        [UI] private readonly TreeStore storeParents = null;
        [UI] private readonly CheckButton chkUseInheritedParentCredentials = null;
        [UI] private readonly CheckButton chkUseInheritedVPN = null;
        [UI] private readonly SearchEntry txtSearch = null;

        #endregion

        public SelectParentConnectionWindow(Connection[] parents) : this(parents, BuilderHelper.CreateBuilder(GetFilePath()))
        {
        }

        private SelectParentConnectionWindow(Connection[] parents, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectParentConnectionWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            // A double-click fixes the chosen connection before OnOk runs, so OnOk does not read
            // the tree's current row again.
            tvParents = new ConnectionTreeView(ConnectionSourceContext.RefactoringParentWindow, builder.GetRawOwnedObject("tvParents"))
            {
                OnDoubleClick = source =>
                {
                    SelectedConnection = source.CurrentConnection;
                    OnOk(null, null);
                },
                UseOptionFilter = false
            };

            tvParents.LoadConnectionList(Engine, parents, ConnectionViewMode.All, true);
            chkUseInheritedParentCredentials.Active = OptionManager.OptionExtension.RefactoringParentInheritedParentCredentials;
            chkUseInheritedVPN.Active = OptionManager.OptionExtension.RefactoringParentUseInheritedVPN;
        }

        /// <summary>
        /// The double-click handler also calls this directly, passing null arguments.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (SelectedConnection == null)
            {
                SelectedConnection = tvParents.CurrentConnection;
            }

            // With nothing selected in the tree, the dialog stays open and no option is saved.
            if (SelectedConnection == null)
            {
                return;
            }

            // Group entries cannot be parents; the error is shown and SelectedConnection is
            // cleared, so a later OK reads the tree again.
            if (tvParents.IsGroupSelected)
            {
                SelectedConnection = null;
                UIManager.ShowErrorMessage(MsgResources.ImpossibleToParentToAGroupEntry);
                return;
            }

            // Options are saved only after a valid choice, never when the selection is empty or a
            // group entry is rejected.
            OptionManager.OptionExtension.RefactoringParentInheritedParentCredentials = chkUseInheritedParentCredentials.Active;
            OptionManager.OptionExtension.RefactoringParentUseInheritedVPN = chkUseInheritedVPN.Active;

            this.Hide();
            this.Respond(ResponseType.Ok);
        }

        private void OnExpandAll(object sender, System.EventArgs args)
        {
            tvParents.ExpandAll();
        }

        private void OnCollapseAll(object sender, System.EventArgs args)
        {
            tvParents.CollapseAll();
        }

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            tvParents.CustomFilterString = txtSearch.Text;
            tvParents.ApplyFilter(txtSearch.Text);
        }
    }
}
