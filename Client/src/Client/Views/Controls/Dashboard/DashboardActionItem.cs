/*
 * A dashboard tile whose widgets come from a builder: its Clicked event forwards to the inner
 * button, and write-only properties push title, picture and action state into the bound widgets.
 */
namespace Client.Views.Controls.Dashboard;

using System;
using Client.Helpers;
using Gdk;
using Gtk;

public class DashboardActionItem : FlowBoxChild
{
    [Builder.Object] private readonly Button button;

    [Builder.Object] private readonly Image imgConnection;

    [Builder.Object] private readonly Label lblTitle;

    private readonly ActionButton actionButton;

    public DashboardActionItem() : this(BuilderHelper.CreateBuilder())
    {
    }

    private DashboardActionItem(Builder builder) : base(builder.GetRawOwnedObject(nameof(DashboardActionItem)))
    {
        // Autoconnect fills the Builder.Object fields; until it runs they stay null and every
        // property setter would fail.
        builder.Autoconnect(this);

        actionButton = new ActionButton(this);

        // GTK widgets start hidden, so the tile shows itself on creation.
        this.Visible = true;
    }

    public event EventHandler Clicked
    {
        add => button.Clicked += value;
        remove => button.Clicked -= value;
    }

    public ActionButton ActionButton => actionButton;
    
    public ActionState ActionState
    {
        set => actionButton.ActionState = value;
    }

    public Pixbuf Image
    {
        set => imgConnection.Pixbuf = value;
    }

    public string Title
    {
        set => lblTitle.Text = value;
    }
}
