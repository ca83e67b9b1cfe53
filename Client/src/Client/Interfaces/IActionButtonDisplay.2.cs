using System.Collections.Generic;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;

namespace Client.Interfaces
{
    /// <summary>
    /// Implemented by widgets that host action buttons tied to a connection source.
    /// </summary>
    public interface IActionButtonDisplay
    {
        /// <summary>
        /// The list of embedded buttons
        /// </summary>
        List<ActionButton> ActionButtons { get; }
        
        /// <summary>
        /// The tab group that the widget is part of
        /// </summary>
        IConnectionSource Source { get; }

        /// <summary>
        /// Refresh the action buttons
        /// </summary>
        void RefreshActionButtons();
        
    }
}
