/*
 * Builds string identifiers for connection kinds by joining, without separators, a category prefix
 * such as "Session", "Group" or "VPN", the name of an enum value and a subtype string. The
 * Connection overload reads ConnectionType and passes the matching details object's type and
 * subtype on. C# overload resolution on that value's type then decides the prefix. A null subtype
 * adds nothing, because string concatenation treats null as empty.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class NameIDManager
    {
        #region Methods

        /// <summary>
        /// In concatenation an enum contributes its ToString text, its member name or its number
        /// for an undefined value, so the result is "Contact" followed by that text and the
        /// subtype.
        /// </summary>
        public static string GetNameID(ContactConnectionType connectionType, string connectionSubType)
        {
            return "Contact" + connectionType + connectionSubType;
        }

        public static string GetNameID(DocumentConnectionType connectionType, string connectionSubType)
        {
            return "Document" + connectionType + connectionSubType;
        }

        public static string GetNameID(SyncConnectionType connectionType, string connectionSubType)
        {
            return "Sync" + connectionType + connectionSubType;
        }

        public static string GetNameID(SessionToolConnectionType connectionType, string connectionSubType)
        {
            return "SessionTool" + connectionType + connectionSubType;
        }

        /// <summary>
        /// A null connection yields null. Each case below takes the type and subtype from a
        /// different details object on the connection.
        /// </summary>
        public static string GetNameID(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                    return GetNameID(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
                case ConnectionType.DataEntry:
                    // Data entries get their type and subtype from the CommonConnectionType and
                    // CommonConnectionSubType calls instead of plain properties.
                    return GetNameID(connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType());
                case ConnectionType.Credential:
                    return GetNameID(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
                case ConnectionType.ApplicationTool:
                    return GetNameID(connection.Tools.ApplicationToolConnectionType, connection.Tools.ConnectionSubType);
                // Both tool cases read the same Tools object: this one uses Tools.ConnectionType,
                // while the ApplicationTool case uses Tools.ApplicationToolConnectionType.
                case ConnectionType.SessionTool:
                    return GetNameID(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
                case ConnectionType.Contact:
                    return GetNameID(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);
                case ConnectionType.Document:
                    return GetNameID(connection.Document.DocumentType, connection.Document.ConnectionSubType);
                case ConnectionType.Sync:
                    return GetNameID(connection.Sync.SyncType, connection.Sync.ConnectionSubType);
                default:
                    // Any other ConnectionType falls back to the "Session" identifier built from
                    // the connection's own type and subtype.
                    return GetNameID(connection.ConnectionType, connection.ConnectionSubType);
            }
        }

        public static string GetNameID(ApplicationToolConnectionType connectionType, string connectionSubType)
        {
            return "ApplicationTool" + connectionType + connectionSubType;
        }

        public static string GetNameID(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return "CredentialResolver" + connectionType + connectionSubType;
        }

        public static string GetNameID(GroupConnectionType connectionType, string connectionSubType)
        {
            return "Group" + connectionType + connectionSubType;
        }

        public static string GetNameID(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return "DataEntry" + connectionType + connectionSubType;
        }

        /// <summary>
        /// Plain session types take the "Session" prefix. The PAM overload below builds on this
        /// one.
        /// </summary>
        public static string GetNameID(ConnectionType connectionType, string connectionSubType)
        {
            return "Session" + connectionType + connectionSubType;
        }

        /// <summary>
        /// Starts from the "Session" identifier with an empty subtype, then appends the PAM type,
        /// the subtype and the template ID, in that order and without separators.
        /// </summary>
        public static string GetNameID(ConnectionType connectionType, PamConnectionType pamConnectionType, string connectionSubType, string anyIdentityTemplateID)
        {
            return GetNameID(connectionType, string.Empty) + pamConnectionType + connectionSubType + anyIdentityTemplateID;
        }

        /// <summary>
        /// VPN identifiers join the application value and its subtype string after the "VPN"
        /// prefix.
        /// </summary>
        public static string GetNameID(VPNApplication application, string applicationSubType)
        {
            return "VPN" + application + applicationSubType;
        }

        #endregion 
    }
}
