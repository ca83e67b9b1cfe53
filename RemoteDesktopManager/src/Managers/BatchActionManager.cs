using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The batch actions the selection sheet lists, and the run of one action on one entry.
    /// </summary>
    public static class BatchActionManager
    {
        private static readonly List<BaseBatchAction> actions = new List<BaseBatchAction>();

        public static BaseBatchAction[] Actions => actions.ToArray();

        /// <summary>
        /// The result always names the entry; a failing action gives an error result with its message, so the other
        /// entries still run.
        /// </summary>
        public static BatchActionResult ExecuteBatchAction(BaseBatchAction batchAction, Connection connection, BatchActionParameter parameter)
        {
            BatchActionResult result;
            try
            {
                result = batchAction.Execute(connection, parameter);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                result = new BatchActionResult { Status = BatchActionResultStatus.Error, Message = e.Message };
            }
            result.ConnectionId = connection.ID;
            return result;
        }
    }
}
