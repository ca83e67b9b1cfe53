/*
 * Declares connection states numbered 0 (CheckOut) to 9 (EditLock). The first three carry display
 * Descriptions.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ConnectionStateType
    {
        [Description("Checked Out")]
        CheckOut,
        [Description("Opened For Editing")]
        LockEdit,
        [Description("Running")]
        Running,
        TAKEN,
        EDITING,
        Open,
        CheckIn,
        EditByUser,
        EditInProgress,
        EditLock,
        /// <summary>
        /// RUNNING is an alias of Running and holds 2, not a new value.
        /// </summary>
        RUNNING = Running,
    }
}
