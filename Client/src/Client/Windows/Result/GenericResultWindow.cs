/*
 * Shows a modal result dialog with an image, a title, a message, success and skipped counts, a
 * detail text, and Yes, No and Ok buttons that each appear only when the caller asks for them.
 * Every value is written straight into the controls once, in the constructor, and nothing is kept
 * as state.
 */
using System;
using System.Globalization;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Result
{
    public class GenericResultWindow : BaseModalDialog
    {
        [UI]
        private readonly Image imgTitle;
        [UI]
        private readonly Label lblTitle;
        [UI]
        private readonly Label lblMessage;
        [UI]
        private readonly Label lblSuccess;
        [UI]
        private readonly Label lblSuccessCount;
        [UI]
        private readonly Label lblSkipped;
        [UI]
        private readonly Label lblSkipCount;
        [UI]
        private readonly Button butYes;
        [UI]
        private readonly Button butNo;
        [UI]
        private readonly Button butOk;
        [UI]
        private readonly TextView txtDetails;

        public GenericResultWindow(Daldevel.Drawing.Image image, string title, string message, int successCount, int skippedCount, string details, bool showYesButton, bool showNoButton, bool showOkButton) : this(image, title, message, successCount, skippedCount, details, showYesButton, showNoButton, showOkButton, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect has to bind the [UI] fields before any of them is written below.
        /// </summary>
        private GenericResultWindow(Daldevel.Drawing.Image image, string title, string message, int successCount, int skippedCount, string details, bool showYesButton, bool showNoButton, bool showOkButton, Builder builder) : base(builder.GetRawOwnedObject(nameof(GenericResultWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Converts the library image to a GTK pixbuf for the image widget.
            this.imgTitle.Pixbuf = image.ToPixbuf();
            this.lblTitle.Text = title;
            this.butYes.Visible = showYesButton;
            this.butNo.Visible = showNoButton;
            this.butOk.Visible = showOkButton;
            // Counts use the invariant culture, so the number shown does not change with the
            // user's locale.
            this.lblSuccessCount.Text = successCount.ToString(CultureInfo.InvariantCulture);
            this.lblSkipCount.Text = skippedCount.ToString(CultureInfo.InvariantCulture);
            this.lblMessage.Text = message;
            // The details go into the text view's buffer as one string.
            this.txtDetails.Buffer.Text = details;
        }
    }
}
