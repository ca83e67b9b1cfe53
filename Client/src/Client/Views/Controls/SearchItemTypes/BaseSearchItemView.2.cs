/*
 * Abstract base for the editor controls of one search criterion: LoadDataInControls keeps the
 * given SearchItemData, subclasses fill and read their widgets, and ItemChanged reports edits
 * through OptionChangeManager.
 */
using System;

using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;
using Client.Utils;

namespace Client.Views.Controls.SearchItemTypes {
    public abstract class BaseSearchItemView : Container {

        protected BaseSearchItemView(IntPtr handle) : base(handle) { }

        public SearchItemData Data { get; private set; }

        /// <summary>
        /// Falls back to Text while no data has been loaded.
        /// </summary>
        public Daldevel.RemoteDesktopManager.SearchItemType SearchItemType => this.Data?.SearchItemType ?? Daldevel.RemoteDesktopManager.SearchItemType.Text;

        public virtual void FocusSearch() { }

        public void ItemChanged() {

            OptionChangeManager.SignalChanges(this, nameof(ItemChanged), true);
        }

        public virtual void LoadDataInControls(SearchItemData data) {

            this.Data = data;
        }

        /// <summary>
        /// Returns null unless a subclass builds a result.
        /// </summary>
        public virtual SearchItemData SaveDataFromControls() { return null; }
    }
}
