using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A propagation script template as the lists show it.</summary>
    public class PamScriptTemplateSummary
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ImageName { get; set; }

        public static PamScriptTemplateSummary TemplateToSummary(PamScriptTemplate template) =>
            new() { Id = template.Id, Name = template.Name, Description = template.Description, ImageName = template.ImageName };
    }
}
