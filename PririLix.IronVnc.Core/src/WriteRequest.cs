/*
 * Bundles the bytes to write, a completion source, and an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PririLix.IronVnc.Core;

internal readonly record struct WriteRequest(byte[] Data, TaskCompletionSource Completion, CancellationToken CancellationToken = default);
