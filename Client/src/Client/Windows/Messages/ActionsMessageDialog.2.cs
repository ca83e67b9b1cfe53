/*
 * Shows a modal message dialog with an image, a message, optional informative text and a set of
 * buttons. The buttons come either from plain labels or from label and handler pairs. Each button
 * is placed either as a tall button in a vertical box or in the dialog's own button area through
 * AddButton, and its response id is its index in the input array. Closing the window through the
 * window manager is blocked, so the dialog ends only through a button.
 */
using System;
using System.Linq;

using Gdk;

using Client.Helpers;

using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

using Client.Utils;

using EventHandler = System.EventHandler;

using Pixbuf = Gdk.Pixbuf;

using Window = Gdk.Window;

namespace Client.Windows.Messages
{
    public class ActionsMessageDialog : BaseModalDialog
	{
        [UI] protected readonly ButtonBox horizontalButtonBox = null;

        [UI] readonly Image imgDialog = null;
		[UI] readonly Label lblMessage = null;
        [UI] readonly Label lblInformative = null;
        [UI] readonly Box verticalButtonBox = null;
        [UI] readonly ScrolledWindow scrolledBox = null;

		/// <summary>
		/// Each label is paired with a null handler, so these buttons respond with their index and
		/// hide the dialog. Vertical layout is off unless requested.
		/// </summary>
		public ActionsMessageDialog(Daldevel.Drawing.Image image, string message, bool useVerticalButtons = false, params string[] buttons)
            : this(image, message, useVerticalButtons, buttons.Select(b => (b, (EventHandler) null)).ToArray(), BuilderHelper.CreateBuilder())
		{
        }

        /// <summary>
        /// Handler pairs always use the vertical layout.
        /// </summary>
        public ActionsMessageDialog(Daldevel.Drawing.Image image, string message, params (string label, EventHandler handler)[] buttons)
            : this(image, message, true, buttons, BuilderHelper.CreateBuilder())
		{
        }

        private ActionsMessageDialog(Daldevel.Drawing.Image image, string message, bool useVerticalButtons, (string label, EventHandler handler)[] buttons, Builder builder)
            : base(builder.GetRawOwnedObject("ActionsMessageDialog"))
		{
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // A null image falls back to the large information icon.
            imgDialog.Pixbuf = (Pixbuf) (image ?? ImageResources.RibbonInformationLarge);
            lblMessage.Text = message ?? string.Empty;

            for (int i = 0; i < buttons.Length; i++)
            {
                // Null or empty labels are skipped, but they still use up their index, so response
                // ids keep positions in the input array. For example, {"A", null, "C"} gives
                // responses 0 and 2.
                if (string.IsNullOrEmpty(buttons[i].label))
                {
                    continue;
                }

                // In vertical mode the last entry goes to the dialog's button area unless it has a
                // handler. With three handler-less labels, indexes 0 and 1 become 50-pixel
                // vertical buttons and index 2 becomes a dialog button.
                if (useVerticalButtons && (i != buttons.Length - 1 || buttons[i].handler != null))
                {
                    var button = new Button("but" + i)
                    {
                        Label = buttons[i].label,
                        HeightRequest = 50,
                        Visible = true
                    };
                    // A per-iteration copy of i, so each click handler responds with its own index
                    // instead of the loop's final value.
                    var response = i;
                    if (buttons[i].handler == null)
                    {
                        button.Clicked += (_, _) =>
                        {
                            Respond(response);
                            Hide();
                        };
                    }
                    else
                    {
                        // A supplied handler replaces the Respond and Hide behaviour, so it must
                        // close the dialog itself if needed.
                        button.Clicked += buttons[i].handler;
                    }

                    verticalButtonBox.Add(button);
                }
                else
                {
                    var button = AddButton(buttons[i].label, i);
                    // A lone button becomes the default widget, so pressing Enter activates it.
                    if (buttons.Length == 1 && button is Button b)
                    {
                        b.HasDefault = b.ReceivesDefault = true;
                        b.CanDefault = true;
                    }
                }
            }

            if (useVerticalButtons)
            {
                verticalButtonBox.Visible = true;
            }
        }

        /// <summary>
        /// Write-only. The label is hidden when the value is null or whitespace.
        /// </summary>
        public string InformativeText
        {
            set
            {
                lblInformative.Text = value ?? string.Empty;
                lblInformative.Visible = !string.IsNullOrWhiteSpace(value);
            }
        }

        void OnDelete(object sender, DeleteEventArgs args)
        {
            // Setting RetVal to true marks the delete event as handled, so closing from the title
            // bar neither destroys nor closes the dialog.
            args.RetVal = true;
        }
        private void OnTextSizeAllocate(object sender, SizeAllocatedArgs args)
        {
            // The scrolled area's minimum height follows the text height, capped at 200. A
            // 120-pixel text gives 120, and a 500-pixel text gives 200 with scrolling.
            scrolledBox.MinContentHeight = Math.Min(200, args.Allocation.Height);
        }
	}
}
