/*
 * Reconnection modes numbered 0 to 3; Default is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum ReconnectMode
    {
        Default = 0,
        Full = 1,
        SmartReconnect = 2,
        Legacy = 3,
    }
}
