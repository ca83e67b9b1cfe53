using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// A value that is set once and can be awaited by readers until then.
    /// </summary>
    internal class AsyncEvent<T>
    {
        private readonly TaskCompletionSource<T> source = new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Only the first value counts; later calls are ignored.
        /// </summary>
        public void Set(T value)
        {
            this.source.TrySetResult(value);
        }
    }
}
