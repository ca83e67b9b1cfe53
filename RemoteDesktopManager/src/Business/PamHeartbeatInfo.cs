using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>How often the account's credentials are checked against the system that holds them.</summary>
    public class PamHeartbeatInfo
    {
        public HeartbeatScheduleMode ScheduleMode { get; set; }

        public HeartbeatFrequencyUnit ScheduleFrequencyUnit { get; set; }

        public int ScheduleFrequency { get; set; }

        public DateTime? ScheduleAtDateTime { get; set; }
    }
}
