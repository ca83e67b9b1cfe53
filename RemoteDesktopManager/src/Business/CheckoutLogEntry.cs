using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The checkout a log entry names.</summary>
    public class CheckoutLogEntry
    {
        public Guid? ID { get; set; }
    }
}
