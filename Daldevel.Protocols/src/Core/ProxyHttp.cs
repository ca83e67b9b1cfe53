/*
 * Tunnels a connection through an HTTP proxy with the CONNECT method. The target-taking
 * ConnectAsync overloads record the target as a host name or an IP address. The public
 * ConnectAsync(CancellationToken) then connects the inner connection to the configured proxy, and
 * ConnextThroughProxyAsync sends CONNECT and reads the reply. A denied reply leads to up to three
 * more requests with Basic credentials. After a 2xx reply, the inner Stream, exposed unchanged,
 * carries the tunnelled traffic, since the reply header has been consumed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    internal class ProxyHttp : Connection
    {
        private readonly Connection next;
        private readonly Upper upper;

        /// <summary>
        /// Once a target is recorded, exactly one of ipAddress and host is set. host wins in the
        /// CONNECT line and makes GetPeerEndpoint return null.
        /// </summary>
        private IPAddress? ipAddress;
        private string? host;
        private int port;
        private string? user;

        public override bool Connected
        {
            get
            {
                return this.next.Connected;
            }
        }

        public override Stream Stream
        {
            get
            {
                return this.next.Stream;
            }
        }

        public ProxyHttp(Connection next, Upper upper)
        {
            this.next = next;
            this.upper = upper;
        }

        public override void Close()
        {
            next.Close();
        }

        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            // Relies on a target having been recorded by one of the other overloads. Otherwise
            // host and ipAddress are both null and the CONNECT step fails with a null reference.
            var host = this.upper.String(Conf.Type.PROXY_HOST) ?? throw new ArgumentNullException("Null proxy host");
            var port = (int)this.upper.Value(Conf.Type.PROXY_PORT);
            if (this.upper.VerboseLevel > 1)
                this.upper.LogVerbose($"Connecting to HTTP proxy {host}:{port}");

            await this.next.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancellationToken);
            await this.ConnextThroughProxyAsync(cancellationToken);
        }

        public override async Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
        {
            this.ipAddress = null;
            this.host = null;

            this.port = port;

            // With PROXY_LOOKUP set to 1, the name is resolved locally and the proxy is sent the
            // address. If resolution gives null, or lookup is off, the name itself goes to the
            // proxy.
            if (this.upper.Value(Conf.Type.PROXY_LOOKUP) == 1)
            {
                this.ipAddress = await host.GetIPAddressAsync(hint);
            }
            if (this.ipAddress == null)
            {
                this.host = host;
            }
            await this.ConnectAsync(cancellationToken);
        }

        public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
        {
            if (address is not IPEndPoint ip)
                throw new NotSupportedException("Unsupported EndPoint type");

            this.ipAddress = ip.Address;
            this.port = ip.Port;
            this.host = null;
            await this.ConnectAsync(cancellationToken);
        }

        private async Task ConnextThroughProxyAsync(CancellationToken cancellationToken)
        {
            if (this.upper.VerboseLevel > 1)
                this.upper.LogVerbose("Attempting HTTP proxy connection");

            this.user = this.upper.String(Conf.Type.PROXY_USER);

            var host = this.host ?? this.ipAddress!.ToString();
            // The first request carries credentials only when a user or a stored password is
            // configured.
            var hasPassword = this.upper.HasString(Conf.Type.PROXY_PASS);

            await SendRequestAsync(host, hasPassword, cancellationToken);
            var result = await ReceiveReply(cancellationToken);

            // no authentication needed
            if (result == Result.Connected)
                return;

            if (hasPassword)
            {
                this.upper.LogMessage("Provided password for HTTP proxy is refused");
            }
            // Up to three retries follow the first request, so at most four requests go out on the
            // same connection before AuthenticationException.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                this.upper.ResetString(Conf.Type.PROXY_PASS);
                // Retries always ask for a password, whether or not one was configured.
                await SendRequestAsync(host, true, cancellationToken);

                result = await ReceiveReply(cancellationToken);
                if (result == Result.Connected)
                    return; // done
            }
            throw new AuthenticationException("Too many failed attempt on HTTP proxy connection");
        }

        public override EndPoint? GetPeerEndpoint()
        {
            if (host != null)
                return null;
            if (ipAddress == null)
                return null;

            return new IPEndPoint(ipAddress, port);
        }

        public override Socket? GetSocket()
        {
            return next.GetSocket();
        }

        private async Task<Result> ReceiveReply(CancellationToken cancellationToken)
        {
            // Header lines are read one byte at a time, so bytes past the header stay in the
            // stream.
            List<string> headerLines = new List<string>();
            while (true)
            {
                var line = await ReadHeaderLineAsync(cancellationToken);
                if (string.IsNullOrEmpty(line))
                    break;
                headerLines.Add(line);
            }
            // Reaching the end of the stream before any line leaves the list empty.
            if (headerLines.Count < 1)
                throw new Exception("No line found for HTTP reply header");

            // Needs whitespace after the code, e.g. "HTTP/1.1 407 Proxy Authentication Required"
            // yields 407 and a retry.
            var match = Regex.Match(headerLines[0], @"^HTTP\/\d+\.\d+\s+(\d{3})\s+.*$");
            if (!match.Success)
                throw new Exception("Incorrect HTTP reply status line");

            var code = match.Groups[1].Value;
            // Only 2xx succeeds, and only 401, 403 and 407 come back for a retry. Every other code
            // throws, with 3xx, 404 and 410 as FileNotFoundException.
            var result = code[0] switch
            {
                '2' => Result.Connected,
                '3' => throw new FileNotFoundException(), // file not here
                '4' => code switch
                {
                    // 404, 410 = file not here
                    "404" or "410" => throw new FileNotFoundException(),
                    // Retryable by new auth
                    "401" or "403" or "407" => Result.PermissionDenied,
                    // 405 = method not allowed
                    "405" => throw new NotImplementedException(),
                    // 400 = malformed request
                    "400" => throw new ArgumentException(),
                    _ => throw new Exception()
                },
                '5' => code switch
                {
                    // 501 = not supported by the proxy
                    "501" => throw new NotImplementedException(),
                    _ => throw new Exception()
                },
                _ => throw new Exception()
            };

            int contentLength = 0;
            for (int i = 1; i < headerLines.Count; i++)
            {
                var line = headerLines[i];
                if (line.StartsWith("content-length:", StringComparison.OrdinalIgnoreCase))
                {
                    // The last Content-Length header wins, and a non-numeric value makes int.Parse
                    // throw.
                    contentLength = int.Parse(line.Substring("content-length:".Length).Trim());
                }
            }
            if (contentLength > 0)
            {
                // Server may reject the request by sending data, must acknowledge received data
                Memory<byte> buf = new byte[Math.Min(contentLength, 4096)];
                var remaining = contentLength;
                // The body is read and dropped so the next reply starts at the current stream
                // position; 10000 bytes are read as 4096, 4096 and 1808. ReadExactlyAsync throws
                // if the stream ends first.
                while (remaining > 0)
                {
                    var chunk = Math.Min(remaining, buf.Length);
                    await this.next.Stream.ReadExactlyAsync(buf.Slice(0, chunk), cancellationToken);
                    remaining -= chunk;
                }
            }
            return result;
        }

        private async Task<string?> ReadHeaderLineAsync(CancellationToken cancellationToken)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                int n = await this.next.Stream.ReadAsync(one, 0, 1, cancellationToken);
                // At the end of the stream, a partial line is returned as read without stripping a
                // trailing CR. An empty one comes back as null, which ReceiveReply treats as the
                // end of the header.
                if (n == 0)
                    return bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
                if (one[0] == (byte)'\n')
                    break;
                bytes.Add(one[0]);
            }
            // Lines end at LF and a CR just before it is dropped, so both CRLF and bare LF endings
            // work.
            if (bytes.Count > 0 && bytes[bytes.Count - 1] == (byte)'\r')
                bytes.RemoveAt(bytes.Count - 1);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        public override async Task SendEofAsync(CancellationToken cancellationToken)
        {
            await next.SendEofAsync(cancellationToken);
        }

        private async Task SendRequestAsync(string host, bool needsPassword, CancellationToken cancellationToken)
        {
            var request = new WorkBuffer(100);
            request.AppendUtf8($"CONNECT {host}:{this.port} HTTP/1.1\r\n");
            request.AppendUtf8($"Host: {host}:{this.port}\r\n");
            // With user "u" and password "p", the header value is the base64 of "u:p", which is
            // "dTpw". When no password is needed, it encodes "u:".
            if (!string.IsNullOrEmpty(this.user) | needsPassword)
            {
                var user = this.user ?? string.Empty; // empty user means only pass

                string pass = string.Empty;
                if (needsPassword)
                {
                    // The password comes from InteractiveStringAsync for PROXY_PASS, which is
                    // given the target host.
                    pass = await this.upper.InteractiveStringAsync(
                        Conf.Type.PROXY_PASS, "Password:", Interactive.Type.OPTIONAL, host);
                }
                var combinator = Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass));
                request.AppendUtf8($"Proxy-Authorization: Basic {combinator}\r\n");
            }
            request.AppendUtf8("\r\n");

            await this.next.Stream.WriteAsync(request, cancellationToken);
        }

        private enum Result
        {
            Connected,
            PermissionDenied,
            Fail
        }
    }
}
