using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Mutual exclusion that can be awaited; not reentrant.
    /// </summary>
    internal class AsyncMutex
    {
        private readonly SemaphoreSlim semaphore = new(1, 1);

        public Task LockAsync(CancellationToken token = default)
        {
            return this.semaphore.WaitAsync(token);
        }

        public void Unlock()
        {
            this.semaphore.Release();
        }
    }
}
