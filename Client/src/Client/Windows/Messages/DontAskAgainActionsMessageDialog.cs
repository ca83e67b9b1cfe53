/*
 * Extends the actions dialog with a don't-ask-again check box placed in the action area. It
 * exposes the box's label and checked state so the caller can read the choice after the dialog
 * returns.
 */
using System;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Properties;
using CheckButton = Gtk.CheckButton;

namespace Client.Windows.Messages
{
    public class DontAskAgainActionsMessageDialog : ActionsMessageDialog
    {
        /// <summary>
        /// Field initializers run before the base constructor, so the box exists early, but it only
        /// joins the layout in AddCheckButtonWidget.
        /// </summary>
        private readonly CheckButton chkDontAskAgain = new CheckButton(UIResources.lblDontAskAgain) { Visible = true, Sensitive = true };

        public DontAskAgainActionsMessageDialog(Image image, string message, bool useVerticalButtons = false, params string[] buttons) :
            base(image, message, useVerticalButtons, buttons)
        {
            AddCheckButtonWidget();
            // Refocuses the default button after the check box is added so focus stays on that
            // button.
            FocusDefaultButton();
        }
        
        public DontAskAgainActionsMessageDialog(Image image, string message, params (string label, EventHandler clickHandler)[] buttons)
            : base(image, message, buttons)
        {
            AddCheckButtonWidget();
        }

        public void AddCheckButtonWidget()
        {
            horizontalButtonBox.Add(chkDontAskAgain);
            // As a secondary, non-homogeneous child, the check box sits apart from the buttons and
            // keeps its natural width.
            horizontalButtonBox.ChildSetProperty(chkDontAskAgain, "secondary", new GLib.Value(true));
            horizontalButtonBox.ChildSetProperty(chkDontAskAgain, "non-homogeneous", new GLib.Value(true));
        }

        public string DontAskAgainLabel {
            get => chkDontAskAgain.Label;
            set => chkDontAskAgain.Label = value;
        }

        public bool DontAskAgainChecked
        {
            get => chkDontAskAgain.Active;
            set => chkDontAskAgain.Active = value;
        }
    }
}
