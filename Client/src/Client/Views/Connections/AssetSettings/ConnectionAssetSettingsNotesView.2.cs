/*
 * Edits a connection's free-text notes. LoadSettings copies MetaInformation.Notes into the text
 * view, and SaveInConnection copies the buffer text back. Both steps run only when the engine
 * context grants view rights.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.AssetSettings
{
    public class ConnectionAssetSettingsNotesView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object] readonly TextView txtNotes;

        #endregion

        #region Constructors

        /// <summary>
        /// The page on the asset settings view's engine.
        /// </summary>
        public ConnectionAssetSettingsNotesView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection) : this(connection)
        {
            // The chained constructor has already read the settings, so they are loaded before
            // this engine is applied. A null engine is skipped.
            if (engine != null)
            {
                this.LoadEngine(engine);
            }
        }

        public ConnectionAssetSettingsNotesView(Connection connection) : base(connection, ConnectionEditMode.None)
        {
            LoadSettings();
        }

        #endregion

        #region Base Class Overrides

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A null target or missing view rights returns false and leaves the notes unwritten.
            if (connectionToSave == null || !Engine.Context.CanViewInformations)
            {
                return false;
            }

            connectionToSave.MetaInformation.Notes = txtNotes.Buffer.Text;
            return true;
        }

        #endregion

        #region Private Methods

        private void LoadSettings()
        {
            if (Connection == null || !Engine.Context.CanViewInformations)
            {
                return;
            }

            txtNotes.Buffer.Text = Connection.MetaInformation.Notes;
        }

        #endregion
    }
}
