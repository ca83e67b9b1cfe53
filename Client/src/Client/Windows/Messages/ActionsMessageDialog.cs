/*
 * Builds a modal message dialog from a builder layout, with an icon, a message, optional
 * informative text and buttons given as labels with optional click handlers. Both public
 * constructors lead to the private one. It places each button either in the vertical button box or
 * in the action area through AddButton, using the entry's array index as its response id. A first
 * action-area button becomes the default, and subclasses reuse the protected button box and
 * FocusDefaultButton to add their own widgets.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using GLib;
using Gtk;
using Image = Daldevel.Drawing.Image;
using Label = Gtk.Label;
using Menu = GLib.Menu;
using Math = System.Math;
using Type = System.Type;

namespace Client.Windows.Messages
{
    public class ActionsMessageDialog : BaseModalDialog
    {
        [UI] protected readonly ButtonBox horizontalButtonBox;
        [UI] private readonly Gtk.Image imgDialog;
        [UI] private readonly Label lblMessage;
        [UI] private readonly Label lblInformative;
        [UI] private readonly Box verticalButtonBox;
        [UI] private readonly ScrolledWindow scrolledBox;
        /// <summary>
        /// Set only when the first entry lands in the action area; otherwise it stays null, which
        /// FocusDefaultButton tolerates.
        /// </summary>
        private Button defaultButton;

        /// <summary>
        /// Plain labels are paired with null handlers, so none of these buttons carries its own
        /// click handler.
        /// </summary>
        public ActionsMessageDialog(Image image, string message, bool useVerticalButtons = false, params string[] buttons)
            : this(image, message, useVerticalButtons, buttons.Select(b => (b, (EventHandler)null)).ToArray(), BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// This handler form always uses the vertical layout.
        /// </summary>
        public ActionsMessageDialog(Image image, string message, params (string label, EventHandler clickHandler)[] buttons)
            : this(image, message, true, buttons, BuilderHelper.CreateBuilder())
        {
        }

        private ActionsMessageDialog(Image image, string message, bool useVerticalButtons, (string label, EventHandler clickHandler)[] buttons, Builder builder)
            : base(builder.GetRawOwnedObject("ActionsMessageDialog"))
        {
            // Fills the [UI] fields from the layout, so they must not be used before this call.
            builder.Autoconnect(this);
            this.Translate();

            // A null image falls back to the large information icon.
            imgDialog.Pixbuf = (Gdk.Pixbuf)(image ?? ImageResources.GetSvgLargeImage(SvgNames.Information));
            lblMessage.Text = message ?? string.Empty;

            // Skipped empty labels still use up an index, so responses keep matching array
            // positions: for "Yes", "" and "No" the responses are 0 and 2.
            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];

                if (string.IsNullOrEmpty(button.label))
                {
                    continue;
                }

                // In vertical mode every entry is stacked except a last entry without a handler,
                // which goes to the action area; three handlerless entries give two stacked
                // buttons and one action-area button with response 2.
                if (useVerticalButtons && (i != buttons.Length - 1 || button.clickHandler != null))
                {
                    var verticalButton = new Button("but" + i) { Label = button.label, HeightRequest = 50, Visible = true };
                    // Copied to a local so each lambda keeps its own index; capturing the shared
                    // loop variable would give buttons.Length to every button.
                    int response = i;
                    if (button.clickHandler == null)
                    {
                        verticalButton.Clicked += (_, _) =>
                        {
                            Respond(response);
                            Hide();
                        };
                    }
                    else
                    {
                        // A supplied handler replaces the respond-and-hide behavior, so it must
                        // close the dialog itself when needed.
                        verticalButton.Clicked += button.clickHandler;
                    }

                    verticalButtonBox.Add(verticalButton);
                }
                else
                {
                    var button1 = AddButton(button.label, i);
                    // Only index 0 can become the default, and only when it is not stacked
                    // vertically.
                    if (i == 0 && button1 is Button defaultBtn)
                    {
                        defaultButton = defaultBtn;
                        defaultButton.CanDefault = defaultButton.HasDefault = defaultButton.ReceivesDefault = true;
                        var ctrlEnter = new AccelGroup();
                        AddAccelGroup(ctrlEnter);
                        // Ctrl+Return activates the default button from anywhere in the dialog.
                        defaultButton.AddAccelerator("activate", ctrlEnter, (uint)Gdk.Key.Return, ModifierType.ControlMask, AccelFlags.Visible);

                        FocusDefaultButton();
                    }
                }
            }

            if (useVerticalButtons)
            {
                verticalButtonBox.Visible = true;
            }
        }

        public string InformativeText
        {
            set
            {
                lblInformative.Text = value ?? string.Empty;
                // A null or whitespace-only value hides the label instead of leaving an empty gap.
                lblInformative.Visible = !string.IsNullOrWhiteSpace(value);
            }
        }

        protected void FocusDefaultButton()
        {
            defaultButton?.GrabFocus();
        }

        private void OnTextSizeAllocate(object sender, SizeAllocatedArgs args)
        {
            // Caps the scroll area's minimum at 200 pixels: a 120-pixel text sets 120, a 500-pixel
            // text sets 200 and scrolls.
            scrolledBox.MinContentHeight = Math.Min(200, args.Allocation.Height);
        }

        private void OnDelete(object sender, DeleteEventArgs args)
        {
            // Returning true stops the default delete handling, so the dialog can only be left
            // through a button.
            args.RetVal = true; // disable close
        }
    }
}
