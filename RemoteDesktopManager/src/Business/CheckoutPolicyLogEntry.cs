using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The checkout policy a log entry names.</summary>
    public class CheckoutPolicyLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
