/*
 * Edits where a connection's asset is located: a site chosen from contact entries or typed freely,
 * plus floor, room, rack, rack unit and blade. LoadSettings first fills the site combo with site
 * contacts and then selects the stored site by ID. This order is required because the ID setter
 * can only find rows that are already in the store. Saving writes both the typed site text and the
 * ID of the selected site row.
 */
using System;
using Client.Helpers;
using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.AssetSettings
{
    public class ConnectionAssetSettingsLocationView : BaseConnectionSettingsView
    {
        [Builder.Object]
        private readonly ComboBox cbSite;
        [Builder.Object]
        private readonly Entry txtFloor;
        [Builder.Object]
        private readonly Entry txtRoom;
        [Builder.Object]
        private readonly Entry txtRack;
        [Builder.Object]
        private readonly Entry txtRackUnit;
        [Builder.Object]
        private readonly Entry txtBlade;
        [Builder.Object]
        private readonly Entry txtBladeDetails;

        public ConnectionAssetSettingsLocationView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            this.LoadSettings();
        }

        /// <summary>
        /// A null target fails. Without view rights the method succeeds without writing anything,
        /// which matches LoadSettings having filled nothing.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave == null)
                return false;

            if (!Engine.Context.CanViewInformations)
                return true;

            connectionToSave.MetaInformation.Rack = this.txtRack.Text;
            connectionToSave.MetaInformation.RackUnit = this.txtRackUnit.Text;
            // The free text and the linked ID are stored separately, so typed text can be saved
            // even when no site row is active, in which case SiteLinkID becomes null.
            connectionToSave.MetaInformation.Site = this.ContactSiteLinkCustom;
            connectionToSave.MetaInformation.SiteLinkID = this.ContactSiteLinkID;
            connectionToSave.MetaInformation.Blade = this.txtBlade.Text;
            connectionToSave.MetaInformation.BladeDetails = this.txtBladeDetails.Text;
            connectionToSave.MetaInformation.Floor = this.txtFloor.Text;
            connectionToSave.MetaInformation.Room = this.txtRoom.Text;

            return true;
        }

        private void LoadSettings()
        {
            if (Connection == null || !Engine.Context.CanViewInformations)
                return;

            // This must run before ContactSiteLinkID is assigned below; the setter searches this
            // store, and an empty store would match nothing.
            UIHelper.LoadContactSessions(cbSite, Engine, null, ContactConnectionType.Site);

            this.ContactSiteLinkCustom = Connection.MetaInformation.Site;
            this.ContactSiteLinkID = Connection.MetaInformation.SiteLinkID;
            this.txtFloor.Text = Connection.MetaInformation.Floor;
            this.txtRoom.Text = Connection.MetaInformation.Room;
            this.txtRack.Text = Connection.MetaInformation.Rack;
            this.txtRackUnit.Text = Connection.MetaInformation.RackUnit;
            this.txtBlade.Text = Connection.MetaInformation.Blade;
            this.txtBladeDetails.Text = Connection.MetaInformation.BladeDetails;
        }

        /// <summary>
        /// This is the text of the combo's entry, so it can hold a name that matches no row.
        /// </summary>
        private string ContactSiteLinkCustom
        {
            get => this.cbSite.Entry.Text;
            set => this.cbSite.Entry.Text = value;
        }

        public string ContactSiteLinkID
        {
            get
            {
                // Returns null when the combo has no ListStore, no active row, or an active row
                // whose second column is not a Connection.
                if (this.cbSite.Model is not ListStore store || !this.cbSite.GetActiveIter(out var iter))
                    return null;

                return store.GetValue(iter, 1) is not Connection item ? null : item.ID.ToString();
            }
            set
            {
                if (this.cbSite.Model is not ListStore store)
                    return;

                var guidValue = value.ToGuid();
                // Foreach stops at the first row whose Connection ID equals the given value,
                // because the callback returns true. If no row matches, the current selection is
                // left as it is.
                store.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, 1) is not Connection itemVar)
                        return false;

                    if (itemVar.ID != guidValue)
                        return false;

                    this.cbSite.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private void OnBrowseSite(object sender, EventArgs args)
        {
            // Browsing for a site contact is handed to ActionManager, with cbSite as the combo to
            // update.
            ActionManager.BrowseContacts(Engine, cbSite, ContactConnectionType.Site);
        }
    }
}
