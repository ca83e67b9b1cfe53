using System.Linq;
using static Daldevel.Protocols.DAgent;

namespace Daldevel.RemoteDesktopManager
{
    public partial class KeyAgentManagerViewController
    {
        /// <summary>
        /// The keys of the rows selected in the key table, read from the array controller on every
        /// call; empty when nothing is selected.
        /// </summary>
        private Key[] CurrentSshKeys => this.keyAgentArrayController == null
            ? new Key[0]
            : this.keyAgentArrayController.SelectedObjects.OfType<Client.DAgentKeyItemModel>().Select(item => item.Key).ToArray();
    }
}
