/*
 * Placeholder listener that never listens: Connected is false, and both Listen overloads and
 * AcceptAsync throw InvalidOperationException. Close does nothing and GetSocket returns null.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    internal class DummyListener : Listener
    {
        public override bool Connected
        {
            get
            {
                return false;
            }
        }

        public override Task<Connection> AcceptAsync(CancellationToken _)
        {
            throw new InvalidOperationException();
        }

        public override void Close()
        {
        }

        public override Socket? GetSocket()
        {
            return null;
        }

        public override void Listen(EndPoint endpoint)
        {
            throw new InvalidOperationException();
        }

        public override void Listen(int port, NetworkFamilyHint hint)
        {
            throw new InvalidOperationException();
        }
    }
}
