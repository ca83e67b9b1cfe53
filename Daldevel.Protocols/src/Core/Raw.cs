/*
 * Runs one raw byte session between a terminal and a network connection on a background task.
 * Connect starts DoSessionAsync on the thread pool. DoSessionAsync builds the transport with
 * Setup, connects, hands the stream to the terminal and pumps incoming bytes into it until the
 * peer closes the stream or the session is cancelled. Abort, Disconnect and the session all drive
 * the Cancel and Graceful token sources held by upper. Upper also supplies the settings, logging
 * and the Connected, SendResult and Disconnected notifications.
 */
namespace Daldevel.Protocols.Core
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    internal class Raw
    {
        private readonly Terminal terminal;
        private readonly Upper upper;
        private string host = string.Empty;

        public Raw(Terminal terminal, Upper upper)
        {
            this.terminal = terminal;
            this.upper = upper;
            // The same terminal instance is handed to upper, so upper and this session work on one
            // terminal.
            this.upper.Terminal = terminal;
        }

        private async Task DoInputLoopAsync(Stream stream)
        {
            // Bytes the terminal has not consumed stay at the front of this buffer and the next
            // read is appended after them. For example, read 10 and parse 7: 7 are deleted, and
            // the remaining 3 are offered again together with the next read.
            var workbuffer = new WorkBuffer(4000);
            while (true)
            {
                var read = await stream.ReadAsync(workbuffer.AvailableMemory(), this.upper.Combined.Token);
                // A zero-byte read means the peer closed the stream; leaving the loop lets
                // DoSessionAsync send EOF and tear down.
                if (read == 0)
                {
                    break;
                }

                workbuffer.AvailableCommit(read);

                var parsed = this.terminal.ParseData(workbuffer.Span);

                if (parsed > 0)
                {
                    workbuffer.Delete(0, parsed);
                }
            }
        }

        private async Task DoSessionAsync()
        {
            Connection? connection = null;
            try
            {
                this.terminal.Init();

                if (this.upper.VerboseLevel > 0)
                {
                    this.upper.LogVerbose($"Starting Raw, verbose level: {this.upper.VerboseLevel}");
                }

                connection = this.Setup();
                // A missing host throws here and is reported by the catch below, like any
                // connection failure.
                var host = this.upper.String(2, 0) ?? throw new ArgumentException("No host provided");
                this.host = host;
                var port = (int)this.upper.Value(1, 0);
                var family = (NetworkFamilyHint)(int)this.upper.Value(23, 0);

                if (this.upper.VerboseLevel > 0)
                {
                    this.upper.LogVerbose($"Connecting to: {host}:{port} ({family})");
                }

                // Uses the Cancel token, so Abort or the delayed cancel from Disconnect can
                // interrupt a connect that hangs.
                await connection.ConnectAsync(this.host, port, family, this.upper.Cancel.Token);

                // The size-change callback is empty, so window resizes are not forwarded on this
                // connection.
                this.terminal.SetServer(connection.Stream, (w, h) => { });

                this.upper.Connected();
                await this.DoInputLoopAsync(connection.Stream);
                await connection.SendEofAsync(this.upper.Cancel.Token);
            }
            catch (Exception ex)
            {
                this.upper.LogMessage(ex.Message);
                this.upper.SendResult(ex);
            }
            finally
            {
                // Runs after success, failure or cancellation: the transport is closed and both
                // token sources are cancelled, so anything else waiting on them also stops.
                connection?.Close();
                this.upper.Cancel.Cancel();
                this.upper.Graceful.Cancel();
            }

            // The catch absorbs the exception, so the terminal is detached and Disconnected is
            // raised whether the session ended normally or failed.
            this.terminal.SetServer(null, null);

            this.upper.Disconnected();
        }

        /// <summary>
        /// Builds the transport stack without connecting it: plain TCP or a proxy, then an optional
        /// DaldevelGateway wrapper that sits on top of the proxy when both apply.
        /// </summary>
        private Connection Setup()
        {
            var proxyType = this.upper.GetProxyType();

            Connection connection;
            if (proxyType == ProxyType.PROXY_TYPE_NONE)
            {
                connection = new TcpConnection
                {
                    KeepAlive = this.upper.Value(25, 0) != 0
                };
            }
            else
            {
                if (this.upper.VerboseLevel > 0)
                {
                    this.upper.LogVerbose($"Using proxy type: {proxyType}");
                }

                connection = this.SetupProxy(proxyType);
            }



            if (!string.IsNullOrEmpty(this.upper.String(61, 0)))
            {
                connection = new DaldevelGateway(connection, this.upper);
            }

            return connection;
        }

        private Connection SetupProxy(ProxyType proxyType)
        {
            // Each proxy gets its own fresh TcpConnection as its link to the proxy server. An
            // unlisted type throws NotSupportedException, which DoSessionAsync's catch reports.
            return proxyType switch
            {
                ProxyType.PROXY_TYPE_SOCKS4 =>
                new ProxySocks4(new TcpConnection(), this.upper, is4A: false),
                ProxyType.PROXY_TYPE_SOCKS4A =>
                new ProxySocks4(new TcpConnection(), this.upper, is4A: true),
                ProxyType.PROXY_TYPE_SOCKS5 =>
                new ProxySocks5(new TcpConnection(), this.upper),
                ProxyType.PROXY_TYPE_HTTP =>
                new ProxyHttp(new TcpConnection(), this.upper),
                ProxyType.PROXY_TYPE_SSH =>
                new ProxySsh(new TcpConnection(), this.upper),
                ProxyType.PROXY_TYPE_TELNET =>
                new ProxyTelnet(new TcpConnection(), this.upper),
                _ => throw new NotSupportedException($"Unsupported proxy type {proxyType}"),
            };
        }

        public void Abort()
        {
            // Cancels at once, without the grace period that Disconnect allows.
            this.upper.Cancel.Cancel();
        }

        public void Connect()
        {
            // Returns immediately; the outcome reaches the caller through upper's callbacks, not
            // through a returned task.
            Task.Run(this.DoSessionAsync);
        }

        public void Disconnect()
        {
            // Graceful is signalled first and a hard cancel is scheduled 500 ms later, giving the
            // session that long to wind down.
            this.upper.Graceful.Cancel();
            this.upper.Cancel.CancelAfter(500);
        }
    }
}
