/*
 * Extends the actions message dialog with a "don't ask again" check button placed in the
 * horizontal button box, and exposes its label and checked state as properties.
 */
namespace Client.Windows.Messages;

using System;
using Daldevel.Drawing;
using Properties;

public class DontAskAgainActionsMessageDialog : ActionsMessageDialog
{
    private readonly Gtk.CheckButton chkDontAskAgain = new(UIResources.lblDontAskAgain) { Visible = true, Sensitive = true, };

    public DontAskAgainActionsMessageDialog(Image image, string message, bool useVerticalButtons = false, params string[] buttons) : base(image, message, useVerticalButtons, buttons)
    {
        this.AddCheckButtonWidget();
        // Only this constructor moves focus to the default button; the tuple-based one below does
        // not.
        this.FocusDefaultButton();
    }

    public DontAskAgainActionsMessageDialog(Image image, string message, params (string, EventHandler)[] buttons) : base(image, message, buttons)
    {
        this.AddCheckButtonWidget();
    }

    public void AddCheckButtonWidget()
    {
        this.horizontalButtonBox.Add(this.chkDontAskAgain);

        // Has to be treated as secondary, so I can tell which one was clicked.
        this.horizontalButtonBox.ChildSetProperty(this.chkDontAskAgain, "secondary", new GLib.Value(true));
        // The non-homogeneous child property lets the check button keep its own width instead of
        // being sized like the action buttons.
        this.horizontalButtonBox.ChildSetProperty(this.chkDontAskAgain, "non-homogeneous", new GLib.Value(true));
    }

    public string DontAskAgainLabel { get => this.chkDontAskAgain.Label; set => this.chkDontAskAgain.Label = value; }

    public bool DontAskAgainChecked { get => this.chkDontAskAgain.Active; set => this.chkDontAskAgain.Active = value; }
}
