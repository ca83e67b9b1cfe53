/*
 * Defines the common session contract: renderer, settings, logger and connection state, with
 * connect, disconnect and reconnect operations, and disposal.
 */
using Daldevel.Sessions.Logging;
using Daldevel.Sessions.Rendering;
using System;

namespace Daldevel.Sessions
{
    public interface ISession : IDisposable
    {
        IRenderer Renderer { get; }
        ISessionSettings Settings { get; }

        ILogger Logger { get; }
        bool IsConnected { get; }

        bool Connect();
        void Disconnect(bool wait = false);

        bool Reconnect();
    }
}
