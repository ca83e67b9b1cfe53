using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The just-in-time elevation settings of a PAM provider: whether privilege sets are used, where the temporary
    /// groups and template accounts are created, and how long to wait after an elevation.
    /// </summary>
    [Serializable]
    public class PamJitElevationInfo
    {
        public bool PrivilegeSetsEnabled { get; set; }

        public bool AssociatePrivilegeSetsWithEntries { get; set; }

        [DefaultValue("")]
        public string TemporaryGroupNamePrefix { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TemporaryGroupCreationLocation { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TemplateAccountCreationLocation { get; set; } = string.Empty;

        public int DelayInSecond { get; set; }

        /// <summary>
        /// The groups an elevation may add the account to.
        /// </summary>
        public PamJitGroup[] AuthorizedGroups { get; set; } = Array.Empty<PamJitGroup>();
    }
}
