/*
 * Sound handling choices; BringToThisComputer is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum SoundHook
    {
        BringToThisComputer = 0,
        DoNotPlay = 1,
        LeaveAtRemoteComputer = 2,
    }
}
