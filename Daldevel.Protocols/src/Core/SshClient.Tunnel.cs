using System;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    internal partial class SshClient
    {
        /// <summary>
        /// Upstream half of a tunnel: what the local end sends goes to the channel, and the local
        /// end's EOF is passed on as the channel's EOF so the remote end can still answer.
        /// </summary>
        private static async Task DoTunnelOutLoopAsync(Connection connection, Ssh.ForwardChannel channel, Upper upper)
        {
            try
            {
                WorkBuffer buffer = new WorkBuffer(TUNNEL_BUFFER_SIZE);

                while (true)
                {
                    buffer.Clear();
                    int length = await connection.Stream.ReadAsync(buffer.AvailableMemory(), upper.Cancel.Token).ConfigureAwait(false);

                    if (length == 0)
                    {
                        await channel.SendEofAsync().ConfigureAwait(false);
                        break;
                    }

                    buffer.AvailableCommit(length);
                    await channel.WriteAsync(buffer.Memory, upper.Cancel.Token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (ObjectDisposedException)
            {
                // Pass
            }
            catch (Exception exception)
            {
                upper.LogMessage($"Error, upstream: {channel}\r\n   {exception.Message}");
            }
        }
    }
}
