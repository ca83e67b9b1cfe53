/*
 * Picks and builds the settings window for an entry based on its ConnectionType. The short
 * overloads fill in the engine, the override mode or the optional flags, then funnel into the full
 * overload. For each type, the full overload looks up a type descriptor from a type-specific
 * manager, using that type's own type and subtype fields, and constructs the matching window
 * class.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Client.Windows.ConnectionSettings;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A stateless factory: each call builds a new window.
    /// </summary>
    public static class ConnectionEditorManager
    {
        /// <summary>
        /// Every field of the parameter object is unpacked into the full overload. Note that
        /// IsMyPrivilegedCredentialsMode is passed as isMyDefaultPrivilegedAccountMode.
        /// </summary>
        public static BaseConnectionSettingsWindow GetEditor(ConnectionEngine engine, ConnectionEditorParameters parameters)
        {
            return GetEditor(engine, parameters.Connection, parameters.ConnectionOverrideMode, parameters.ConnectionEditMode,
                    parameters.ConnectionEditMethod, parameters.IsNew, parameters.ShowGeneralTab, parameters.CanChangeType, 
                    parameters.IsMyDefaultPrivateKeyMode, parameters.IsMyPrivilegedCredentialsMode, parameters.IsMyDefaultCredentialsMode, parameters.MyAccountSettingsCredentialMode);
        }

        /// <summary>
        /// The editor on the engine the entry belongs to.
        /// </summary>
        public static BaseConnectionSettingsWindow GetEditor(ConnectionEditorParameters parameters)
        {
            // The engine comes from EngineCurrencyManager.EngineOrDefault applied to
            // parameters.Connection.
            return GetEditor(EngineCurrencyManager.EngineOrDefault(parameters.Connection), parameters);
        }

        /// <summary>
        /// The editor on the engine the entry belongs to, with no override of its values.
        /// </summary>
        public static BaseConnectionSettingsWindow GetEditor(Connection connection, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew)
        {
            // All optional flags keep their defaults: general tab shown, type fixed, all "my"
            // modes off, and account-credential mode disabled.
            return GetEditor(EngineCurrencyManager.EngineOrDefault(connection), connection, ConnectionOverrideMode.None, connectionEditMode, connectionEditMethod, isNew);
        }

        /// <summary>
        /// Only the Credential case uses overrideMode, the three "my" flags and
        /// myAccountSettingsCredentialMode. The other windows never receive them.
        /// </summary>
        public static BaseConnectionSettingsWindow GetEditor(ConnectionEngine engine, Connection connection, ConnectionOverrideMode overrideMode, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneralTab = true, bool canChangeType = false, bool isMyDefaultPrivateKeyMode = false, bool isMyDefaultPrivilegedAccountMode = false, bool isMyDefaultCredentialsMode = false, MyAccountSettingsCredentialMode myAccountSettingsCredentialMode = MyAccountSettingsCredentialMode.Disable)
        {
            // The connection is dereferenced right away, so it must not be null.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Contact:
                    // The contact descriptor is found from MetaInformation alone, without the
                    // engine.
                    return new ConnectionContactSettingsWindow(engine, connection, ContactTypeManager.Find(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);

                case ConnectionType.Credential:
                    // Credential windows also receive the override and account-credential
                    // settings.
                    return new ConnectionCredentialsSettingsWindow(engine, connection, CredentialTypeManager.Find(engine, connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType), overrideMode, connectionEditMode, connectionEditMethod, myAccountSettingsCredentialMode, isNew, showGeneralTab, canChangeType, isMyDefaultPrivateKeyMode, isMyDefaultPrivilegedAccountMode, isMyDefaultCredentialsMode);

                case ConnectionType.DataEntry:
                    // For data entries, the type and subtype come from the CommonConnectionType
                    // and CommonConnectionSubType methods rather than from fields.
                    return new ConnectionDataEntrySettingsWindow(engine, connection, DataEntryConnectionTypeManager.Find(engine, connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType()), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);

                case ConnectionType.Group:
                    // Groups look up their descriptor from GroupDetails, without the engine.
                    return new ConnectionGroupSettingsWindow(engine, connection, GroupConnectionTypeManager.Find(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);

                case ConnectionType.Document:
                    // Document windows take two extra boolean arguments, which are always false
                    // here.
                    return new ConnectionDocumentSettingsWindow(engine, connection, Kernel.DocumentTypeService.Find(engine, connection.Document.DocumentType, connection.Document.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType, false, false);

                case ConnectionType.VPN:
                    // VPN entries are keyed by their application and application subtype.
                    return new ConnectionVPNSettingsWindow(engine, connection, Kernel.VPNService.Find(engine, connection.VPN.Application, connection.VPN.ApplicationSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
                case ConnectionType.Root:
                    // The root entry gets its descriptor from GetDescriptor on the whole
                    // connection, not from a type and subtype pair.
                    return new ConnectionRootSettingsWindow(engine, connection, ConnectionTypeManager.GetDescriptor(engine, connection), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);

                // Session tools and scripts share the generic window.
                case ConnectionType.SessionTool:
                case ConnectionType.Script:
                    // The descriptor for this shared case comes from SessionToolTypeManager and
                    // the Tools fields.
                    return new ConnectionSettingsWindow(engine, connection, SessionToolTypeManager.Find(engine, connection.Tools.ConnectionType, connection.Tools.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);

                default:
                    // Any other type falls back to the generic window, with a descriptor keyed by
                    // the entry's top-level ConnectionType and ConnectionSubType.
                    return new ConnectionSettingsWindow(engine, connection, ConnectionTypeManager.Find(engine, connection.ConnectionType, connection.ConnectionSubType), connectionEditMode, connectionEditMethod, isNew, showGeneralTab, canChangeType);
            }
        }
    }
}
