/*
 * Groups an account, an asset and an array of policies. All three references start null, so code
 * reading Policies must handle null as well as an empty array.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardEntitlement
    {
        public OneIdentitySafeguardAccount Account {
            get;
            set;
        }

        public OneIdentitySafeguardAsset Asset {
            get;
            set;
        }

        public OneIdentitySafeguardPolicy[] Policies {
            get;
            set;
        }

        public OneIdentitySafeguardEntitlement()
        {
        }
    }
}
