/*
 * Menu item that owns a list of ActionButtons and refreshes their state together. For each button,
 * a refresh first recurses into the button's widget if that widget is itself an
 * IActionButtonDisplay. It then sets the button's own state against Source, or against the main
 * window when Source is null.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System.Collections.Generic;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls
{
    public class MainMenuItem : ImageMenuItem, IActionButtonDisplay
    {
        public IConnectionSource Source { get; }

        public void RefreshActionButtons(ConnectionControlStates states)
        {
            var source = Source ?? UIManager.FrmMain;
            ActionButtons.ForEach((button) =>
            {
                if (button.Widget is IActionButtonDisplay d)
                {
                    d.RefreshActionButtons(states);
                }

                button.SetControlState(source, states);
            });
        }

        public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();
    }
}
