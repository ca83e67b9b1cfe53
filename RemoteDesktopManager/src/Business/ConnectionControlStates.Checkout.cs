using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class ConnectionControlStates
    {
        private CheckoutInfo[] checkoutInfos;

        private CheckoutInfo checkoutInfo;

        /// <summary>
        /// The check-outs of the selected entries, read once for this states object.
        /// </summary>
        public CheckoutInfo[] CheckoutInfos => checkoutInfos ??= CurrentConnections.Select(c => ConnectionStateManager.GetCheckoutInfo(Engine, c)).ToArray();

        /// <summary>
        /// The check-outs of the current entry, read once for this states object.
        /// </summary>
        public CheckoutInfo CheckoutInfo => checkoutInfo ??= ConnectionStateManager.GetCheckoutInfo(Engine, CurrentConnection);
    }
}
