/*
 * Plain data holder for an access reason with a numeric Id, a Name and a Description; every
 * property keeps its default, 0 or null, until set.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardAccessReason
    {
        public string Description {
            get;
            set;
        }

        public int Id {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public OneIdentitySafeguardAccessReason()
        {
        }
    }
}
