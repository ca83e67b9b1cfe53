/*
 * Plain data holder pairing a numeric Id with a Name, with no behavior; it serves as the Account
 * of an entitlement.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardAccount
    {
        public int Id {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public OneIdentitySafeguardAccount()
        {
        }
    }
}
