using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class RDMOExpiredSubscriptionViewController
    {
        void ReleaseDesignerOutlets()
        {
			if (this.wlBuySubscription != null) {
				this.wlBuySubscription.Dispose ();
				this.wlBuySubscription = null;
			}

			if (this.wlMoreInformation != null) {
				this.wlMoreInformation.Dispose ();
				this.wlMoreInformation = null;
			}
        }
    }
}
