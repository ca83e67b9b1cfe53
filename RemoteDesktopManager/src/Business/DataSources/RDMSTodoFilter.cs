using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>A TodoFilter as the server reads it: the statuses as numbers.</summary>
    public class RDMSTodoFilter
    {
        public Guid? TodoID { get; set; }

        public Guid? ConnectionID { get; set; }

        public Guid[] UserInfoIDs { get; set; }

        public int[] Status { get; set; }

        public DateTime? DueStartDateTime { get; set; }

        public DateTime? DueEndDateTime { get; set; }

        public DateTime? CreationStartDateTime { get; set; }

        public DateTime? CreationEndDateTime { get; set; }

        public bool? Active { get; set; }
    }
}
