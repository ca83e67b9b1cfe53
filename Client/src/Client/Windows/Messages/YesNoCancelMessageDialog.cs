/*
 * Yes/No/Cancel message dialog built from the builder object "YesNoCancelMessageDialog", with an
 * optional image, informative text and button captions. Each button responds with the matching
 * ResponseType and then hides the dialog.
 */
namespace Client.Windows.Messages {
    using Client.Helpers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gtk;
    using UI = Gtk.Builder.ObjectAttribute;
    
    
    public class YesNoCancelMessageDialog : BaseModalDialog {
        
        [UI] private readonly Gtk.Button butYes = null;
        
        [UI] private readonly Gtk.Button butNo = null;
        
        [UI] private readonly Gtk.Button butCancel = null;
        
        [UI] private readonly Gtk.Image imgDialog = null;
        
        [UI] private readonly Gtk.Label lblMessage = null;
        
        [UI] private readonly Gtk.Label lblInformative = null;

        public YesNoCancelMessageDialog(Daldevel.Drawing.Image image, string message, string yesText, string noText, string cancelText, string informativeText) : 
                this(image, message, yesText, noText, cancelText, informativeText, BuilderHelper.CreateBuilder())
        {
        }
        
        /// <summary>
        /// Keeps the builder's button captions and passes an empty informative text, so the extra
        /// label is not made visible.
        /// </summary>
        public YesNoCancelMessageDialog(Daldevel.Drawing.Image image, string message) : 
                this(image, message, null, null, null, string.Empty, BuilderHelper.CreateBuilder())
        {
        }
        
        private YesNoCancelMessageDialog(Daldevel.Drawing.Image image, string message, string yesText, string noText, string cancelText, string informativeText, Gtk.Builder builder) : 
                base(builder.GetRawOwnedObject("YesNoCancelMessageDialog")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            // Without an image, the image set by the builder stays.
            if (image != null)
            {
                this.imgDialog.Pixbuf = (Gdk.Pixbuf)image;	
            }

            this.lblMessage.Text = message;

            // The informative label is shown only for non-empty text; otherwise its visibility is
            // left as the builder set it.
            if (!string.IsNullOrEmpty(informativeText))
            {
                this.lblInformative.Visible = true;
                this.lblInformative.Text = informativeText;
            }

            // A null caption keeps the label the button got from the builder.
            if (yesText != null) this.butYes.Label = yesText;
            
            if (noText != null) this.butNo.Label = noText;
            
            if (cancelText != null) this.butCancel.Label = cancelText;
        }
        private void OnYes(object sender, System.EventArgs args)
        {
            this.Respond(ResponseType.Yes);
            this.Hide();
        }

        private void OnNo(object sender, System.EventArgs args)
        {
            this.Respond(ResponseType.No);
            this.Hide();
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }
    }
}
