using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A user as the PAM approver and reader lists show it.</summary>
    public partial class PamUserSummary
    {
        public Guid ID { get; set; }

        public string FullName { get; set; }

        public string Username { get; set; }

        public PamUserSummary()
        {
        }

        public PamUserSummary(string fullName, Guid id, string username)
        {
            FullName = fullName;
            ID = id;
            Username = username;
        }
    }
}
