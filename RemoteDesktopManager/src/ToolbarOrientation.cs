/*
 * The type of IAppConfigOptions.RDPToolbarOrientation, which is Horizontal when left unset.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum ToolbarOrientation
    {
        Horizontal,
        Vertical
    }
}
