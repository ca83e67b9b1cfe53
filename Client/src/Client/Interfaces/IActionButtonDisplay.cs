/*
 * Contract for a view that holds a list of action buttons tied to a connection source and
 * refreshes them from a set of control states.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;
using ActionButton = Client.Views.Controls.ActionButton;

namespace Client.Interfaces;
public interface IActionButtonDisplay
{
    List<ActionButton> ActionButtons { get; }

    IConnectionSource Source { get; }

    void RefreshActionButtons(ConnectionControlStates states);
}
