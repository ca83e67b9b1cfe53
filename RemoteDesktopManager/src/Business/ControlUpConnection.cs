/*
 * Settings for a web-based connection type that adds a pane, a view, a search string and a flag to
 * close other instances to what WebConnection holds. The constructor sets the three strings to
 * empty so they equal their DefaultValue and are omitted from XML when unset.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class ControlUpConnection : WebConnection
    {
        public ControlUpConnection()
        {
            Pane = string.Empty;
            View = string.Empty;
            SearchString = string.Empty;
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool CloseOtherInstances { get; set; }
        
        [System.ComponentModel.DefaultValue("")]
        public string Pane { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SearchString { get; set; }
        
        [System.ComponentModel.DefaultValue("")]
        public string View { get; set; }
    }
}
