/*
 * Runs a local TCP forwarder that opens a new connection through the configured proxy kind for
 * each accepted client, and copies bytes both ways. DoSessionAsync starts listeners on the local
 * host's IPv4 and IPv6 addresses. It then makes one test connection through the proxy and closes
 * it. It reports Connected only if that test works, and then waits for cancellation. Each accepted
 * client gets its own proxy connection and a pair of copy loops, and all of them stop on the
 * shared cancellation token.
 */
#nullable enable
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

internal class ProxyTunnelCore
{
	readonly Upper upper;

	Connection ConnectionNew()
	{
		// Builds a fresh proxy connection for each use. SOCKS4 and SOCKS4A share one class and
		// differ only by the flag, and an unknown type throws.
		var type = (ProxyType)(int)upper.Value((int)UpperData.PROXY_TYPE, 0);
		switch (type)
		{
			case ProxyType.PROXY_TYPE_SOCKS4:
				return new ProxySocks4(new TcpConnection(), upper, false);
			case ProxyType.PROXY_TYPE_SOCKS4A:
				return new ProxySocks4(new TcpConnection(), upper, true);
			case ProxyType.PROXY_TYPE_SOCKS5:
				return new ProxySocks5(new TcpConnection(), upper);
			case ProxyType.PROXY_TYPE_HTTP:
				return new ProxyHttp(new TcpConnection(), upper);
			case ProxyType.PROXY_TYPE_SSH:
				return new ProxySsh(new TcpConnection(), upper, -1);
			default:
				throw new NotImplementedException();
		}
	}

	public ProxyTunnelCore(Upper upper)
	{
		this.upper = upper;
	}

	public async Task DoSessionAsync()
	{
		try
		{
			if (upper.VerboseLevel > 0)
			{
				upper.LogVerbose($"Starting ProxyTunnel, verbose level: {upper.VerboseLevel}");
			}

			// Local settings
			this.LocalPort = (int)upper.Value((int)UpperData.LOCAL_PORT, 0);
			var localHost = upper.String((int)UpperData.LOCAL_HOST, 0);
			if (string.IsNullOrEmpty(localHost))
			{
				throw new ArgumentException("Local host not provided");
			}

			var (local4, local6) = await localHost.GetIPAddressPairAsync();
			if (local4 != null)
			{
				var endPoint = new IPEndPoint(local4, LocalPort);
				var listener = new TcpListener();
				listener.Listen(endPoint);
				// With port 0 the OS picks a free port. It is stored in LocalPort, so a later IPv6
				// listener binds the same number.
				if (LocalPort == 0)
				{
					if (listener.GetSocket()?.LocalEndPoint is IPEndPoint localEndPoint)
					{
						this.LocalPort = localEndPoint.Port;
					}
				}
				// Not awaited, so accepting runs in the background while setup continues.
				_ = DoTunnelListenLoopAsync(listener, upper);
			}
			if (local6 != null)
			{
				var endPoint = new IPEndPoint(local6, LocalPort);
				var listener = new TcpListener();
				listener.Listen(endPoint);
				if (LocalPort == 0)
				{
					if (listener.GetSocket()?.LocalEndPoint is IPEndPoint localEndPoint)
					{
						this.LocalPort = localEndPoint.Port;
					}
				}
				_ = DoTunnelListenLoopAsync(listener, upper);
			}

			var port = (int)upper.Value((int)UpperData.PORT, 0);
			var host = upper.String((int)UpperData.HOST, 0);
			if (string.IsNullOrEmpty(host))
			{
				throw new ArgumentException("Proxy not provided");
			}

			Connection? test = null;
			try
			{
				test = ConnectionNew();
				await test.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, upper.Cancel.Token);
				await test.SendEofAsync(upper.Cancel.Token);
			}
			catch (Exception ex)
			{
				if (upper.VerboseLevel > 0)
				{
					upper.LogVerbose("Test connection failed: " + ex.Message);
				}
				// A failed test cancels the session, which also stops any listeners already
				// started.
				upper.Cancel.Cancel();
				throw;
			}
			finally
			{
				test?.Close();
			}

			upper.Connected();

			await upper.WaitCancelAsync();
		}
		catch (Exception ex)
		{
			upper.Cancel.Cancel();
			upper.LogMessage(ex.Message);
			upper.SendResult(ex);
		}
		finally
		{
			upper.Disconnected();
		}
	}

	/// <summary>
	/// Runs both copy directions together and closes both connections only after both have
	/// finished. A fault in either direction is logged by direction rather than rethrown.
	/// </summary>
	static async Task DoTunnelAsync(Connection local, Connection proxy, Upper upper)
	{
		var inTask = DoTunnelInLoopAsync(local, proxy, upper);
		var outTask = DoTunnelOutLoopAsync(local, proxy, upper);
		try
		{
			await Task.WhenAll(inTask, outTask);
		}
		catch
		{
			if (inTask.IsFaulted)
			{
				upper.LogMessage("Error tunnelling data from server to local: " + inTask.Exception!.Message);
			}
			if (outTask.IsFaulted)
			{
				upper.LogMessage("Error tunnelling data from local to server: " + outTask.Exception!.Message);
			}
		}
		upper.LogMessage($"Closed tunnel: {local.GetPeerEndpoint()}|{proxy.GetPeerEndpoint()}");
		local.Close();
		proxy.Close();
	}

	/// <summary>
	/// Copies proxy-to-local in 4000-byte reads. At proxy EOF it passes the EOF on to the local
	/// side, so the other loop can end too.
	/// </summary>
	static async Task DoTunnelInLoopAsync(Connection local, Connection proxy, Upper upper)
	{
		var buffer = new byte[4000];
		while (true)
		{
			var bytesRead = await proxy.Stream.ReadAsync(buffer, upper.Cancel.Token);
			if (bytesRead == 0)
			{
				await local.SendEofAsync(upper.Cancel.Token);
				break;
			}

			await local.Stream.WriteAsync(buffer.AsMemory(0, bytesRead), upper.Cancel.Token);
		}
	}

	async Task DoTunnelListenLoopAsync(Listener listener, Upper upper)
	{
		try
		{
			var port = (int)upper.Value((int)UpperData.PORT, 0);
			var host = upper.String((int)UpperData.HOST, 0);
			if (string.IsNullOrEmpty(host))
			{
				upper.LogMessage("No host provided");
				return;
			}

			if (!listener.Connected)
			{
				upper.LogMessage("tunnel listener must be listening");
				return;
			}

			while (!upper.Cancel.IsCancellationRequested)
			{
				var local = await listener.AcceptAsync(upper.Cancel.Token);
				upper.LogMessage($"New connection from: {local.GetPeerEndpoint()}");
				Connection? proxy = null;
				try
				{
					proxy = ConnectionNew();
					await proxy.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, upper.Cancel.Token);
					// Not awaited, so one slow tunnel does not block accepting the next client.
					_ = DoTunnelAsync(local, proxy, upper);
				}
				catch (Exception ex)
				{
					// A failed proxy connect closes only this client and keeps the listener
					// accepting.
					upper.LogMessage("Failed creating tunnel: " + ex.Message);
					local.Close();
					proxy?.Close();
					continue;
				}
			}
		}
		catch (Exception ex)
		{
			// Catches anything that ends the accept loop, such as cancellation during AcceptAsync.
			// The finally block then closes the listener.
			upper.LogException(ex, false);
			return;
		}
		finally
		{
			var endPoint = listener.GetSocket()?.LocalEndPoint;
			if (endPoint != null)
			{
				upper.LogMessage($"Stopped listening on: {endPoint}");
			}
			listener.Close();
		}
	}

	/// <summary>
	/// Mirrors the in-loop: copies local-to-proxy and passes local EOF on to the proxy.
	/// </summary>
	static async Task DoTunnelOutLoopAsync(Connection local, Connection proxy, Upper upper)
	{
		var buffer = new byte[4000];
		while (true)
		{
			var bytesRead = await local.Stream.ReadAsync(buffer, upper.Cancel.Token);
			if (bytesRead == 0)
			{
				await proxy.SendEofAsync(upper.Cancel.Token);
				break;
			}

			await proxy.Stream.WriteAsync(buffer.AsMemory(0, bytesRead), upper.Cancel.Token);
		}
	}

	public int LocalPort { get; private set; }
}
