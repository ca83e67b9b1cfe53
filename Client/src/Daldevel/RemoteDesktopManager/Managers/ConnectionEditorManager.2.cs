/*
 * Builds the settings window used to edit an entry, choosing the window class from the entry's
 * ConnectionType and the type descriptor from the lookup that matches that kind of entry. The
 * overload that takes a parameter object unpacks ConnectionEditorParameters into the detailed
 * overload, so both paths end in the same switch.
 */
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionEditorManager
    {
        /// <summary>
        /// IsMyPrivilegedCredentialsMode is passed in the isMyDefaultPrivilegedAccountMode
        /// position.
        /// </summary>
        public static BaseConnectionSettingsWindow GetEditor(ConnectionEditorParameters parameters)
        {
            return GetEditor(parameters.Connection, parameters.ConnectionEditMode, parameters.ConnectionEditMethod, parameters.IsNew, parameters.ShowGeneralTab, parameters.CanChangeType, parameters.IsMyDefaultPrivateKeyMode, parameters.IsMyPrivilegedCredentialsMode, parameters.IsMyDefaultCredentialsMode);
        }

        public static BaseConnectionSettingsWindow GetEditor(Connection connection, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew,
            bool showGeneralTab = true, bool canChangeType = false, bool isMyDefaultPrivateKeyMode = false, bool isMyDefaultPrivilegedAccountMode = false, bool isMyDefaultCredentialsMode = false)
        {
            // Each case reads the type and subtype from the part of the entry that matches its
            // kind, so that part must be populated. For example, a Credential entry resolves
            // through Credentials.CredentialType and Credentials.ConnectionSubType.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Contact:
                    return new ConnectionContactSettingsWindow(connection, ContactTypeManager.Find(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                case ConnectionType.Credential:
                    // Only this window receives the three mode flags for the default private key,
                    // the privileged account and the default credentials.
                    return new ConnectionCredentialsSettingsWindow(connection, CredentialTypeManager.Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType, isMyDefaultPrivateKeyMode, isMyDefaultPrivilegedAccountMode, isMyDefaultCredentialsMode);
                case ConnectionType.DataEntry:
                    return new ConnectionDataEntrySettingsWindow(connection, DataEntryConnectionTypeManager.Find(connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType()), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                case ConnectionType.Group:
                    return new ConnectionGroupSettingsWindow(connection, GroupConnectionTypeManager.Find(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                case ConnectionType.Document:
                    return new ConnectionDocumentSettingsWindow(connection, RemoteDesktopManager.Kernel.DocumentTypeService.Find(connection.Document.DocumentType, connection.Document.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                case ConnectionType.VPN:
                    return new ConnectionVPNSettingsWindow(connection, RemoteDesktopManager.Kernel.VPNService.Find(connection.VPN.Application, connection.VPN.ApplicationSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                // The root descriptor is taken from the whole connection through GetDescriptor
                // rather than from a type and subtype lookup.
                case ConnectionType.Root:
                    return new ConnectionRootSettingsWindow(connection, ConnectionTypeManager.GetDescriptor(connection), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                // External tools and session settings share the generic window but resolve their
                // descriptor through SessionToolTypeManager from the Tools part.
                case ConnectionType.ExternalTool:
                case ConnectionType.SessionSettings:
                    return new ConnectionSettingsWindow(connection, SessionToolTypeManager.Find(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                // Every other type uses the generic window with a descriptor found from the
                // entry's own top-level type and subtype.
                default:
                    return new ConnectionSettingsWindow(connection, ConnectionTypeManager.Find(connection.ConnectionType, connection.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
            }
        }
    }
}
