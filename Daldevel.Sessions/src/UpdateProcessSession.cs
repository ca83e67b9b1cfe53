/*
 * Runs a connected session on a background thread that calls UpdateProcessTick repeatedly until
 * the loop is cancelled, a tick returns false, or a tick throws. Connect starts the thread only
 * after the base connect succeeds. Disconnect calls DisconnectCore, cancels the loop, and can
 * block until the thread signals its exit. When it exits, the thread clears IsConnected, reports
 * the disconnection and then calls UpdateProcessEnd.
 */
using Daldevel.Sessions.Rendering;
using System;
using System.Threading;

namespace Daldevel.Sessions
{
    public abstract class UpdateProcessSession : Session
    {
        /// <summary>
        /// Set by the update thread as its very last step, and waited on by Disconnect(true).
        /// </summary>
        private readonly AutoResetEvent disconnectEvent = new AutoResetEvent(false);
        private CancellationTokenSource updateProcessCancellationToken;

        protected UpdateProcessSession(IRenderer renderer) : base(renderer)
        {
        }

        public override void Disconnect(bool wait = false)
        {
            // Does nothing while IsConnected is false. Only a subclass can set it to true, and the
            // update thread sets it back to false when it exits.
            if (!this.IsConnected)
                return;

            // The wait flag is not passed on; the waiting happens below, on the event.
            base.Disconnect();

            this.updateProcessCancellationToken?.Cancel();
            // An AutoResetEvent releases one waiter and then resets itself.
            if (wait) this.disconnectEvent.WaitOne();
        }

        public override bool Connect()
        {
            var connected = base.Connect();
            if (connected)
                this.StartUpdateThread();
            return connected;
        }

        protected virtual void UpdateProcessStart() { }
        protected virtual void UpdateProcessEnd() { }
        protected abstract bool UpdateProcessTick();

        private void StartUpdateThread()
        {
            // Cancels any token left from an earlier loop before making a new one and clears any
            // stale exit signal; done here so Disconnect right after Connect sees the new source.
            this.updateProcessCancellationToken?.Cancel();
            this.updateProcessCancellationToken = new CancellationTokenSource();
            this.disconnectEvent.Reset();

            // A background thread does not keep the process alive on its own.
            var updateProcessThread = new Thread(this.UpdateProcessThreadMain)
            {
                IsBackground = true,
                Priority = ThreadPriority.Highest,
                Name = "UpdateProcess Thread"
            };
            updateProcessThread.Start();
        }

        private void UpdateProcessThreadMain()
        {
            var userDisconnection = false;

            this.UpdateProcessStart();

            try
            {
                // Reads the field on every pass, so a Cancel from Disconnect ends the loop after
                // the current tick.
                while (!this.updateProcessCancellationToken.IsCancellationRequested)
                {
                    var serviceResult = UpdateProcessTick();
                    // A false tick leaves userDisconnection true, which is passed inverted below.
                    if (!serviceResult)
                    {
                        userDisconnection = true;
                        this.updateProcessCancellationToken.Cancel();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is treated like a false tick, after its message is logged.
                userDisconnection = true;
                this.Logger.Error(ex.Message, ex);
            }

            // Cleared before the event is raised, so handlers already see the session as
            // disconnected.
            this.IsConnected = false;

            // A cancel from Disconnect passes true; a false tick or an exception passes false.
            this.HandleDisconnection(!userDisconnection);

            this.UpdateProcessEnd();

            // Signaled after UpdateProcessEnd, so Disconnect(true) returns only after that cleanup
            // is done.
            this.disconnectEvent.Set();
        }
    }
}
