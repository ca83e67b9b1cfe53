/*
 * Wraps a System.Diagnostics.Process as an opened connection, and uses the string form of the
 * process handle as the connection ID given to the base class. Close and Focus have empty bodies
 * here, so calling either one does nothing to the process.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System.Diagnostics;
    using Core.Graphics;
    using Resources;
    using System;

    /// <summary>
    /// Represent an opened connection which is a member of the Process class.
    /// </summary>
    public class OpenedConnectionProcess : OpenedConnection
    {
        #region Fields (1) 

        private Process _process;

        #endregion //Fields

        #region Constructors (1) 

        /// <summary>
        /// The base call reads process.Handle before the constructor body runs, so passing a null
        /// process throws.
        /// </summary>
        public OpenedConnectionProcess(Guid connectionId, ConnectionType connectionType, string connectionSubType,
                                       string title, OpenedMode openedMode, DateTime startTime, Process process)
            : base(process.Handle.ToString(), connectionId, connectionType, connectionSubType, title, openedMode, startTime)
        {
            // The private setter means the process is fixed once this assignment runs.
            Process = process;

        }


        #endregion //Constructors

        #region Properties (1) 

        /// <summary>
        /// Gets the process.
        /// </summary>
        /// <value>
        /// The process.
        /// </value>
        public Process Process
        {
            get { return _process; }
            private set { _process = value; }
        }

        #endregion //Properties

        public override void Close()
        {
        }

        public override void Focus()
        {
        }
    }

}
