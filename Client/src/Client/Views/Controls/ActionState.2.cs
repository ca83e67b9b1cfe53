/*
 * Bundles an action's enabled and visible predicates with its command. The defaults make an action
 * that is always enabled and visible and does nothing. ExecuteCommand runs the same checks as
 * ActionButton.Execute but has no lock check and no source fallback.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls;

public class ActionState
{
    public Func<IConnectionSource, ConnectionControlStates, bool> Enabled { get; set; } = (source, states) => true;
    public Func<IConnectionSource, ConnectionControlStates, bool> Visible { get; set; } = (source, states) => true;
    public Action<IConnectionSource> Command { get; set; } = source => { };

    public void ExecuteCommand(IConnectionSource source)
    {
        // The states are built with a null engine, so the predicates must not rely on one.
        var state = new ConnectionControlStates(source, (ConnectionEngine)null);
        if (Enabled(source, state) && Visible(source, state))
        {
            Command(source);
        }
    }
}
