/*
 * Opens a remote terminal over SSH and returns it as a Stream. The async method starts the
 * inherited connection with a queue and awaits either an Ssh instance or an exception from it. It
 * then opens a session channel, requests a terminal, and starts a shell or a command, failing on
 * the first step whose result is zero. The synchronous method blocks on the async one.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Daldevel.Protocols
{
	public class SshNullTerminal : ScpClient
	{
		public Stream ConnectStream(string terminalType, int columnCount, int rowCount)
		{
			// GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in
			// an AggregateException.
			return ConnectStreamAsync(terminalType, columnCount, rowCount).GetAwaiter().GetResult();
		}

		public async Task<Stream> ConnectStreamAsync(string terminalType, int columnCount, int rowCount)
		{
			if (state != ConnectionState.Disconnected)
				throw new InvalidOperationException("Already connected");

			Core.AsyncFifo<object> que = new Core.AsyncFifo<object>();

			Connect(que);

			object channelOrException = await que.DequeueAsync(upper.Cancel.Token);
			Core.Ssh managedSsh = channelOrException as Core.Ssh;
			
			// Anything taken from the queue that is not an Ssh instance is cast to Exception and
			// rethrown.
			if (managedSsh == null)
			{
				Exception exception = (Exception)channelOrException;
				throw exception;
			}

            Core.Ssh.SessionChannel managedChannel = managedSsh.NewSessionChannel();

			await managedChannel.RequestOpenAsync();
			// Each request is awaited and its result checked before the next request is sent.
			if (await managedChannel.GetResult(upper.Cancel.Token) == 0)
				throw new Exception("Error opening channel");

			await managedChannel.RequestTerminalAsync(terminalType, columnCount, rowCount, Core.Ssh.ttyModes);
			if (await managedChannel.GetResult(upper.Cancel.Token) == 0)
				throw new Exception("Error opening channel");

			// String slot 41 chooses the mode: null or empty starts an interactive shell, and any
			// other value is run as a command.
			string command = upper.String(41, 0);
			if (String.IsNullOrEmpty(command))
			{
				// interactive shell
				await managedChannel.RequestShellAsync();
				if (await managedChannel.GetResult(upper.Cancel.Token) == 0)
					throw new Exception("Shell request failed");
			}
			else
			{
				// exec a command
				await managedChannel.RequestCommandAsync(command);
				if (await managedChannel.GetResult(upper.Cancel.Token) == 0)
					throw new Exception("Command execution request failed");
			}

			// The session channel itself is the returned stream.
			return managedChannel;
		}
	}
}
