/*
 * Base session that owns a logger and a renderer. It sends Connect and Disconnect to the abstract
 * ConnectCore and DisconnectCore, passing a flag that tells them whether a reconnect is in
 * progress. Subclasses call HandleDisconnection when the connection ends, and it raises
 * OnDisconnection except during a reconnect.
 */
using Daldevel.Sessions.Logging;
using Daldevel.Sessions.Rendering;

namespace Daldevel.Sessions
{
    public abstract class Session : ISession
    {
        public delegate void DisconnectionEventHandler(Session session, bool userDisconnection);

        public event DisconnectionEventHandler OnDisconnection;

        public abstract ISessionSettings Settings { get; }

        public ILogger Logger { get; }
        public IRenderer Renderer { get; }
        public bool IsConnected { get; protected set; }

        /// <summary>
        /// Set only while Reconnect runs; while it is true, OnDisconnection is suppressed.
        /// </summary>
        private bool reconnecting = false;

        protected Session(IRenderer renderer)
        {
            this.Renderer = renderer;
            this.Logger = new Logger();
        }

        protected abstract bool ConnectCore(bool reconnecting);
        protected abstract void DisconnectCore(bool reconnecting);

        public virtual bool Connect()
        {
            // Attaches this session to any renderer that supports it, on every connect, including
            // reconnects.
            var renderer = this.Renderer as ISessionRenderer;
            if (renderer != null)
            {
                renderer.Session = this;
            }

            return this.ConnectCore(this.reconnecting);
        }

        public virtual void Disconnect(bool wait = false)
        {
            this.DisconnectCore(this.reconnecting);
        }

        /// <summary>
        /// Waits on Disconnect before reconnecting; in UpdateProcessSession this blocks until the
        /// update thread has exited.
        /// </summary>
        public virtual bool Reconnect()
        {
            this.reconnecting = true;

            this.Disconnect(true);
            var res = this.Connect();

            this.reconnecting = false;

            return res;
        }

        protected void HandleDisconnection(bool userDisconnection)
        {
            if (!this.reconnecting)
            {
                this.OnDisconnection?.Invoke(this, userDisconnection);
            }
        }

        /// <summary>
        /// Clears subscribers and disposes the logger. The renderer is not disposed here.
        /// </summary>
        public virtual void Dispose()
        {
            this.OnDisconnection = null;
            this.Logger?.Dispose();
        }
    }
}
