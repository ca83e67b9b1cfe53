/*
 * Outcome of a batch action for one connection: its id, message and status.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BatchActionResult
    {
        public Guid ConnectionId { get; set; }

        public string Message { get; set; }

        public BatchActionResultStatus Status { get; set; }
    }
}
