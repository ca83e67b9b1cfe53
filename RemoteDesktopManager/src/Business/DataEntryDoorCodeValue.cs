using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One door of a door code entry: where it is and its code.
    /// </summary>
    [Serializable]
    public class DataEntryDoorCodeValue
    {
        [DefaultValue("")]
        public string DoorCode { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DoorLocation { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Note { get; set; } = string.Empty;

        // Codes start protected, as alarm codes do.
        [DefaultValue(true)]
        public bool IsProtected { get; set; } = true;
    }
}
