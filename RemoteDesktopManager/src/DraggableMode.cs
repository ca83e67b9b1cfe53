/*
 * The type of IAppConfigOptions.RDPToolbarDraggableMode, with values fixed at 0 to 4.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum DraggableMode
    {
        Free = 0,
        Free_Sticky = 1,
        Sticky_horizontal = 2,
        Sticky_vertical = 3,
        Sticky_horizontal_vertical = 4
    }
}
