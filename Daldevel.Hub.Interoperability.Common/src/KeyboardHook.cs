/*
 * Where key combinations go: the local computer, the remote computer, or full-screen mode.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum KeyboardHook
    {
        OnTheLocalComputer = 0,
        OnTheRemoteComputer = 1,
        InFullScreenMode = 2,
    }
}
