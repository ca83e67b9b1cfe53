/*
 * Marks a data entry's secure note as RTF when its text contains an RTF header, reporting a change
 * only if the stored note type was different.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateRtfSecureNoteAction : MigrateConnectionAction
    {
        public override bool Migrate(Business.Connection connection)
        {
            bool migrated = false;

            if (connection.ConnectionType == ConnectionType.Entry
                && connection.DataEntry.SecureNoteRtf != null
                && connection.DataEntry.SecureNoteRtf.Contains("{\\rtf"))
            {
                // Computed before the assignment, so an entry already typed Rtf is rewritten with
                // the same value but yields false.
                migrated = connection.DataEntry.SecureNoteType != SecureNoteType.Rtf;
                connection.DataEntry.SecureNoteType = SecureNoteType.Rtf;
            }

            return migrated;
        }
    }
}
