/*
 * Wraps a GTK widget so that clicking or activating it runs an ActionState command against a
 * connection source. Assigning ActionState hooks Execute to the widget's click or activate event,
 * unless allowCommand is false. Execute picks the stored source, or the main form's tree source
 * when none is stored, and builds control states for it. It then runs the command only when the
 * state reports the action as both enabled and visible. SetControlState uses the same two checks
 * to set the widget's Sensitive and Visible properties.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls;

public class ActionButton
{
    /// <summary>
    /// Starts as a default ActionState, which is always enabled, always visible and does nothing.
    /// </summary>
    private ActionState actionState = new ();
    /// <summary>
    /// May stay null, in which case Execute falls back to the main form's tree source.
    /// </summary>
    private IConnectionSource currentSource;
    private readonly bool allowCommand;

    public ActionButton(Widget widget, bool allowCommand = true, IConnectionSource source = null)
    {
        currentSource = source;
        Widget = widget;
        // With NoShowAll, a ShowAll on a parent leaves this widget hidden, so only SetControlState
        // decides whether it is visible.
        widget.NoShowAll = true;
        this.allowCommand = allowCommand;
    }

    public ActionState ActionState
    {
        get => actionState;
        set
        {
            actionState = value;
            // Without allowCommand the state is still stored and still drives SetControlState, but
            // no click handler is attached.
            if (!allowCommand)
            {
                return;
            }
            switch (Widget)
            {
                // For a dashboard action item the handler goes on its inner Button, and only if
                // its child is a Button; widgets of any other type get no handler.
                case Client.Views.Controls.Dashboard.DashboardActionItem item:
                {
                    if (item.Child is Button bb)
                    {
                        bb.Clicked += Execute;
                    }
                    break;
                }
                case Button button:
                {
                    button.Clicked += Execute;
                    break;
                }
                case MenuItem menuItem:
                {
                    menuItem.Activated += Execute;
                    break;
                }
            }
        }
    }

    public Widget Widget { get; }

    public static implicit operator Widget(ActionButton button) => button.Widget;
    
    public void ChangeSource(IConnectionSource source)
    {
        currentSource = source;
    } 
    
    public void Execute(object sender, EventArgs args)
    {
        // While LockService reports a lock, clicks are ignored.
        if (LockService.IsLocked)
        {
            return;
        }
        var source = currentSource ?? ((IMainForm)UIManager.FrmMain).TreeSource;
        // The control states are built with no connection engine.
        var state = new ConnectionControlStates(source, (ConnectionEngine)null);
        
        if (actionState.Enabled(source, state) && actionState.Visible(source, state))
        {
            actionState.Command(source);
        }
    }
    
    /// <summary>
    /// Call this whenever the source or states change; Execute re-checks the same predicates when
    /// it runs, so a stale Sensitive value cannot run a disabled command.
    /// </summary>
    public void SetControlState(IConnectionSource source, ConnectionControlStates states)
    {
       Widget.Sensitive = ActionState.Enabled(source, states);
       Widget.Visible = ActionState.Visible(source, states);
    }
}
