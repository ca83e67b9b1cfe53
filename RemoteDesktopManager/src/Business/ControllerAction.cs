/*
 * Two controller actions, with Add at 0 and Remove at 1.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ControllerAction
    {
        Add,
        Remove 
    }
}
