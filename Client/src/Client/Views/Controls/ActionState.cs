/*
 * Describes one command as three replaceable delegates; by default it is enabled and visible and
 * does nothing. ExecuteCommand builds ConnectionControlStates from the given engine and source and
 * runs Command only when both Enabled and Visible return true.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls;

public class ActionState
{
    public Func<IConnectionSource, ConnectionControlStates, bool> Enabled { get; init; } = (_, _) => true;

    public Func<IConnectionSource, ConnectionControlStates, bool> Visible { get; init; } = (_, _) => true;

    public Action<ConnectionEngine, IConnectionSource> Command { get; init; } = (_, _) => { };

    public void ExecuteCommand(ConnectionEngine engine, IConnectionSource source)
    {
        var states = new ConnectionControlStates(engine, source);

        if (Enabled(source, states) && Visible(source, states))
        {
            Command?.Invoke(engine, source);
        }
    }
}
