using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A propagation script configuration: a template with the values of its configuration properties.</summary>
    public class PamScriptConfiguration
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid TemplateID { get; set; }

        public Dictionary<string, string> Properties { get; set; } = new();
    }
}
