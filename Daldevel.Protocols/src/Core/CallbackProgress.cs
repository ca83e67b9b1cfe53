/*
 * Reports progress for one Transfer. Progress and Size are unsigned 64-bit values fixed at
 * construction, so each update needs a new callback object.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackProgress : Callback
    {
        public Transfer Transfer { get; private set; }
        public ulong Progress { get; private set; }
        public ulong Size { get; private set; }

        public CallbackProgress(Transfer transfer, ulong progress, ulong size) : base(Method.PROGRESS)
        {
            this.Transfer = transfer;
            this.Progress = progress;
            this.Size = size;
        }

    }
}
