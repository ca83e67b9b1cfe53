/*
 * A menu item that owns a list of action buttons and refreshes them as a group. A button whose
 * widget holds its own action buttons refreshes those first; then each button's state is set
 * against this item's source, or the main form when it has none.
 */
using System.Collections.Generic;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls;

public class MainMenuItem : Gtk.ImageMenuItem, IActionButtonDisplay
{
    public IConnectionSource Source { get; }

    public void RefreshActionButtons(ConnectionControlStates states)
    {
        //Dashboard opens the main menu in a popup window, it doesn't have its own source.
        IConnectionSource source = Source ?? UIManager.FrmMain;

        this.ActionButtons.ForEach(button =>
        {
            if (button.Widget is IActionButtonDisplay container)
            {
                container.RefreshActionButtons(states);
            }

            button.SetControlState(source, states);
        });
    }

    public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();
}
