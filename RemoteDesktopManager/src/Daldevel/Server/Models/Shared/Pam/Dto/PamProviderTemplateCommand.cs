using System;
using System.Collections.Generic;

namespace Daldevel.Server.Models.Shared.Pam.Dto
{
    /// <summary>A script command of a provider template.</summary>
    public class PamProviderTemplateCommand
    {
        public bool IsActive { get; set; }

        public string Command { get; set; }
    }
}
