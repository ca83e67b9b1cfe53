/*
 * Base class for session tool runners. Subclasses call Execute first, so that the engine is
 * recorded and an opened-connection analytics event is logged, and then launch the tool
 * themselves. The base Execute launches nothing and returns null.
 */
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Before open a session tool.
    /// </summary>
    public abstract class BaseSessionToolRunner
    {
        private ConnectionEngine currentEngine;
        /// <summary>
        /// On the first read while empty, the current UI engine is cached here. Setting null, as
        /// Execute does when no engine is passed, makes the next read fall back to the UI engine
        /// again.
        /// </summary>
        public ConnectionEngine CurrentEngine { get => currentEngine ?? (currentEngine = EngineCurrencyManager.CurrentUIEngine); set => currentEngine = value; }

        /// <summary>
        /// The SSH command runner reads this to skip opening the target connection, even when the
        /// tool asks for it.
        /// </summary>
        public bool DisableAutomaticallyOpenTargetConnection { get; set; }

        /// <summary>
        /// Open the session tool
        /// </summary>
        /// <param name="sessionToolConnection"></param>
        /// <param name="session"></param>
        /// <param name="engine"></param>
        /// <returns>the tool execution result</returns>
        public virtual ToolExecuteResult Execute(Connection sessionToolConnection, Connection session, ConnectionEngine engine = null)
        {
            this.CurrentEngine = engine;
            AnalyticsManager.AddOpenedConnectionEvent(sessionToolConnection);
            return null;
        }

        /// <summary>
        /// The default has nothing to resolve and accepts. Subclasses return false to abort, for
        /// example when a prompt is cancelled.
        /// </summary>
        public virtual bool PrepareCustomParameters(Connection sessionToolConnection, ConnectionEngine engine = null)
        {
            this.CurrentEngine = engine;
            return true;
        }
    }
}
