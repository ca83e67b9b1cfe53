using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Server.Models.Shared.Pam
{
    /// <summary>A provider template as the lists and the entry editor show it.</summary>
    public class PamProviderTemplateSummary
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsBuiltIn { get; set; }

        public string ImageName { get; set; }

        public byte[] ImageBytes { get; set; }

        public List<Daldevel.Server.Models.Shared.Pam.Dto.PamProviderTemplateProperty> Properties { get; set; } = new();

        public PamProviderTemplateSummary()
        {
        }

        public PamProviderTemplateSummary(Daldevel.Server.Models.Shared.Pam.Dto.PamProviderTemplate template)
        {
            Id = template.Id ?? Guid.Empty;
            Name = template.Name;
            IsBuiltIn = template.IsBuiltIn;
            ImageName = template.ImageName;
            ImageBytes = template.ImageBytes;
            Properties = template.Properties ?? new();
        }

        /// <summary>The id of the template's password property, or null when it has none.</summary>
        public Guid? GetProviderPasswordPropertyID() => Properties.FirstOrDefault(p => p.Type == Daldevel.Server.Models.Shared.Pam.Dto.PamProviderTemplatePropertyType.Password)?.Id;

        /// <summary>The id of the template's user-name property, or null when it has none.</summary>
        public Guid? GetProviderUserNamePropertyID() => Properties.FirstOrDefault(p => p.Type == Daldevel.Server.Models.Shared.Pam.Dto.PamProviderTemplatePropertyType.UserName)?.Id;
    }
}
