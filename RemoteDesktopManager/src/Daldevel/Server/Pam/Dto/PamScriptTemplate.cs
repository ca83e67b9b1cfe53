using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A propagation script template: the PowerShell command and the properties a configuration and an execution supply.</summary>
    public class PamScriptTemplate
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ImageName { get; set; }

        public string Command { get; set; }

        public List<PamScriptProperty> ConfigurationProperties { get; set; } = new();

        public List<PamScriptProperty> ExecutionProperties { get; set; } = new();
    }
}
