using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A parameter of a propagation script template.</summary>
    public class PamScriptProperty
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsMandatory { get; set; }

        public int Type { get; set; }
    }
}
