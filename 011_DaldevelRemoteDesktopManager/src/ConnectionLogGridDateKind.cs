using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Only the member at position 0 is shared.
    /// </summary>
    [SharedModel(Includes = new int[] { 0 })]
    public enum ConnectionLogGridDateKind
    {
        [Description("!!!DateKind_OriginalTime")]
        OriginalTime,
        [Description("!!!DateKind_UtcToLocalTime")]
        UtcToLocalTime,
        [Description("!!!DateKind_Utc")]
        Utc,

        [Description("!!!Common_Custom")]
        [ExtendedPropertyAttribute(ExtendedPropertyAttribute.PropertyFlag.CanNotBeEdited)]
        Custom,
    }
}
