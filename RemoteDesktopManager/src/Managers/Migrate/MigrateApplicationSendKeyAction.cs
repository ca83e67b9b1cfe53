/*
 * Normalizes send-key application connections. A connection already typed ApplicationSendKey only
 * has its data-entry connection types cleared. A UI-embedded connection whose data entry has the
 * ApplicationEmbedded type is retyped to ApplicationSendKey, and its four send-key credential
 * fields move from the data entry onto the connection. Any other connection is left alone and
 * gives false.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateApplicationSendKeyAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.ApplicationSendKey)
            {
	            // Returns true even when the list was already empty, so every ApplicationSendKey
	            // connection reports a change on each pass.
	            connection.DataEntry.ConnectionTypes.Clear();

                return true;
            }

            //In the next bloc, the type was wrongly UI
            if (connection.ConnectionType == ConnectionType.UIEmbedded && connection.DataEntry.HasType(DataEntryConnectionType.ApplicationEmbedded))
            {
	            connection.DataEntry.ConnectionTypes.Clear();

                connection.ConnectionType = ConnectionType.ApplicationSendKey;
                // These copies run before the data-entry fields are emptied below; in the reverse
                // order, empty strings would be moved onto the connection.
                connection.CredentialConnectionID = connection.DataEntry.SendKeyCredentialConnectionID;
                connection.PersonalConnectionID = connection.DataEntry.SendKeyPersonalConnectionID;
                connection.CredentialDynamicValue = connection.DataEntry.SendKeyCredentialDynamicValue;
                connection.CredentialDynamicDescription = connection.DataEntry.SendKeyCredentialDynamicDescription;

                connection.DataEntry.SendKeyCredentialConnectionID = string.Empty;
                connection.DataEntry.SendKeyPersonalConnectionID = string.Empty;
                connection.DataEntry.SendKeyCredentialDynamicValue = string.Empty;
                connection.DataEntry.SendKeyCredentialDynamicDescription = string.Empty;
                return true;
            }



            return false;
        }
    }
}
