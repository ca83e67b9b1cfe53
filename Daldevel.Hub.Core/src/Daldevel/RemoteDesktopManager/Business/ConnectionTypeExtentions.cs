/*
 * Converts PAM heartbeat and password-rotation schedules into TimeSpan values and maps connection
 * types to hub entry types. Both heartbeat paths share the ToTimeSpan helper.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static class ConnectionTypeExtentions
    {
        /// <summary>
        /// PamConnection entries read the heartbeat from PAMProvider, and all other types read it
        /// from PAM. The result is null unless the schedule mode is Custom, and it is also null
        /// when the unit is not recognised. For example, an Hour unit with a frequency of 6 gives a
        /// six-hour span.
        /// </summary>
        public static TimeSpan? HeartbeatScheduleToTimeSpan(this Connection connection)
        {
            return connection.ConnectionType == ConnectionType.PamConnection
                ? (connection.PAMProvider.Heartbeat.ScheduleMode == HeartbeatScheduleMode.Custom
                    ? ToTimeSpan(connection.PAMProvider.Heartbeat.ScheduleFrequencyUnit, connection.PAMProvider.Heartbeat.ScheduleFrequency)
                    : null)
                : (connection.PAM.Heartbeat.ScheduleMode == HeartbeatScheduleMode.Custom
                    ? ToTimeSpan(connection.PAM.Heartbeat.ScheduleFrequencyUnit, connection.PAM.Heartbeat.ScheduleFrequency)
                    : null);
        }

        /// <summary>
        /// Unlike the heartbeat conversion, an unrecognised unit throws here instead of returning
        /// null. For example, Days with a frequency of 30 gives 30 days.
        /// </summary>
        public static TimeSpan PasswordRotationScheduleToTimeSpan(this PamConnection pamConnection)
        {
            return pamConnection.ScheduleFrequencyUnit switch
            {
                PamResetPasswordFrequencyUnit.Days => TimeSpan.FromDays(pamConnection.ScheduleFrequency),
                PamResetPasswordFrequencyUnit.Hours => TimeSpan.FromHours(pamConnection.ScheduleFrequency),
                PamResetPasswordFrequencyUnit.Minutes => TimeSpan.FromMinutes(pamConnection.ScheduleFrequency),
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        /// <summary>
        /// Connection types with no listed hub counterpart become Unknown instead of throwing.
        /// </summary>
        public static Daldevel.Hub.Clients.EntryType ToEntryType(this ConnectionType connectionType)
        {
            return connectionType switch
            {
                ConnectionType.UsernamePassword => Daldevel.Hub.Clients.EntryType.Credential,
                ConnectionType.PamCredentialEntry => Daldevel.Hub.Clients.EntryType.PamCredential,
                ConnectionType.PrivateKey => Daldevel.Hub.Clients.EntryType.PrivateKey,
                ConnectionType.PamCertificate => Daldevel.Hub.Clients.EntryType.Certificate,
                ConnectionType.PamConnection => Daldevel.Hub.Clients.EntryType.Connection,
                ConnectionType.PamDatasource => Daldevel.Hub.Clients.EntryType.DataSource,
                _ => Daldevel.Hub.Clients.EntryType.Unknown
            };
        }

        /// <summary>
        /// Returning null for an unknown unit lets HeartbeatScheduleToTimeSpan treat it the same
        /// way as a non-custom schedule.
        /// </summary>
        internal static TimeSpan? ToTimeSpan(HeartbeatFrequencyUnit unit, int frequency)
        {
            return unit switch
            {
                HeartbeatFrequencyUnit.Day => TimeSpan.FromDays(frequency),
                HeartbeatFrequencyUnit.Hour => TimeSpan.FromHours(frequency),
                HeartbeatFrequencyUnit.Minute => TimeSpan.FromMinutes(frequency),
                _ => null,
            };
        }
    }
}
