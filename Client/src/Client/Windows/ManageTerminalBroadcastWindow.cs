/*
 * Lists the SSH terminal views known to TerminalBroadcastManager in a checkable list and starts or
 * stops broadcasting for each one according to its check box. RefreshBroadcast rebuilds the rows
 * and a key-to-view dictionary together, giving each row a sequential key that UpdateBroadcast
 * later uses to find the view behind it. Every toggle, whether single or through the select-all
 * and unselect-all commands, ends in UpdateBroadcast, which re-applies the state of all rows, not
 * just the changed one. On destroy, the window clears the manager's reference to it if that
 * reference still points to this window.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System.Collections.Generic;
using UI = Client.Utils.UI;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Client.Windows
{
    public class ManageTerminalBroadcastWindow : BaseModalDialog
    {
        [UI] private readonly ListStore storeBroadcastList;
        [UI] private readonly TreeView tvBroadcastList;
        /// <summary>
        /// Store column layout: column 0 holds the bool check state, column 1 the container title,
        /// and column 2 the uint key into embeddedViews.
        /// </summary>
        private const int BROADCASTLIST_SELECTED_COLUMN = 0;
        private const int BROADCASTLIST_VALUE_COLUMN = 2;

        public ManageTerminalBroadcastWindow() : this(BuilderHelper.CreateBuilder()) { }
        /// <summary>
        /// Maps each row's key to its view; it only fits the rows built by the same
        /// RefreshBroadcast, because both are cleared and refilled together.
        /// </summary>
        private readonly Dictionary<uint, IEmbeddedView> embeddedViews = new Dictionary<uint, IEmbeddedView>();

        private ManageTerminalBroadcastWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(ManageTerminalBroadcastWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        
        public void RefreshBroadcast()
        {
            // A hidden window skips the rebuild; OnShow calls this again when the window appears,
            // so the list is filled at that point.
            if (!this.Visible)
            {
                return;
            }

            this.storeBroadcastList.Clear();
            this.embeddedViews.Clear();
            // Keys restart at 0 on each rebuild, so three eligible views get rows keyed 0, 1 and
            // 2; views skipped below use up no key.
            uint valueKey = 0;

            foreach (KeyValuePair<IEmbeddedView, bool> kvp in TerminalBroadcastManager.BroadcastingViews)
            {
                // Only SSH terminal views attached to a container get a row, because the title
                // column is read from that container.
                if (!(kvp.Key is EmbeddedSshTerminalView view) || view.EmbeddedContainer == null)
                {
                    continue;
                }

                this.embeddedViews.Add(valueKey, view);
                // The initial check state is the bool that the manager holds for the view.
                this.storeBroadcastList.AppendValues(kvp.Value, view.EmbeddedContainer.Title, valueKey++);
            }
        }

        #region Events

        private void OnClose(object sender, System.EventArgs args)
        {
            this.Destroy();
        }

        private void OnSelectAll(object sender, System.EventArgs e)
        {
            this.storeBroadcastList.Foreach((model, _, iter) =>
            {
                // Only unchecked rows are flipped, so rows already checked stay checked; each flip
                // also runs UpdateBroadcast, and the call after the loop covers the case where
                // nothing was flipped.
                if ((bool)this.storeBroadcastList.GetValue(iter, BROADCASTLIST_SELECTED_COLUMN) == false)
                {
                    // The path string is packed into Args, where ToggledArgs reads Path from, so
                    // the handler for a real check box toggle can be reused.
                    this.OnCellToggled(sender, new ToggledArgs { Args = new object[] { model.GetPath(iter).ToString() } });
                }
                // Returning false keeps Foreach walking to the next row.
                return false;
            });

            UpdateBroadcast();
        }

        private void OnUnselectAll(object sender, System.EventArgs e)
        {
            this.storeBroadcastList.Foreach((model, _, iter) =>
            {
                if ((bool)this.storeBroadcastList.GetValue(iter, BROADCASTLIST_SELECTED_COLUMN) == true)
                {
                    this.OnCellToggled(sender, new ToggledArgs { Args = new object[] { model.GetPath(iter).ToString() } });
                }
                return false;
            });

            UpdateBroadcast();
        }

        private void OnDestroy(object sender, System.EventArgs e)
        {
            // The reference check keeps a newer window that is already registered with the manager
            // from being unregistered.
            if (ReferenceEquals(TerminalBroadcastManager.ManageBroadcastWindow, this))
            {
                TerminalBroadcastManager.ManageBroadcastWindow = null;
            }
        }

        private void OnShow(object sender, System.EventArgs e)
        {
            this.RefreshBroadcast();
        }

        private void OnCellToggled(object sender, ToggledArgs args)
        {
            if (!this.storeBroadcastList.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            // Inverts the stored bool in column 0, then pushes the states of all rows to the
            // manager.
            this.storeBroadcastList.SetValue(iter, BROADCASTLIST_SELECTED_COLUMN, !(bool)this.storeBroadcastList.GetValue(iter, BROADCASTLIST_SELECTED_COLUMN));
            UpdateBroadcast();
        }

        #endregion Events

        private void UpdateBroadcast()
        {
            this.storeBroadcastList.Foreach((model, _, iter) =>
            {
                uint valueKey;
                var cellValue = this.storeBroadcastList.GetValue(iter, BROADCASTLIST_VALUE_COLUMN);

                // Rows whose key cell is not a uint are skipped instead of being looked up.
                if (cellValue is uint key)
                {
                    valueKey = key;
                }
                else
                {
                    return false;
                }

                var view = this.embeddedViews[valueKey];

                if ((bool)model.GetValue(iter, BROADCASTLIST_SELECTED_COLUMN))
                {
                    TerminalBroadcastManager.StartBroadcasting(view);
                }
                else
                {
                    TerminalBroadcastManager.StopBroadcasting(view);
                }

                return false;
            });
        }
    }
}
