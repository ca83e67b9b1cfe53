using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A user as the server's approver and reader lists give it.</summary>
    public class BrarovanPamUserSummary
    {
        public Guid ID { get; set; }

        public string FullName { get; set; }

        public string Username { get; set; }
    }
}
