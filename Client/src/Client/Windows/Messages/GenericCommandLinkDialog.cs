/*
 * Message dialog with an icon, a text and one button for each non-empty label. Clicking a button
 * responds with that label's index in the array, and cancelling responds -1. Each response also
 * hides the dialog.
 */
namespace Client.Windows.Messages {
    using Client.Helpers;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gtk;
    using System;
    using UI = Gtk.Builder.ObjectAttribute;
    
    
    public class GenericCommandLinkDialog : BaseModalDialog {
        
        [UI] private readonly Gtk.Image imgDialog = null;
        
        [UI] private readonly Gtk.Label lblMessage = null;
        
        [UI] private readonly Gtk.Box boxButtons = null;

        public GenericCommandLinkDialog(Daldevel.Drawing.Image icon, string message, params string[] buttons) : 
            this(icon, message, buttons, BuilderHelper.CreateBuilder())
        {
        }

        private GenericCommandLinkDialog(Daldevel.Drawing.Image icon, string message, string[] buttons, Gtk.Builder builder) : 
                base(builder.GetRawOwnedObject("GenericCommandLinkDialog")) 
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Falls back to the large information icon when no icon is given.
            this.imgDialog.Pixbuf = (Gdk.Pixbuf)(icon ?? ImageResources.RibbonInformationLarge);
            this.lblMessage.Text = message;

            for (int i = 0; i < buttons.Length; i++)
            {
                // Empty labels get no button but still use up an index: for {"A", "", "C"} the
                // possible responses are 0 and 2.
                if (!string.IsNullOrEmpty(buttons[i]))
                {
                    var text = buttons[i];
                    var button = new Button {Label = text, Visible = true};

                    // Copies the loop index so that each handler responds with its own index
                    // rather than the loop variable's final value.
                    var id = i;
                    button.Clicked += (sender, args) =>
                    {
                        this.Respond(id);
                        this.Hide();
                    };
                    
                    boxButtons.Add(button);
                }
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(-1);
            this.Hide();
        }
    }
}
