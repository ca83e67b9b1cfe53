using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class TemplateConnection
    {
        [DefaultValue("")]
        public string EntryName { get; set; } = string.Empty;

        public bool KeepTemplateNameOnUse { get; set; }

        public bool KeepTemplateHostOnQuickConnect { get; set; }

        public double ExpirationDays { get; set; }

        public int ExpirationMonths { get; set; }

        public TemplateExpirationMode ExpirationMode { get; set; }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string Description { get; set; }
        public TemplatePortSource PortSource { get; set; }
        public bool UseCredentialsFromTemplate { get; set; }

        public void Reset() => ResetTemplate();

        /// <summary>
        /// The fields an entry made from this template must fill before it is saved
        /// (TemplateManager.VerifyMandatoryProperty).
        /// </summary>
        public MandatoryPropertyEntity[] MandatoryProperties { get; set; } = Array.Empty<MandatoryPropertyEntity>();
    }
}
