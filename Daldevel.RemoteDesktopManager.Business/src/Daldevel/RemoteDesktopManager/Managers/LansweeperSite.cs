/*
 * A site's id and name from the authorized-sites query; either may be null.
 */
namespace Daldevel.RemoteDesktopManager.Managers;

public class LansweeperSite
{
    public string? ID { get; set; }
    public string? Name { get; set; }
}
