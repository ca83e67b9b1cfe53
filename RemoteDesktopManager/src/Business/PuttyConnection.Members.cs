using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class PuttyConnection
    {
        public DataPrivateKey ToPrivateKey() => this.GetPrivateKey();

        public void SetPrivateKey(DataPrivateKey privateKey) => this.LoadCredentialModePrivateKey(privateKey);
    }
}
