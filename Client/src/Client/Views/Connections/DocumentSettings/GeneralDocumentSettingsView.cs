using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.DocumentSettings
{
    /// <summary>
    /// The general page of a document entry: its name, image and folder (the base binds and saves the name and image
    /// and browses the folders).
    /// </summary>
    public class GeneralDocumentSettingsView : BaseGeneralSettingsView
    {
        public GeneralDocumentSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null) : base(engine, connection, connectionEditMode)
        {
            // The folders the entry may be saved in; the one given (else the entry's) is selected.
            var selected = selectedGroup ?? connection.Group;
            foreach (var group in GroupConnectionManager.GetAvailableGroups(this.Engine, EngineCurrencyManager.CurrentUIEngine.Connections, connection).OrderBy(s => s))
            {
                var iter = this.bpg.AppendValues(group.Group);
                if (group.Group == selected)
                {
                    this.bpf.SetActiveIter(iter);
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!base.SaveInConnection(connectionToSave))
            {
                return false;
            }

            this.ImagePanel?.SaveConnectionFromControls(connectionToSave, false);
            connectionToSave.Group = this.CurrentGroup ?? string.Empty;

            return true;
        }
    }
}
