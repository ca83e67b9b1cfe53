using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A ticket of the ticketing system a checkout refers to.</summary>
    public class PamTicket
    {
        public string Code { get; set; }

        public string Summary { get; set; }

        public string Description { get; set; }

        public string Project { get; set; }
    }
}
