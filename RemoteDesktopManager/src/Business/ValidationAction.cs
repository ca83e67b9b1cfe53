/*
 * Two values: None, the default 0, and Cancel.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ValidationAction
    {
        None,
        Cancel
    };
}
