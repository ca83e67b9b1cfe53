/*
 * Declares ten clear text password modes, valued 0 to 9.
 */
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum ClearTextPasswordMode
    {
        [Description("None")]
        None,

        [Description("Clear Text")]
        ClearText,

        [Description("Custom")]
        Custom,
        /// <summary>
        /// From Clear (3) on, members have no Description attribute.
        /// </summary>
        Clear,
        Disable,
        AlwaysSaveClearText,
        UseExternalSource,
        Hide,
        ClearTextRecomputed,
        ClearTextFromSource,
    }
}
