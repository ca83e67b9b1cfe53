/*
 * Declares where tab close buttons show, with values 0 to 4.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    public enum CloseTabButton
    {
        /// <summary>
        /// Default (0) is described as All, yet InAllTabPage (3) is a separate value.
        /// </summary>
        [Description("All")]
        Default,
        [Description("In Active Tab Page")]
        InActiveTabPage,
        [Description("In Active Tab Page And On Mouse Over")]
        InActiveTabPageAndOnMouseOver,
        [Description("In All Tab Page")]
        InAllTabPage,
        [Description("None")]
        None
    }
}
