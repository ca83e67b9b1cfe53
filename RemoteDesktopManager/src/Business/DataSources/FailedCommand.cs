/*
 * Pairs a command string with the exception it raised; both can be replaced after construction.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class FailedCommand
    {
        public FailedCommand(String command, Exception exception)
        {
            this.Command = command;
            this.Exception = exception;
        }

        public String Command { get; set; }

        public Exception Exception { get; set; }
    }
}
