using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The propagation scripts a new password of the account is sent through.</summary>
    public class PamPropagationInfo
    {
        public PropagationResolutionMode Mode { get; set; }

        public Guid[] ScriptConfigurationIds { get; set; } = [];
    }
}
