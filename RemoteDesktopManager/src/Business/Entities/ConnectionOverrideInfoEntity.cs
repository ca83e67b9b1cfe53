using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A user's entry overrides as the server stores them: the user's ID and the serialized overrides.</summary>
    public class ConnectionOverrideInfoEntity
    {
        public Guid ID { get; set; }

        public string Data { get; set; }
    }
}
