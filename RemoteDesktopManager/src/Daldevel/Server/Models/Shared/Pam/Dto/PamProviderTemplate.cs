using System;
using System.Collections.Generic;

namespace Daldevel.Server.Models.Shared.Pam.Dto
{
    /// <summary>An any-identity PAM provider template: its properties (user name, password, ...) and the script commands it runs.</summary>
    public class PamProviderTemplate
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsBuiltIn { get; set; }

        public string ImageName { get; set; }

        public byte[] ImageBytes { get; set; }

        public List<PamProviderTemplateProperty> Properties { get; set; } = new();

        public Dictionary<Daldevel.RemoteDesktopManager.ScriptCommandType, PamProviderTemplateCommand> Commands { get; set; } = new();
    }
}
