using System;
using System.Collections.Generic;

namespace Daldevel.Server.Models.Shared.Pam.Dto
{
    /// <summary>A property of a provider template; its type says whether it holds the user name or the password.</summary>
    public class PamProviderTemplateProperty
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public PamProviderTemplatePropertyType Type { get; set; }

        public bool IsMandatory { get; set; }
    }
}
