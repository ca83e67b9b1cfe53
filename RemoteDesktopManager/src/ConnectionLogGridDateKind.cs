/*
 * Date display choices for the connection log grid, numbered implicitly. The first four members
 * carry descriptions beginning with !!!, and the rest, Local (4) through InterfacePreferences
 * (34), have none.
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Only the member at position 0 is shared.
    /// </summary>
    [SharedModel(Includes = new int[] { 0 })]
    public enum ConnectionLogGridDateKind
    {
        // OriginalTime is 0, so it is also what an unset field holds. Custom (3) is flagged as not
        // editable, and the UTC alias at the end shares the value of Utc, 2.
        [Description("!!!DateKind_OriginalTime")]
        OriginalTime,
        [Description("!!!DateKind_UtcToLocalTime")]
        UtcToLocalTime,
        [Description("!!!DateKind_Utc")]
        Utc,

        [Description("!!!Common_Custom")]
        [ExtendedPropertyAttribute(ExtendedPropertyAttribute.PropertyFlag.CanNotBeEdited)]
        Custom,
        Local,
        UtcToLocal,
        Original,
        CreationDateTime,
        ServerLocal,
        Created,
        LogDate,
        All,
        ServerLocalTime,
        Server,
        LocalTimeZone,
        AllWithNoFilter,
        DefaultTimeZoneOffset,
        UtcTimeZone,
        UserLocalTime,
        UserUtcTime,
        UtcTime,
        UpdateDate,
        Session,
        System,
        __TIMESTAMP__UTC,
        NONE,
        DateTime,
        UTCDatetime,
        LocalTime,
        LocalTimeInUTC,
        CurrentUserTimeZone,
        Descending,
        File,
        Ascending,
        InterfacePreferences,
        UTC = Utc,
    }
}
