using System;
using System.Collections.Generic;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.DataSources
{
    /// <summary>
    /// Lists the changes made offline, each accepted or rejected before they are sent to the data
    /// source (Ok). With ShowGoOffline the cancel button reads Go offline.
    /// </summary>
    public class SyncOfflineChangesWindow : BaseModalDialog
    {
        private const int CHANGE_COLUMN = 5;

        [Builder.Object] private readonly Button butCancel = null;
        [Builder.Object] private readonly TreeView tvList = null;

        private readonly ListStore store = new ListStore(typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(OfflineChange));

        /// <summary>
        /// Every change leaves with Accept set: additions and removals are accepted, an edit whose
        /// live and offline copies match is accepted and one that differs rejected, and any other
        /// change is accepted.
        /// </summary>
        public SyncOfflineChangesWindow(List<OfflineChange> changes) : this(changes, BuilderHelper.CreateBuilder())
        {
        }

        private SyncOfflineChangesWindow(List<OfflineChange> changes, Builder builder) : base(builder.GetRawOwnedObject(nameof(SyncOfflineChangesWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var column = 0;
            foreach (var title in new[] { "Status", "Action", "Name", "Group", "Host" })
            {
                this.tvList.AppendColumn(title, new CellRendererText(), "text", column++);
            }

            foreach (var change in changes)
            {
                if (change.Offline.OfflineAction == OfflineAction.Add)
                {
                    change.Accept = true;
                }
                else if (change.Live != null)
                {
                    change.Accept = change.LiveXml == change.OfflineXml;
                }
                else if (change.Offline.OfflineAction == OfflineAction.Remove)
                {
                    change.Accept = true;
                }

                change.Accept ??= true;
                this.store.AppendValues(Decision(change), change.Offline.OfflineAction.ToString(), change.Offline.Name, change.Offline.Group, change.Offline.Host, change);
            }

            this.tvList.Model = this.store;
        }

        public bool ShowGoOffline
        {
            get => this.butCancel.Label == UIResources.butGoOffline;
            set => this.butCancel.Label = value ? UIResources.butGoOffline : UIResources.butCancel;
        }

        private static string Decision(OfflineChange change) => change.Accept == true ? UIResources.Decision_Accept : UIResources.Decision_Reject;

        private void SetSelected(bool accept)
        {
            if (!this.tvList.Selection.GetSelected(out var iter))
            {
                return;
            }

            var change = (OfflineChange)this.store.GetValue(iter, CHANGE_COLUMN);
            change.Accept = accept;
            this.store.SetValue(iter, 0, Decision(change));
        }

        private void SetAll(bool accept)
        {
            this.store.Foreach((model, path, iter) =>
            {
                var change = (OfflineChange)model.GetValue(iter, CHANGE_COLUMN);
                change.Accept = accept;
                this.store.SetValue(iter, 0, Decision(change));
                return false;
            });
        }

        private void OnAccept(object sender, EventArgs args) => this.SetSelected(true);

        private void OnAcceptAll(object sender, EventArgs args) => this.SetAll(true);

        private void OnReject(object sender, EventArgs args) => this.SetSelected(false);

        private void OnRejectAll(object sender, EventArgs args) => this.SetAll(false);
    }
}
