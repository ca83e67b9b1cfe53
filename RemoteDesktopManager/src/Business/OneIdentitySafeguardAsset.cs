/*
 * Plain data holder for an asset: a numeric Id, a Name, and its platform type and display name.
 * Each property is settable and stays null or 0 until assigned, and the class serves as the Asset
 * of an entitlement.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardAsset
    {
        public int Id {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public string PlatformDisplayName {
            get;
            set;
        }

        public string PlatformType {
            get;
            set;
        }

        public OneIdentitySafeguardAsset()
        {
        }
    }
}
