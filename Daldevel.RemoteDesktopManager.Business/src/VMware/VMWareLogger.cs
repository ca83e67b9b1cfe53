/*
 * Holds optional callbacks that receive exceptions for debug, error and silent-error logging.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.VMware
{
    public class VMWareLogger
    {
        public Action<Exception>? LogDebug { get; set; }
        public Action<Exception>? LogError { get; set; }
        public Action<Exception>? LogSilentError { get; set; }
    }
}
