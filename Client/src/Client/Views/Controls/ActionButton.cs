/*
 * Binds a GTK widget to an ActionState. Assigning the state subscribes Execute to the event that
 * fits the widget's type. Execute checks Enabled and Visible again before running Command, and
 * SetControlState copies those checks onto the widget's Sensitive and Visible flags. When no
 * connection source is given at construction or through ChangeSource, the main form is used.
 */
using System;
using Client.Views.Controls.Dashboard;
using Client.Views.Controls.Ribbon;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls;

public class ActionButton
{
    /// <summary>
    /// Assigning this wires Execute onto the widget, so Widget must already be set; with
    /// allowCommand false the state only drives SetControlState.
    /// </summary>
    public ActionState ActionState
    {
        get => actionState;
        set
        {
            actionState = value;
            AddCommandOnWidget();
        }
    }

    private readonly bool allowCommand;
    private ActionState actionState;
    private IConnectionSource currentSource;

    public bool Enabled => Widget.Sensitive;
    public bool Hidden => !Widget.Visible;

    public Gtk.Widget Widget { get; private protected set; }

    public static implicit operator Widget(ActionButton button)
    {
        return button.Widget;
    }

    public ActionButton(Widget widget, bool allowCommand = true, IConnectionSource source = null)
    {
        this.currentSource = source;
        this.Widget = widget;
        this.allowCommand = allowCommand;
    }

    public void ChangeSource(IConnectionSource source)
    {
        this.currentSource = source;
    }

    /// <summary>
    /// Nothing runs while the lock service reports a lock or no state is assigned. Enabled and
    /// Visible are evaluated again against a fresh ConnectionControlStates for the current UI
    /// engine, so a click on a widget that has not been refreshed yet is ignored.
    /// </summary>
    public void Execute(object sender, EventArgs args)
    {
        if (LockService.IsLocked)
        {
            return;
        }

        if (actionState == null)
        {
            return;
        }

        var source = this.currentSource ?? UIManager.FrmMain;
        var engine = new ConnectionControlStates(EngineCurrencyManager.CurrentUIEngine, source);
        if (actionState.Enabled(source, engine) && actionState.Visible(source, engine))
        {
            actionState.Command(engine.Engine, source);
        }
    }

    protected void AddCommandOnWidget()
    {
        if (!allowCommand)
        {
            return;
        }

        // CheckMenuItem is tested before MenuItem so check items answer Toggled, and
        // ToggleToolButton and ToolButton come before the general ToolItem case.
        switch (Widget)
        {
            case DashboardActionItem dashboardButton:
                if (dashboardButton.Child is Button bined)
                {
                    bined.Clicked += Execute;
                }
                break;
            case Button button:
                button.Clicked += Execute;
                break;
            case CheckMenuItem item:
                item.Toggled += Execute;
                break;
            case MenuItem menuItem:
                menuItem.Activated += Execute;
                break;
            case ToggleToolButton toggleToolButton:
                toggleToolButton.Toggled += Execute;
                break;
            case ToolButton toolButton:
                toolButton.Clicked += Execute;
                break;
            case RibbonDropDownToolButton ribbonButton:
                ribbonButton.ClickableButton.Clicked += Execute;
                // The proxy menu item stands in for the tool item in a toolbar overflow menu, so
                // activating it also runs Execute.
                if (ribbonButton.GetProxyMenuItem("") is MenuItem ribbonMenuItem)
                {
                    ribbonMenuItem.Activated += Execute;
                }
                break;
            case ToolItem toolItem:
                if (toolItem.Child is Button toolItemButton)
                {
                    toolItemButton.Clicked += Execute;
                    if (toolItem.GetProxyMenuItem("") is MenuItem proxyMenuItem)
                    {
                        proxyMenuItem.Activated += Execute;
                    }
                }
                break;
        }
    }

    public void SetControlState(IConnectionSource source, ConnectionControlStates states)
    {
        // NoShowAll keeps a parent's ShowAll from making a hidden button visible again; with no
        // ActionState the widget stays enabled and visible.
        this.Widget.NoShowAll = true;
        this.Widget.Sensitive = this.ActionState?.Enabled(source, states) ?? true;
        this.Widget.Visible = this.ActionState?.Visible(source, states) ?? true;
    }
}
