/*
 * Shows a generic result dialog with a title image, a title, a message, success and skip counts, a
 * details text and any chosen mix of Yes, No and OK buttons. The public constructor creates the
 * Gtk builder and passes it to the private one. That constructor takes the dialog from the
 * builder, connects the marked fields, translates it and writes every value once, and nothing here
 * updates the controls afterwards.
 */
using System;
using System.Globalization;
using Client.Helpers;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using GdkPixbuf = Gdk.Pixbuf;
using Gtk;

namespace Client.Windows.Result
{
    public class GenericResultWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.Image imgTitle = null;

        [Builder.Object] private readonly Label lblTitle = null;

        [Builder.Object] private readonly Label lblMessage = null;

        [Builder.Object] private readonly Label lblSuccess = null;

        [Builder.Object] private readonly Label lblSuccessCount = null;

        [Builder.Object] private readonly Label lblSkipped = null;

        [Builder.Object] private readonly Label lblSkipCount = null;

        [Builder.Object] private readonly Button butYes = null;

        [Builder.Object] private readonly Button butNo = null;

        [Builder.Object] private readonly Button butOk = null;

        [Builder.Object] private readonly TextView txtDetails = null;

        /// <summary>
        /// Each show flag sets the visibility of its button directly, so passing false for all
        /// three leaves no button visible.
        /// </summary>
        public GenericResultWindow(Daldevel.Drawing.Image image,
            string title, string message, int successCount, int skippedCount, string details,
            bool showYesButton, bool showNoButton, bool showOkButton) : this(image, title, message, successCount,
            skippedCount, details, showYesButton, showNoButton, showOkButton,
            BuilderHelper.CreateBuilder())
        {
        }


        private GenericResultWindow(Daldevel.Drawing.Image image, string title, string message, int successCount,
            int skippedCount, string details,
            bool showYesButton, bool showNoButton, bool showOkButton,
            Builder builder) : base(builder.GetRawOwnedObject("GenericResultWindow"))
        {
            // Autoconnect must come before the assignments below, since it is what binds the
            // [Builder.Object] fields they write to.
            builder.Autoconnect(this);

            this.Translate();

            imgTitle.Pixbuf = image.ToPixbuf();
            lblTitle.Text = title;

            butYes.Visible = showYesButton;
            butNo.Visible = showNoButton;
            butOk.Visible = showOkButton;

            // The counts are formatted with InvariantCulture, so their text does not depend on the
            // user's locale.
            lblSuccessCount.Text = successCount.ToString(CultureInfo.InvariantCulture);
            lblSkipCount.Text = skippedCount.ToString(CultureInfo.InvariantCulture);

            lblMessage.Text = message;

            // Assigning Buffer.Text replaces the whole content of the details view.
            txtDetails.Buffer.Text = details;
        }
    }
}
