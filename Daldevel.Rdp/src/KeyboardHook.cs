/*
 * Three choices for where the keyboard hook applies: locally, remotely, or only in full-screen
 * mode.
 */
namespace Daldevel.Rdp
{
    public enum KeyboardHook
    {
        OnTheLocalComputer,
        OnTheRemoteComputer,
        InFullScreenMode
    }
}
