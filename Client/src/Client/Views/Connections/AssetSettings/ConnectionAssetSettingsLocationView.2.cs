/*
 * Edits where an asset physically sits: site, floor, room, rack, rack unit, blade and blade
 * details. UIHelper fills the site combo with site contacts. The site value is kept in two parts:
 * the free text in the combo's entry and the ID of the contact on the active row. LoadSettings
 * moves the connection's MetaInformation into the widgets, and SaveInConnection writes the widgets
 * back. Both steps run only when the engine context grants view rights.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.AssetSettings
{
    using UIHelper = Client.Helpers.UIHelper;

    public class ConnectionAssetSettingsLocationView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object] readonly ComboBox cbSite;
        [Builder.Object] readonly Entry txtFloor;
        [Builder.Object] readonly Entry txtRoom;
        [Builder.Object] readonly Entry txtRack;
        [Builder.Object] readonly Entry txtRackUnit;
        [Builder.Object] readonly Entry txtBlade;
        [Builder.Object] readonly Entry txtBladeDetails;

        #endregion

        #region Constructors

        /// <summary>
        /// The page on the asset settings view's engine.
        /// </summary>
        public ConnectionAssetSettingsLocationView(ConnectionEngine engine, Connection connection) : this(connection)
        {
            // The chained constructor has already run LoadSettings, so the settings are read
            // before this engine is loaded. A null engine is not loaded at all.
            if (engine != null)
            {
                this.LoadEngine(engine);
            }
        }

        public ConnectionAssetSettingsLocationView(Connection connection) : base(connection, ConnectionEditMode.None)
        {
            LoadSettings();
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// A null target is rejected; without view rights nothing was loaded, so nothing is written.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave == null)
            {
                return false;
            }

            if (!Engine.Context.CanViewInformations)
            {
                return true;
            }

            connectionToSave.MetaInformation.Rack = txtRack.Text;
            connectionToSave.MetaInformation.RackUnit = txtRackUnit.Text;
            connectionToSave.MetaInformation.Site = ContactSiteLinkCustom;
            connectionToSave.MetaInformation.SiteLinkID = ContactSiteLinkID;
            connectionToSave.MetaInformation.Blade = txtBlade.Text;
            connectionToSave.MetaInformation.BladeDetails = txtBladeDetails.Text;
            connectionToSave.MetaInformation.Floor = txtFloor.Text;
            connectionToSave.MetaInformation.Room = txtRoom.Text;

            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Maps to the text in the site combo's entry.
        /// </summary>
        private string ContactSiteLinkCustom
        {
            get
            {
                return cbSite.Entry.Text;
            }
            set
            {
                cbSite.Entry.Text = value;
            }
        }

        public string ContactSiteLinkID
        {
            get
            {
                // Returns null when the model is not a ListStore, when no row is active, or when
                // column 1 of the active row holds no Connection. Otherwise it returns that
                // contact's ID as a string.
                if (!(cbSite.Model is ListStore store) || !cbSite.GetActiveIter(out var iter))
                {
                    return null;
                }

                var idConnection = store.GetValue(iter, 1) as Connection;

                if (idConnection == null)
                {
                    return null;
                }

                return idConnection.ID.ToString();
            }

            set
            {
                if (!(cbSite.Model is ListStore store))
                {
                    return;
                }

                // The ID text is parsed to a Guid and compared with each row's contact. Returning
                // true from the callback stops the walk at the first match, and no match leaves
                // the selection unchanged.
                var id = value.ToGuid();

                store.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, 1) is Connection item)
                    {
                        if (item.ID == id)
                        {
                            cbSite.SetActiveIter(iter);
                            return true;
                        }
                    }

                    return false;
                });
            }
        }

        #endregion

        #region Private Methods

        private void LoadSettings()
        {
            if (Connection == null || !Engine.Context.CanViewInformations)
            {
                return;
            }

            // The rows must be loaded before the ID setter below runs, because it can only
            // activate a row that already exists.
            UIHelper.LoadContactSessions(cbSite, connections: null, ContactConnectionType.Site);
            ContactSiteLinkCustom = Connection.MetaInformation.Site;
            ContactSiteLinkID = Connection.MetaInformation.SiteLinkID;
            txtFloor.Text = Connection.MetaInformation.Floor;
            txtRoom.Text = Connection.MetaInformation.Room;
            txtRack.Text = Connection.MetaInformation.Rack;
            txtRackUnit.Text = Connection.MetaInformation.RackUnit;
            txtBlade.Text = Connection.MetaInformation.Blade;
            txtBladeDetails.Text = Connection.MetaInformation.BladeDetails;
        }

        /// <summary>
        /// Lets the user pick a site contact for cbSite through the contact browser.
        /// </summary>
        private void OnBrowseSite(object sender, EventArgs args)
        {
            ActionManager.BrowseContacts(cbSite, ContactConnectionType.Site, true);
        }

        #endregion
    }
}
