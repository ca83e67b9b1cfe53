using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Client.Views.Navigation
{
    /// <summary>
    /// A row of the opened-sessions view's state list: the entry's state, with the entry name,
    /// folder and user name the view fills in when it lists the state.
    /// </summary>
    public class ConnectionStateInformationItem
    {
        public ConnectionStateInformationItem(ConnectionStateInformation state)
        {
            this.ConnectionID = state.ConnectionID;
            this.State = state.State;
        }

        public Guid ConnectionID { get; }

        public ConnectionStateType State { get; }

        public string ConnectionName { get; set; }

        public string Group { get; set; }

        public string User { get; set; }
    }
}
