using System;
using System.Collections.Generic;

namespace Daldevel.Ticketing
{
    /// <summary>A ticket of a ticketing system.</summary>
    public class Ticket
    {
        public string Code { get; set; }

        public string Summary { get; set; }

        public string Description { get; set; }

        public string Project { get; set; }
    }
}
