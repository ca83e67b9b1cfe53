using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>The outcome of deleting a script template or configuration: whether it went, and how many configurations still used it.</summary>
    public class PamDeletePropagationWarning
    {
        public bool Deleted { get; set; }

        public int ConfigurationCount { get; set; }
    }
}
