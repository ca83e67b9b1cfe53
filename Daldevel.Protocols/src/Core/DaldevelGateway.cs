/*
 * Wraps another connection and, right after it connects, sends a pre-connection PDU carrying the
 * configured association token. Both public ConnectAsync overloads connect the inner connection
 * first and then call the private ConnectAsync, which writes nothing when no token is set. Most
 * other members pass straight through to the inner connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Daldevel.Protocols.Core
{
    internal class DaldevelGateway : Connection
    {
        private readonly Connection next;
        private readonly Upper upper;

        private const int PDU_HEADER_SIZE = 18;

        public override bool Connected
        {
            get
            {
                return next.Connected;
            }
        }

        public override Stream Stream
        {
            get
            {
                return next.Stream;
            }
        }

        public DaldevelGateway(Connection next, Upper upper)
        {
            this.next = next;
            this.upper = upper;
        }

        private async Task ConnectAsync(CancellationToken cancellationToken)
        {
            var associationToken = upper.String(Conf.Type.GATEWAY_ASSOCIATION_TOKEN);
            if (string.IsNullOrEmpty(associationToken))
                return;

            // Length in UTF-16 units including a terminator: for "abc" it is 4, so headerSize is
            // 18 + 4 * 2 = 26 bytes.
            var tokenLen = (short)(associationToken.Length + 1);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending pre-connection PDU: {tokenLen} length");

            var headerSize = PDU_HEADER_SIZE + tokenLen * 2;

            var packet = new WorkBuffer(100);
            var buffer = packet.AllocMemory(0, headerSize);
            // Clearing leaves the unused header bytes and the two-byte terminator after the token
            // as zero.
            buffer.Span.Clear();

            // Layout: total size as a 4-byte int at offset 0, version byte at offset 8, token
            // length as a 2-byte short at offset 16, and the UTF-16 token at offset 18.
            // BitConverter writes in the machine's byte order.
            BitConverter.TryWriteBytes(buffer.Span, headerSize); // total size
            buffer.Span[8] = 2; // preconnection version
            BitConverter.TryWriteBytes(buffer.Span.Slice(16), tokenLen);
            Encoding.Unicode.GetBytes(associationToken).CopyTo(buffer.Span.Slice(PDU_HEADER_SIZE));

            await this.next.Stream.WriteAsync(packet, cancellationToken);
        }

        public override void Close()
        {
            next.Close();
        }

        public override async Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
        {
            await this.next.ConnectAsync(host, port, hint, cancellationToken);
            await this.ConnectAsync(cancellationToken);
        }

        public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
        {
            await this.next.ConnectAsync(address, cancellationToken);
            await this.ConnectAsync(cancellationToken);
        }

        public override EndPoint? GetPeerEndpoint()
        {
            throw new NotImplementedException();
        }

        public override Socket? GetSocket()
        {
            return next.GetSocket();
        }

        public override Task SendEofAsync(CancellationToken cancellationToken)
        {
            return next.SendEofAsync(cancellationToken);
        }
    }
}
