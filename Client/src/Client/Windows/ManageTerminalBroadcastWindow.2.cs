/*
 * Lists the SSH terminal views that the terminal broadcast manager tracks, one checkable row each,
 * and turns broadcasting on or off for each view to match its check box. Each row holds the
 * broadcast flag, the container title and the view itself, and the list is rebuilt from the
 * manager whenever the dialog is shown. Every toggle, whether clicked or made by the select-all
 * and unselect-all handlers, ends in UpdateBroadcast, which sends each row's state back to the
 * manager. On destroy, the manager's window reference is cleared if it still points to this
 * window.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using ListStore = Gtk.ListStore;

namespace Client.Windows
{
    public class ManageTerminalBroadcastWindow : BaseModalDialog
    {
        #region Members

        /// <summary>
        /// These column indices follow the order in which RefreshBroadcast appends values: flag,
        /// title, view.
        /// </summary>
        private const int BROADCASTLIST_SELECTED_COLUMN = 0;
        private const int BROADCASTLIST_VALUE_COLUMN = 2;

        #endregion Members

        #region Private Members

        [UI] private readonly ListStore storeBroadcastList;
        [UI] private readonly TreeView tvBroadcastList;

        #endregion Private Members

        #region Constructors

        public ManageTerminalBroadcastWindow() : this(BuilderHelper.CreateBuilder()) { }

        private ManageTerminalBroadcastWindow(Builder builder) : base(builder.GetRawOwnedObject("ManageTerminalBroadcastWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        #endregion

        #region Methods

        public void RefreshBroadcast()
        {
            // A hidden dialog keeps its old rows; OnShow rebuilds them when it appears.
            if (!this.Visible)
                return;

            this.storeBroadcastList.Clear();
            foreach (var viewBroadcastState in TerminalBroadcastManager.BroadcastingViews)
            {
                // The empty property pattern matches only views whose EmbeddedContainer is not
                // null, so views without a container get no row.
                if (viewBroadcastState.Key is EmbeddedSshTerminalView {EmbeddedContainer: { }} sshTerminalView)
                {
                    this.storeBroadcastList.AppendValues(viewBroadcastState.Value, sshTerminalView.EmbeddedContainer.Title, sshTerminalView);
                }
            }
        }

        private void OnClose(object sender, System.EventArgs args)
        {
            this.Destroy();
        }

        private void OnSelectAll(object sender, System.EventArgs e)
        {
            this.storeBroadcastList.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                if (!(bool)this.storeBroadcastList.GetValue(iter, BROADCASTLIST_SELECTED_COLUMN))
                {
                    // Reuses the toggle handler with a built ToggledArgs whose first argument is
                    // the row's path string, which is what ToggledArgs.Path reads; returning false
                    // keeps the walk going over every row.
                    this.OnCellToggled(sender, new ToggledArgs { Args = new object[] { model.GetPath(iter).ToString() } });
                }

                return false;
            }
            );
            this.UpdateBroadcast();
        }

        private void OnUnselectAll(object sender, System.EventArgs e)
        {
            this.storeBroadcastList.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                if ((bool)this.storeBroadcastList.GetValue(iter, BROADCASTLIST_SELECTED_COLUMN))
                {
                    this.OnCellToggled(sender, new ToggledArgs { Args = new object[] { model.GetPath(iter).ToString() } });
                }

                return false;
            }
            );
            this.UpdateBroadcast();
        }

        private void OnDestroy(object sender, System.EventArgs e)
        {
            if (TerminalBroadcastManager.ManageBroadcastWindow == this)
                TerminalBroadcastManager.ManageBroadcastWindow = null;
        }

        private void OnShow(object sender, System.EventArgs e)
        {
            this.RefreshBroadcast();
        }

        private void OnCellToggled(object sender, ToggledArgs args)
        {
            // A path that names no row is ignored.
            if (!this.storeBroadcastList.GetIterFromString(out var foundIter, args.Path))
                return;
            this.storeBroadcastList.SetValue(foundIter, BROADCASTLIST_SELECTED_COLUMN,
                !(bool)this.storeBroadcastList.GetValue(foundIter, BROADCASTLIST_SELECTED_COLUMN));

            this.UpdateBroadcast();
        }

        private void UpdateBroadcast()
        {
            this.storeBroadcastList.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                var value = model.GetValue(iter, BROADCASTLIST_VALUE_COLUMN);
                // Rows whose view column does not hold an SSH terminal view are skipped, not
                // stopped.
                if (!(value is EmbeddedSshTerminalView view))
                    return false;

                if ((bool)model.GetValue(iter, BROADCASTLIST_SELECTED_COLUMN))
                {
                    TerminalBroadcastManager.StartBroadcasting(view, false);
                }
                else
                {
                    TerminalBroadcastManager.StopBroadcasting(view, false);
                }

                return false;
            }
            );
        }
        #endregion Methods
    }
}
