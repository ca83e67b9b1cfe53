/*
 * Upgrades a connection's event settings so that each enabled comment prompt (open, close and
 * credential-viewed) forces the matching logs mode to Mandatory. Each pair is checked on its own,
 * and the result is true if at least one mode was raised.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateConnectionLogModesAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            bool hasChanged = false;           

            // A mode that is already Mandatory is skipped so no change is reported, and a disabled
            // prompt leaves its mode as it is.
            if (connection.Events.OpenCommentPrompt && connection.Events.OpenLogsMode != LogsMode.Mandatory)
            {
                connection.Events.OpenLogsMode = LogsMode.Mandatory;
                hasChanged = true;
            }

            if (connection.Events.CloseCommentPrompt && connection.Events.CloseLogsMode != LogsMode.Mandatory)
            {
                connection.Events.CloseLogsMode = LogsMode.Mandatory;
                hasChanged = true;
            }

            if (connection.Events.CredentialViewedPrompt && connection.Events.ViewLogsMode != LogsMode.Mandatory)
            {
                connection.Events.ViewLogsMode = LogsMode.Mandatory;
                hasChanged = true;
            }
                      
            return hasChanged;
        }

    }
}
