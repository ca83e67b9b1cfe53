/*
 * A settable holder that pairs a site's ID with its name.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LansweeperSite
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public LansweeperSite()
        {

        }
    }
}
