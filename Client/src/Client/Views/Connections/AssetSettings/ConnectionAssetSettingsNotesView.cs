/*
 * Loads a connection's free-text notes into a text view when the view is created and writes the
 * buffer text back on save. Both steps are skipped when there is no connection or when the engine
 * context cannot view informations, and saving then returns false.
 */
namespace Client.Views.Connections.AssetSettings
{
    using System;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Gtk;
    
    public class ConnectionAssetSettingsNotesView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly TextView txtNotes;
        
        public ConnectionAssetSettingsNotesView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            this.LoadSettings();
        }
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave == null || !this.Engine.Context.CanViewInformations)
            {
                return false;
            }
         
            // The whole buffer replaces the stored notes, so clearing the view stores empty text.
            connectionToSave.MetaInformation.Notes = this.txtNotes.Buffer.Text;
            
            return true;
        }
        
        private void LoadSettings()
        {
            if (this.Connection == null)
            {
                return;
            }

            if (!this.Engine.Context.CanViewInformations)
            {
                return;
            }
            this.txtNotes.Buffer.Text = this.Connection.MetaInformation.Notes;
        }


    }
}
