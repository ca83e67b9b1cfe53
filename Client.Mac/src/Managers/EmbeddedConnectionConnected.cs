/*
 * Holds a fixed record of one opened connection: the connection, whether it has an embedded view
 * and is connected, its start time, title, open mode and index. All values come in through the
 * constructor and are exposed read-only, so the object never changes after it is built.
 */
using System;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class EmbeddedConnectionConnected : IEmbeddedConnectionConnected
    {
        private readonly Connection cConnection;
        private readonly bool cHasEmbeddedView;
        private readonly bool cIsConnected;
        private readonly DateTime cStartTime;
        private readonly string cTitle;
        /// <summary>
        /// These two fields are not readonly, but they are written only through private setters
        /// that only the constructor calls.
        /// </summary>
        private int cIndex;
        private OpenConnectionMode cOpenConnectionMode;

        public EmbeddedConnectionConnected(Connection connection, bool hasEmbeddedView, bool isConnected, DateTime startTime, string title, OpenConnectionMode openConnectionMode, int index)
        {
            // Arguments are stored as given, with no checks, so a null connection or title is kept
            // and returned unchanged.
            this.cConnection = connection;
            this.cHasEmbeddedView = hasEmbeddedView;
            this.cIsConnected = isConnected;
            this.cStartTime = startTime;
            this.cTitle = title;
            this.OpenConnectionMode = openConnectionMode;
            this.Index = index;
        }

        public Connection Connection
        {
            get
            {
                return this.cConnection;
            }
        }

        public bool HasEmbeddedView
        {
            get
            {
                return this.cHasEmbeddedView;
            }
        }

        public int Index
        {
            get
            {
                return this.cIndex;
            }
            private set
            {
                this.cIndex = value;
            }
        }

        /// <summary>
        /// Returns the same value as Index. For example, an object built with index 3 reports 3 for
        /// both.
        /// </summary>
        public int TabPageIndex
        {
            get
            {
                return this.Index;
            }
        }

        public bool IsConnected
        {
            get
            {
                return this.cIsConnected;
            }
        }

        public OpenConnectionMode OpenConnectionMode
        {
            get
            {
                return this.cOpenConnectionMode;
            }
            private set
            {
                this.cOpenConnectionMode = value;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return this.cStartTime;
            }
        }

        public string Title
        {
            get
            {
                return this.cTitle;
            }
        }
    }
}
