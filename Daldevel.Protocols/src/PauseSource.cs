/*
 * Lets a caller pause and resume a transfer by flipping the isPaused flag of the TransferResumable
 * attached through SetTransfer; before one is attached, both calls do nothing.
 */
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class PauseSource
    {
        private TransferResumable? transfer;

        public void Pause()
        {
            if (transfer is null)
            {
                return;
            }

            transfer.isPaused = true;
        }

        public void Resume()
        {
            if (transfer is null)
            {
                return;
            }

            transfer.isPaused = false;
        }

        internal void SetTransfer(TransferResumable transfer)
        {
            this.transfer = transfer;
        }
    }
}
