using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class WebDavConnection
    {
        public DataPrivateKey ToPrivateKey() => this.GetPrivateKey();

        public void SetPrivateKey(DataPrivateKey privateKey) => this.UpdatePrivateKeyAttributes(privateKey);

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string SshAlgorithmCipherList { get; set; }
        public string SshAlgorithmHostKeyList { get; set; }
        public string SshAlgorithmKexList { get; set; }
        public string SshAlgorithmMacList { get; set; }
    }
}
