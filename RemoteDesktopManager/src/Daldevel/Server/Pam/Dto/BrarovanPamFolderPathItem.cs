using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>One folder of an account's path as the server sends it.</summary>
    public class BrarovanPamFolderPathItem
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
