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
    }
}
