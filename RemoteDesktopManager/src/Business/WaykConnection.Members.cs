using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class WaykConnection
    {
        public bool Connected { get; set; }

        [DefaultValue("")]
        public string UniqueID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string LogPath { get; set; } = string.Empty;

        public WaykAuthenticationMode WaykAuthenticationMode { get; set; }

        public bool PreferRelay { get; set; }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool DisableFullWindowDrag { get; set; }
        public bool DisableMenuAnimation { get; set; }
        public bool DisableWallpaper { get; set; }
        public string Domain { get; set; }
        public bool Registered { get; set; }
        public bool Standalone { get; set; }
        public string WaykDenConnectionId { get; set; }
        public int WaykNowVersion { get; set; }
    }
}
