/*
 * Moves alarm and other information out of the raw SafeData of UI-embedded connections into the
 * typed Alarms and Others lists, then empties that SafeData so that a later run finds nothing and
 * returns false.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateAlarmAndCustomAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.UIEmbedded)
            {
                return false;
            }

            var alarmInformation = connection.DataEntry.Find(DataEntryConnectionType.AlarmInformation);
            var otherInformation = connection.DataEntry.Find(DataEntryConnectionType.OtherInformation);
            // The two blocks are independent, so ret is true if either one converts data, for
            // example an entry that has only other information.
            bool ret = false;

            if (alarmInformation != null && !string.IsNullOrEmpty(alarmInformation.SafeData))
            {
                connection.DataEntry.Alarms = connection.DataEntry.GetDataEntryAlarmValues();
                // Emptying SafeData after conversion makes the guard above fail on later runs, so
                // the same data is not converted twice.
                alarmInformation.SafeData = string.Empty;
                ret = true;
            }

            if (otherInformation != null && !string.IsNullOrEmpty(otherInformation.SafeData))
            {
                connection.DataEntry.Others = connection.DataEntry.GetDataEntryOtherValues(otherInformation);
                otherInformation.SafeData = string.Empty;
                ret = true;
            }

            return ret;
        }
    }
}
