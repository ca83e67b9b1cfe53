using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A gateway's grant to record one session: the gateway and the address the recording goes to.</summary>
    public class DaldevelRecordingToken
    {
        public Guid GatewayId { get; set; }

        public string RecordingUrl { get; set; }
    }
}
