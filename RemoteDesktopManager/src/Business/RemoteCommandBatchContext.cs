using System;
using System.Collections.Generic;
using System.Globalization;
using Daldevel.RemoteManagement;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Remote commands queued against one connection context and run together; each queued command hands back the
    /// status that receives its result.
    /// </summary>
    public class RemoteCommandBatchContext
    {
        private readonly List<RemoteCommandBatchStatus> commands = new List<RemoteCommandBatchStatus>();

        public ConnectionContext ConnectionContext { get; set; }

        public RemoteCommandBatchStatus AddCommand<T, U>(string commandName)
        {
            return AddCommand<T, U>(commandName, null, default);
        }

        /// <summary>
        /// A null context runs the command on the batch's ConnectionContext.
        /// </summary>
        public RemoteCommandBatchStatus AddCommand<T, U>(string commandName, ConnectionContext context, U parameter)
        {
            var status = RemoteCommandBatchStatus.Create<T, U>(commandName, context ?? ConnectionContext, parameter);
            commands.Add(status);
            return status;
        }

        /// <summary>
        /// Runs each queued command not yet completed, in order; a failing command keeps its exception in its status
        /// and the others still run.
        /// </summary>
        public void ExecuteAll(bool addEntryToProfiler)
        {
            foreach (var status in commands)
            {
                if (status.Completed)
                {
                    continue;
                }

                var start = DateTime.UtcNow;
                try
                {
                    status.SetCompleted(RemoteCommandDispatcher.ExecuteCommandUntyped(status.CommandName, status.ConnectionContext, status.Parameter, status.ParameterType, status.ReturnType), null);
                }
                catch (Exception ex)
                {
                    status.SetCompleted(null, ex);
                }

                if (addEntryToProfiler)
                {
                    RemoteManagementManager.LogProfiler(string.Format(CultureInfo.InvariantCulture, "Batch command executed - {0} - {1}", status.CommandName ?? string.Empty, DateUtils.FormatMilliseconds(DateTime.UtcNow.Subtract(start))));
                }
            }
        }
    }
}
