/*
 * Specializes the settings window for document entries and can mark the edited entry as a template
 * while it is being built. Type change follows the inherited multi-entry list setting, and the
 * general page is a document view built with the entry's group.
 */
using Client.Utils;
using Client.Views.Connections;
using interfaces = Client.Interfaces;
using Client.Views.Connections.DocumentSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionDocumentSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionDocumentSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode, Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false, bool isTemplate = false, bool localTemplate = false)
            : base(engine, connection, typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionOverrideMode.Normal, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, false, false, false)
        {
            // When isTemplate is false, localTemplate is ignored and neither flag changes. When it
            // is true, exactly one of LocalTemplate or SharedTemplate is set to true, and the
            // other keeps its current value.
            if (isTemplate)
            {
                if (localTemplate)
                    Connection.LocalTemplate = true;
                else
                    Connection.SharedTemplate = true;
            }
        }


        /// <summary>
        /// Returns the inherited AllowMultiEntryList value unchanged.
        /// </summary>
        public override bool AllowChangeType
        {
            get
            {
                return this.AllowMultiEntryList;
            }
        }

        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            return new GeneralDocumentSettingsView(Engine, Connection, this.ConnectionEditMode,
                Connection.Group);
        }
    }
}
