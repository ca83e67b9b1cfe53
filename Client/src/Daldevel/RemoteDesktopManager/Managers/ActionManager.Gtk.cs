// The Linux program's ActionManager members that no built piece of its edition holds: CanViewPasswordHistory, moved
// whole from ActionManager.3.cs (a copy piece that stays out of the build; the macOS program builds 024's one-argument
// form), and EngineOrDefault in the unqualified form ActionManager.ChangeAndCopy.cs calls.
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static bool CanViewPasswordHistory(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            if (connection is null || connection.IsExternalRepository)
            {
                return false;
            }

            // A PasswordHistory setting of zero turns history off for the whole data source.
            if (engine.DataSourceSettings is null || engine.DataSourceSettings.PasswordHistory == 0)
            {
                return false;
            }

            // Among root entries, only the engine's own root has a history.
            if (connection.ConnectionType == ConnectionType.Root && connection.ID != engine.RootConnection.ID)
            {
                return false;
            }

            // Entries that take their credentials from another entry, and documents, keep no
            // history of their own.
            if (!string.IsNullOrEmpty(connection.CredentialConnectionID) || connection.ConnectionType == ConnectionType.Document)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.Credential && !CredentialTypeManager.SupportPasswordHistory(connection.Credentials.CredentialType))
            {
                return false;
            }

            // Once the checks above pass, private entries skip the role check.
            if (connection.IsPrivate)
            {
                return true;
            }

            return engine.Role.CanViewPasswordHistory(connection);
        }

        private static ConnectionEngine EngineOrDefault(Connection connection) => EngineCurrencyManager.EngineOrDefault(connection);
    }
}
