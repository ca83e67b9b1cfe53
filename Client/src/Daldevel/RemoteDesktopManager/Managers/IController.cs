/*
 * Contract for a disposable controller of one connection. Setup receives a Connection and an
 * OpenConnectionMode, and Connect, Reconnect and Disconnecting cover the session. Properties
 * expose the connection, its embedded result, whether it may close, and settable log id and text.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IController : IDisposable
    {
        #region Properties

        bool CanClose { get; }
        Connection Connection { get; }
        EmbeddedConnectionResult ConnectionResult { get; }
        string LogId { get; set; }
        string Text { get; set; }

        #endregion

        #region Methods

        bool Connect();
        void Disconnecting();
        void Reconnect();
        bool Setup(Connection connection, OpenConnectionMode openConnectionMode);

        #endregion
    }
}
