/*
 * Settings for a web-based connection type that targets a host and selects a device or a group by
 * ID and name, with a mode, a tool device mode and a web browser choice. The constructor gives
 * every property declared here its DefaultValue, the IDs by starting at 0, and also clears the
 * inherited SafePassword and UserName. Values equal to their DefaultValue are omitted when written
 * as XML.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SpiceworksConnection : WebConnection
    {
        public SpiceworksConnection()
        {
            Host = string.Empty;
            SafePassword = string.Empty;
            GroupName = string.Empty;
            DeviceName = string.Empty;
            UserName = string.Empty;
            Mode = SpiceworksMode.Device;
            ToolDeviceMode = SpiceworksToolDeviceMode.Default;
            WebBrowserApplication = WebBrowserApplication.Default;
        }

        [System.ComponentModel.DefaultValue(0)]
        public int DeviceId { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string DeviceName { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int GroupId { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string GroupName { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }

        [System.ComponentModel.DefaultValue(SpiceworksMode.Device)]
        public SpiceworksMode Mode { get; set; }

        [System.ComponentModel.DefaultValue(SpiceworksToolDeviceMode.Default)]
        public SpiceworksToolDeviceMode ToolDeviceMode { get; set; }

        [System.ComponentModel.DefaultValue(WebBrowserApplication.Default)]
        public WebBrowserApplication WebBrowserApplication { get; set; }
    }
}
