using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A propagation script configuration as the lists show it.</summary>
    public class PamScriptConfigurationSummary
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid TemplateID { get; set; }

        public static PamScriptConfigurationSummary ConfigurationToSummary(PamScriptConfiguration configuration) =>
            new() { Id = configuration.Id, Name = configuration.Name, TemplateID = configuration.TemplateID };
    }
}
