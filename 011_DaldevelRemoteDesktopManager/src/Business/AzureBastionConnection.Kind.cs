using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of an Azure Bastion entry.
    /// </summary>
    [Serializable]
    public class AzureBastionConnection : BaseConnection
    {
        [DefaultValue("")]
        public string LoginHint { get; set; } = string.Empty;

        public AzureBastionVPNMode VPNMode { get; set; }

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public AzureBastionConnection Copy()
        {
            return ((AzureBastionConnection)this.MemberwiseClone());
        }
    }
}
