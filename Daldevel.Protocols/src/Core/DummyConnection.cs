/*
 * Placeholder connection that is never connected: Connected is false, and Stream and both
 * ConnectAsync overloads throw InvalidOperationException. Close and SendEofAsync do nothing, and
 * the endpoint and socket are null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    internal class DummyConnection : Connection
    {
        public override bool Connected
        {
            get
            {
                return false;
            }
        }

        public override Stream Stream
        {
            get
            {
                // Throws rather than returning null, so code that reads the stream without
                // checking Connected fails at once.
                throw new InvalidOperationException();
            }
        }

        public override void Close()
        {
        }

        public override Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
        {
            throw new InvalidOperationException();
        }

        public override Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
        {
            throw new InvalidOperationException();
        }

        public override EndPoint? GetPeerEndpoint()
        {
            return null;
        }

        public override Socket? GetSocket()
        {
            return null;
        }

        public override Task SendEofAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
