using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class ToolConnection
    {
        public CustomParameters CustomParameters { get; set; } = new CustomParameters();

        /// <summary>
        /// Whether the terminal command palette offers this entry; Default follows the global option.
        /// </summary>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean TerminalCommandPaletteAvailability { get; set; }
    }
}
