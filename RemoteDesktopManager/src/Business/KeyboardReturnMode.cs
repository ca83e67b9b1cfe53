/*
 * Two return key modes, with FocusNextField as the zero value.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum KeyboardReturnMode
    {
        FocusNextField,
        Dismiss
    }
}
